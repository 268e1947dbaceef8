/*
 * Lets rules act on the card page currently shown. Fields are hidden or disabled by adding their
 * ids to lists that the app context supplies, a table selector field gets its items, and the
 * page's changed flag can be read or set. Each method first finds its target in the context and
 * returns false when the running rule does not supply that entry. The hide, disable and fill
 * methods also log an info message in that case.
 */
using CyroTix.Mobile.UI.Controls.TableSelector;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Api;
using ZalroNor.Context;

using CyroTix.Process.Lib.Util;
using CyroTix.Toolkit.Consts;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Mobile.Scripting
{
    public class CardPageApi : ICardPageApiScripting
    {
        public bool HideField(IAppContext env, int fId)
        {
            // The list is only present for rules that collect hidden fields, so null means this
            // block was used in an unsuitable rule. Adding the same id twice leaves two entries.
            var inv = env.Find<List<int>>(RuleArgNames.Hiddenfieldlist);
            if (inv == null)
            {
                DebugLog.Log(env, CyroTix.Framework.Logging.LogCategories.Info, "HideField", LangHelper.T("3574#Dieser Baustein wird in einer Regel benutzt, die nicht dazu geeignet ist, ihn zu verwenden."));
                return false;
            }

            inv.Add(fId);
            return true;
        }

        public bool DisableField(IAppContext env, int fId)
        {
            // Same pattern as HideField, against the list of disabled fields.
            var inv = env.Find<List<int>>(RuleArgNames.DisabledFieldList);
            if (inv == null)
            {
                DebugLog.Log(env, CyroTix.Framework.Logging.LogCategories.Info, "DisableField", LangHelper.T("3574#Dieser Baustein wird in einer Regel benutzt, die nicht dazu geeignet ist, ihn zu verwenden."));
                return false;
            }

            inv.Add(fId);
            return true;
        }

        public bool FillCardTableSelector(IAppContext env, int fId, IList<int> intArray)
        {
            // A null list is rejected before any lookup and without a log entry.
            if (intArray == null)
            {
                return false;
            }
            var cardPage = env.Find(RuleArgNames.CurrentMobilePage) as ICardPage;
            if (cardPage != null)
            {
                // A field missing from the view and a field whose control cannot take table items
                // both end here.
                var ctrl = cardPage.InnerView.GetControl(fId) as ISetTableItems;
                if (ctrl == null)
                {
                    DebugLog.Log(env, CyroTix.Framework.Logging.LogCategories.Info, "FillTableSelector", LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}", fId.ToString(), cardPage.TableNo));
                    return false;
                }

                // Copies the items into a new list, which replaces whatever the control held
                // before.
                ctrl.TableItems = intArray != null ? intArray.ToList() : null;
                return true;

            }
            DebugLog.Log(env, CyroTix.Framework.Logging.LogCategories.Info, "FillTableSelector", LangHelper.T("3574#Dieser Baustein wird in einer Regel benutzt, die nicht dazu geeignet ist, ihn zu verwenden."));
            return false;
        }

        public bool IsCardContentChanged(IAppContext env)
        {
            var cardPage = env.Find(RuleArgNames.CurrentMobilePage) as ICardPage;
            if (cardPage != null)
            {
                // Yields false when the view or its model is absent.
                return cardPage?.InnerView?.InnerModel?.HasChanges ?? false;
            }
            return false;
        }

        public bool SetCardContentChanged(IAppContext env)
        {
            var cardPage = env.Find(RuleArgNames.CurrentMobilePage) as ICardPage;
            if (cardPage != null)
            {
                // Returns true once a card page is found, even if a null view or model means
                // nothing was marked.
                cardPage?.InnerView?.InnerModel?.SetCardContentChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// One shared instance serves all callers, since the class keeps no state.
        /// </summary>
        public static readonly ICardPageApiScripting Instance = new CardPageApi();

    }
}
