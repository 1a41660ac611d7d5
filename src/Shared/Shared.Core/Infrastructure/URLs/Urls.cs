/*
 * Builds URLs from values in the configuration's custom section. The repository edit link is
 * wrapped in a login redirect. The contributing page gets a query with the theme, an optional
 * title and an optional edit link. An image cache URL comes either from a configured template
 * filled with a hex MD5 hash of the lowercased image name, or from an image proxy URL that carries
 * the escaped image address and the width. Configuration and theme settings are read again on
 * every call, so later URLs reflect changes to them.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Themes;

namespace Shared.Core.Infrastructure.URLs
{
    public class Urls : IUrls
    {
        /// <summary>
        /// One MD5 instance is shared by every Urls object and used only by GetMD5Hash.
        /// </summary>
        private static readonly MD5 md5Hash = MD5.Create();

        private readonly IConfigurationManager configurationManager;
        private readonly IThemeSettings themeSettings;

        public Urls(IConfigurationManager configurationManager, IThemeSettings themeSettings)
        {
            this.configurationManager = configurationManager;
            this.themeSettings = themeSettings;
        }

        public string GitHubRepositoryUrl => this.configurationManager.Custom.GetString("GitHubRepository");

        public string FeedbackReportUrl => this.configurationManager.Custom.GetString("FeedbackReportUrl");

        public string ContactInfoUrl => this.configurationManager.Custom.GetString("PrivacyStatementLink");

        public string GetGitHubEditUrl(string path)
        {
            // For example, repository "R" and path "docs/a.md" give "R/blob/master/docs/a.md". The
            // whole value is then escaped as the return_to parameter, so its slashes and any '?'
            // or '&' stay inside that one parameter.
            var editUrl = this.GitHubRepositoryUrl + "/blob/master/" + path;
            var url = "https://github.com/login?return_to=" + Uri.EscapeDataString(editUrl);
            return url;
        }

        public string GetContributingUrl(string? path = null, string? title = null)
        {
            // The query always starts with mode and theme. Title and editUrl are appended only
            // when they are non-empty.
            var query = "?mode=chromeless&theme=" + this.themeSettings.CurrentTheme.ToString().ToLower();

            if (!string.IsNullOrEmpty(title))
            {
                query += "&title=" + Uri.EscapeDataString(title);
            }

            if (!string.IsNullOrEmpty(path))
            {
                var editUrl = this.GetGitHubEditUrl(path);
                // The edit URL already contains an escaped return_to, and it is escaped again here
                // so that it nests as a single editUrl value.
                query += "&editUrl=" + Uri.EscapeDataString(editUrl);
            }

            return this.configurationManager.Custom.GetString("ContributingUrl") + query;
        }

        public string GetImageCacheUrl(string originalImage, int width)
        {
            var template = this.configurationManager.Custom.GetString("ImageCacheUrl");
            // An empty or missing template falls back to the proxy URL, which is the only branch
            // that uses width.
            if (!string.IsNullOrEmpty(template))
            {
                // Lowercasing first makes names that differ only in case map to the same hash, and
                // the template's {0} receives the 32-character digest.
                var hashedName = GetMD5Hash(originalImage?.ToLower());
                var imageUrl = string.Format(template, hashedName);
                return imageUrl;
            }

            // Proxy URL using Google's image resizer + quicker caching
            var cacheUrl = string.Format("https://images1-focus-opensocial.googleusercontent.com/gadgets/proxy?url={0}&container=focus&resize_w={1}&refresh=18000", Uri.EscapeDataString(originalImage), width);
            return cacheUrl;
        }

        private static string GetMD5Hash(string? input)
        {
            var data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            var sBuilder = new StringBuilder();
            // Each of the 16 hash bytes becomes two lowercase hex digits, giving a 32-character
            // string.
            for (var i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }
    }
}
