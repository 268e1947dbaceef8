/*
 * Declares a prompt to dial a number, which returns a bool.
 */
namespace CyroTix.Mobile.Interface.Service
{
    public interface IPhoneDialer
    {
        bool PromptToDial(string number);
    }
}
