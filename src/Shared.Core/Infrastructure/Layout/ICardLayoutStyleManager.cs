/*
 * Tracks registered card layout styles and the current one, and raises CardLayoutStyleChanged with
 * the style info. It has an explicit Initialize step and an IsInitialized flag.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
    public interface ICardLayoutStyleManager
    {
        event EventHandler<CardLayoutStyleInfo> CardLayoutStyleChanged;

        CardLayoutStyleInfo CurrentStyleInfo { get; }

        ICardLayoutStyle CurrentStyle { get; }

        void SetCurrentStyle(string style, bool setByUser);

        void RegisterCardLayoutStyle(ICardLayoutStyle cardLayoutStyle);

        bool UpdateStyle();

        bool IsInitialized { get; }

        void Initialize();

        ICardLayoutStyle CreateLayoutStyle();
    }
}
