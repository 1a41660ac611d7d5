namespace Shared.Core.Infrastructure.Hash
{
    /// <summary>
    /// Implemented for providing hash functionality to platforms that
    /// require algo injection (.i.e legacy versions of .Net Nano) or that
    /// don't have native support for a given algo (i.e. MD4 in current version of Windows).
    /// </summary>
    public interface IHashProvider
    {
        /// <summary>
        /// Computes the hash represented as Hexadecimal.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The hash in hex format.</returns>
        string ComputeHash(string input);
    }
}
