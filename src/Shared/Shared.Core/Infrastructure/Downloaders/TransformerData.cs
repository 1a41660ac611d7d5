/*
 * Pairs a byte array with an InputSource, both set only within this assembly.
 */
namespace Shared.Core.Infrastructure.Downloaders
{
    public sealed class TransformerData
    {
        public byte[] ByteArray { get; internal set; } 

        public InputSource Source { get; internal set; }
    }
}
