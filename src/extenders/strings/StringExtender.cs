/*
 * Extension method that reports whether a string equals any of several values under one comparison
 * rule.
 */
using System;

namespace extenders.strings
{
  static public class StringExtender
  {
    static public bool CompareIndicators (this string data, StringComparison compareType, params string[] compareValues)
    {
      // Returns at the first match; with no values given, the loop is skipped and the result is
      // false.
      foreach (string value in compareValues)
        if (data.Equals (value, compareType)) return true;
      return false;
    }
  }
}
