/*
 * Holds a whole card layout definition as one verbatim string: one LayoutId, one page
 * (NewslettersPage), and one layout style with its card streams and three column layouts. The text
 * is JSON-like but uses single-quoted strings, so a reader must accept single quotes, and each
 * object's '$type' key names the stream, behaviour or section kind to build. Streams get a
 * UniqueName and sections and layouts refer to them by that name, so names and references have to
 * agree across the text.
 */
namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// The style has two top-level composite streams. StandardStream puts a wrapped topic promo
    /// stream first, limited to Size1x2 cards and given an IntervalPlacementBehaviour with
    /// MinStartIndex 8, MaxStartIndex 52, MinIntervalIndex 45 and MaxIntervalIndex 65, all written
    /// as strings. The newsletter stream follows it. Both inner streams carry their standard promo
    /// or content behaviour plus StandardCardBehaviour. FallbackStream reuses the newsletter and
    /// promo streams through ReferenceCardStream entries, and its promo reference is wrapped to
    /// allow Size2x1 and Size2x2 cards through a CardSizesBehaviour property rather than a
    /// Behaviours list.
    /// </summary>
    public static class FactoryWarmUp
    {
        /// <summary>
        /// The three layouts, MobileTwoColumns, TabletFourColumns and TabletSixColumns, set
        /// NumColumns to 2, 4 and 6. Each names FallbackStream as its fallback and has one section
        /// over StandardStream with MaxNumRows -1. The two-column layout uses
        /// TwoColumnStandardSection, and both tablet layouts use MosaicSection. The layout names
        /// are the same as the StandardCardLayoutType members. The ReferenceCardStreamName values
        /// repeat UniqueName values defined earlier ('NewslettersStream', 'PromoStream'), so
        /// renaming a stream means changing its references too. CardSizes values such as
        /// 'Size2x1,Size2x2' are comma-separated CardSizes flag names.
        /// </summary>
        public const string Data = @"
{
  'LayoutId': 'StandardLayouts',
    'Pages': {
        'NewslettersPage': {
            'LayoutStyles': {
                'StandardCardLayoutStyle': {
                    'Streams': [
                        {
                            '$type': 'LinearCompositeCardStream',
                            'UniqueName': 'StandardStream',
                            'Streams': [
                                {
                                    '$type': 'WrappedCardStream',
                                    'UniqueName': 'WrappedPromoStream',
                                    'Stream': {
                                        '$type': 'TopicPromoCardStream',
                                        'UniqueName': 'PromoStream',
                                        'Behaviours': [
                                            {
                                                '$type': 'StandardPromoCardBehaviour'
                                            },
                                            {
                                                '$type': 'StandardCardBehaviour'
                                            }
                                        ]
                                    },
                                    'Behaviours': [
                                        {
                                            '$type': 'CardSizesBehaviour',
                                            'CardSizes': 'Size1x2'
                                        },
                                        {
                                            '$type': 'IntervalPlacementBehaviour',
                                            'MinStartIndex': '8',
                                            'MaxStartIndex': '52',
                                            'MinIntervalIndex': '45',
                                            'MaxIntervalIndex': '65'
                                        }
                                    ]
                                },
                                {
                                    '$type': 'NewsletterCardStream',
                                    'UniqueName': 'NewslettersStream',
                                    'Behaviours': [
                                        {
                                            '$type': 'StandardContentCardBehaviour'
                                        },
                                        {
                                            '$type': 'StandardCardBehaviour'
                                        }
                                    ]
                                }
                            ]
                        },
                        {
                            '$type': 'LinearCompositeCardStream',
                            'UniqueName': 'FallbackStream',
                            'Streams': [
                                {
                                    '$type': 'ReferenceCardStream',
                                    'UniqueName': 'FallbackReferenceCardStream',
                                    'ReferenceCardStreamName': 'NewslettersStream'
                                },
                                {
                                    '$type': 'WrappedCardStream',
                                    'UniqueName': 'WrappedFallbackPromoStream',
                                    'Stream': {
                                        '$type': 'ReferenceCardStream',
                                        'UniqueName': 'FallbackPromoReferenceCardStream',
                                        'ReferenceCardStreamName': 'PromoStream'
                                    },
                                    'CardSizesBehaviour': {
                                        'CardSizes': 'Size2x1,Size2x2'
                                    }
                                }
                            ]
                        }
                    ],
                    'Layouts': {
                        'MobileTwoColumns': {
                            'NumColumns': 2,
                            'FallbackStreamName': 'FallbackStream',
                            'Sections': [
                                {
                                    '$type': 'TwoColumnStandardSection',
                                    'StreamName': 'StandardStream',
                                    'MaxNumRows': -1
                                }
                            ]
                        },
                        'TabletFourColumns': {
                            'NumColumns': 4,
                            'FallbackStreamName': 'FallbackStream',
                            'Sections': [
                                {
                                    '$type': 'MosaicSection',
                                    'StreamName': 'StandardStream',
                                    'MaxNumRows': -1
                                }
                            ]
                        },
                        'TabletSixColumns': {
                            'NumColumns': 6,
                            'FallbackStreamName': 'FallbackStream',
                            'Sections': [
                                {
                                    '$type': 'MosaicSection',
                                    'StreamName': 'StandardStream',
                                    'MaxNumRows': -1
                                }
                            ]
                        }
                    }
                }
            }
        }
    }
}";
    }
}
