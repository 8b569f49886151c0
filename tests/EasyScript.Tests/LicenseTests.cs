/*
 * Checks the licensing helpers: that malformed keys are refused, what the machine code contains,
 * how pasted hex keys are read, and that Scripter still runs templates without a valid licence.
 * sProdKey, the Scripter type's GUID in upper case, is the product key for both encrypting and
 * decrypting.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MacAddresses;
using Utils;
using Xunit;

namespace EasyScript.Tests
{
  public class LicenseTests
  {
    private static readonly string sProdKey = typeof(Scripter).GUID.ToString().ToUpper();

    public LicenseTests()
    {
      RegLicenseProvider.Nagged = true;
    }

    [Fact]
    public void CheckLicenseRefusesGarbageAndEmptyKeys()
    {
      Exception ex = Assert.Throws<Exception>(() => Licensing.CheckLicense("not a license key", sProdKey));
      Assert.Equal("Invalid License key", ex.Message);
      ex = Assert.Throws<Exception>(() => Licensing.CheckLicense("", sProdKey));
      Assert.Equal("Invalid License key", ex.Message);
    }

    [Fact]
    public void MachineCodeDecryptsToProductMacsAndComputerName()
    {
      int iDiscarded;
      string sCode = Licensing.GetMachineCode("EasyScript 1.0", sProdKey);

      byte[] data = HexEncoding.GetBytes(sCode, out iDiscarded);
      // The decrypted code is split on '|': product name, MAC count, each MAC, then the computer
      // name, as in "EasyScript 1.0|2|m1|m2|NAME" for two MACs.
      string[] parts = Encryption.DecryptString(Encryption.GetEncryptor(sProdKey), data).Split('|');

      string[] macs = MacAddressReader.GetMacAddresses();
      Assert.Equal(0, iDiscarded);
      Assert.Equal("EasyScript 1.0", parts[0]);
      Assert.Equal(macs.Length, int.Parse(parts[1]));
      Assert.Equal(macs, new ArraySegment<string>(parts, 2, macs.Length));
      Assert.Equal(SystemInformation.ComputerName, parts[2 + macs.Length]);
    }

    [Fact]
    public void PastedKeyWithSpacesAndLineBreaksReadsTheSame()
    {
      byte[] bytes = { 0x0A, 0x1B, 0xFF, 0x00 };
      int iDiscarded;

      byte[] read = HexEncoding.GetBytes("  0a1B\r\nFF 00\n", out iDiscarded);

      Assert.Equal("0A1BFF00", HexEncoding.ToString(bytes));
      Assert.Equal(bytes, read);
      // Six characters are skipped: the two leading spaces, "\r\n", the inner space and the final
      // "\n".
      Assert.Equal(6, iDiscarded);
    }

    [Fact]
    public void UnlicensedScripterStillRunsTemplate()
    {
      using (Scripter s = new Scripter())
      {
        s.RunScript("trial <%= 1 + 1 %>");

        Assert.Equal("trial 2", s.Output);
        // The template still ran and produced output, although the licence check fails.
        Assert.False(LicenseManager.IsValid(typeof(Scripter)));
      }
    }
  }
}
