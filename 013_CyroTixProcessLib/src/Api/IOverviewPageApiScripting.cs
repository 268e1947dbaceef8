/*
 * Declares overview page scripting calls: AddGroup adds a named group with a label, description
 * and image, and AddIcon adds a labelled icon to the group named by groupName, with a rule to run
 * on click. Both take the app context first and return a bool. Their attributes register each one
 * as a brick in the Mobile.OverviewPage category, with scope Always and both execution sides. The
 * attributes also supply display names, English and German descriptions and argument editor hints.
 */
using System.Collections.Generic;

using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Context;
using CyroTix.Process.Lib.Brick;
using CyroTix.BrickSDK1.Attr;

namespace CyroTix.Process.Lib.Api
{
    public interface IOverviewPageApiScripting
    {
        /// <summary>
        /// actionRule names the rule run when the icon is clicked. arguments are optional key/value
        /// pairs passed to that rule, and the params array is empty when the caller gives none.
        /// </summary>
        [BrickDefinitionAttribute(
            Categories = new[]
                         {
                             "Mobile.OverviewPage"
                         },
            Scope = BrickScope.Always,
            Side = WebExecutionSide.Both
            )]
        [ApiFunctionAttribute(
            DisplayName = "AddIcon",
            Description = "adds an icon to the overview page",
            DescriptionDe = "Fügt ein Icon zu einer bestimmten Gruppe hinzu"
            )]
        bool AddIcon(IAppContext env,
                     [ArgInfoAttribute("groupName", "the name of the group to add the icon to", "Der Name der Gruppe zu der das Icon hinzugefügt werden soll", IsOptional = false)]
                     string groupName,
                     [ArgInfoAttribute("icon", "the image to display", "Das anzuzeigende Bild", "VFMAPI_ImageSelector", IsOptional = false)]
                     string iconName,
                     string label,
                     [ArgInfoAttribute("actionrule", "Rule which has to be called, when the Icon is clicked", "Regel, die beim Drücken der Schaltfläche ausgeführt werden soll.", "BaseApiDefinition_GetSubScript")]
                     string actionRule,
                     [ArgInfoAttribute("optionale ArgumentWert", "Optional arguments", "Optionale Argumente, die an die Regel übergeben werden", "BaseApiDefinition_ExecutionArgument", IsOptional = true)]
                     params KeyValuePair<string, object>[] arguments);


        /// <summary>
        /// Uses the same category, scope and side as AddIcon, and its image argument uses the same
        /// image selector hint as AddIcon's icon.
        /// </summary>
        [BrickDefinitionAttribute(
            Categories = new[]
                         {
                             "Mobile.OverviewPage"
                         },
            Scope = BrickScope.Always,
            Side = WebExecutionSide.Both
            )]
        [ApiFunctionAttribute(
            DisplayName = "AddGroup",
            Description = "adds an group to the overview page",
            DescriptionDe = "Fügt eine Gruppe zur Übersichtsseite hinzu"
            )]
        bool AddGroup(IAppContext env, string groupName, string label, string description,
                      [ArgInfoAttribute("icon", "the image to display", "Das anzuzeigende Bild", "VFMAPI_ImageSelector", IsOptional = false)]
                      string image);
    }
}
