/*
 * Lets overview scripts build the page's tabs in the list that MobileRules puts under
 * MobileOverviewPageGroups. AddGroup appends a tab, and AddIcon adds an entry to an existing tab.
 * A script must therefore call AddGroup for a name before AddIcon can use it. Both methods log and
 * return false when the list is not in the context.
 */
using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Process.Lib.Api;
using CyroTix.Process.Lib.Util;
using CyroTix.Toolkit.Consts;

namespace CyroTix.Mobile.Scripting {
    public class OverviewPageApi : IOverviewPageApiScripting {
        public static readonly IOverviewPageApiScripting Instance = new OverviewPageApi();
        public bool AddGroup(IAppContext env, string groupName, string label, string description, string image) {
            if (!(env.Find(RuleArgNames.MobileOverviewPageGroups) is List<TabViewModel> tabs)) {
                DebugLog.Log(env, LogCategories.Brick, nameof(AddGroup),
                    "unable to find MobileOverviewPageGroups, are you using the brick outside of Overview.Opening rule?");
                return false;
            }

            // Names are not checked for duplicates, so calling AddGroup twice with one name
            // creates two tabs.
            tabs.Add(new TabViewModel(groupName, label, false, description, image));
            return true;
        }

        public bool AddIcon(IAppContext env, string groupName, string iconName, string label, string actionRule,
            params KeyValuePair<string, object>[] arguments) {
            if (!(env.Find(RuleArgNames.MobileOverviewPageGroups) is List<TabViewModel> tabs)) {
                DebugLog.Log(env, LogCategories.Brick, nameof(AddIcon),
                    "unable to find MobileOverviewPageGroups, are you using the brick outside of Overview.Opening rule?");
                return false;
            }

            // The match is exact and case-sensitive, and the first matching tab wins. An icon for
            // a duplicated group name goes only to the earliest tab with that name.
            foreach (var tab in tabs) {
                if (tab.Name == groupName) {
                    tab.Groups.Add(new TabGroupViewModel(label, iconName, actionRule, arguments));
                    return true;
                }
            }

            DebugLog.Log(env, LogCategories.Brick, nameof(AddGroup), "unable to find group: " + groupName);
            return false;
        }
    }
}
