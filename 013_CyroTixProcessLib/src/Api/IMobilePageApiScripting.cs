using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Context;
using CyroTix.BrickSDK1.Attr;

namespace CyroTix.Process.Lib.Api
{
    /// <summary>
    /// General client dialogs. Alert returns true on success. Action shows an action sheet with an
    /// accept button and a cancel button and returns an int instead of a bool, so callers branch on
    /// a number and not on success.
    /// </summary>
    public interface IMobilePageApiScripting
    {
        /// <summary>
        /// Show an alert on the mobile client.
        /// </summary>
        /// <param name="env">Contexts parameter</param>
        /// <param name="title">The title to display as alert message </param>
        /// <param name="message">The message to display as alert message</param>
        /// <returns>true if the function is succesuful</returns>
        [BrickDefinition(Categories = new[] { "Mobile"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "Alert", Description = "shows an alert message", DescriptionDe = "Zeigt eine Meldung an.")]
        bool Alert(IAppContext env, string title, string message);

        /// <summary>
        /// Show an action sheet on the mobile client.
        /// </summary>
        /// <param name="env">Context parameter</param>
        /// <param name="title"> The title to display as alert message </param>
        /// <param name="message"> The message to display as alert message</param>
        /// <param name="accept">The name of the button to accept </param>
        /// <param name="cancel">The name of the cancel button</param>
        [BrickDefinition(Categories = new[] { "Mobile"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "Action", Description = "shows an alert message", DescriptionDe = "Zeigt eine Meldung an.")]
        int Action(IAppContext env, string title, string message, string accept, string cancel);
    }
}
