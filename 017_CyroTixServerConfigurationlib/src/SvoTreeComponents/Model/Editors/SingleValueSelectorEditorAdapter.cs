using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    /// <summary>
    /// Editor that lets the user pick exactly one of a list of typed items, shown as combo box or
    /// as radio buttons.
    /// </summary>
    [Serializable]
    public abstract class SingleValueSelectorEditorAdapter<T> : Editor, ISingleValueSelector
    {
        private List<SelectorItemAdapter<T>> _selectionItems = new List<SelectorItemAdapter<T>>();

        /// <summary>
        /// The choices; setting null leaves an empty list.
        /// </summary>
        public List<SelectorItemAdapter<T>> SelectionItems
        {
            get { return _selectionItems; }
            set { _selectionItems = value ?? new List<SelectorItemAdapter<T>>(); }
        }

        public abstract SingleValueSelectorItemType ItemType { get; }

        public SingleValueSelectorPanelType PanelType { get; set; }

        /// <summary>
        /// Same list as SelectionItems; not serialized a second time.
        /// </summary>
        [XmlIgnore]
        public IList ItemsAccess => SelectionItems;

        public IList<ISelectorItem> GetItems()
        {
            return SelectionItems.Cast<ISelectorItem>().ToList();
        }

        public override string IconImageString => "";

        public override bool HasHeader => false;
    }
}
