using System.Collections.Generic;
using System.Linq;
using ConnectionClass;
using Xunit;

namespace Dorleria.Tests.Remotes
{
    /// <summary>
    /// The keys of a remote as the serial receiver reports them: RCController keeps the high four
    /// bits of the key byte and casts them to RCCodes; BaseRC buffers digits until a control key.
    /// </summary>
    public class RemoteKeyTests
    {
        private static RCCodes FromSerial(byte keyByte) => (RCCodes)(byte)(keyByte & 0xF0);

        [Fact]
        public void EveryKeyOfTheReceiverIsOneDigitOrAControlKey()
        {
            var keys = Enumerable.Range(0, 15).Select(i => FromSerial((byte)(i << 4 | 0x0F))).ToList();

            var digits = keys.Where(k => !RCHelper.IsControlCode(k)).Select(RCHelper.ToNumber).OrderBy(d => d);
            Assert.Equal(Enumerable.Range(0, 10), digits);
            Assert.Equal(new[] { RCCodes.Del, RCCodes.Question, RCCodes.Send, RCCodes.Equal, RCCodes.Dot },
                keys.Where(RCHelper.IsControlCode));
        }

        [Fact]
        public void DigitsTypedBeforeSendGiveTheStudentsCode()
        {
            var typed = new List<int>();
            var frames = new byte[] { 0xE5, 0xC0, 0x4A, 0x7F };
            foreach (var code in frames.Select(FromSerial).TakeWhile(c => !RCHelper.IsControlCode(c)))
            {
                typed.Add(RCHelper.ToNumber(code));
            }

            Assert.Equal(RCCodes.RcB, FromSerial(frames.Last()));
            Assert.Equal("129", RCHelper.SequenceToString(typed));
        }
    }
}
