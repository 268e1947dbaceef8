/*
 * Table subtype that carries a collection of UTransTable children and an XML-attribute flag,
 * GetAllUData.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.Package.Package
{
    [Serializable]
    public class TransTable : Table
    {
        private bool _getAllUData;

        public TransTable()
        {
            UTranses = new ObservableCollection<UTransTable>();
        }

        public TransTable(int tableNo, string name, bool isObject,
                          bool getAllData)
            : base(tableNo, name, false, getAllData)
        {
            UTranses = new ObservableCollection<UTransTable>();
        }

        /// <summary>
        /// Because DefaultValue is false, XmlSerializer leaves out the attribute whenever the flag
        /// is false.
        /// </summary>
        [DefaultValue(false)]
        [XmlAttribute]
        public bool GetAllUData
        {
            get { return _getAllUData; }
            set { _getAllUData = value; }
        }

        public ObservableCollection<UTransTable> UTranses { get; set; }

        /// <summary>
        /// False only when Fields, Tags and UTranses are all null or empty; any entry in one of
        /// them makes it true.
        /// </summary>
        public bool Any()
        {
            if ((Fields == null || Fields.Count == 0) &&
                (Tags == null || Tags.Count == 0) &&
                (UTranses == null || UTranses.Count == 0))
                return false;
            return true;
        }
    }
}
