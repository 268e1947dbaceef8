using System;

namespace CyroTix.Framework.Serialization
{
/// <summary>
/// Attribute useful for setting up custom classes to be auto-serializable by LanronoXmlSerializer 
/// </summary>
[AttributeUsage(AttributeTargets.Class
                | AttributeTargets.Struct
                | AttributeTargets.Field |
                AttributeTargets.Enum)]
public sealed class LanronoSerializableAttribute : Attribute
{ }
}
