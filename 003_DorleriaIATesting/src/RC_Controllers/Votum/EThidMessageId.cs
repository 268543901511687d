/*
 * Message ids counted from HidReceiverIdle = 0 up to HidReceiverGetInteractiveMode = 5; member
 * order fixes the values.
 */
namespace Dorleria.IA_Testing.RC_Controllers.Votum
{
    public enum EThidMessageId
    {
        HidReceiverIdle = 0,
        HidRemoteData,
        HidRemoteSetData,
        HidReceiverGetUid,
        HidReceiverSetInteractiveMode,
        HidReceiverGetInteractiveMode
    }
}
