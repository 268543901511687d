using System.Collections.Generic;
using System.Linq;

namespace ConnectionClass
{
    public static class RCHelper
    {
        private static readonly RCCodes[] s_digits =
        {
            RCCodes.Num0, RCCodes.Num1, RCCodes.Num2, RCCodes.Num3, RCCodes.Num4,
            RCCodes.Num5, RCCodes.Num6, RCCodes.Num7, RCCodes.Num8, RCCodes.Num9
        };

        /// <summary>
        /// True for the keys that are not digits: C, Send, ?, = and the dot.
        /// </summary>
        public static bool IsControlCode(RCCodes code)
        {
            return ToNumber(code) < 0;
        }

        /// <summary>
        /// The digit of a digit key; -1 for any other key.
        /// </summary>
        public static int ToNumber(RCCodes code)
        {
            return System.Array.IndexOf(s_digits, code);
        }

        /// <summary>
        /// The digits entered, in order, as one string: 1, 2 gives "12".
        /// </summary>
        public static string SequenceToString(List<int> sequence)
        {
            return string.Concat(sequence.Select(x => x.ToString()));
        }
    }
}
