using System;
using System.Text;

namespace Utils
{
  /// <summary>
  /// Writes bytes as hex text and reads them back, as license keys and machine codes are passed
  /// around as text.
  /// </summary>
  public class HexEncoding
  {
    public static string ToString(byte[] bytes)
    {
      StringBuilder sb = new StringBuilder(bytes.Length * 2);
      foreach (byte b in bytes)
      {
        sb.Append(b.ToString("X2"));
      }
      return sb.ToString();
    }

    /// <summary>
    /// Reads each pair of hex digits as one byte. Any other character, such as the spaces and
    /// line breaks of a key pasted into a multi-line box, is skipped, as is a last unpaired
    /// digit; iDiscarded is the count skipped.
    /// </summary>
    public static byte[] GetBytes(string sHex, out int iDiscarded)
    {
      StringBuilder sbDigits = new StringBuilder(sHex.Length);
      iDiscarded = 0;
      foreach (char c in sHex)
      {
        if (Uri.IsHexDigit(c))
          sbDigits.Append(c);
        else
          iDiscarded++;
      }
      if (sbDigits.Length % 2 != 0)
      {
        sbDigits.Length--;
        iDiscarded++;
      }
      byte[] bytes = new byte[sbDigits.Length / 2];
      for (int i = 0; i < bytes.Length; i++)
      {
        bytes[i] = Convert.ToByte(sbDigits.ToString(i * 2, 2), 16);
      }
      return bytes;
    }
  }
}
