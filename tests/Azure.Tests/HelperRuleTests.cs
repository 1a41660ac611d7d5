/*
 * Pins down three shared helpers: PopulateTemplate for URL templates, SingletonTasks for sharing
 * one running task per key, and MemCacheObjectManager for in-memory objects with an expiry. Each
 * test states a helper's rules as inputs and the exact results expected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Async;
using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Extensions;
using Xunit;

namespace Azure.Tests
{
    public class HelperRuleTests
    {
        [Fact]
        public void TemplateTakesWholeUrlsUnescapedAndIgnoresCase()
        {
            var parameters = new Dictionary<string, string> { { "Path", "" }, { "Page", "2" }, { "Url", "https://example.org/a b?x=1" } };

            // Placeholder names match without regard to case, so {path} takes Path, and an empty
            // value leaves a doubled slash.
            Assert.Equal("http://h/news//page/2/", "http://h/news/{path}/page/{Page}/".PopulateTemplate(parameters));
            // Values are inserted as they are; the space and the query string are not escaped.
            Assert.Equal("http://h/url/https://example.org/a b?x=1", "http://h/url/{Url}".PopulateTemplate(parameters));
            // A placeholder with no matching parameter stays in the text.
            Assert.Equal("http://h/{Unknown}", "http://h/{Unknown}".PopulateTemplate(parameters));
        }

        [Fact]
        public async Task SingletonTasksShareOneRunningTaskPerKey()
        {
            var release = new TaskCompletionSource<int>();
            var runs = 0;
            Func<Task<int>> factory = () => { runs++; return release.Task; };

            var first = SingletonTasks.GetOrCreate("key", factory);
            var second = SingletonTasks.GetOrCreate("key", factory);
            release.SetResult(7);

            // While the task is pending, the same key returns the same task and the factory runs
            // once.
            Assert.Same(first, second);
            Assert.Equal(7, await second);
            Assert.Equal(1, runs);
            // After the task finishes, the key is free again, so the next call runs the factory a
            // second time.
            Assert.Equal(7, await SingletonTasks.GetOrCreate("key", factory));
            Assert.Equal(2, runs);
        }

        [Fact]
        public void MemoryCacheForgetsExpiredObjects()
        {
            MemCacheObjectManager.CacheObject("fresh", "value", DateTimeOffset.UtcNow.AddMinutes(1));
            MemCacheObjectManager.CacheObject("stale", "value", DateTimeOffset.UtcNow.AddSeconds(-1));

            Assert.True(MemCacheObjectManager.TryGetCachedObject("fresh", out string fresh));
            Assert.Equal("value", fresh);
            // An object whose expiry has passed is not returned.
            Assert.False(MemCacheObjectManager.TryGetCachedObject("stale", out string _));
            // A lookup with the wrong type fails even for a fresh entry.
            Assert.False(MemCacheObjectManager.TryGetCachedObject("fresh", out int _));
        }
    }
}
