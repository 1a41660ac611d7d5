/*
 * Subscribes an email address to a newsletter through one HTTP POST and records the attempt in a
 * settings container named "newsletter_subscription". The constructor reads the
 * "NewsletterConfiguration" dictionary and puts its API key on the shared client's Authorization
 * header. Subscribe then reads the endpoint and list IDs from that same dictionary. It stores the
 * email and an empty status first, then replaces the status with "success", the failing HTTP
 * status code name, or the text of an HttpRequestException. GetSubscriptionEmail reads back the
 * stored email, or null when none has been saved.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Settings;

namespace Shared.Core.Infrastructure.Newsletter
{
    public class NewsletterSubscriptionService : INewsletterSubscriptionService
    {
        private const string NewsletterSettingsContainerName = "newsletter_subscription";
        private const string SubscriptionEmailKey = "email";
        private const string SubscriptionStatusKey = "status";
        /// <summary>
        /// Static, so one client and its default headers are shared by every instance; each
        /// constructor that finds configuration overwrites the Authorization header for all of
        /// them.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();
        private CrossSettingsContainer newsletterSettingsContainer;
        private DictionaryConfigurationItem newsletterConfiguration;
        
        public IConfigurationManager ConfigurationManager { get; }

        public NewsletterSubscriptionService(IConfigurationManager configurationManager)
        {
            // Custom may be null, which leaves this null; Subscribe reads it without a check, so
            // it relies on the dictionary being present.
            newsletterConfiguration = configurationManager.Custom?.GetDictionary("NewsletterConfiguration");

            if (newsletterConfiguration != null)
            {
                // The APIKey string is sent as the Basic credential parameter exactly as
                // configured, with no encoding applied here.
                HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", 
                    newsletterConfiguration.GetString("APIKey"));
            }
            
            newsletterSettingsContainer = new CrossSettingsContainer(NewsletterSettingsContainerName);
            
            ConfigurationManager = configurationManager;
        }

        public string GetSubscriptionEmail()
        {
            return newsletterSettingsContainer.GetValueOrDefault(SubscriptionEmailKey, (string)null);
        }

        public async Task Subscribe(string email)
        {
            // The email is saved and the status cleared before the request. An exception other
            // than HttpRequestException therefore leaves a stored email with an empty status.
            newsletterSettingsContainer.AddOrUpdateValue(SubscriptionEmailKey, email);
            newsletterSettingsContainer.AddOrUpdateValue(SubscriptionStatusKey, string.Empty);

            string endpoint = newsletterConfiguration.GetString("CreateSubscriberEndpoint");

            // Only entries that are Int32ConfigurationItem are kept; any other item type in the
            // list is skipped without error.
            var listIds = newsletterConfiguration.GetList("ListIds").OfType<Int32ConfigurationItem>().Select(v => v.Value);

            // The anonymous property names are serialized by Json.NET as the JSON field names
            // exactly as written.
            var postContent = new
            { 
                email_address = email,
                list_ids = listIds.ToArray(),
                subcribed = true
            };
            
            var requestBody = JsonConvert.SerializeObject(postContent);

            StringContent jsonContent = new StringContent(requestBody, Encoding.UTF8, "application/json");

            try
            {
                var result = await HttpClient.PostAsync(endpoint, jsonContent);

                if (!result.IsSuccessStatusCode)
                {                    
                    // Records the enum name of the status, for example "BadRequest" for a 400
                    // response.
                    newsletterSettingsContainer.AddOrUpdateValue(SubscriptionStatusKey, result.StatusCode.ToString());
                    return;
                }

                newsletterSettingsContainer.AddOrUpdateValue(SubscriptionStatusKey, "success");                
            }
            catch (HttpRequestException ex)
            {
                // The whole exception text, including its stack trace, becomes the stored status.
                newsletterSettingsContainer.AddOrUpdateValue(SubscriptionStatusKey, ex.ToString());
            }
        }
    }
}
