/*
 * Checks the concurrent LRU cache with a capacity of two. Lookups through TryGetValue and the
 * indexer return Option values. A full cache drops its least recently used key, rewriting a key
 * that is already present drops nothing, and a capacity of zero is refused.
 */
using System;
using Daltatra.Caravan.Common.Collections.Concurrent;
using Xunit;

namespace Daltatra.Caravan.Common.Tests
{
    public sealed class ConcurrentLRUCacheTests
    {
        [Fact]
        public void AddedEntryIsFoundByTryGetValueAndIndexer()
        {
            var cache = new ConcurrentLRUCache<int, string>(2);
            cache.Add(1, "a");

            Assert.Equal("a", cache.TryGetValue(1).Value);
            Assert.Equal("a", cache[1].Value);
            // A missing key yields an option with no value instead of throwing; reading Value on
            // that option would throw.
            Assert.False(cache[2].HasValue);
        }

        [Fact]
        public void LeastRecentlyUsedEntryGoesWhenFull()
        {
            var cache = new ConcurrentLRUCache<int, string>(2);
            cache.Add(1, "a");
            cache.Add(2, "b");
            // Reading 1 makes 2 the least recently used.
            Assert.True(cache.TryGetValue(1).HasValue);
            // The cache already holds 2 keys, so adding a third evicts one; the earlier read made
            // key 1 recent, so key 2 goes.
            cache.Add(3, "c");

            Assert.False(cache.TryGetValue(2).HasValue);
            Assert.Equal("a", cache[1].Value);
            Assert.Equal("c", cache[3].Value);
        }

        [Fact]
        public void ReplacedKeyEvictsNothing()
        {
            var cache = new ConcurrentLRUCache<int, string>(2);
            cache.Add(1, "a");
            cache.Add(2, "b");
            // Key 1 is already present, so the count stays at 2 and key 2 survives; only the value
            // becomes "c".
            cache.Add(1, "c");

            Assert.Equal("c", cache[1].Value);
            Assert.Equal("b", cache[2].Value);
        }

        [Fact]
        public void CapacityBelowOneIsRejected()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new ConcurrentLRUCache<int, string>(0));
        }
    }
}
