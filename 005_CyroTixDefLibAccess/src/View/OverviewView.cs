/*
 * Builds the overview columns of a DefView and decides whether the overview shows a tree. Each
 * column definition is resolved to a database field, and definitions whose field is not found are
 * dropped. Name and ShowTree are computed on first read and cached.
 */
using System.Collections.Generic;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    using Core.View;
    using OverviewView_Base = Core.View.OverviewView;

    public class OverviewView
    {
        public OverviewView(DefView defView)
        {
            DefView = defView;
            OverviewViewBase = defView.DefViewBase.OverviewView;
            OverviewFields = new List<OverviewField>();
            if (null == OverviewViewBase.OverviewFields) return;
            foreach (var overviewField in OverviewViewBase.OverviewFields)
            {
                // Another table is used only when its number differs from the view's and
                // DbWorld.Tables holds it; otherwise the view's own DefDb is searched.
                var dbDb = overviewField.TableNo != defView.TableNo && defView.ViewWorld.DbWorld.Tables.ContainsKey(overviewField.TableNo) ? defView.ViewWorld.DbWorld.Tables[overviewField.TableNo] : defView.DefDb;
                var dbField = dbDb.FieldsFId(overviewField.FId);
                if (null == dbField) continue;
                OverviewFields.Add(new OverviewField(overviewField, dbField));
            }
        }

        public DefView DefView { private get; set; }

        private OverviewView_Base OverviewViewBase { get; }

        #region fields

        private MultiLangString _name;
        private bool? _showTree;

        #endregion

        public MultiLangString Name => _name ?? (_name = OverviewViewBase.Name != null ? new MultiLangString(OverviewViewBase.Name) : DefView.Name);

        public List<OverviewField> OverviewFields { get; }

        public bool ShowTree
        {
            get
            {
                if (_showTree.HasValue) return _showTree.Value;

                // ReSharper disable once ComplexConditionExpression
                if (!string.IsNullOrEmpty(OverviewViewBase.ShowTree) && bool.TryParse(OverviewViewBase.ShowTree, out var showTree))
                {
                    _showTree = showTree;
                    return showTree;
                }

                // Without an explicit setting: a DefDb that is not a DefDbObjCat gives false, one
                // that is also a DefDbObject gives true, and any other gives true only when it has
                // at least one trans.
                var dbDb = DefView.DefDb as Db.Impl.DefDbObjCat;
                if (null == dbDb)
                {

                    _showTree = false;
                    return false;
                }

                if (DefView.DefDb is Db.Impl.DefDbObject)
                {
                    _showTree = true;
                    return true;
                }

                _showTree = dbDb.Transes != null && dbDb.Transes.Count > 0;
                return _showTree.Value;
            }
        }
    }
}
