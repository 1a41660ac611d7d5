/*
 * Reads the data sources from the configuration manifest once, during construction, into a
 * dictionary keyed by source id, and answers lookups from that dictionary. LoadManifest converts
 * each usable manifest entry into a DataSourceInfo, and TryGetDataSourceInfo only reads the
 * finished dictionary.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Configuration.Manifest;

namespace Shared.Core.Infrastructure.Downloaders
{
    public class DataSourceManager : IDataSourceManager
    {
        private Dictionary<string, DataSourceInfo> dataSources;

        private readonly IConfigurationManager configurationManager;

        public DataSourceManager(IConfigurationManager configurationManager)
        {
            this.configurationManager = configurationManager;
            dataSources = new Dictionary<string, DataSourceInfo>();
            LoadManifest();
        }

        /// <summary>
        /// A null id returns false with a null info, because Dictionary lookups reject null keys.
        /// Matching is case-sensitive, since the dictionary uses the default string comparer.
        /// </summary>
        public bool TryGetDataSourceInfo(string dataSourceId, out DataSourceInfo info)
        {
            if (dataSourceId != null)
            {
                return dataSources.TryGetValue(dataSourceId, out info);
            }
            info = null;
            return false;
        }

        private void LoadManifest()
        {
            // Entries are built into a local dictionary that is assigned to the field only after
            // every manifest entry has been processed.
            Dictionary<string, DataSourceInfo> dataSourceCache = new();

            foreach (DataSource dataSource in configurationManager.Manifest.DataSources)
            {
                // Sources with a blank id or a blank URL template are skipped silently rather than
                // rejected.
                if (string.IsNullOrWhiteSpace(dataSource.Id) == false &&
                    string.IsNullOrWhiteSpace(dataSource.UrlTemplate) == false)
                {
                    // new HttpMethod throws when Type is null or empty, which aborts construction
                    // of the manager.
                    DataSourceInfo dataSourceInfo = new()
                    {
                        DataServiceId = dataSource.Id,
                        Enable = dataSource.Enable,
                        Method = new HttpMethod(dataSource.Type),
                        UrlTemplate = dataSource.UrlTemplate.Trim(),
                        PayloadTemplate = dataSource.PayloadTemplate,
                        DisableVersionParam = dataSource.DisableVersionParam,
                        UseCookies = dataSource.UseCookies,
                        HonorServerExpiry = dataSource.HonorServerExpiry,
                        IgnorableErrorCodesForInstrumentation = dataSource.IgnorableErrorCodesForInstrumentation,
                        DataSourceDefaultExpiry = dataSource.DefaultExpiry,
                        CacheControl = dataSource.CacheControl
                    };
                    
                    // A DataFormat string that does not parse as a DataSourceFormat name or
                    // number, null included, falls back to GZip; the parse is case-sensitive.
                    if (Enum.TryParse(dataSource.DataFormat, out DataSourceFormat outputFormat))
                    {
                        dataSourceInfo.DataFormat = outputFormat;
                    }
                    else
                    {
                        dataSourceInfo.DataFormat = DataSourceFormat.GZip;
                    }
                    // Add throws ArgumentException on a repeated id, so two manifest entries with
                    // the same id make the constructor fail.
                    dataSourceCache.Add(dataSource.Id, dataSourceInfo);
                }
            }
            dataSources = dataSourceCache;
        }
    }
}
