/*
 * Represents a named page of child designs. After construction both Name and the Items list exist.
 * Like a node, it adds its own name to the category list of each brick definition gathered from
 * its children.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model
{
    public class Page : CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs.DesignWithChildren
    {
        public Page()
        {
            Name = new MultiLang.MultiLangString();
            // Items is created only if it is still null, so an existing list is never replaced.
            if (Items == null)
                Items = new List<Design>();
        }

        public MultiLang.MultiLangString Name { get; set; }

        public override SvoBrickInfo[] GetEditorsForBrickDefinition()
        {
            var editors = base.GetEditorsForBrickDefinition();

            if (string.IsNullOrEmpty(Name))
            {
                return editors;
            }

            foreach (SvoBrickInfo editor in editors)
            {
                editor.CategoryStringList.Add(Name);
            }

            return editors;
        }

        /// <summary>
        /// Marked XmlIgnore, so the owning node isn't written to XML and isn't restored when
        /// loading from it.
        /// </summary>
        [XmlIgnore]
        public Node ParentNode { get; set; }
        public override string IconImageString { get { return "";  } }
        public override bool HasHeader { get { return false; } }
    }
}
