/*
 * Fires the mobile client's script rules for menus, custom buttons, actions, navigation, overview,
 * selection, field and document events. Each public method builds a new DictionaryAppContext and
 * stores the page and any caller-owned lists under RuleArgNames keys. Script APIs such as
 * MobileCustomButtonsApi and OverviewPageApi find those entries and fill them in place. The rule
 * id and flat name/value arguments then go to AppRuntimeFactory through one of the private helpers
 * below. Those helpers wrap the runtime call in an unstarted task for MainThreadInvoker.Run, and
 * all except FieldChanging's block with Wait. Most methods catch and log exceptions; the field
 * methods let them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalroNor;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Overview;
using CyroTix.Mobile.UI.Pages.Selection;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Util.Performance;
using Xamarin.Forms;

namespace CyroTix.Mobile.Scripting {
    public class MobileRules {
        /// <summary>
        /// Runs the general custom-menu rule first, then the page-specific one. overwritePageName,
        /// when given, replaces the page's own name in that rule's id. Returns false if either rule
        /// throws, and in that case the second rule may not have run.
        /// </summary>
        public static bool CustomMenu(NavPage navpage, string overwritePageName = null, int? objTableNo = null,
            int? transTblNo = null,
            bool isUTrans = false) {
            try {
                var env = new DictionaryAppContext();
                env.Add(navpage, RuleArgNames.CurrentMobilePage);
                // The page's ExtendedRuleContext receives the context after the page entry is
                // stored and before any rule runs.
                navpage.ExtendedRuleContext(env);

                ExecuteBaseOrSubRule(MobileRuleNames.GeneralCustomMenu, env);
                // Only this page-specific rule receives the table numbers and isUTrans. The
                // general rule above runs without them.
                Execute(objTableNo, transTblNo, string.Format(MobileRuleNames.CustomMenu, overwritePageName ?? navpage.PageName), env, isUTrans);
            } catch (Exception e) {
                LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.OverviewOpening);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The caller's list goes into the context by reference, so buttons that scripts add
        /// through AddButton end up in it. AddButton re-sorts by Index after each add, which merges
        /// buttons from the general and page-specific rules into one order. On an exception this
        /// returns false, and the buttons added so far stay in the list.
        /// </summary>
        public static bool CustomButtons(NavPage page, List<CustomButtonModel> customButtonList,
            string overwritePageName = null, int? objTableNo = null, int? transTblNo = null, bool isUTrans = false) {
            try {
                var env = new DictionaryAppContext();
                env.Add(customButtonList, RuleArgNames.MobileCustomButtonList);
                env.Add(page, RuleArgNames.CurrentMobilePage);
                // A fresh ParameterContext under RuleParameters is given only to custom-button
                // rules in this class.
                var parameters = new ParameterContext();
                env.Add(parameters, RuleArgNames.RuleParameters);

                page.ExtendedRuleContext(env);

                ExecuteBaseOrSubRule(MobileRuleNames.GeneralCustomButton, env);
                Execute(objTableNo, transTblNo, string.Format(MobileRuleNames.CustomButton, overwritePageName ?? page.PageName), env, isUTrans);
            } catch (Exception e) {
                LogWrapper.LogException(e, "unable to execute: " + MobileRuleNames.CustomButton + " rule");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the rule named actionRule with the given page in context. A failure is logged and
        /// shown to the user as an alert on currentPage; it is neither returned nor rethrown.
        /// </summary>
        public static void Action(NavPage currentPage, string actionRule,
            KeyValuePair<string, object>[] arguments = null) {
            try {
                var env = new DictionaryAppContext();
                env.Add(currentPage, RuleArgNames.CurrentMobilePage);
                currentPage.ExtendedRuleContext(env);

                object[] args = null;
                if (arguments != null) {
                    // Flattens the pairs into alternating name and value slots, the same shape the
                    // field methods pass inline. For example, [("x", 1), ("y", "a")] becomes ["x",
                    // 1, "y", "a"]. Null arguments leave args null.
                    args = new object[arguments.Length * 2];
                    for (var i = 0; i < arguments.Length; i++) {
                        args[i * 2] = arguments[i].Key;
                        args[i * 2 + 1] = arguments[i].Value;
                    }
                }

                Execute(actionRule, env, args);
            } catch (Exception e) {
                LogWrapper.LogException(e, "unable to trigger: " + actionRule);
                currentPage.ShowAlert("unable to invoke trigger: " + actionRule + " due to: " + e.Message);
            }
        }

        /// <summary>
        /// Fires the start rule with an empty context that holds no page and no record.
        /// </summary>
        public static bool Started() {
            try {
                var env = new DictionaryAppContext();

                Execute(null, null, MobileRuleNames.NavigationStarted, env, false);
            } catch (Exception e) {
                LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.NavigationStarted);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives the home-page rule only the current page. Returns false when the rule throws.
        /// </summary>
        public static bool HomePage(Page currentPage) {
            try {
                var env = new DictionaryAppContext();
                env.Add(currentPage, RuleArgNames.CurrentMobilePage);
                Execute(null, null, MobileRuleNames.NavigationHomePage, env, false);
            } catch (Exception e) {
                LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.NavigationHomePage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The caller's tab list is passed under MobileOverviewPageGroups so AddGroup and AddIcon
        /// can append to it. An exception is only logged, and any tabs already added stay in the
        /// list. DebugWatch times the whole call, including the blocking wait.
        /// </summary>
        public static void OverviewOpening(Page overviewPage, List<TabViewModel> tabs) {
            using (new DebugWatch("rule: " + MobileRuleNames.OverviewOpening)) {
                try {
                    var env = new DictionaryAppContext();
                    env.Add(tabs, RuleArgNames.MobileOverviewPageGroups);
                    env.Add(overviewPage, RuleArgNames.CurrentMobilePage);

                    Execute(null, null, MobileRuleNames.OverviewOpening, env, false);
                } catch (Exception e) {
                    LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.OverviewOpening);
                }
            }
        }

        /// <summary>
        /// Receives the same kind of tab list as OverviewOpening, so scripts can still change the
        /// groups at this point.
        /// </summary>
        public static void OverviewOpened(Page overviewPage, List<TabViewModel> tabs) {
            using (new DebugWatch("rule: " + MobileRuleNames.OverviewOpened)) {
                try {
                    var env = new DictionaryAppContext();
                    env.Add(tabs, RuleArgNames.MobileOverviewPageGroups);
                    env.Add(overviewPage, RuleArgNames.CurrentMobilePage);

                    Execute(null, null, MobileRuleNames.OverviewOpened, env, false);
                } catch (Exception e) {
                    LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.OverviewOpened);
                }
            }
        }

        /// <summary>
        /// Only the page is stored, not a tab list, so AddGroup and AddIcon log and return false
        /// inside this rule.
        /// </summary>
        public static void CompactOverviewOpening(Page overviewPage) {
            using (new DebugWatch("rule: " + MobileRuleNames.CompactOverviewOpening)) {
                try {
                    var env = new DictionaryAppContext();
                    env.Add(overviewPage, RuleArgNames.CurrentMobilePage);

                    Execute(null, null, MobileRuleNames.CompactOverviewOpening, env, false);
                } catch (Exception e) {
                    LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.CompactOverviewOpening);
                }
            }
        }

        public static void CompactOverviewOpened(Page overviewPage) {
            using (new DebugWatch("rule: " + MobileRuleNames.CompactOverviewOpened)) {
                try {
                    var env = new DictionaryAppContext();
                    env.Add(overviewPage, RuleArgNames.CurrentMobilePage);

                    Execute(null, null, MobileRuleNames.CompactOverviewOpened, env, false);
                } catch (Exception e) {
                    LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.CompactOverviewOpened);
                }
            }
        }

        /// <summary>
        /// Like OverviewOpening, but fires the selection rule on an OverviewPage with its tab list.
        /// </summary>
        public static void SelectionOpening(OverviewPage overviewPage, List<TabViewModel> tabs) {
            using (new DebugWatch("rule: " + MobileRuleNames.SelectionOpening)) {
                try {
                    var env = new DictionaryAppContext();
                    env.Add(tabs, RuleArgNames.MobileOverviewPageGroups);
                    env.Add(overviewPage, RuleArgNames.CurrentMobilePage);

                    Execute(null, null, MobileRuleNames.SelectionOpening, env, false);
                } catch (Exception e) {
                    LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.SelectionOpening);
                }
            }
        }

        public static void SelectionOpened(SelectionView selectionPage) {
            using (new DebugWatch("rule: " + MobileRuleNames.SelectionOpened)) {
                try {
                    var env = new DictionaryAppContext();
                    env.Add(selectionPage, RuleArgNames.CurrentMobilePage);

                    Execute(null, null, MobileRuleNames.SelectionOpened, env, false);
                } catch (Exception e) {
                    LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.SelectionOpened);
                }
            }
        }

        /// <summary>
        /// Awaits the stop-execution result of the field-changing rule, with continueOnFalse set to
        /// false, and returns it as a bool. The arguments are defno (table number), fid (field id)
        /// and search (the new value). The context comes from GetEnv, which uses the top page.
        /// There is no try/catch, so exceptions reach the caller through the returned task.
        /// </summary>
        public static async Task<bool> FieldChanging(IRecord record, int? objTblNo, int? transTblNo, Field field, object newValue) {
            var env = GetEnv(record.Key.DefDbTableNo, record);
            return await ExecuteWithStopWithValue(objTblNo, transTblNo, MobileRuleNames.FieldChanging, env, false, false,
                "defno", record.Key.DefDbTableNo, "fid", field.FId, "search", newValue);
        }

        /// <summary>
        /// The hidden-field list, disabled-field list and change range are passed by reference so
        /// the rule can edit them. The call blocks until the rule finishes.
        /// </summary>
        public static void FieldChanged(IRecord record, int? objTblNo, int? transTblNo, Field field, object newValue,
            List<int> hiddenFields,
            List<int> disabledFields, IChangeRange cr) {
            var env = CreateEnvironmentWithParameters(record, hiddenFields, disabledFields, cr);
            Execute(objTblNo, transTblNo, MobileRuleNames.FieldChanged, env, false, "defno", record.Key.DefDbTableNo, "fid", field.FId, "search", newValue);
        }

        /// <summary>
        /// Adds the hidden-field list, disabled-field list and change range on top of GetEnv's
        /// page, table number and record. The two field-state methods share this.
        /// </summary>
        private static DictionaryAppContext CreateEnvironmentWithParameters(IRecord record, List<int> hiddenFields, List<int> disabledFields, IChangeRange cr, Page currentPage = null) {
            var env = GetEnv(record.Key.DefDbTableNo, record, currentPage);
            env.Add(hiddenFields, RuleArgNames.Hiddenfieldlist);
            env.Add(disabledFields, RuleArgNames.DisabledFieldList);
            env.Add(cr, RuleArgNames.ChangeRange);
            return env;
        }

        public static void FieldStates(IRecord record, int? objTblNo, int? transTblNo, List<int> hiddenFields,
            List<int> disabledFields, IChangeRange cr, List<int> changedFields = null, Page currentPage = null) {
            
            // A null changedFields becomes an empty list, so the rule always receives a list under
            // fidlist.
            changedFields = changedFields ?? new List<int>();
            var env = CreateEnvironmentWithParameters(record, hiddenFields, disabledFields, cr, currentPage);
            Execute(objTblNo, transTblNo, MobileRuleNames.FieldStates, env, false,
                "defno", record.Key.DefDbTableNo, "fidlist", changedFields,
                "rangeruleid", "");
        }

        /// <summary>
        /// When no page is passed, uses the last page of the main page's navigation stack, or else
        /// the last page of the modal stack. If both stacks are empty, the page entry is stored as
        /// null. The record's table number is also stored under DefDbNo.
        /// </summary>
        private static DictionaryAppContext GetEnv(int tableNo, IRecord record, Page currentPage = null) {
            var env = new DictionaryAppContext();
            if (currentPage == null) {
                if (Application.Current.MainPage.Navigation.NavigationStack.Count > 0) {
                    currentPage = Application.Current.MainPage.Navigation.NavigationStack.Last();
                }
                else if (Application.Current.NavigationProxy.ModalStack.Count > 0) {
                    currentPage = Application.Current.NavigationProxy.ModalStack.Last();
                }
            }
            
            env.Add(currentPage, RuleArgNames.CurrentMobilePage);
            env.Add(tableNo, RuleArgNames.DefDbNo);
            env.Add(record, RuleArgNames.CurrentRecord);
            return env;
        }

        /// <summary>
        /// Gives the document-view rule only the page. Errors are logged and swallowed, the same as
        /// DmsOpened below.
        /// </summary>
        public static void DmsOpening(DocumentsView documentsPage) {
            using (new DebugWatch("rule: " + MobileRuleNames.DmsOpening)) {
                try {
                    var env = new DictionaryAppContext();
                    env.Add(documentsPage, RuleArgNames.CurrentMobilePage);

                    Execute(null, null, MobileRuleNames.DmsOpening, env, false);
                } catch (Exception e) {
                    LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.DmsOpening);
                }
            }
        }

        public static void DmsOpened(DocumentsView documentsPage) {
            using (new DebugWatch("rule: " + MobileRuleNames.DmsOpened)) {
                try {
                    var env = new DictionaryAppContext();
                    env.Add(documentsPage, RuleArgNames.CurrentMobilePage);

                    Execute(null, null, MobileRuleNames.DmsOpened, env, false);
                } catch (Exception e) {
                    LogWrapper.LogException(e, "unable to trigger: " + MobileRuleNames.DmsOpened);
                }
            }
        }

        /// <summary>
        /// Runs id through the runtime's ExecuteBaseOrSubRule without table numbers; its body
        /// matches ExecuteBaseOrSubRule below. Only Action uses this overload.
        /// </summary>
        private static void Execute(string id, IAppContext context, params object[] arguments) {
            // The task is created unstarted and handed to MainThreadInvoker.Run. If the task that
            // Run returns faults, Wait throws an AggregateException, which the callers' catch
            // blocks log.
            MainThreadInvoker.Run(new Task<object>(() => AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(id, context, arguments))).Wait();
        }

        private static void Execute(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, params object[] arguments) {
            // arguments ?? new object[0] turns an explicit null into an empty array before it
            // reaches the runtime.
            MainThreadInvoker.Run(new Task<object>(() => AppRuntimeFactory.Instance().Execute(objTblNo, transTblNo, id, context, isUTrans, arguments ?? new object[0]))).Wait();
        }

        /// <summary>
        /// Awaits instead of calling Wait, so FieldChanging does not block. The runtime's object
        /// result is unboxed to bool.
        /// </summary>
        private static async Task<bool> ExecuteWithStopWithValue(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, bool continueOnFalse, params object[] arguments) {
            return (bool)await MainThreadInvoker.Run(new Task<object>(() =>
                AppRuntimeFactory.Instance().ExecuteWithStop(objTblNo, transTblNo, id, context, isUTrans, continueOnFalse, arguments)));
        }

        private static void ExecuteWithStop(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, bool continueOnFalse, params object[] arguments) {
            ExecuteWithStopWithValue(objTblNo, transTblNo, id, context, isUTrans, continueOnFalse, arguments).Wait();
        }

        private static void ExecuteWithStop(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, params object[] arguments) {
            ExecuteWithStopWithValue(objTblNo, transTblNo, id, context, isUTrans, isUTrans, arguments).Wait();
        }

        /// <summary>
        /// Runs the general menu and button rules, which take no table numbers or UTrans flag.
        /// </summary>
        private static void ExecuteBaseOrSubRule(string id, IAppContext context, params object[] arguments) {
            MainThreadInvoker.Run(new Task<object>(() => AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(id, context, arguments)))
                             .Wait();
        }
    }
}
