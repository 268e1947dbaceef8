/*
 * Represents a named tree node that holds child designs. When brick definitions are gathered from
 * its children, it adds its own name to each definition's category list. The constructor gives
 * Name an empty MultiLangString, so Name starts out non-null.
 */
using System.Xml.Serialization;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model
{
    public class Node : CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs.DesignWithChildren
    {
        private CyroTix.MultiLang.MultiLangString _name;

        public Node()
        {
            Name = new MultiLangString();
        }

        public MultiLangString Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public override SvoBrickInfo[] GetEditorsForBrickDefinition()
        {
            // The array from the base call is changed in place and returned. When Name is null or
            // empty, no category is added. Otherwise every returned brick info gets this node's
            // name in its CategoryStringList.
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

        public override string IconImageString { get { return "";  } }
        public override bool HasHeader { get { return false; } }
    }
}
