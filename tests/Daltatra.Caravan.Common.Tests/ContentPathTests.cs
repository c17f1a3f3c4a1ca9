/*
 * Checks ContentPath. A path string is split on both slash and backslash, and ToString joins the
 * segments with a forward slash. Two paths compare by their ordered segments through ==, !=, both
 * Equals overloads and GetHashCode.
 */
using System;
using Daltatra.Caravan.Common.ContentManagement.Models;
using Xunit;

namespace Daltatra.Caravan.Common.Tests
{
    public sealed class ContentPathTests
    {
        [Fact]
        public void BothSeparatorsSplitAndToStringJoinsWithSlash()
        {
            var path = new ContentPath(@"a/b\c");

            Assert.Equal(new[] { "a", "b", "c" }, path.Segments);
            Assert.Equal("a/b/c", path.ToString());
        }

        [Fact]
        public void PathsWithTheSameSegmentsAreEqual()
        {
            var left = new ContentPath(@"a\b");
            var right = new ContentPath("a", "b");
            // Same segments in the reverse order; equality depends on the order, so this path must
            // differ from the others.
            var reversed = new ContentPath("b/a");

            Assert.True(left == right);
            Assert.False(left != right);
            Assert.True(left.Equals(right));
            Assert.True(left.Equals((object)right));
            Assert.Equal(left.GetHashCode(), right.GetHashCode());

            Assert.True(left != reversed);
            Assert.False(left == reversed);
            Assert.False(left.Equals(reversed));
            Assert.NotEqual(left.GetHashCode(), reversed.GetHashCode());
            Assert.False(left.Equals(null));
            // A string with the same text is not a ContentPath, so Equals(object) returns false
            // for it.
            Assert.False(left.Equals("a/b"));
        }

        [Fact]
        public void NullPathOrSegmentIsRejected()
        {
            Assert.Throws<ArgumentNullException>(() => new ContentPath((string)null));
            Assert.Throws<ArgumentNullException>(() => new ContentPath((string[])null));
            // A null segment among valid ones gives ArgumentException, not ArgumentNullException.
            Assert.Throws<ArgumentException>(() => new ContentPath("a", null));
        }
    }
}
