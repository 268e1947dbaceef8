namespace CyroTix.Process.Lib.Api
{
    using ZalroNor.APIDefinition.Attribute;
    using ZalroNor.Context;
    using CyroTix.BrickSDK1.Attr;
    using System.Collections.Generic;

    /// <summary>
    /// Menu functions a rule script can call to change the app menu. Each member carries a
    /// BrickDefinition in the "Mobile.Menu" category with application scope, and each can run on
    /// the client or on the server. Parameters marked IsOptional may be left out by the script. The
    /// icon argument is not optional. The action rule is chosen through the base definition's
    /// sub-script picker, so it names a rule and is not free code. Extra arguments arrive as
    /// name/value pairs and are handed on to that rule. Both members report through a bool whether
    /// the item could be placed, and neither throws for a bad position.
    /// </summary>
    public interface IAppMenuApiScripting
    {
        /// <summary>
        /// Define actions in the app menu
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="label">The displayed label in the menu</param>
        /// <param name="image">The image to display as icon</param>
        /// <param name="actionrule">RuleName (=exe) of the action rule</param>
        /// <param name="index">Optional Show on position x in the menu</param>
        /// <param name="additionalLabel">Text on the right end of the menu</param>
        /// <param name="arguments">Optional arguments passed to the rule</param>
        /// <returns>true, if it was possible to add the item</returns>
        [BrickDefinition(Categories = new[] { "Mobile.Menu" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "AddMenuItem", Description = "Adds a new item to the menu", DescriptionDe = "Zeigt eine Meldung an.")]
        bool AddMenuItem(
            IAppContext env,
            string label,
            [ArgInfo("icon", "the image to display", "Das anzuzeigende Bild", "VFMAPI_ImageSelector", IsOptional = false)]
            string image,
            [ArgInfo("actionrule", "Rule which has to be called, when the Icon is clicked", "Regel, die beim Drücken der Schaltfläche ausgeführt werden soll.", "BaseApiDefinition_GetSubScript")]
            string actionrule,
            [ArgInfo("index", "Position in the menu", "Position innerhalb des Menus", IsOptional = true)]
            int index,
            [ArgInfo("additionalLabel", "Text displayed on the right end of the menu", "Text welcher rechts im Menü angezeigt wird", IsOptional = true)]
            string additionalLabel,
            [ArgInfo("optionale ArgumentWert", "Optional arguments", "Optionale Argumente, die an die Regel übergeben werden", "BaseApiDefinition_ExecutionArgument", IsOptional = true)]
            params KeyValuePair<string, object>[] arguments);

        /// <summary>
        /// Add a separator to the app menu at the specified index
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="index">Menu position</param>
        [BrickDefinition(Categories = new[] { "Mobile.Menu" }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "AddMenuSeparator", Description = "Adds Separator Line to the menu", DescriptionDe = "Zeigt eine Meldung an.")]
        bool AddMenuSeparator(
            IAppContext env,
            [ArgInfo("index", "Position in the menu", "Position innerhalb des Menus", IsOptional = true)]
            int index);
    }
}
