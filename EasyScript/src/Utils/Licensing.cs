/*
 * Builds and checks machine-bound license data with a Rijndael cipher whose key and IV come from
 * the product key. GetMachineCode joins machine details with '|', encrypts them and returns hex
 * text. CheckLicense decodes and decrypts a license key, reads its MAC list, and returns once a
 * current MAC address matches one of them.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace Utils
{
  class Licensing
  {
    /// <summary>
    /// For example, with two adapters A and B the plain text is
    /// version|2|A|B|computer|owner|organization before it is encrypted and hex-encoded.
    /// </summary>
    internal static string GetMachineCode ( string sProductVer, string sProdKey )
    {
      string[] macs = MacAddresses.MacAddressReader.GetMacAddresses();
      StringBuilder sbMachineInfo = new StringBuilder();

      sbMachineInfo.Append( sProductVer );
      sbMachineInfo.Append( '|' );
      sbMachineInfo.Append(macs.Length.ToString());
      sbMachineInfo.Append( '|' );
      foreach(string mac in macs)
      {
        sbMachineInfo.Append(mac);
        sbMachineInfo.Append('|');
      }
      sbMachineInfo.Append ( SystemInformation.ComputerName );
      string sCopyFrom;
      RegistryKey cvKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion", false);
      if ( cvKey != null )
      {
        sCopyFrom = cvKey.GetValue("RegisteredOwner") as string;
        sbMachineInfo.Append( '|' );
        sbMachineInfo.Append( sCopyFrom );
        sCopyFrom = cvKey.GetValue("RegisteredOrganization") as string;
        sbMachineInfo.Append( '|' );
        sbMachineInfo.Append( sCopyFrom );
      }
      else
      {
        // Keeps the same field count as when the owner and organization are read, with both left
        // empty.
        sbMachineInfo.Append( "||" );
      }
      sCopyFrom = sbMachineInfo.ToString();
      Rijndael Crypto = Encryption.GetEncryptor( sProdKey );
      byte[] edata = Encryption.EncryptString ( Crypto, sCopyFrom );
      sCopyFrom = HexEncoding.ToString(edata);
      return sCopyFrom;
    }

    /// <summary>
    /// Decrypted layout: product, memo, MAC count n, n addresses, two skipped fields, an OLE
    /// Automation date and a memo. With n = 2 the addresses are fields 3 and 4, fields 5 and 6 are
    /// skipped, the date is field 7 and the memo field 8.
    /// </summary>
    internal static void CheckLicense(string sLicKey, string sProdKey)
    {
      // Any failure in decoding, splitting, parsing or matching is replaced by the same "Invalid
      // License key" exception.
      try
      {
        int iBits;
        Rijndael Crypto = Encryption.GetEncryptor(sProdKey);
        byte[] vData = HexEncoding.GetBytes( sLicKey, out iBits );
        string sDecode = Encryption.DecryptString(Crypto, vData);
        string[] saTemp;
        
        saTemp = sDecode.Split('|');
        string sProduct = saTemp[0];
        string sMemo2 = saTemp[1];
        int cMacUsed = Int32.Parse(saTemp[2]);
        int iReadIx = 3;
        string[] saMacs = new string[cMacUsed];
        for ( int i = 0; i < cMacUsed; i++ )
        {
          saMacs[i] = saTemp[iReadIx];
          ++iReadIx;
        }
        string sSkip = saTemp[iReadIx];
        ++iReadIx;
        sSkip = saTemp[iReadIx];
        ++iReadIx;
        DateTime oLast = DateTime.FromOADate(Double.Parse(saTemp[iReadIx]));
        ++iReadIx;
        string sMemo = saTemp[iReadIx];
        ++iReadIx;

        // Returns on the first exact, case-sensitive match, so one matching adapter is enough.
        string[] macs = MacAddresses.MacAddressReader.GetMacAddresses();
        foreach (string sTmp in macs)
        {
          foreach ( string sTmp2 in saMacs )
          {
            if ( sTmp2 == sTmp )
            {
              return;
            }
          }
        }
        throw new Exception("License info mismatch - EasyScript is not licensed to run on this machine.");
      }
      catch ( Exception ex )
      {
        throw new Exception("Invalid License key");
      }
    }
  }
  public class Encryption
  {
    /// <summary>
    /// Dashes are removed and the rest lower-cased; even-indexed characters form the key and
    /// odd-indexed ones the IV, each as ASCII bytes. A 36-character GUID leaves 32 hex characters,
    /// giving a 16-byte key and a 16-byte IV that fit the 128-bit block.
    /// </summary>
    public static Rijndael GetEncryptor(string sProdKey)
    {
      string sKey;
      string sIV;
      StringBuilder sb = new StringBuilder(32);
      string[] sp = sProdKey.Split("-".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
      int ix;
      for ( ix=0; ix<sp.Length; ix++ )
      {
        sb.Append(sp[ix].ToLower());
      }
      char[] cs = sb.ToString().ToCharArray();

      sb = new StringBuilder(16);
      short ich;
      for ( ich=0; ich<cs.Length; ich+=2)
      {
        sb.Append(cs[ich]);
      }
      sKey = sb.ToString();

      sb.Length = 0;

      for ( ich=1; ich<cs.Length; ich+=2)
      {
        sb.Append(cs[ich]);
      }
      sIV = sb.ToString();

      Rijndael RM = Rijndael.Create();
      RM.BlockSize = 128;
 
      RM.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
      byte[] vector = System.Text.Encoding.ASCII.GetBytes(sIV);
      RM.IV = vector;

      return RM;
    }

    /// <summary>
    /// ASCII encoding turns any non-ASCII character into '?'; FlushFinalBlock writes the padded
    /// last block before the buffer is copied out.
    /// </summary>
    public static byte[] EncryptString(Rijndael rijndaelAlg, string sData)
    {
      byte[] vAsmBits = null;
      ASCIIEncoding asen = new ASCIIEncoding();
      MemoryStream msOut = new MemoryStream(sData.Length+16);

      ICryptoTransform icEnc = rijndaelAlg.CreateEncryptor (rijndaelAlg.Key, rijndaelAlg.IV);
      CryptoStream csEnc = new CryptoStream(msOut, icEnc, CryptoStreamMode.Write);
      try
      {
        vAsmBits = asen.GetBytes(sData);
        csEnc.Write(vAsmBits, 0, vAsmBits.Length);
        csEnc.FlushFinalBlock();
        vAsmBits = msOut.ToArray();
      }
      finally
      {
        csEnc.Close();
        msOut.Close();
      }
      return vAsmBits;
    }

    /// <summary>
    /// The buffer is as long as the ciphertext, which is never shorter than the plaintext once
    /// padding is removed; only the iTot bytes that Read returns are decoded.
    /// </summary>
    public static string DecryptString(Rijndael rijndaelAlg, byte[] vData)
    {
      string sData = null;
      ASCIIEncoding asen = new ASCIIEncoding();
          
      MemoryStream msEnc = new MemoryStream(vData);
      ICryptoTransform icEnc = rijndaelAlg.CreateDecryptor(rijndaelAlg.Key, rijndaelAlg.IV);
      CryptoStream csEnc = new CryptoStream(msEnc, icEnc, CryptoStreamMode.Read);
      try
      {
        byte[] tmp = new byte[vData.Length];
        int iTot = csEnc.Read(tmp, 0, tmp.Length);
        sData = asen.GetString(tmp, 0, iTot);
      }
      finally
      {
        csEnc.Close();
        msEnc.Close();
      }
      return sData;
    }
  }
}
