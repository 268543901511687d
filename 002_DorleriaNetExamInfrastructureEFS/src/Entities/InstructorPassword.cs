using System;
using System.Security.Cryptography;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

/// <summary>
/// The stored form of Instructor.Password: a salted PBKDF2 hash, 43 characters, within the 50 of
/// the column "password". A stored value without the prefix is a plain password of an older
/// database, still accepted as it is.
/// </summary>
public static class InstructorPassword
{
    private const string Prefix = "$1$";
    private const int SaltSize = 12, HashSize = 18, Iterations = 600000;

    public static string Hash(string password)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        return Prefix + Convert.ToBase64String(salt) + Convert.ToBase64String(Derive(password, salt));
    }

    /// <summary>
    /// The value to store for what a password box holds: a stored hash put back unchanged stays.
    /// </summary>
    public static string Store(string stored, string entered) => entered == stored && IsHashed(stored) ? stored : Hash(entered);

    public static bool IsHashed(string stored) => stored != null && stored.Length == 43 && stored.StartsWith(Prefix, StringComparison.Ordinal);

    /// <summary>
    /// Whether a typed password is the one stored.
    /// </summary>
    public static bool Matches(string stored, string password)
    {
        if (!IsHashed(stored))
            return stored == password;

        var salt = Convert.FromBase64String(stored.Substring(Prefix.Length, 16));
        return CryptographicOperations.FixedTimeEquals(Derive(password, salt), Convert.FromBase64String(stored.Substring(Prefix.Length + 16)));
    }

    private static byte[] Derive(string password, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
}
