using System;
using System.Collections.Generic;
using System.Linq;

using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Settings;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// Manages and maintains current card layout style setting and exposes IEnumerables for all supported
    /// card layout styles.
    /// 
    /// This class assumes that all supported layout styles are registered during app startup before Initialize
    /// </summary>
    public class CardLayoutStyleManager : ICardLayoutStyleManager
    {
        #region Constants and member vars

        private const string LayoutStyleSettingKey = "LayoutStyleSetting";
        /// <summary>
        /// Held while the three current-style fields are assigned so they change together.
        /// </summary>
        private readonly object currentStyleLock = new object();
        private readonly ISettingsContainer settings;
        /// <summary>
        /// Registration order matters: the first registered style is the fallback default.
        /// </summary>
        private List<ICardLayoutStyle> cardLayoutStyles = new List<ICardLayoutStyle>();

        #endregion

        #region Constructors

        public CardLayoutStyleManager(ISettingsContainer settings)
        {
            this.settings = settings;
        }

        #endregion

        #region Events

        public event EventHandler<CardLayoutStyleInfo> CardLayoutStyleChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the current card layout style.
        /// </summary>
        /// <remarks>
        /// Returns null if a known style is not currently selected, for example if the SetCurrentStyle
        /// function was called with a style other than those registered with the manager.
        /// </remarks>
        public string CurrentStyleName { get; private set; }

        /// <summary>
        /// Gets information describing the current style.
        /// </summary>
        /// <remarks>
        /// This provides definitive information about the current style, as each style is responsible for testing
        /// conditions and specifying the layout type to be used at the current screen size.
        /// </remarks>
        public CardLayoutStyleInfo CurrentStyleInfo { get; private set; }

        /// <summary>
        /// Returns the ICardLayoutStyle for the current Style, or null if no card layout style is currently configured.
        /// </summary>
        public ICardLayoutStyle CurrentStyle { get; private set; }

        /// <summary>
        /// Gets an IEnumerable of all registered card layout styles.
        /// </summary>
        public IEnumerable<ICardLayoutStyle> SupportedStyles
        {
            get { return cardLayoutStyles; }
        }

        /// <summary>
        /// True if the style manager has been initialized.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public int CountOfStyles => cardLayoutStyles.Count;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the card layout style manager.
        /// </summary>
        public void Initialize()
        {
            // Initialize may run only once, and only after at least one style is registered.
            // Otherwise it throws.
            if (IsInitialized)
            {
                throw new Exception("CardLayoutStyleManager is already initialized");
            }

            if (cardLayoutStyles.Count == 0)
            {
                throw new Exception("Must register at least one layout style with the CardLayoutStyleManager");
            }

            // Default to the first registered style (in theory should always be Standard)
            ICardLayoutStyle defaultStyle = cardLayoutStyles.First();

            // Get the stored card layout style.
            string storedLayoutStyle = settings.GetValueOrDefault(LayoutStyleSettingKey, default(string));

            // If we have a stored layout setting then try to use it
            if (!string.IsNullOrWhiteSpace(storedLayoutStyle))
            {
                // Names compare case-sensitively. A stored name that no longer matches a
                // registered style falls back to the first one.
                defaultStyle = cardLayoutStyles.FirstOrDefault(s => s.StyleName == storedLayoutStyle) ?? defaultStyle;
            }

            // Now initialize the current style and current style info. This is neccessary because some parameters such
            // as screen size, orientation, network availability etc may be set after the LayoutStyleManager
            // is initialized
            SetCurrentStyle(defaultStyle.StyleName, false);
            // Set only after SetCurrentStyle succeeds, so a style that throws leaves the manager
            // uninitialized and Initialize can be called again.
            IsInitialized = true;
        }

        /// <summary>
        /// Sets the current layout style.
        /// </summary>
        /// <param name="styleName">Style name to set.</param>
        /// <param name="setByUser">True if set by the user.</param>
        /// <exception cref="System.ArgumentException">Thrown if the provided style name is not registered.</exception>
        public void SetCurrentStyle(string styleName, bool setByUser)
        {
            // Get the layout style with the specified name
            var cardLayoutStyle = cardLayoutStyles.FirstOrDefault(s => s.StyleName == styleName);

            // Unknown names throw ArgumentException, and a style with no info for the current
            // screen throws LayoutException. The setting is persisted only after both checks pass,
            // so a failing style is never saved.
            if (cardLayoutStyle == null)
            {
                throw new ArgumentException("Style with name '" + styleName + "' is not registered");
            }

            var styleInfo = cardLayoutStyle.GetCurrentStyleInfo();

            // Make sure this Style is capable of providing us information about how it will behave at current settings.
            if (styleInfo == null)
            {
                throw new LayoutException("Style with name '" + styleName + "' does not currently have a valid card layout type");
            }

            if (setByUser)
            {
                settings.AddOrUpdateValue(LayoutStyleSettingKey, styleName);
            }

            if (setByUser)
            {
                LogStyleChangeAction(styleName);
            }

            // The change event fires only if the new info differs by style name or layout type.
            SetStyle(cardLayoutStyle, styleName, styleInfo);
        }

        /// <summary>
        /// Updates the current card layout style and info based on currently cached inputs.
        /// </summary>
        /// <returns>True if the card layout style changed, which will trigger a CardLayoutStyleChanged event.</returns>
        public bool UpdateStyle()
        {
            // We will only do anything here if the CurrentStyle is a standard or user provided one, otherwise we will ignore
            // updates such as system/network calls
            if (CurrentStyleName != null)
            {
                // Get the current layout style by name
                var cardLayoutStyle = cardLayoutStyles.FirstOrDefault(s => s.StyleName == CurrentStyleName);

                if (cardLayoutStyle == null)
                {
                    throw new Exception("CardLayoutStyleManager: Internal error, could not locate info for current style '" + CurrentStyleName + "'");
                }

                var styleInfo = cardLayoutStyle.GetCurrentStyleInfo();

                if (styleInfo == null)
                {
                    // The previous style and info stay in place when the style cannot describe the
                    // current screen.
                    return false;
                }

                // For example, a tablet crossing 950 dip under StandardCardLayoutStyle moves from
                // TabletFourColumns to TabletSixColumns and raises the event. A resize within one
                // band does not.
                return SetStyle(cardLayoutStyle, CurrentStyleName, styleInfo);
            }

            return false;
        }

        public void RegisterCardLayoutStyle(ICardLayoutStyle cardLayoutStyle)
        {
            ArgumentValidator.ValidateNull("cardLayoutStyle", cardLayoutStyle);
            // Duplicate names are not rejected, and lookups by name always pick the first
            // registered. Styles added after Initialize do not change the current style.
            cardLayoutStyles.Add(cardLayoutStyle);
        }

        /// <summary>
        /// Makes sure the current card layout style exists, initializing the manager on first use, and returns it.
        /// </summary>
        public ICardLayoutStyle CreateLayoutStyle()
        {
            if (!IsInitialized)
            {
                // Initialize throws if no style has been registered yet.
                Initialize();
            }

            return CurrentStyle;
        }

        #endregion

        #region Private Interface

        private bool SetStyle(ICardLayoutStyle cardLayoutStyle, string styleName, CardLayoutStyleInfo info)
        {
            // We only want to raise the event and notify consumers if this creates a change. It may not because while
            // the style remains the same an input such as screen or network availability has changed
            if ((CurrentStyleInfo == null) || !CurrentStyleInfo.Equals(info))
            {
                lock (currentStyleLock)
                {
                    CurrentStyle = cardLayoutStyle;
                    CurrentStyleName = styleName;
                    CurrentStyleInfo = info;
                }

                // Raised outside the lock, so handlers run synchronously on the caller's thread
                // without holding it.
                CardLayoutStyleChanged?.Invoke(this, info);

                return true;
            }

            return false;
        }

        public void LogStyleChangeAction(string styleName)
        {
        }

        #endregion
    }
}
