using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.Mobile.Model;
using CyroTix.Process.Lib.Api;
using CyroTix.Process.Lib.Util;
using CyroTix.Toolkit.Consts;

namespace CyroTix.Mobile.Scripting {
    public class MobileCustomButtonsApi : IMobileCustomButtonsApiScripting {
        public static readonly IMobileCustomButtonsApiScripting Instance = new MobileCustomButtonsApi();
        /// <summary>
        /// Scripts get a button only when the caller put the target list into the context under
        /// MobileCustomButtonList; outside such a rule the call logs and does nothing.
        /// </summary>
        public bool AddButton(IAppContext ctx, string label, string image, string actionRule, int index, params KeyValuePair<string, object>[] arguments) {
            if (!(ctx.Find(RuleArgNames.MobileCustomButtonList) is List<CustomButtonModel> modal)) {
                DebugLog.Log(ctx, CyroTix.Framework.Logging.LogCategories.Brick, "AddButton", "no mobile custom button list found. used in the wrong trigger/rule?");
                return false;
            }

            modal.Add(new CustomButtonModel(label, image, actionRule, index, new List<KeyValuePair<string, object>>(arguments)));
            // Re-sorting after each add keeps the list ordered by Index whatever order rules add
            // buttons in; List.Sort is not stable, so equal indexes may swap.
            modal.Sort((x, y) => x.Index.CompareTo(y.Index));
            return true;
        }
    }
}
