/*
 * Implements the main menu scripting interface without adding any members.
 */
using CyroTix.Mobile.UI.Pages;
using CyroTix.Process.Lib.Api;

namespace CyroTix.Mobile.Scripting
{
    public class MainMenuApi : IMainMenuApiScripting
    {
    }
}
