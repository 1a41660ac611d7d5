using System;
using System.Diagnostics.CodeAnalysis;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// This is the enum to represent the different card placement sizes
    /// </summary>
    [Flags]
    public enum CardSizes
    {
        /// <summary>
        /// Values are powers of two so sizes can combine, for example Size2x1 | Size2x2 = 24.
        /// </summary>
        None = 0,

        /// <summary>
        /// Single small card - 	1 wide by 1 high
        /// </summary>
        Size1x1 = 1,

        /// <summary>
        /// A tall narrow card support | 	1 wide by 2 high
        /// </summary>
        Size1x2 = 2,

        /// <summary>
        /// A tall narrow card support (Wallpaper or OMC card) | 1 wide by 3 high
        /// </summary>
        Size1x3 = 4,

        /// <summary>
        /// A Wide Short Card: 	2 wide by 1 high
        /// </summary>
        Size2x1 = 8,

        /// <summary>
        /// A Square Card:	2 wide by 2 high
        /// </summary>
        Size2x2 = 16,

        /// <summary>
        /// A Wide Card:	3 wide by 2 high
        /// </summary>
        Size3x2 = 32,

        /// <summary>
        /// -1 has every bit set, so All matches every size flag, including ones added later.
        /// </summary>
        All = -1
    }
}
