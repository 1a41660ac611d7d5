/*
 * Event data for CardNavigation, carrying the card view model whose URL navigation is about to
 * run.
 */
using System;
using Shared.Core.ViewModels;

namespace Shared.Android.Controls.RecylerView
{
    public class CardNavigationEventArgs : EventArgs
    {
        public CardNavigationEventArgs(ICardWithUrlNavigation card)
        {
            Card = card;
        }

        public ICardWithUrlNavigation Card { get; private set; }
    }
}
