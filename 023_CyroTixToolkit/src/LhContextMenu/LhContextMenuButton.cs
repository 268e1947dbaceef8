using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;


namespace CyroTix.Toolkit.LhContextMenu
{
    /// <summary>
    /// Entspricht dem "Menu-Item" Element des xml-properties.
    /// </summary>
    public class LhContextMenuButton : LhContextMenuItem
    {
        public bool Enabled { get; set; }

        public string Name { get; set; }

        //ActionRule enthält eine Action oder mehrere Actions. Bei mehreren Actions entspricht das "_Name" des ersten Menu-Items der MainAction
        public string ActionRule { get; set; }

        //Icon bestimmt, WO im aufrufenden wpf, winform oder webBrugs das Icon dargestellt wird
        public string Icon { get; set; }

        /// <summary>
        /// Kept as an array of pairs, so order is preserved and duplicate keys are possible.
        /// </summary>
        public KeyValuePair<string, object>[] Arguments { get; set; }
        /// <summary>
        /// A separator flag on a button, in addition to the separate LhContextMenuSeperator type.
        /// </summary>
        public bool Separator { get; set; }
        
    }
}
