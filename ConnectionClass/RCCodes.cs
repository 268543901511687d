namespace ConnectionClass
{
    /// <summary>
    /// Key codes of the voting remotes, as the receiver reports them: the serial receiver keeps
    /// the high four bits of the key byte, so the fifteen keys of a remote are 0x00 to 0xE0. Each
    /// key has one value under every name the program gives it: the receiver's code (CODE_VID),
    /// the USB reader's key (Rc), the virtual remote's button (Num and the signs), and the
    /// instructor's commands during a lesson (rcButton) and in the review of mistakes.
    /// </summary>
    public enum RCCodes : byte
    {
        /// <summary>Key 8; the instructor's "larger font".</summary>
        CODE_VID_000 = 0x00,
        Rc8 = CODE_VID_000,
        Num8 = CODE_VID_000,
        rcButtonYes = CODE_VID_000,
        UP = CODE_VID_000,

        /// <summary>Key 4.</summary>
        CODE_VID_010 = 0x10,
        Rc4 = CODE_VID_010,
        Num4 = CODE_VID_010,

        /// <summary>Key 7.</summary>
        CODE_VID_020 = 0x20,
        Rc7 = CODE_VID_020,
        Num7 = CODE_VID_020,

        /// <summary>Key C, which clears the entry; the instructor's "stop".</summary>
        CODE_VID_030 = 0x30,
        RcAst = CODE_VID_030,
        Del = CODE_VID_030,
        rcButtonStop = CODE_VID_030,
        BUTTON_SERVICE = CODE_VID_030,

        /// <summary>Key 9.</summary>
        CODE_VID_040 = 0x40,
        Rc9 = CODE_VID_040,
        Num9 = CODE_VID_040,

        /// <summary>Key 6; the instructor's "scroll right".</summary>
        CODE_VID_050 = 0x50,
        Rc6 = CODE_VID_050,
        Num6 = CODE_VID_050,
        rcButton6 = CODE_VID_050,

        /// <summary>Key ?; the instructor's "info" (resume) and "help".</summary>
        CODE_VID_060 = 0x60,
        RcEs = CODE_VID_060,
        Question = CODE_VID_060,
        rcButtonInfo = CODE_VID_060,
        HELP = CODE_VID_060,

        /// <summary>Key Send, which sends the digits entered; the instructor's "start" (pause).</summary>
        CODE_VID_070 = 0x70,
        RcB = CODE_VID_070,
        Send = CODE_VID_070,
        rcButtonStart = CODE_VID_070,
        BUTTON_OK = CODE_VID_070,

        /// <summary>Key 3.</summary>
        CODE_VID_080 = 0x80,
        Rc3 = CODE_VID_080,
        Num3 = CODE_VID_080,

        /// <summary>Key =; the instructor's "show the answer".</summary>
        CODE_VID_090 = 0x90,
        RcStat = CODE_VID_090,
        Equal = CODE_VID_090,
        rcButtonRing = CODE_VID_090,
        BUTTON_YELLOW = CODE_VID_090,

        /// <summary>Key .; the instructor's "menu" (stop).</summary>
        CODE_VID_100 = 0xA0,
        RcT = CODE_VID_100,
        Dot = CODE_VID_100,
        rcButtonMenu = CODE_VID_100,
        FAST_BACK = CODE_VID_100,

        /// <summary>Key 0; the instructor's "smaller font".</summary>
        CODE_VID_110 = 0xB0,
        Rc0 = CODE_VID_110,
        Num0 = CODE_VID_110,
        rcButtonNo = CODE_VID_110,
        DOWN = CODE_VID_110,

        /// <summary>Key 2; the instructor's "next".</summary>
        CODE_VID_120 = 0xC0,
        Rc2 = CODE_VID_120,
        Num2 = CODE_VID_120,
        rcButton2 = CODE_VID_120,
        LEFT = CODE_VID_120,

        /// <summary>Key 5; the instructor's "scroll left" and, while remotes register, "start".</summary>
        CODE_VID_130 = 0xD0,
        Rc5 = CODE_VID_130,
        Num5 = CODE_VID_130,
        rcButton5 = CODE_VID_130,

        /// <summary>Key 1; the instructor's "back".</summary>
        CODE_VID_140 = 0xE0,
        Rc1 = CODE_VID_140,
        Num1 = CODE_VID_140,
        rcButton1 = CODE_VID_140,
        RIGHT = CODE_VID_140
    }
}
