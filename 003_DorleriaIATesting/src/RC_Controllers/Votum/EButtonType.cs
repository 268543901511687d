/*
 * Handset buttons; Unknown is the default zero value, followed by digit keys Btn0 to Btn9 and the
 * command keys.
 */
namespace Dorleria.IA_Testing.RC_Controllers.Votum
{
    public enum EButtonType
    {
        #region Datas

        Unknown,
        Btn0,
        Btn1,
        Btn2,
        Btn3,
        Btn4,
        Btn5,
        Btn6,
        Btn7,
        Btn8,
        Btn9,
        Send,
        Esc,
        Del,
        Stat,
        PauseT2,
        Pause

        #endregion
    }
}
