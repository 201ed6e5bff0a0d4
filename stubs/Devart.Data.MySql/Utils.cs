// Stand-in for the MySQL data provider runtime's helper functions the design-time code calls.
using System;

namespace Devart.Common
{
  public static partial class Utils
  {
    public static bool IsNull(object value)
    {
      return value == null || value is DBNull;
    }

    public static bool IsEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    public static bool Compare(string first, string second)
    {
      return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
    }
  }
}
