namespace Shared.Core.Infrastructure.Layout
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The data object of LayoutChangedEventArgs that is passed on LayoutChanged event.
    /// </summary>
    public class LayoutChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the LayoutChangedEventArgs class
        /// </summary>
        public LayoutChangedEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the LayoutChangedEventArgs class
        /// </summary>
        /// <param name="action">The action that triggered this event</param>
        /// <param name="oldLayout">The old layout</param>
        /// <param name="newLayout">The new layout</param>
        public LayoutChangedEventArgs(LayoutChangedAction action, AbstractLayout oldLayout, AbstractLayout newLayout)
        {
            // NewCards and OldCards stay null and NewCardsStartingIndex stays 0 with this
            // constructor.
            this.Action = action;
            this.NewLayout = newLayout;
            this.OldLayout = oldLayout;
        }

        /// <summary>
        /// Initializes a new instance of the LayoutChangedEventArgs class
        /// </summary>
        /// <param name="action">The action that triggered this event</param>
        /// <param name="layout">The new/old layout</param>
        /// <param name="newCards">The new cards added</param>
        /// <param name="newCardsStartingIndex">The 1d index of where the new cards were added</param>
        public LayoutChangedEventArgs(LayoutChangedAction action, AbstractLayout layout, List<AbstractCard> newCards, int newCardsStartingIndex)
        {
            // The change happens within one layout, so it serves as both old and new layout.
            this.Action = action;
            this.NewLayout = layout;
            this.OldLayout = layout;
            this.NewCards = newCards;
            // A 1d index into the layout's card order; OldCards stays null.
            this.NewCardsStartingIndex = newCardsStartingIndex;
        }

        /// <summary>
        /// Initializes a new instance of the LayoutChangedEventArgs class
        /// </summary>
        /// <param name="action">The action that triggered this event</param>
        /// <param name="layout">The new/old layout</param>
        /// <param name="newCards">The new cards added</param>
        /// <param name="oldCards">The old cards removed</param>
        public LayoutChangedEventArgs(LayoutChangedAction action, AbstractLayout layout, List<AbstractCard> newCards, List<AbstractCard> oldCards)
        {
            // The same layout serves as both old and new; NewCardsStartingIndex stays 0, which
            // reads the same as an insert at the start.
            this.Action = action;
            this.NewLayout = layout;
            this.OldLayout = layout;
            this.NewCards = newCards;
            this.OldCards = oldCards;
        }

        /// <summary>
        /// Initializes a new instance of the LayoutChangedEventArgs class
        /// </summary>
        /// <param name="args">Another LayoutChangedEventArgs</param>
        public LayoutChangedEventArgs(LayoutChangedEventArgs args)
        {
            // A shallow copy: the layouts and card lists are shared with args, so changes to
            // either list are seen by both. Copy makes independent copies.
            this.Action = args.Action;
            this.NewLayout = args.NewLayout;
            this.OldLayout = args.OldLayout;
            this.NewCards = args.NewCards;
            this.OldCards = args.OldCards;
            this.NewCardsStartingIndex = args.NewCardsStartingIndex;
        }

        /// <summary>
        /// Gets the action that triggered this event, Reset, Modify, etc.
        /// </summary>
        public LayoutChangedAction Action
        {
            get;
            // Setters are private; only the constructors and Copy change these values.
            private set;
        }

        /// <summary>
        /// Gets the new layout after this event
        /// </summary>
        public AbstractLayout NewLayout
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the old layout before this event
        /// </summary>
        public AbstractLayout OldLayout
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the new cards added after this event
        /// </summary>
        public List<AbstractCard> NewCards
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the old/removed cards before this event
        /// </summary>
        public List<AbstractCard> OldCards
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the 1d index where the new cards was inserted if available
        /// </summary>
        public int NewCardsStartingIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Copy the contents from rhs to this
        /// </summary>
        /// <param name="rhs">The instance to copy from</param>
        public void Copy(LayoutChangedEventArgs rhs)
        {
            // Unlike the copy constructor, layouts are duplicated through AbstractLayout.Copy and
            // the lists are new, so later changes to rhs's lists don't reach this. The
            // AbstractCard objects in them are still shared. Null members stay null.
            this.Action = rhs.Action;
            this.NewLayout = rhs.NewLayout != null ? rhs.NewLayout.Copy() : null;
            this.OldLayout = rhs.OldLayout != null ? rhs.OldLayout.Copy() : null;
            this.NewCards = rhs.NewCards != null ? new List<AbstractCard>(rhs.NewCards) : null;
            this.OldCards = rhs.OldCards != null ? new List<AbstractCard>(rhs.OldCards) : null;
            this.NewCardsStartingIndex = rhs.NewCardsStartingIndex;
        }
    }
}
