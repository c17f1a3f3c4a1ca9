using System;
using System.Collections.Generic;
using System.Linq;
using PommaLabs.Thrower;

namespace Daltatra.Caravan.Common.ContentManagement.Models
{
  /// <summary>
  /// Abstraction over an hierarchic path structure.
  /// </summary>
  public struct ContentPath : IEquatable<ContentPath>
  {
    /// <summary>
    /// Enumerable collection containing every path segment.
    /// </summary>
    public IEnumerable<string> Segments { get; }

    /// <summary>
    /// Path constructor.
    /// </summary>
    /// <param name="path">The whole path. It cannot be null.</param>
    public ContentPath(string path)
    {
      Raise.ArgumentNullException.IfIsNull(path, nameof(path));
      // Both separators split the path. Leading, trailing or doubled separators produce empty
      // segments, so "a//b" gives three segments.
      Segments = path.Split('/', '\\');
    }

    /// <summary>
    /// Path constructor.
    /// </summary>
    /// <param name="segments">Path segments. It cannot be null and it cannot contain null elements.</param>
    public ContentPath(params string[] segments)
    {
      // The array is kept as passed, not copied, so changes the caller makes later show through
      // Segments and the hash code.
      Raise.ArgumentNullException.IfIsNull(segments, nameof(segments));
      Raise.ArgumentException.If(segments.Any(s => s == null), nameof(segments));
      Segments = segments;
    }

    /// <summary>
    /// Indicates whether the current path is equal to another path.
    /// </summary>
    /// <returns>
    /// true if the current path is equal to the <paramref name="other"/> parameter; otherwise, false.
    /// </returns>
    /// <param name="other">A path to compare with this path.</param>
    public bool Equals(ContentPath other)
    {
      // On a default instance Segments is null and SequenceEqual throws; the same happens in ==,
      // != and GetHashCode.
      return Segments.SequenceEqual(other.Segments);
    }

    /// <summary>
    /// Determines whether the specified <see cref="T:System.Object" /> is equal to this instance.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="T:System.Object" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      // A boxed ContentPath compares by segments, so two paths are equal when their segments match
      // in order.
      return obj is ContentPath && Equals((ContentPath)obj);
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    /// <returns>
    /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
    /// </returns>
    public override int GetHashCode()
    {
      // Overflow wraps instead of throwing. Example: segments ["a"] give 41*37 +
      // "a".GetHashCode().
      unchecked
      {
        var hash = 41;

        foreach (var element in Segments)
        {
          // Order matters, so "a/b" and "b/a" hash differently.
          hash = (hash * 37) + element.GetHashCode();
        }

        return hash;
      }
    }

    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns></returns>
    public static bool operator ==(ContentPath left, ContentPath right)
    {
      return left.Segments.SequenceEqual(right.Segments);
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns></returns>
    public static bool operator !=(ContentPath left, ContentPath right)
    {
      return !left.Segments.SequenceEqual(right.Segments);
    }

    /// <summary>
    /// Returns a <see cref="T:System.String" /> that represents the current <see cref="T:System.Object" />.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.String" /> that represents the current <see cref="T:System.Object" />.
    /// </returns>
    public override string ToString()
    {
      // The output always uses "/", so a path built from "a\\b" prints as "a/b".
      return string.Join("/", Segments);
    }
  }
}
