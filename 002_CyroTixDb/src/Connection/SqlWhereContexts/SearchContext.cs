using CyroTix.Db.Connectionlib;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Db.Connection.SqlWhereContexts
{
    /// <summary>
    /// Marked serializable because the context is handed across process boundaries with search
    /// requests, so every member type must stay serializable too.
    /// </summary>
    [Serializable]
    public class SearchContext
    {
        GlobalRights _objectSelectorGlobalRight;

        public SearchContext() { }

        /// <summary>
        /// Plain table search; every other member stays at its default and the lists remain null
        /// until a caller sets them.
        /// </summary>
        public SearchContext(int tableNo) : this()
        {
            TblNo = tableNo;
        }

        /// <summary>
        /// trans
        /// </summary>
        /// <param name="transTblNo"></param>
        /// <param name="objectTblNo"></param>
        /// <param name="parentKey"></param>
        public SearchContext(int transTblNo, int objectTblNo, Guid parentKey)
            : this()
        {
            // Transaction tree-walk: the search runs on the transaction table, restricted to
            // children of one parent record in the object table.
            TblNo = transTblNo;
            ParentTblNo = objectTblNo;
            // Single-element sequence; callers searching several parents replace it through the
            // public setter.
            ParentGuids = new[] { parentKey };
        }

        /// <summary>
        /// table for the search context
        /// </summary>
        public int TblNo { get; set; }

        /// <summary>
        /// For transaction treewalk <see cref="SearchContext(int, int, Guid)"/>
        /// </summary>
        public int? ParentTblNo { get; private set; }

        /// <summary>
        /// Cause i do not know to query u_dms_DOCUMENT_link table
        /// </summary>
        public KeyValuePair<int, string>? ParentHira { get; set; }

        public List<SimpleField> Fields { get; set; }

        public SortOrder OrderDir { get; set; }

        public Dictionary<SimpleField, int> Priorities { get; set; }

        public List<SimpleField> ListOnly { get; set; }

        public List<SimpleField> OrderFids { get; set; }

        public IEnumerable<Guid> ParentGuids { get; set; }

        public Guid? CrId { get; set; }

        /// <summary>
        /// the filter-rule to search for records 
        /// </summary>
        public SearchFilterRuleContext FilterRuleContext { get; set; }

        /// <summary>
        /// if set: typical dfst-order processes use UserId to check rights
        /// basically: select * from dfst_0002 left join u_dms_document_0_1064 where dfst_0002.RecordId=u_dms_document_0_1064.RecordId 
        /// </summary>
        public TransactionLinkContext TransactionLinkContext { get; set; }

        #region used in Search.GetObjects
        /*
         select 
		0 childs,
		DOC.RecordId,
		DOCKEY.RecordId as DOCKEY_RECID,
		DMSKEY.TableNo as DMSKEY_TABLENO,
		DMSKEY.RecordId as DMSKEY_RECORDID,
		COALESCE(TICKET.Name,SALESORDER.Name,PURCHASEORDER.Name,DOC.Name) as NAME
		from u_dms_DOCUMENT_21_1064 DOC inner join u_dms_LINK_21 DOCKEY on DOCKEY.DOCUMENT_RecordId=DOC.RecordId
		left join u_dms_DOCUMENT_link DMSLINK on DMSLINK.RecordId = DOC.RecordId
		left join u_dms_DOCUMENT_link_1064_2724 TICKETKEY ON TICKETKEY.u_dms_DOCUMENT_link_RecordId = DMSLINK.LinkId
		left join deventdocuments TICKET ON TICKET.RecordId = TICKETKEY.DeventDocument_RecordId
		left join u_dms_DOCUMENT_link_1064_672 SALESORDERKEY ON SALESORDERKEY.u_dms_DOCUMENT_link_RecordId = DMSLINK.LinkId
		left join u_dms_SALESORDER SALESORDER ON SALESORDER.RecordId = SALESORDERKEY.u_dms_SALESORDER_RecordId
		left join u_dms_DOCUMENT_link_1064_655 PURCHASEORDERKEY ON PURCHASEORDERKEY.u_dms_DOCUMENT_link_RecordId = DMSLINK.LinkId
		left join u_dms_PURCHASEORDER PURCHASEORDER ON PURCHASEORDER.RecordId = PURCHASEORDERKEY.u_dms_PURCHASEORDER_RecordId
 	WHERE
		DMSKEY.TableNo = @DMSKEY_TABLENO
		AND DMSKEY.RecordId = @DMSKEY_RECORDID
		AND DOCKEY.documentState != 'f' 
		order by SortIndex DESC is set
 
 or
 childs:
 
		Select DOC.RecordId as NodeId, COALESCE(TICKET.Name,SALESORDER.Name,PURCHASEORDER.Name,DOC.Name) as Name,COUNT(DOCKEY.LinkId) as childs
		from u_dms_DOCUMENT_21_1064 DOC inner join u_dms_LINK_21 DOCKEY on DOCKEY.DOCUMENT_RecordId=DOC.RecordId -- that are only linked documents - not conditions or other pdfstuff
		left join u_dms_DOCUMENT_link DMSLINK on DMSLINK.RecordId = DOC.RecordId
		left join u_dms_DOCUMENT_link_1064_2724 TICKETKEY ON TICKETKEY.u_dms_DOCUMENT_link_RecordId = DMSLINK.LinkId
		left join deventdocuments TICKET ON TICKET.RecordId = TICKETKEY.DeventDocument_RecordId
		left join u_dms_DOCUMENT_link_1064_672 SALESORDERKEY ON SALESORDERKEY.u_dms_DOCUMENT_link_RecordId = DMSLINK.LinkId
		left join u_dms_SALESORDER SALESORDER ON SALESORDER.RecordId = SALESORDERKEY.u_dms_SALESORDER_RecordId
		left join u_dms_DOCUMENT_link_1064_655 PURCHASEORDERKEY ON PURCHASEORDERKEY.u_dms_DOCUMENT_link_RecordId = DMSLINK.LinkId
		left join u_dms_PURCHASEORDER PURCHASEORDER ON PURCHASEORDER.RecordId = PURCHASEORDERKEY.u_dms_PURCHASEORDER_RecordId
		left join u_dms_LINK_21 DOCKEY2 on DOCKEY2.DOCUMENT_RecordId=DOC.RecordId
		group by DOC.RecordId, TICKET.Name, SALESORDER.Name, PURCHASEORDER.Name, DOC.Name
		order by COUNT(DOCKEY.LinkId) DESC -- if DocKeyCrId is set
		order by SortIndex DESC is set
 
 */
        public PersonnelFunction ObjectSelectorPersonnelFunction { get; set; }

        /// <summary>
        /// Selects whether the object selector restricts by user ids instead of, or besides, the
        /// personnel function.
        /// </summary>
        public bool ObjectSelectorUserIds { get; set; }

        public GlobalRights ObjectSelectorGlobalRight
        {
            get { return _objectSelectorGlobalRight; }
            set
            {
                _objectSelectorGlobalRight = value;
            }
        }

        public RestrictionSet RestrictionOptionsToAdd { get; set; }

        public RestrictionSet RestrictionSetWithRequestedClients { get; set; }

        #endregion

        /// <summary>
        /// Builds a search over a field's catalog table from the catalog view definition. Throws
        /// ArgumentException when the field has no catalog or the catalog table is not defined.
        /// </summary>
        public static SearchContext CatalogFilter(DefLib.Access.Db.Field field)
        {
            if (field == null || field.Catalog == null)
                throw new ArgumentException("field or field.Catalog is null");

            var def = DefLib.Access.View.DefViewWorld.CreateDefViewWorld().Tables(field.Catalog.TableNo);
            if (def == null)
                throw new ArgumentException("table: " + field.Catalog.TableNo + " not found");

            var context = new SearchContext
            {
                TblNo = field.Catalog.TableNo,
                Fields = def.CatalogView.CatalogFields.Select(cf => new SimpleField(cf.FId, cf.TableNo, cf.CatalogSourceFId)).ToList(),
                OrderFids = def.CatalogView.CatalogFields.Where(cf => cf.SortIndex > 0).OrderBy(cf => cf.SortIndex).Select(cf => new SimpleField(cf.FId, cf.TableNo, cf.CatalogSourceFId)).ToList(),
            };

            // Priorities stays null when no catalog field has a positive SearchPriority.
            foreach (var fieldInCatalog in def.CatalogView.CatalogFields)
            {
                if (fieldInCatalog.SearchPriority > 0)
                {
                    if (context.Priorities == null)
                        context.Priorities = new Dictionary<SimpleField, int>();

                    // The key is built from the catalog field, matching the entries in Fields, so
                    // every catalog field keeps its own SearchPriority.
                    // With priorities 3 and 5 on two fields, both entries are kept.
                    if (field.Table != null)
                        context.Priorities[new SimpleField(fieldInCatalog.FId, fieldInCatalog.TableNo, fieldInCatalog.CatalogSourceFId)] = fieldInCatalog.SearchPriority;
                }
            }

            return context;
        }
    }
}
