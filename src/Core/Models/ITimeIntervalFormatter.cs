/*
 * Declares how a TimeSpan is turned into display text.
 */
using System;

namespace Shared.Core.Models 
{
    public interface ITimeIntervalFormatter
    {
        string FormatInterval(TimeSpan timeSpan);
    }
}
