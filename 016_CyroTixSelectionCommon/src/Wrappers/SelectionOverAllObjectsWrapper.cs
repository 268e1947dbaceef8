/*
 * A selection view whose join tables are the transaction tables of every loaded object and
 * catalog, each listed once.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;

namespace CyroTix.Selection.Common.Wrappers
{
    public class SelectionOverAllObjectsWrapper : SelectionViewWrapperBase
    {
        private SelectionViewWrapper[] _joinTables;

        /// <summary>
        /// The caption comes from LangHelper.T, which is given a keyed text.
        /// </summary>
        public override string Name => LangHelper.T("5404#Alle Objekte und Kataloge");

        public override string Icon => "selectionOverAllObjects";

        public override SelectionViewWrapper[] JoinTables
        {
            get
            {
                if (_joinTables != null)
                {
                    // Built on first access and cached afterwards.
                    return _joinTables;
                }
                var list = new List<SelectionViewWrapper>();
                foreach (var onrefView in DefUtils.ViewWorld().LoadedObjectsAndCatalogs)
                {
                    foreach (var trans in onrefView.Value.SelectionView.Transes)
                    {
                        // A table reached from several objects or catalogs is added only the first
                        // time, by table number.
                        if (list.Exists(item => item.InnerTable.DefView.TableNo == trans.Trans.TableNo) == false)
                        {
                            var selView = trans.Trans.GetSelectionView();
                            var rrs = RightsSettings.GetRightSettings();
                            // A table is listed only if the user has view rights on it and it has
                            // a selection view with at least one selection field.
                            if (rrs.CheckTableRight(CyroTix.Toolkit.Session.TableRights.View, trans.Trans.TableNo) && selView != null && selView.SelectionFields.Any())
                            {
                                list.Add(new SelectionViewWrapper(trans.Trans.TableNo, this, trans.Name.ToString(), 0));
                            }
                        }
                    }
                }

                // A boolean option chooses whether tables are sorted by plural name or by table
                // number.
                _joinTables = SvoAccessManager.Instance()[0].BoolEntry("Selection.Options.OverAllTransSortmode") ? list.OrderBy(t => t.NamePlural).ToArray() : list.OrderBy(t => t.TblNr).ToArray();
                return _joinTables;
            }
        }

        public override int TblNr => 999999;
    }
}
