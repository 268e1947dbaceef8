/*
 * Plain data holder for a button: a label, an image, and either a named action rule with an index
 * or a direct tap handler, plus a key/value argument list. Both constructors replace a null
 * argument list with an empty one, so callers can add to Arguments right after construction.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace CyroTix.Mobile.Model {
    public class CustomButtonModel {
        public CustomButtonModel(string label, string image, string actionRule, int index = 0, List<KeyValuePair<string, object>> arguments = null) {
            this.Label      = label;
            this.Image      = image;
            this.ActionRule = actionRule;
            this.Index      = index;
            Arguments       = arguments ?? new List<KeyValuePair<string, object>>();
        }

        /// <summary>
        /// Handler variant: ActionRule stays null and Index keeps its default of 0, while the first
        /// constructor leaves Action null instead.
        /// </summary>
        public CustomButtonModel(string label, string imageResource, EventHandler tapAction, List<KeyValuePair<string, object>> arguments = null) {
            this.Label  = label;
            this.Image  = imageResource;
            this.Action = tapAction;
            Arguments   = arguments ?? new List<KeyValuePair<string, object>>();
        }

        public bool                              Disabled   { get; set; }
        public string                            Label      { get; set; }
        public string                            Image      { get; set; }
        public string                            ActionRule { get; set; }
        public EventHandler                      Action     { get; set; }
        public List<KeyValuePair<string, object>> Arguments  { get; set; }
        public int                               Index      { get; set; }
    }
}
