/*
 * Identifiers numbered implicitly from RfAckIdle = 0, so each value depends on its position:
 * RfAckUnknown is 28 and RfAckLt2 is 31. Inserting or reordering a member shifts every later
 * value.
 */
namespace Dorleria.IA_Testing.RC_Controllers.Votum
{
    public enum ETRemoteCommandId
    {
        RfAckIdle = 0,
        RfAck,
        RfAckData,
        RfAckWait,
        RfAckTextDataStart,
        RfAckTextData,
        RfAckTextDataEnd,
        RfAckTextDataClear,
        RfAckTextDataError,
        RfAckImageDataStart,
        RfAckImageData,
        RfAckImageDataEnd,
        RfAckImageDataClear,
        RfAckImageDataError,
        RfAckTagReadSingle,
        RfAckTagReadSerial,
        RfAckPowerDown,
        RfAckDisplayImage,
        RfAckDisplayText,
        RfAckGetBatt,
        RfAckGetFwVer,
        RfAckDisplayLogo,
        RfAckLedGet,
        RfAckLedSet,
        RfAckLedGFlash,
        RfAckLedGFlashStop,
        RfAckLedRFlash,
        RfAckLedRFlashStop,
        RfAckUnknown,
        RfAckDataLt2Start,
        RfAckDataLt2,
        RfAckLt2
    }
}
