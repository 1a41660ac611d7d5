/*
 * Event arguments for a card layout change. They extend the base layout-change arguments with the
 * new and old card style info. Both the copying constructor and Copy hand the inherited fields to
 * the base class first, then set the two style fields.
 */
using Shared.Core.Infrastructure.Layout;

namespace Shared.Core.ViewModels.CardLayouts
{
    public class CardLayoutUpdatedEventArgs : LayoutChangedEventArgs
    {
        public CardLayoutUpdatedEventArgs()
        {
        }

        public CardLayoutUpdatedEventArgs(LayoutChangedEventArgs args, CardLayoutStyleInfo newLayoutStyleInfo, CardLayoutStyleInfo oldLayoutStyleInfo)
            : base(args)
        {
            NewLayoutStyleInfo = newLayoutStyleInfo;
            OldLayoutStyleInfo = oldLayoutStyleInfo;
        }

        public CardLayoutStyleInfo NewLayoutStyleInfo { get; set; }

        public CardLayoutStyleInfo OldLayoutStyleInfo { get; set; }

        public void Copy(CardLayoutUpdatedEventArgs rhs)
        {
            // The base copy runs first so that the inherited layout fields also come from rhs.
            base.Copy(rhs);

            NewLayoutStyleInfo = rhs.NewLayoutStyleInfo;
            OldLayoutStyleInfo = rhs.OldLayoutStyleInfo;
        }
    }
}
