/*
 * Menu entry that, when tapped, runs a named action rule against its page with optional arguments
 * through MobileRules.Action.
 */
#region Using

using System.Collections.Generic;
using System.Diagnostics;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Pages;
using Xamarin.Forms;

#endregion

namespace CyroTix.Mobile.Model.ViewModel
{
    [DebuggerDisplay("RuleMenuItem: {Title}")]
    public class RuleMenuItem : MasterMenuItem
    {
        private readonly NavPage _page;
        private readonly string _actionRule;
        private readonly KeyValuePair<string, object>[] _arguments;

        /// <summary>
        /// The base call omits the disabled and separator flags, so every rule item is enabled and
        /// starts without a separator; args defaults to null and is passed on unchanged.
        /// </summary>
        public RuleMenuItem(string title, ImageSource imageSource,
            string actionRule, int index, string additionalText, NavPage page,
            KeyValuePair<string, object>[] args = null) : base(title, imageSource, index,
            additionalText)
        {
            this._page = page;
            this._actionRule = actionRule;
            this._arguments = args;
        }

        public override void OnTapped()
        {
            MobileRules.Action(_page, _actionRule, _arguments);
        }
    }
}
