// Stand-in for the PommaLabs.Thrower package, which no registry here serves: only the argument
// checks that Daltatra.Caravan.Common calls, each throwing the exception it is named after.
using System;

namespace PommaLabs.Thrower
{
  /// <summary>
  /// Argument checks which throw when their condition holds.
  /// </summary>
  public static class Raise
  {
    /// <summary>
    /// Checks which throw <see cref="System.ArgumentNullException"/>.
    /// </summary>
    public static class ArgumentNullException
    {
      /// <summary>
      /// Throws when <paramref name="argument"/> is null.
      /// </summary>
      public static void IfIsNull<TArg>(TArg argument, string argumentName, string message = null)
      {
        if (argument == null)
        {
          throw new System.ArgumentNullException(argumentName, message);
        }
      }
    }

    /// <summary>
    /// Checks which throw <see cref="System.ArgumentException"/>.
    /// </summary>
    public static class ArgumentException
    {
      /// <summary>
      /// Throws when <paramref name="condition"/> is true.
      /// </summary>
      public static void If(bool condition, string argumentName, string message = null)
      {
        if (condition)
        {
          throw new System.ArgumentException(message, argumentName);
        }
      }

      /// <summary>
      /// Throws when <paramref name="condition"/> is false.
      /// </summary>
      public static void IfNot(bool condition, string argumentName, string message = null)
      {
        If(!condition, argumentName, message);
      }

      /// <summary>
      /// Throws when <paramref name="value"/> is null, empty or only white space.
      /// </summary>
      public static void IfIsNullOrWhiteSpace(string value, string argumentName, string message = null)
      {
        If(string.IsNullOrWhiteSpace(value), argumentName, message);
      }
    }

    /// <summary>
    /// Checks which throw <see cref="System.ArgumentOutOfRangeException"/>.
    /// </summary>
    public static class ArgumentOutOfRangeException
    {
      /// <summary>
      /// Throws when <paramref name="argument"/> is less than <paramref name="bound"/>.
      /// </summary>
      public static void IfIsLess<TArg>(TArg argument, TArg bound, string argumentName, string message = null)
        where TArg : IComparable<TArg>
      {
        if (argument.CompareTo(bound) < 0)
        {
          throw new System.ArgumentOutOfRangeException(argumentName, argument, message);
        }
      }
    }
  }
}
