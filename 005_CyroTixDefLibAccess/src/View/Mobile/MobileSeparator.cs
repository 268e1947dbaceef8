/*
 * Wraps a core mobile separator so it can sit in a MobileView's element list; Name and
 * UnderlyingElement pass through to the wrapped object.
 */
using CyroTix.DefLib.Core.View.Mobile;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View.Mobile
{
	[LanronoSerializable]
	public sealed class MobileSeparator : IMobileElement
	{
		public MobileSeparator(Core.View.Mobile.MobileSeparator sep)
		{
			Base = sep;
		}

		public Core.View.Mobile.MobileSeparator Base { get; }

		public MultiLangString Name => Base.Name;

		public Core.View.Mobile.IMobileElement UnderlyingElement => Base;
	}
}
