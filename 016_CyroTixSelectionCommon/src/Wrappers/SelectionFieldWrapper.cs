/*
 * Wraps one selection field for display, deriving its captions from the field name and its owning
 * view. When the field links to another table the user may view, it also exposes that table's
 * fields as children. ChildrenFieldsTableNo picks the linked table, either from the field's
 * catalog or, under a transaction view, from its field id, and caches the answer. HasChildren,
 * Icon, ChildrenFieldsJoinFid and ChildrenFields all build on that value. The child lookup reads
 * Parent, which is a settable property and not a constructor argument.
 */
using System;
using System.Globalization;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Spring;
using CyroTix.Server.Configuration.Lib.Entity.ConfigClasses;
using CyroTix.Toolkit.Session;

namespace CyroTix.Selection.Common.Wrappers
{
    public class SelectionFieldWrapper : ISelectionFieldWrapper, ICritsEditorItemBase, ISelectionWrapperChildrenContainer
    {
        private SelectionFieldWrapper[] _fields;
        private int _childrenFieldsTableNo;
        private FKenns _childrenFieldsJoinFid;

        public SelectionFieldWrapper(SelectionField field, UniqueLhFieldIdentifier fieldIdentifier)
        {
            // A fresh Guid per instance, so two wrappers built for the same field still have
            // distinct keys.
            Key = Guid.NewGuid();
            SelectionField = field;

            FieldIdentifier = fieldIdentifier;
            // TrimEnd strips every trailing colon, so both "Name:" and "Name::" become "Name".
            ColCaption = SelectionField.Name.ToString();
            if (ColCaption.EndsWith(":"))
            {
                ColCaption = ColCaption.TrimEnd(':');
            }
            // TableName is already readable here because it only uses SelectionField; for table
            // "Orders" and caption "Name" this gives "Orders: Name".
            LongColCaption = TableName + ": " + ColCaption;
        }

        /// <summary>
        /// ColCaption (from SelectionField.Name with TrimEnd(':'))
        /// </summary>
        public string ColCaption { get; set; }
        /// <summary>
        /// with Table:
        /// </summary>
        public string LongColCaption { get; set; }

        public Guid Key { get; private set; }
        public SelectionField SelectionField { get; }
        public UniqueLhFieldIdentifier FieldIdentifier { get; set; }

        public string TableName
        {
            // Tries four view kinds in turn and returns the name of the first match's
            // SelectionView; any other kind falls back to the DefView's own name.
            get
            {
                var odv = SelectionField.DefView as DefViewObjCat;
                if (odv != null)
                {
                    return odv.SelectionView.Name.ToString();
                }
                var dv = SelectionField.DefView as DefViewTrans;
                if (dv != null)
                {
                    return dv.SelectionView.Name.ToString();
                }
                var udv = SelectionField.DefView as DefViewUTrans;
                if (udv != null)
                {
                    return udv.SelectionView.Name.ToString();
                }
                var od = SelectionField.DefView as DefViewOther;
                return od != null ? od.SelectionView.Name.ToString() : SelectionField.DefView.Name.ToString();
            }
        }

        public SelectionViewWrapper[] ChildrenTables => new SelectionViewWrapper[0];

        public SelectionFieldWrapper[] ChildrenFields
        {
            get
            {
                // The result is built once and cached, including the empty array for fields
                // without a linked table.
                if (_fields != null)
                {
                    return _fields;
                }
                if (ChildrenFieldsTableNo > 0)
                {
                    // Loads the linked table's fields through a view wrapper that shares this
                    // field's parent.
                    var view = new SelectionViewWrapper(ChildrenFieldsTableNo, Parent, "", 0);
                    SelectionFieldWrapper[] selectionFieldWr;

                    try
                    {
                        // Leaves out the child field whose FId equals the join field id, so the
                        // linking column is not listed again; any exception while loading yields
                        // no children.
                        selectionFieldWr = view.ChildrenFields.Where(f => f.SelectionField.FId != (int)ChildrenFieldsJoinFid).ToArray();
                    }
                    catch (Exception)
                    {
                        selectionFieldWr = new SelectionFieldWrapper[0];
                    }

                    // A new parent view over the same table as the current parent, with this
                    // field's FId as the last argument, shared by all the child wrappers.
                    var parent = new SelectionViewWrapper(Parent.InnerTable.DefView.TableNo,
                        Parent.Parent, Parent.NamePlural, SelectionField.FId);
                    // Each child identifier copies this field's table and field numbers and
                    // appends the child's own FId, so children of different link fields stay
                    // distinct.
                    _fields = selectionFieldWr.Select((f) => new SelectionFieldWrapper(f.SelectionField,
                            new UniqueLhFieldIdentifier(FieldIdentifier.MainTableNr, FieldIdentifier.Fid,
                                FieldIdentifier.TransTableNr, FieldIdentifier.UTransOTransTableNr,
                                FieldIdentifier.UTransOTransObjectTableNr, f.SelectionField.FId))
                            { Parent = parent }
                        ).ToArray();
                    return _fields;
                }
                return _fields ?? (_fields = new SelectionFieldWrapper[0]);
            }
        }

        public SelectionViewWrapperBase Parent { get; set; }

        public bool HasChildren => ChildrenFieldsTableNo > 0;

        private FKenns ChildrenFieldsJoinFid
        {
            get
            {
                // Computed lazily; transaction child tables get the fixed value (FKenns)999, and
                // every other child table gets ObjCatId.
                if (_childrenFieldsJoinFid == 0 && ChildrenFieldsTableNo > 0)
                {
                    if (Parent.InnerTable.DefView.ViewWorld.Tables(ChildrenFieldsTableNo) is DefViewTrans)
                    {
                        _childrenFieldsJoinFid = (FKenns)999;
                    }
                    else
                    {
                        _childrenFieldsJoinFid = FKenns.ObjCatId;
                    }
                }
                return _childrenFieldsJoinFid;
            }
        }

        private int ChildrenFieldsTableNo
        {
            get
            {
                if (_childrenFieldsTableNo == 0)
                {
                    // Marks the value as computed before any check runs, so -1 means "no linked
                    // table" and the lookup is not repeated. The first read also fixes -1 if
                    // Parent is still null at that moment.
                    _childrenFieldsTableNo = -1;
                    // Children are only looked for when the parent view is not itself reached
                    // through a catalog field.
                    if (Parent != null && Parent.TableIdentifier.FidOfCatalogField == 0)
                    {
                        var dbc = SelectionField.DbField.Catalog;
                        if (dbc != (DefDb)null)
                        {
                            // A catalog-backed field yields its catalog table, but only if the
                            // user has view rights on it.
                            if (RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, ((DefDb)dbc).TableNo))
                            {
                                _childrenFieldsTableNo = ((DefDb)dbc).TableNo;
                            }
                        }
                        else if (Parent.TableIdentifier.TransTableNr > 0 && Parent.TableIdentifier.UTransOTransTableNr == 0)
                        {
                            // Without a catalog, a plain transaction view derives the linked table
                            // from the field id. For example, an FId of TransLinkOffset + 5 gives
                            // table 5, which is used only if it is a transaction view the user may
                            // see.
                            var trn = SelectionField.DbField.FId - (int)FKenns.TransLinkOffset;
                            if (trn > 0 && Parent.InnerTable.DefView.ViewWorld.Tables(trn) is DefViewTrans)
                            {
                                if (RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, trn))
                                {
                                    _childrenFieldsTableNo = trn;
                                }
                            }
                        }
                    }
                }
                return _childrenFieldsTableNo;
            }
        }

        #region ISelectionFieldWrapper

        public string Name => ColCaption;

        public string Icon
        {
            get
            {
                // The linked table's number in invariant culture serves as the icon key; fields
                // without children get null.
                if (ChildrenFieldsTableNo > 0)
                {
                    return ChildrenFieldsTableNo.ToString(CultureInfo.InvariantCulture);
                }
                return null;
            }
        }

        #endregion
    }
}
