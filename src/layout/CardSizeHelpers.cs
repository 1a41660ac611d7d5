using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// Contains helper functions for dealing with CardSizes.  The CardSizes enumerated type is
	/// actually a flags enum to support specifying multiple CardSizes in a single value.
	/// When listing all unique values, we therefore really want to distinguish between
	/// the combination of all values and a specific value.
	/// That is the CardSizes.All flag value is different from the CardSizes.Size1x1 flag.
	/// This makes it tricky when trying to do you unique tasks on a card size, thus these helpers were made.
	/// </summary>
	public static class CardSizeHelpers
	{
		/// <summary>
		/// We can't just directly enumerate the values of a flag enum, as simply enumerating all values won't distinguish
		/// between CardSizes.All and CardSizes.Size1x1 (for example), therefore we explicitly keep an array of the CardSize
		/// values here.
		/// </summary>
		private static readonly CardSizes[] UniqueSizes = {
			CardSizes.Size1x1,
			CardSizes.Size1x2,
			CardSizes.Size1x3,
			CardSizes.Size2x1,
			CardSizes.Size2x2,
			CardSizes.Size3x2
		};

		/// <summary>
		/// The current maximum card width to support.  Currently support 1-col, 2-col and 3-col.
		/// </summary>
		public static int MaxCardWidth = 3;

		/// <summary>
		/// Card sizes organized by width.  Combining CardSizes of matching widths allows
		/// creating CardStreams combining those sizes.  
		/// E.g. To place combine cards with the sizes as well as , you would do something such as
		/// (CardSizesByWidth[1] | CardSizesByWidth[2]) and use the result to filter the
		/// source Card Stream.
		/// </summary>
		public static CardSizes[] CardSizesByWidth =
		{
			CardSizes.None, // 0
			CardSizes.Size1x1 | CardSizes.Size1x2 | CardSizes.Size1x3, //1
			CardSizes.Size2x1 | CardSizes.Size2x2, //2
			CardSizes.Size3x2, //3
		};

		/// <summary>
		/// CardSizes grouped by maximum width.  That is using index x cumulatively includes all sizes with
		/// width <= index.  E.g. CardSizesWithinWidth[2] = [1x1, 1x2, 1x3, 2x1, 2x2] as those are the sizes that can
		/// fit within 2 columns
		/// </summary>
		public static CardSizes[] CardSizesWithinWidth =
		{
			CardSizes.None, // 0
			CardSizes.Size1x1 | CardSizes.Size1x2 | CardSizes.Size1x3,
			CardSizes.Size1x1 | CardSizes.Size1x2 | CardSizes.Size1x3 | CardSizes.Size2x1 | CardSizes.Size2x2,
			CardSizes.Size1x1 | CardSizes.Size1x2 | CardSizes.Size1x3 | CardSizes.Size2x1 | CardSizes.Size2x2 | CardSizes.Size3x2
		};

		/// <summary>
		/// Returns a sequence of unique CardSizes from the CardSizes passed in.
		/// Specifically this filters out the filters out the combination CardSizes and only
		/// returns the individual CardSizes provided.
		/// E.g. (Size1x1 | Size2x2 | Size1x3) returns (Size1x1, Size2x2, Size1x3)
		/// </summary>
		/// /// <param name="cardSizes">The CardSizes to provide unique sizes for.</param>
		/// <returns>Sequence of unique, uncombined CardSizes</returns>
		public static IEnumerable<CardSizes> GetUniqueSizes(this CardSizes cardSizes)
		{
			// Yields in UniqueSizes order, not in the order the flags were combined. E.g. (Size1x1
			// | Size2x2 | Size1x3) yields Size1x1, Size1x3, Size2x2. Each single size appears at
			// most once.
			foreach (var cardSize in UniqueSizes)
			{
				if (cardSizes.HasFlag(cardSize))
				{
					yield return cardSize;
				}
			}
		}

		/// <summary>
		/// Picks a random card size from the set of possible card sizes.  Does not order
		/// the card size based on any ranking.
		/// </summary>
		/// <param name="random">The random generation pool to use in selecting a card size.</param>
		/// <param name="cardSizes">The possible card sizes to choose from.</param>
		/// <returns>The random CardSize that was chosen.</returns>
		public static CardSizes PickRandomCardSize(Random random, CardSizes cardSizes)
		{
			// None is rejected up front. A value with no bits from UniqueSizes gives listCount 0;
			// random.Next(0, 0) returns 0, the second loop finds nothing, and the final exception
			// is thrown.
			if (cardSizes == CardSizes.None)
			{
				throw new Exception("Must provide at least one valid card size to randomly choose from");
			}

			// We don't know the size of the uniqueSizes sequence so we can't directly call random(minValue, maxValue) as that would 
			// limit us to using a sequence of size 1.
			// Instead we chose a random number in the range [0, listCount)
			var listCount = 0;
			foreach(var cardSize in GetUniqueSizes(cardSizes))
			{
				listCount++;
			}
			// The upper bound is exclusive, so randomIndex lies in [0, listCount). With three
			// sizes it is 0, 1 or 2, each equally likely.
			var randomIndex = random.Next(0, listCount);

			// Now that we have the random number choose enumerate through the list but only choose
			// when we count up to or past the randomIndex
			var index = 0;
			// The second pass enumerates in the same fixed order, so randomIndex selects the same
			// element that was counted above.
			foreach(var cardSize in GetUniqueSizes(cardSizes))
			{
				if (index == randomIndex)
				{
					return cardSize;
				}
				index++;
			}
			throw new Exception("Pick random card size failed to randomly select a size");
		}

		/// <summary>
		/// Fills in the width and height integers to be width-by-height of the card size.
		/// </summary>
		/// <param name="cardSize"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public static void GetSize(this CardSizes cardSize, out int width, out int height)
		{
			// Only single sizes map to dimensions. A combined flags value or None falls to the
			// default case and throws.
			switch (cardSize)
			{
				case CardSizes.Size1x1:
					width = 1; height = 1; break;
				case CardSizes.Size1x2:
					width = 1; height = 2; break;
				case CardSizes.Size1x3:
					width = 1; height = 3; break;
				case CardSizes.Size2x1:
					width = 2; height = 1; break;
				case CardSizes.Size2x2:
					width = 2; height = 2; break;
				case CardSizes.Size3x2:
					width = 3; height = 2; break;
				default:
					throw new Exception("Invalid card size specified"); 
			}
		}

		/// <summary>
		/// Gets the matching CardSize based on the provided width and height.
		/// E.g. 1x1 -> CardSizes.Size1x1
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <returns></returns>
		public static CardSizes GetCardSize(int width, int height)
		{
			// This is the inverse of GetSize. Any pair outside the six sizes throws, e.g. 3x1 or
			// 2x3.
			if (width == 1 && height == 1)
			{
				return CardSizes.Size1x1;
			}
			else if (width == 1 && height == 2)
			{ 
				return CardSizes.Size1x2;
			}
			else if (width == 1 && height == 3)
			{
				return CardSizes.Size1x3;
			}
			else if (width == 2 && height == 1)
			{
				return CardSizes.Size2x1;
			}
			else if (width == 2 && height == 2)
			{
				return CardSizes.Size2x2;
			}
			else if (width == 3 && height == 2)
			{ 
				return CardSizes.Size3x2;
			}
			else
			{
				throw new Exception(String.Format("Invalid CardSize - width={0}, height={1}", width, height));
			}
		}

		/// <summary>
		/// Restricts the provided CardSizes to only include data whose width is less than or equal to the specified width
		/// </summary>
		/// <param name="cardSizes">Set of card sizes to restrict</param>
		/// <param name="maxWidth">The maximum width that can remain within cardSizes</param>
		/// <returns></returns>
		public static CardSizes RestrictCardSizeWidth(CardSizes cardSizes, int maxWidth)
		{
			// Restrict the maxWidth to [0, MaxCardWidth] as the input is effectively an index into CardSizesWithinWidth
			var widthIndex = Math.Max(0, Math.Min(maxWidth, MaxCardWidth));

			// E.g. maxWidth 5 uses index 3 (all sizes) and -1 uses index 0 (None). (Size1x1 |
			// Size2x2 | Size3x2) restricted to width 2 gives Size1x1 | Size2x2. The clamp stays in
			// range only while MaxCardWidth is at most 3, the last index of CardSizesWithinWidth.
			return CardSizesWithinWidth[widthIndex] & cardSizes;
		}
	}
}
