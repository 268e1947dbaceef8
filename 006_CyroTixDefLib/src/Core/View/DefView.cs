/*
 * Collects every view definition of one table, such as card, catalog, overview, search and mobile
 * views, together with the table number, definition type, hashes and package number. After
 * loading, WireUp attaches the matching DefDb and passes it on to each sub-view that is present.
 * The static helpers classify a DefDb by its base class into a definition type and catalog flags.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.DefLib.Core.View.Mobile;
using CyroTix.DefLib.Core.View.Search;
using CyroTix.DefLib.Core.View.Selection;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public sealed class DefView
    {
        /// <summary>
        /// Set by the constructor or by WireUp; the DefDb property is XmlIgnore, so this link is
        /// never written to XML.
        /// </summary>
        [LanronoNonSerialized]
        private DefDb _defDb;

        public DefView()
        {
            DefType = DefTypes.None;

        }

        /// <summary>
        /// DefType is derived before DefDb is stored; a null defDb matches no base class, so
        /// GetDefTypeFromDefDb throws before TableNo is read.
        /// </summary>
        public DefView(DefDb defDb)
        {
            DefType = GetDefTypeFromDefDb(defDb);
            DefDb = defDb;
            TableNo = DefDb.TableNo;
        }

        /// <summary>
        /// Tests the base classes in the listed order and returns the first match; any other DefDb,
        /// and null, raise ArgumentException.
        /// </summary>
        public static DefTypes GetDefTypeFromDefDb(DefDb defDb)
        {
            if (defDb is DefDbObjectBase)
            {
                return DefTypes.Object;
            }
            if (defDb is DefDbCatalogBase)
            {
                return DefTypes.Catalog;
            }
            if (defDb is DefDbTransBase)
            {
                return DefTypes.Trans;
            }
            if (defDb is DefDbUTransBase)
            {
                return DefTypes.UTrans;
            }
            if (defDb is DefDbOtherBase)
            {
                return DefTypes.Other;
            }
            throw new ArgumentException("Unknown DefDb");
        }

        /// <summary>
        /// Flags combine, so a catalog that is both a term and a type catalog yields TermCat |
        /// TypeCat; any DefDb that is not a catalog yields None.
        /// </summary>
        public static CatTypes GetCatTypeFromDefDb(DefDb defDb)
        {
            if ((defDb is DefDbCatalogBase))
            {
                var catalog = defDb as DefDbCatalogBase;
                var result = CatTypes.None;
                if (catalog.IsTermCat)
                {
                    result = result | CatTypes.TermCat;
                }
                if (catalog.IsTypeCat)
                {
                    result = result | CatTypes.TypeCat;
                }
                return result;
            }
            return CatTypes.None;
        }

        public MultiLangString Name { get; set; }

        [XmlIgnore]
        public DefDb DefDb
        {
            get { return _defDb; }
            set { _defDb = value; }
        }

        [XmlAttribute("Type")]
        public DefTypes DefType { get; set; }

        [XmlAttribute]
        public int TableNo { get; set; }

        public CardView CardView { get; set; }
        public OverviewView OverviewView { get; set; }
        public CadView CadView { get; set; }
        public CatalogView CatalogView { get; set; }
        public MobileView MobileView { get; set; }
        public MobileUtransTableView MobileUtransTableView { get; set; }
        public SearchView SearchView { get; set; }
        public SelectionView SelectionView { get; set; }

        public PropertyView PropertyView { get; set; }

        public ErbView ErbView { get; set; }
        public UtransTableView UtransTableView { get; set; }

        /// <summary>
        /// DefaultValue null keeps this element out of the XML while no hash is set; FraudHash
        /// below behaves the same way.
        /// </summary>
        [DefaultValue((string) null)]
        public string Hash { get; set; }

        [DefaultValue((string) null)]
        public string FraudHash { get; set; }

        [DefaultValue(0)]
        [XmlAttribute("PackageId")]
        public int PackageId { get; set; }

        /// <summary>
        /// Stores defDb first, then wires each non-null sub-view with it; only some sub-views also
        /// receive defDbs for lookups in other tables, and absent ones are skipped.
        /// </summary>
        public void WireUp(DefDb defDb, bool designerMode, Dictionary<int, DefDb> defDbs)
        {
            DefDb = defDb;
            CardView?.WireUp(defDb, designerMode);
            CatalogView?.WireUp(defDb, designerMode, defDbs);
            OverviewView?.WireUp(defDb, designerMode, defDbs);
            SelectionView?.WireUp(defDb, designerMode);
            PropertyView?.WireUp(defDb, designerMode);
            SearchView?.WireUp(defDb, designerMode, defDbs);
            CadView?.WireUp(defDb, designerMode);
            ErbView?.WireUp(defDb, designerMode);
            MobileView?.WireUp(defDb, designerMode, defDbs);
            UtransTableView?.WireUp(defDb, designerMode, defDbs);
        }

        [DefaultValue(false)]
        public bool IsVirtual { get; set; }

        
    }
}
