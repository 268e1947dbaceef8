using System.Collections.Generic;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Context;
using CyroTix.BrickSDK1.Attr;

namespace CyroTix.Process.Lib.Api
{
    /// <summary>
    /// Adds a custom button to the bottom bar of the card page. It mirrors AddMenuItem: the icon is
    /// required, the action rule comes from the sub-script picker, and index positions the button
    /// and is optional. Its argument description says the named arguments reach both the action
    /// rule and the display rules.
    /// </summary>
    public interface IMobileCustomButtonsApiScripting
    {
        /// <summary>
        /// Create custom buttons on the card page
        /// </summary>
        /// <param name="ctx">Contexts parameter</param>
        /// <param name="label">The displayed label in the menu</param>
        /// <param name="image">The image to display</param>
        /// <param name="actionrule">RuleName of the action</param>
        /// <param name="arguments">Optional Variables to pass to the action</param>
        /// <param name="index">Use the index to position the button</param>
        /// <returns>true if succesful</returns>
        [BrickDefinition(Categories = new[] { "Mobile.Buttons"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "AddButton", Description = "adds a custom button to the buttom bar", DescriptionDe = "Fügt einen Button in die Button Leiste ein", ReturnDescription = "True if successful", ReturnDescriptionDe = "True, wenn erfolgreich")]
        bool AddButton(IAppContext ctx, string label, 
            [ArgInfo("icon", "the image to display", "Das anzuzeigende Bild", "VFMAPI_ImageSelector", IsOptional = false)]
            string image,
            [ArgInfo("actionrule", "Rule which has to be called, when the Icon is clicked", "Regel, die beim Drücken der Schaltfläche ausgeführt werden soll.", "BaseApiDefinition_GetSubScript")]
            string actionrule, 
            [ArgInfo("index", "use the index to position the button", "Position des Buttons", IsOptional = true)]
            int index,
            [ArgInfo("ruleparameters", "An optional string passed to action and display rules as argument 'payload'", "Optionale benannete Argumente, die an die Aktions- und Darstellungsregeln übergeben werden sollen.", "BaseApiDefinition_ExecutionArgument", IsOptional = true)]
            params KeyValuePair<string, object>[] arguments);
    }
}
