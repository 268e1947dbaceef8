/*
 * Base for serializable designs that own child designs and walk that tree recursively.
 * SetParentage pushes the parent link and PackageId down every level. GetEditors,
 * GetSimpleEditorCollection and GetEditorsForBrickDefinition flatten the tree into arrays, and
 * each is virtual so subclasses can change the walk.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;

namespace CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs
{
    [Serializable]
    public abstract class DesignWithChildren : Design
    {
        /// <summary>
        /// Starts with an empty list, so the walks below meet a null Items only if a caller
        /// replaces it.
        /// </summary>
        protected DesignWithChildren()
        {
            Items = new List<Design>();
        }

        /// <summary>
        /// Empty hook that subclasses may override.
        /// </summary>
        public virtual void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        public virtual List<Design> Items { get; set; }

        /// <summary>
        /// Left out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public object Detector { get; set; }

        /// <summary>
        /// Depth-first: each child gets this design as Parent and takes its PackageId before its
        /// own children are visited. The package id therefore spreads from the root to every level.
        /// </summary>
        public virtual void SetParentage()
        {
            foreach (var design in Items)
            {
                design.Parent = this;
                design.PackageId = PackageId;
                if (design is DesignWithChildren)
                    (design as DesignWithChildren).SetParentage();
            }
        }

        public virtual bool CanRemoveChild(Editor child)
        {
            return true;
        }

        /// <summary>
        /// Direct editors come first, then each container's editors in list order. Containers also
        /// receive packageId, and the recursion calls each child's own, possibly overridden,
        /// GetEditors.
        /// </summary>
        public virtual Editor[] GetEditors(int packageId)
        {
            var designCollection = new List<Editor>();

            foreach (var item in Items.OfType<Editor>())
            {
                item.PackageId = packageId;
                designCollection.Add(item);
            }

            foreach (var item in Items.OfType<DesignWithChildren>())
            {
                item.PackageId = packageId;
                designCollection.AddRange(item.GetEditors(packageId));
            }

            return designCollection.ToArray();
        }

        /// <summary>
        /// Unlike the other two walks, this one sets no PackageId.
        /// </summary>
        public virtual SvoBrickInfo[] GetEditorsForBrickDefinition()
        {
            var editors = new List<SvoBrickInfo>();

            foreach (var item in Items.OfType<Editor>())
            {
                editors.Add(SvoBrickInfo.MakeBrickInfo(item));
            }

            foreach (var item in Items.OfType<DesignWithChildren>())
            {
                editors.AddRange(item.GetEditorsForBrickDefinition());
            }

            // Drops null results from MakeBrickInfo.
            editors = editors.Where(n => n != null).ToList();

            return editors.ToArray();
        }

        /// <summary>
        /// Same walk as GetEditors but recursing through GetSimpleEditorCollection, so subclasses
        /// can override the two independently.
        /// </summary>
        public virtual Editor[] GetSimpleEditorCollection(int packageId)
        {
            var designCollection = new List<Editor>();

            foreach (var item in Items.OfType<Editor>())
            {
                item.PackageId = packageId;
                designCollection.Add(item);
            }

            foreach (var item in Items.OfType<DesignWithChildren>())
            {
                item.PackageId = packageId;
                designCollection.AddRange(item.GetSimpleEditorCollection(packageId));
            }

            return designCollection.ToArray();
        }
    }
}
