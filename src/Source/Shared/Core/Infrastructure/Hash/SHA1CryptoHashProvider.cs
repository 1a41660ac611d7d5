/*
 * Hashes text with SHA-1 over its UTF-8 bytes, then turns the 20-byte digest back into a string by
 * UTF-8 decoding.
 */
using System.Security.Cryptography;
using System.Text;

namespace Shared.Core.Infrastructure.Hash
{
    public sealed class SHA1CryptoHashProvider : IHashProvider
    {
        public string ComputeHash(string input)
        {
            // Null, empty or whitespace input is returned unchanged and is not hashed.
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                byte[] messageBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = sha1.ComputeHash(messageBytes);
                return Encoding.UTF8.GetString(hashBytes);
            }
        }
    }
}
