namespace CyroTix.Process.Lib.Api
{
    /// <summary>
    /// Main-menu functions a rule script can call on the mobile app. It defines no function yet;
    /// the app's MainMenuApi implements it so the menu API has its place beside the other APIs.
    /// </summary>
    public interface IMainMenuApiScripting
    {
    }
}
