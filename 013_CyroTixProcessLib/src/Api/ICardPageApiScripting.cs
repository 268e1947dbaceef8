using System;
using System.Collections.Generic;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Context;
using CyroTix.BrickSDK1.Attr;

namespace CyroTix.Process.Lib.Api
{
    /// <summary>
    /// Functions that change the card currently shown, all in the "Mobile.Card" category with
    /// application scope and able to run on client or server. HideField and DisableField return
    /// false in three cases: when the field does not exist, when the card is already displayed, or
    /// when displaying the card failed. That makes them useful only before the card appears, so
    /// scripts should call them during card setup and check the result. FillCardTableSelector
    /// expects the field to have the TableSelector data type and fills it with def file numbers.
    /// Its list is optional and may be left out. IsCardContentChanged reports whether the user
    /// changed the current card. SetCardContentChanged sets that same state, so pressing back then
    /// prompts to save.
    /// </summary>
    public interface ICardPageApiScripting
    {
        /// <summary>Hides a field in a card</summary>
        /// <param name="env">Contexts parameter</param>
        /// <param name="fId">FId of the field to hide. For a list of all supported FId's, please refer to the FIdTable sheet.</param>
        /// <returns>True, if it was possible to hide the field, False if the field doesn't exist, the card is already displayed or displaying the card failed.</returns>
        /// <example>
        /// <code title="Example">
        /// if (UI.Card.HideField(FId.Country) == False)
        ///    Message.Show("Countryfield could not be hidden!");
        /// </code>
        /// </example>
        [BrickDefinition(Categories = new[] { "Mobile.Card"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "HideField", Description = "Set a field on a card to hidden state", DescriptionDe = "Blendet das Feld mit der angegebenen FId aus.", ReturnDescription = "True if field could be hidden.", ReturnDescriptionDe = "True, wenn das Feld ausgeblendet werden konnte.")]
        bool HideField(IAppContext env,
            [ArgInfo("fid", "FId of the field to hide", "FId des Feldes, das ausgeblendet werden soll.", "VFMAPI_SelectFId")]
            int fId);

        /// <summary>Disables a field in a card</summary>
        /// <param name="env">Contexts parameter</param>
        /// <param name="fId">FId of the field to disable. For a list of all supported FId's, please refer to the FIdTable sheet.</param>
        /// <returns>True, if it was possible to disable the field, False if the field doesn't exist, the card is already displayed or displaying the card failed.</returns>
        [BrickDefinition(Categories = new[] { "Mobile.Card"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "DisableField", Description = "Disables Field in a card", DescriptionDe = "Deaktiviert das Feld mit der angegebenen FId aus.", ReturnDescription = "True if field could be Disabled.", ReturnDescriptionDe = "True, wenn das Feld ausgeblendet werden konnte.")]
        bool DisableField(IAppContext env,
            [ArgInfo("fid", "FId of the field to Disable", "FId des Feldes, das ausgeblendet werden soll.", "VFMAPI_SelectFId")]
            int fId);

        /// <summary>
        /// Fills the table selector field with the given def file number list
        /// </summary>
        /// <param name="fId">The fid of the field</param>
        /// <param name="intArray">The def file numbers to display</param>
        [BrickDefinition(Categories = new[] { "Mobile.Card"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "FillCardTableSelector", Description = "Fills the table selector field", DescriptionDe = "Füllt das TableSelector Feld", ReturnDescription = "True if the field could be populated with table data.", ReturnDescriptionDe = "True, wenn das Feld gefüllt werden konnte.")]
        bool FillCardTableSelector(IAppContext env,
            [ArgInfo("fid", "FId of the field", "FId des Feldes mit Datentyp TableSelector.", "VFMAPI_SelectFId")]
            int fId,
            [ArgInfo("Int-Array", "an int-array with def file numbers to display", "Liste mit Werten, mit denen der TableSelector gefüllt werden soll.", IsOptional = true)]
            IList<int> intArray);

        /// <summary>
        /// Returns state whether the current card has a changed state
        /// </summary>
        [ApiFunction(DisplayName = "IsCardContentChanged", Description = "Was the current card changed by the user?", DescriptionDe = "Wurde die aktuelle durch den Benutzer geändert?", ReturnDescription = "true - if the card was changed, false - otherwise", ReturnDescriptionDe = "True wenn etwas auf der Karte geändert wurde, sonst False.")]
        [BrickDefinition(Categories = new[] { "Mobile.Card"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        bool IsCardContentChanged(IAppContext env);

        /// <summary>
        /// Marks the current card as changed, so on backbutton a request for saving will be made.
        /// </summary>
        [ApiFunction(DisplayName = "SetCardContentChanged", Description = "Marks the current card as changed.", DescriptionDe = "Markiert die aktuelle Karte als geändert.", ReturnDescription = "true - if the card was marked as changed.", ReturnDescriptionDe = "True, wenn die Karte als geändert markiert wurde.")]
        [BrickDefinition(Categories = new[] { "Mobile.Card"  }, Scope = BrickScope.Gui, Side = WebExecutionSide.Both)]
        bool SetCardContentChanged(IAppContext env);
    }
}
