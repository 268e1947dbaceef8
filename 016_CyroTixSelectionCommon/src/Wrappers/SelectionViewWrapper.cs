/*
 * Wraps a table definition, looked up by table number, as one node of a selection tree. Its
 * children are wrappers for linked tables and wrappers for its selectable fields. Child tables and
 * fields are built on first access and cached, so a subtree is only created as far as it is
 * browsed. Each node derives a base identifier from its place in the parent chain (main table,
 * transaction, sub- or over-transaction, object table). Each field identifier combines that base
 * with an origin table and the field id. The current user's table view rights decide which linked
 * tables appear.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;

namespace CyroTix.Selection.Common.Wrappers
{
    public sealed class SelectionViewWrapper : SelectionViewWrapperBase
    {
        /// <summary>
        /// Lazily built caches: null means the value has not been computed yet.
        /// </summary>
        private UniqueLhFieldIdentifier _tableIdentifier;
        private UniqueLhFieldIdentifier _tableIdentifierBase;
        private SelectionViewWrapper[] _joinTables;
        private SelectionFieldWrapper[] _fields;
        /// <summary>
        /// Rejects table number 0 and throws if no definition exists for the number.
        /// hiraFidOfMainTable becomes FidOfCatalogField, which is copied into every identifier this
        /// node builds.
        /// </summary>
        public SelectionViewWrapper(int initTblNr, SelectionViewWrapperBase parent = null,
            string namePlural = "", int hiraFidOfMainTable = 0, bool isOtr = false)
        {
            if (initTblNr == 0)
            {
                throw new ArgumentException("initTblNr must be set");
            }
            IsOtr = isOtr;
            var tmpDefView = DefUtils.ViewWorld().Tables(initTblNr);
            if (tmpDefView == null)
            {
                throw new Exception($"{initTblNr}.defview not found");
            }
            InnerTable = tmpDefView.GetSelectionView();
            Parent = parent;
            NamePlural = namePlural;
            FidOfCatalogField = hiraFidOfMainTable;
        }

        /// <summary>
        /// Over-transaction nodes get a translated suffix in parentheses, so they can be told apart
        /// from a plain node of the same table.
        /// </summary>
        public override string Name =>
            $"{InnerTable.DefView.GetSelectionView().Name}{(IsOtr ? $" ({LangHelper.T("2978#Oberbewegung")})" : "")}";

        public int FidOfCatalogField { get; private set; }

        public override bool IsObj => InnerTable.DefView is DefViewObject;

        public override bool IsCat => InnerTable.DefView is DefViewObjCat;

        public override bool IsUtr => InnerTable.DefView is DefViewUTrans;

        public override bool IsTr => InnerTable.DefView is DefViewTrans;

        public override bool IsOtr { get; }

        public override int TblNr => InnerTable.DefView.TableNo;

        public override string Icon => InnerTable.DefView.TableNo.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Only transaction nodes expose their join tables as tree children; all other kinds report
        /// an empty array.
        /// </summary>
        public override SelectionViewWrapper[] ChildrenTables => IsTr ? JoinTables : new SelectionViewWrapper[0];

        public override SelectionViewWrapper[] JoinTables
        {
            get
            {
                // The list is built once; later calls return the same array even if rights change
                // in between.
                if (_joinTables != null)
                {
                    return _joinTables;
                }
                var tmpList = new List<SelectionViewWrapper>();
                switch (InnerTable.DefView)
                {
                    // For a catalog, each linked transaction is offered only if the user may view
                    // it and it has at least one selection field.
                    case DefViewObjCat tmpDefView:
                        foreach (var trans in tmpDefView.SelectionView.Transes)
                        {
                            var selectionView = trans.Trans.GetSelectionView();
                            if (RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, trans.Trans.TableNo) && selectionView != null
                                && selectionView.SelectionFields.Any())
                            {
                                // The transaction name is passed as the plural name. The flag is
                                // left false, so the child is a plain transaction node.
                                tmpList.Add(new SelectionViewWrapper(trans.Trans.TableNo, this, trans.Name.ToString()));
                            }
                        }
                        break;
                    case DefViewTrans tmpDefView:
                        if (IsOtr)
                        {
                            // TableIdentifier.MainTableNr forces ChildrenFields to be built first,
                            // so this branch throws if this node has no selection fields.
                            var tblNos = ParentRestriction.GetOverAllObjectsAndCatalogsDefNos(tmpDefView.TableNo, TableRights.View, TableIdentifier.MainTableNr);
                            foreach (var tblNr in tblNos)
                            {
                                // These children are created without the over-transaction flag.
                                // Their own base identifier sees Parent.IsOtr and reads three
                                // levels up the parent chain.
                                var otrWrapper = new SelectionViewWrapper(tblNr, this);
                                tmpList.Add(otrWrapper);
                            }
                        }
                        else
                        {
                            foreach (var uTranse in tmpDefView.SelectionView.UTranses)
                            {
                                // A sub-transaction is offered only when its own table and both of
                                // its linked tables are readable.
                                if (uTranse?.UTrans != null && RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, uTranse.UTrans.Child.TableNo)
                                    && RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, uTranse.UTrans.Parent.TableNo)
                                    && RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, uTranse.UTrans.TableNo))
                                {
                                    var uTransWrapper = new SelectionViewWrapper(uTranse.UTrans.TableNo, this);
                                    // ChildrenFields throws InvalidOperationException for a table
                                    // with no released selection fields. That exception leaves
                                    // this getter, and _joinTables stays null.
                                    if (uTransWrapper.ChildrenFields.Any())
                                    {
                                        try
                                        {
                                            tmpList.Add(uTransWrapper);
                                        }
                                        catch (Exception)
                                        {
                                            // ignore
                                        }
                                    }
                                }
                            }

                            //only create otrans, if not main (Hira) table nor a top-level table without parent:
                            if (Parent != null && !(Parent is SelectionOverAllObjectsWrapper))
                            {
                                // Over-transactions are looked up relative to the parent's table
                                // number, which is why a real parent is required above.
                                var world = DefUtils.ViewWorld();
                                foreach (SelectionViewTrans oTranse in tmpDefView.SelectionView
                                    .GetOTranses(world, Parent.InnerTable.DefView.TableNo))
                                {
                                    if (RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, oTranse.DefView.TableNo))
                                    {
                                        // Marked as over-transaction, which changes its Name, its
                                        // identifier layout and how its own children are built.
                                        var selectionViewWrapper = new SelectionViewWrapper(oTranse.DefView.TableNo, this, isOtr: true);
                                        if (selectionViewWrapper.ChildrenFields.Any())
                                        {
                                            try
                                            {
                                                tmpList.Add(selectionViewWrapper);
                                            }
                                            catch (Exception)
                                            {
                                                // ignore
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                // Cached even when empty; the default branch (object views, sub-transactions)
                // always yields an empty array.
                _joinTables = tmpList.ToArray();
                return _joinTables;
            }
        }

        public override SelectionFieldWrapper[] ChildrenFields
        {
            get
            {
                if (_fields != null)
                {
                    return _fields;
                }
                // Materialised once, so the emptiness check and the loop see the same set.
                var selectionFields = InnerTable.SelectionFields.ToArray();
                if (!selectionFields.Any())
                {
                    // The empty array is cached before throwing. Only the first access throws;
                    // later accesses return the empty array.
                    _fields = new SelectionFieldWrapper[0];
                    throw new InvalidOperationException(LangHelper.T(
                        "1809#Für Tabelle '{0}' sind keine Felder für die Auswahl freigegeben.", InnerTable.DefView.Name));
                }
                var tmpList = new List<SelectionFieldWrapper>();
                foreach (var @field in selectionFields)
                {
                    var fieldIdentifier = FieldIdentifier4SelectionField(@field);
                    // Fields whose origin yields no identifier are silently skipped, so the result
                    // can be shorter than the selection field list.
                    if (fieldIdentifier != default(UniqueLhFieldIdentifier))
                    {
                        tmpList.Add(new SelectionFieldWrapper(@field, fieldIdentifier)
                        {
                            Parent = this
                        });
                    }
                }
                _fields = tmpList.ToArray();
                return _fields;
            }
        }

        /// <summary>
        /// Builds a field's identifier from TableIdentifierBase, replacing the fifth slot with an
        /// origin table number and the last slot with the field id.
        /// </summary>
        private UniqueLhFieldIdentifier FieldIdentifier4SelectionField(SelectionField field)
        {
            var tblNrUtransOrigin = 0;
            // The origin table only matters for sub-transactions reached without a catalog field;
            // fields whose origin is neither Child, Link nor Parent get no identifier and are
            // dropped by ChildrenFields.
            if (IsUtr && FidOfCatalogField == 0)
            {
                switch (field.DbField.Origin)
                {
                    case UTransFieldOrigin.Child:
                    case UTransFieldOrigin.Link:
                        // Child and Link fields are tagged with the sub-transaction's parent
                        // table, while Parent fields keep 0, so two fields with the same FId from
                        // different origins get different identifiers.
                        tblNrUtransOrigin = ((DefViewUTrans)InnerTable.DefView).Parent.TableNo;
                        break;
                    case UTransFieldOrigin.Parent:
                        tblNrUtransOrigin = 0;
                        break;
                    default:
                        //ignore other origins...
                        return null;
                }
            }
            else if (Parent != null && Parent.IsOtr)
            {
                // Under an over-transaction the origin is this node's own table. For example, a
                // child wrapper of table 400 stores 400.
                tblNrUtransOrigin = InnerTable.DefView.TableNo;
            }
            // The fifth slot carries tblNrUtransOrigin, not the base's object table number. This
            // is the only place the two differ.
            return new UniqueLhFieldIdentifier(
                TableIdentifierBase.MainTableNr,
                TableIdentifierBase.FidOfCatalogField,
                TableIdentifierBase.TransTableNr,
                TableIdentifierBase.UTransOTransTableNr,
                tblNrUtransOrigin,
                field.FId,
                null);
        }

        public override UniqueLhFieldIdentifier TableIdentifier
        {
            get
            {
                if (_tableIdentifier == null)
                {
                    // Reading ChildrenFields here means a table without selection fields throws
                    // before any identifier exists.
                    var fkennField = ChildrenFields.FirstOrDefault(@field => @field.SelectionField.FId == FkennInternalId);
                    if (fkennField == null)
                    {
                        // If the key field is not selectable, the identifier is built directly
                        // from the base with the key field id. This keeps the base's object table
                        // number in the fifth slot.
                        _tableIdentifier = new UniqueLhFieldIdentifier(
                            TableIdentifierBase.MainTableNr,
                            TableIdentifierBase.FidOfCatalogField,
                            TableIdentifierBase.TransTableNr,
                            TableIdentifierBase.UTransOTransTableNr,
                            TableIdentifierBase.UTransOTransObjectTableNr,
                            FkennInternalId,
                            null);
                    }
                    else
                    {
                        // If the key field is selectable, the table identifier equals that field's
                        // identifier, so both compare the same.
                        _tableIdentifier = FieldIdentifier4SelectionField(fkennField.SelectionField);
                    }
                }
                return _tableIdentifier;
            }
        }

        public int FkennInternalId
        {
            get
            {
                // Catalogs and transactions use their own database's catalog key field;
                // sub-transactions use the key of their child table.
                if (InnerTable.DefView is DefViewObjCat || InnerTable.DefView is DefViewTrans)
                {
                    return InnerTable.DefView.DefDb.CatalogPkField.FId;
                }
                if (InnerTable.DefView is DefViewUTrans)
                {
                    return ((DefViewUTrans)InnerTable.DefView).Child.DefDb.CatalogPkField.FId;
                }
                // Any other view kind has no key here, so TableIdentifier throws for such nodes.
                throw new InvalidOperationException($"No PrimaryKeyField defined for Table: {InnerTable.DefView.TableNo}");
            }
        }

        private UniqueLhFieldIdentifier TableIdentifierBase
        {
            get
            {
                if (_tableIdentifierBase == null)
                {
                    // With no parent, only the own table number and catalog field are set and all
                    // deeper tiers stay 0.
                    var mainTableNr = TblNr;
                    var fidOfCatalogField = FidOfCatalogField;
                    var transTableNr = 0;
                    var uTransOTransTableNr = 0;
                    var uTransOTransObjectTableNr = 0;
                    if (Parent != null) //hack: nur der Kindknoten eines Transes braucht den Parent des Transes
                    {
                        if (Parent.IsOtr)
                        {
                            // Example chain 100 -> 200 -> over-transaction 300 -> this 400 gives
                            // main 100, trans 200, tier 300, object 400. This requires three
                            // ancestors, otherwise Parent.Parent.Parent is null and this getter
                            // throws.
                            mainTableNr = Parent.Parent.Parent.TblNr;
                            transTableNr = Parent.Parent.TblNr;
                            uTransOTransTableNr = Parent.TblNr;
                            uTransOTransObjectTableNr = TblNr;
                        }
                        else if (IsUtr || IsOtr)
                        {
                            // Sub- or over-transaction 300 under transaction 200 under 100 gives
                            // main 100, trans 200, tier 300.
                            mainTableNr = Parent.Parent.TblNr;
                            transTableNr = Parent.TblNr;
                            uTransOTransTableNr = TblNr;
                        }
                        else if (IsTr)
                        {
                            // Transaction 200 under catalog 100 gives main 100, trans 200. A node
                            // of another kind keeps its own number as main table.
                            mainTableNr = Parent.TblNr;
                            transTableNr = TblNr;
                        }
                    }
                    // The field id slot is 0 because this is a table-level prefix that callers
                    // extend with a real field id.
                    _tableIdentifierBase = new UniqueLhFieldIdentifier(
                        mainTableNr,
                        fidOfCatalogField,
                        transTableNr,
                        uTransOTransTableNr,
                        uTransOTransObjectTableNr,
                        0,
                        null);
                }
                return _tableIdentifierBase;
            }
        }
    }
}
