/*
 * Remote command codes stored as a byte; CmdNone is zero and each later member counts up by one,
 * so CmdNoAction is 1 and CmdLedFlash is 19.
 */
namespace Dorleria.IA_Testing.RC_Controllers.Votum
{
    public enum ERemoteCommand : byte
    {
        CmdNone = 0,
        CmdNoAction,
        CmdSetT2,
        CmdClrT2,
        CmdPowerDown,
        CmdDisplayClear,
        CmdDisplayChar,
        CmdDisplayCharDef,
        CmdDisplayCharClear,
        CmdDisplayString,
        CmdDisplayStringDef,
        CmdDisplayStringClear,
        CmdLedScn,
        CmdLedOff,
        CmdLedOn,
        CmdTagRead,
        CmdTagReadSerial,
        CmdDisplayLogo,
        CmdWait,
        CmdLedFlash
    }
}
