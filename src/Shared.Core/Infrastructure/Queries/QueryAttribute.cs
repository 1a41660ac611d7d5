/*
 * Attribute that names the data source a query class targets; CachedQueryExecutor reads it to pick
 * the source. Only one is allowed per class.
 */
using System;

namespace Shared.Core.Infrastructure.Queries
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class QueryAttribute : Attribute
    {
        public string DataSourceId { get; set; }
    }
}
