/*
 * Gives a data model a settable expiry time, held as a DateTimeOffset.
 */
using System;

namespace Shared.Core.Models 
{
    public interface IDataModelWithMetaData
    {
        DateTimeOffset ExpiryTime { get; set; }
    }
}
