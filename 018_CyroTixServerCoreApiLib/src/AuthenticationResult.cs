/*
 * Lists the possible outcomes of a login: one success value and the reasons a login can fail.
 * Succeeded is 0x04 rather than zero, so a default or zero-filled value reads as UserDoesNotExist,
 * not as success.
 */
namespace CyroTix.Server.CoreApi.Lib
{
    public enum AuthenticationResult
    {
        UserDoesNotExist = 0x00,
        NoPersonelFunctionGroup = 0x01,
        PasswordInvalid = 0x02,
        NoMandator = 0x03,
        Succeeded = 0x04,
        MandatorDoesNotExist = 0x05,
        NoMandatorRight = 0x06,
        NoRole = 0x07,
        NoDefWorld = 0x08,
        NoCustomPageLoginAllowed = 0x09,
        NoWebClientLoginAllowed = 0x0A,
        UserInactive = 0x0B,
        PwExpired = 0x0C,
        OnlyWebServiceLoginAllowed = 0x0D,
        NoOpp = 0x3E8,
        UserLimitHit = 0x3E9,
        NoFeature = 0x3EA
    }
}
