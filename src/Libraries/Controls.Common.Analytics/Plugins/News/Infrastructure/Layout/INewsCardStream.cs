/*
 * Adds settable from and to date-time offsets and a query path to a card stream with behaviour.
 */
#nullable enable

using System;
using Shared.Core.Infrastructure.Layout;

namespace Plugins.News.Infrastructure.Layout
{
    public interface INewsCardStream : ICardStreamWithBehaviour
    {
        DateTimeOffset FromDateTime { get; set; }

        DateTimeOffset ToDateTime { get; set; }

        string QueryPath { get; set; }
    }
}
