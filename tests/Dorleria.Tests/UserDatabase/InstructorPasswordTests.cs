/*
 * Checks InstructorPassword. Hash gives a salted value of at most 50 characters. Matches accepts a
 * typed password against either a hash or a plain stored value. Store keeps a hash that is given
 * back unchanged and hashes anything else.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Xunit;

namespace Dorleria.Tests.UserDatabase
{
    public class InstructorPasswordTests
    {
        [Fact]
        public void StoredPasswordIsASaltedHashThatSignsInOnlyWithThePassword()
        {
            var stored = InstructorPassword.Hash("секрет1");

            Assert.DoesNotContain("секрет1", stored);
            Assert.True(stored.Length <= 50);
            // Two hashes of the same password differ, so each one carries its own salt.
            Assert.NotEqual(stored, InstructorPassword.Hash("секрет1"));
            Assert.True(InstructorPassword.Matches(stored, "секрет1"));
            Assert.False(InstructorPassword.Matches(stored, "секрет2"));
            // The edit window puts the stored value back into its boxes: unchanged, it stays.
            Assert.Equal(stored, InstructorPassword.Store(stored, stored));
            Assert.True(InstructorPassword.Matches(InstructorPassword.Store(stored, "новый"), "новый"));
        }

        [Fact]
        public void PlainPasswordOfAnOlderDatabaseStillSignsIn()
        {
            Assert.True(InstructorPassword.Matches("1234", "1234"));
            Assert.False(InstructorPassword.Matches("1234", "12345"));
            // A plain stored value given back to Store comes out hashed, not kept as it is.
            Assert.True(InstructorPassword.IsHashed(InstructorPassword.Store("1234", "1234")));
        }
    }
}
