/*
 * Exposes repository, feedback and contact URLs. It also builds edit, contributing and image cache
 * URLs from a path, a title, or an image and a width.
 */
namespace Shared.Core.Infrastructure.URLs 
{
    public interface IUrls
    {
        string GitHubRepositoryUrl { get; }
        string FeedbackReportUrl { get; }
        string ContactInfoUrl { get; }
        string GetGitHubEditUrl(string path);
        string GetContributingUrl(string path = null, string title = null);
        string GetImageCacheUrl(string originalImage, int width);
    }
}
