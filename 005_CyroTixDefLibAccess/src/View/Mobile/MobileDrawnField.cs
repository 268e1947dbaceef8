/*
 * Wraps a core mobile drawn field for the access layer; Name and UnderlyingElement both read
 * straight through to the core object fixed at construction.
 */
using CyroTix.DefLib.Core.View.Mobile;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View.Mobile
{
	[LanronoSerializable]
	public class MobileDrawnField : IMobileElement
	{
		public MobileDrawnField(Core.View.Mobile.MobileDrawnField drawnField)
		{
			Base = drawnField;
		}

		public MultiLangString Name => Base.Name;

		public Core.View.Mobile.MobileDrawnField Base { get; }

		public Core.View.Mobile.IMobileElement UnderlyingElement => Base;
	}
}
