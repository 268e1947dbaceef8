using CyroTix.Framework.Logging;
using CyroTix.Framework;
using System.Runtime.CompilerServices;
using Unity;
using CyroTix.Toolkit.Util.Performance;


namespace CyroTix.DBLayer.Traditional.API
{
}
