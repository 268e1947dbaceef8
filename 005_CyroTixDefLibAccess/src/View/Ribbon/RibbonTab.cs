/*
 * Access-layer ribbon tab built from a core tab. It copies the name, shortcut and custom-button
 * flag, then wraps each core group in the matching RibbonGroup subclass. Clone copies these values
 * into a new tab that keeps the same core tab reference, and can optionally clone every group.
 */
using System.Collections.Generic;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View.Ribbon
{
	[LanronoSerializable]
	public class RibbonTab
	{
		[LanronoNonSerialized]
		private Core.View.Ribbon.RibbonTab _ribbonTabBase;

		private Core.View.Ribbon.RibbonTab RibbonTabBase
		{
			get => _ribbonTabBase;
			set => _ribbonTabBase = value;
		}

		public RibbonTab(Core.View.Ribbon.RibbonTab ribbonTabBase)
		{
			RibbonTabBase = ribbonTabBase;

			// A null core tab, as Clone passes, skips all copying, so Name, Shortcut and
			// RibbonGroups stay null until they are set.
			if (RibbonTabBase == null)
			{
				return;
			}

			Name = new MultiLangString(ribbonTabBase.Name, false);
			Shortcut = new MultiLangString(ribbonTabBase.Shortcut, false);
			IsCustomButtonTab = RibbonTabBase.IsCustomButtonTab;
			RibbonGroups = new List<RibbonGroup>();
			// Type checks run in order and the first match wins; core groups of any type not
			// listed are left out of RibbonGroups.
			foreach (Core.View.Ribbon.RibbonGroup item in RibbonTabBase.RibbonGroups)
			{
				if (item is Core.View.Ribbon.Impl.RibbonGroupObject)
				{
					RibbonGroups.Add(new Impl.RibbonGroupObject(item));
				}

				else if (item is Core.View.Ribbon.Impl.RibbonGroupCatalogs)
				{
					RibbonGroups.Add(new Impl.RibbonGroupCatalogs(item));
				}

				else if (item is Core.View.Ribbon.Impl.RibbonGroupExtrasRights)
				{
					RibbonGroups.Add(new Impl.RibbonGroupExtrasRights(item));
				}

				else if (item is Core.View.Ribbon.Impl.RibbonGroupExtrasDesign)
				{
					RibbonGroups.Add(new Impl.RibbonGroupExtrasDesign(item));
				}

				else if (item is Core.View.Ribbon.Impl.RibbonGroupMandator)
				{
					RibbonGroups.Add(new Impl.RibbonGroupExtrasMandator(item));
				}

				else if (item is Core.View.Ribbon.Impl.RibbonGroupExtrasData)
				{
					RibbonGroups.Add(new Impl.RibbonGroupExtrasData(item));
				}

				else if (item is Core.View.Ribbon.Impl.RibbonGroupCustom)
				{
					RibbonGroups.Add(new Impl.RibbonGroupCustom(item));
				}

				else if (item is Core.View.Ribbon.Impl.RibbonGroupExtrasUserSettings)
				{
					RibbonGroups.Add(new Impl.RibbonGroupExtrasUserSettings(item));
				}
			}
		}

		public MultiLangString Name { get; set; }
		public MultiLangString Shortcut { get; private set; }
		public List<RibbonGroup> RibbonGroups { get; set; }
		public bool IsCustomButtonTab { get; set; }

		public RibbonTab Clone(bool cloneGroups = true)
		{
			// Built with a null core tab so the constructor copies nothing. The initializer then
			// sets the values, including the private RibbonTabBase.
			var ret = new RibbonTab(null)
			{
				IsCustomButtonTab = IsCustomButtonTab,
				Name = new MultiLangString(Name, false),
				RibbonTabBase = RibbonTabBase,
				Shortcut = new MultiLangString(Shortcut, false),
			};

			// With cloneGroups false, the copy's RibbonGroups stays null rather than empty.
			if (cloneGroups)
			{
				ret.RibbonGroups = new List<RibbonGroup>();
				foreach (RibbonGroup ribbonGroup in RibbonGroups)
				{
					// Each group's Clone rebuilds it from its core group, so Name or Icon edits
					// made on this tab's groups are not carried into the copy.
					ret.RibbonGroups.Add(ribbonGroup.Clone());
				}
			}

			return ret;
		}
	}
}
