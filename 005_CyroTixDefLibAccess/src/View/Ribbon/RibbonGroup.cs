/*
 * Defines the attribute that ties each ribbon group class to its WPF type, web control and
 * optional global right, and the abstract base that wraps a core ribbon group. The base copies
 * name, shortcut and icon from the core group. It finds the rendering types by reading the
 * attribute on the runtime subclass.
 */
using System;
using System.Reflection;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View.Ribbon
{
	public class RibbonGroupAttribute : Attribute
	{
		public string GlobalRight { get; set; }
		public string WpfRibbonType { get; set; }
		public string WebRibbonType { get; set; }
	}

	[LanronoSerializable]
	public abstract class RibbonGroup
	{
		[LanronoNonSerialized]
		private Core.View.Ribbon.RibbonGroup _ribbonGroupBase;

		/// <summary>
		/// Subclasses return a new wrapper over the same core group, so name, shortcut and icon are
		/// copied afresh from it and edits to Name or Icon on this instance are not carried over.
		/// </summary>
		public abstract RibbonGroup Clone();

		protected Core.View.Ribbon.RibbonGroup RibbonGroupBase
		{
			get => _ribbonGroupBase;
			set => _ribbonGroupBase = value;
		}

		/// <summary>
		/// A null core group is accepted here and leaves Name, Shortcut and Icon null; each
		/// subclass decides whether to reject it.
		/// </summary>
		protected RibbonGroup(Core.View.Ribbon.RibbonGroup ribbonGroupBase)
		{
			RibbonGroupBase = ribbonGroupBase;
			if (ribbonGroupBase == null)
			{
				return;
			}

			Name = new MultiLangString(ribbonGroupBase.Name, false);
			Shortcut = new MultiLangString(ribbonGroupBase.Shortcut, false);
			Icon = ribbonGroupBase.Icon;
		}

		public MultiLangString Name { get; set; }
		public MultiLangString Shortcut { get; }
		public string Icon { get; set; }


		/// <summary>
		/// Type.GetType resolves the assembly-qualified name from the subclass's attribute and
		/// gives null when that type cannot be loaded.
		/// </summary>
		public Type WpfRibbonType
		{
			get
			{
				Type type = GetType();
				if (!(type.GetCustomAttributes(typeof(RibbonGroupAttribute), false)[0] is RibbonGroupAttribute attribute))
				{
					return null;
				}
				return Type.GetType(attribute.WpfRibbonType);
			}
		}

		public string WebRibbonType
		{
			get
			{
				Type type = GetType();
				if (!(type.GetCustomAttributes(typeof(RibbonGroupAttribute), false)[0] is RibbonGroupAttribute attribute))
				{
					return "";
				}
				return attribute.WebRibbonType;
			}
		}
	}
}
