/*
 * Declares sending a beacon to a URI, with no result returned.
 */
using System;

namespace Shared.Core.Infrastructure.Networking 
{
    public interface IDataSender
    {
        void SendBeacon(Uri uri);
    }
}
