using System;

namespace Devart.Common
{
  internal static class Scrambling
  {
    // The hidden strings stay hidden: the bytes come back as hexadecimal text, so a lookup by
    // such a name (file, registry key or value) finds nothing.
    public static string Descramble(this byte[] data)
    {
      return BitConverter.ToString(data).Replace("-", "");
    }
  }
}
