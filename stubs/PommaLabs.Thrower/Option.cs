// Stand-in for the PommaLabs.Thrower package, which no registry here serves: the optional value
// that Daltatra.Caravan.Common's cache returns.
using System;

namespace PommaLabs.Thrower
{
  /// <summary>
  /// A value which may be missing.
  /// </summary>
  /// <typeparam name="T">Value type.</typeparam>
  public struct Option<T>
  {
    private readonly T _value;

    internal Option(T value)
    {
      _value = value;
      HasValue = true;
    }

    /// <summary>
    /// True when a value is present.
    /// </summary>
    public bool HasValue { get; }

    /// <summary>
    /// The value; reading it when none is present throws <see cref="InvalidOperationException"/>.
    /// </summary>
    public T Value => HasValue ? _value : throw new InvalidOperationException("Option has no value");
  }

  /// <summary>
  /// Builds <see cref="Option{T}"/> values.
  /// </summary>
  public static class Option
  {
    /// <summary>
    /// An option holding <paramref name="value"/>.
    /// </summary>
    public static Option<T> Some<T>(T value) => new Option<T>(value);

    /// <summary>
    /// An option holding no value.
    /// </summary>
    public static Option<T> None<T>() => default(Option<T>);
  }
}
