/*
 * Ushort ids: zero for nothing, then consecutive values 256 to 259.
 */
namespace Dorleria.IA_Testing.RC_Controllers.Votum
{
    enum HidMessageId : ushort
    {
        HidNothing = 0,
        HidPultData = 256,
        HidSetting = 257,
        WriteReceiverNumber = 258,
        ReceiverReprogramm = 259
    }
}
