/*
 * Derives a Rijndael key and IV from one string by splitting its characters by position. It then
 * encrypts ASCII text to bytes, or decrypts bytes back to ASCII text, with whatever algorithm
 * object is passed in. Both builders put even-indexed characters into the key and odd-indexed
 * characters into the IV. The first builder also drops every lowercase 's' and lowercases the rest
 * beforehand. The algorithm object carries the key and IV into the encrypt and decrypt calls, so
 * both sides need the same builder input.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace RijndaelCrypto
{
    internal class RijndaelHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rijndael BuildRijndaelFromKeyString(object e)
        {
            short B1
;
        
            string cs, b1  
;         
            // Splitting on 's' with RemoveEmptyEntries removes each lowercase 's', while an
            // uppercase 'S' survives and becomes 's' after ToLower, so "aSbsc" gives "aSb" and
            // "c", joined as "asbc".
            string[] cc = ((string)e).Split("s".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            StringBuilder o3 = new           StringBuilder(32);
            for (int template = 0; template < cc.Length; template++)
                o3.Append(((string)cc[template]).ToLower());
            b1 = o3.ToString(); 
            char[] chars = b1.ToCharArray();

            StringBuilder              o1   = new StringBuilder(16);  
            // Even indices go to the key, so "asbc" yields key "ab" and, in the next loop, IV
            // "sc".
            for (                    B1              =          0; 
            B1 
            < 
            ( 
            chars
            ).  Length   ;        
            B1+=2) 

{ 
                                                                o1      .    Append(chars[B1])    ; }
            cs = o1.ToString();
            StringBuilder ivBuilder = new StringBuilder(32);

            for (short q = 1;               
           
            ( 
            q < chars.Length
            ); 

            q+=2)
            {

                ivBuilder.Append(chars[q]);}
            Rijndael rijndael = Rijndael.Create();
            rijndael.BlockSize = 128;
            // Each ASCII character becomes one byte, so the key characters must number 16, 24 or
            // 32, or setting Key throws.
            rijndael.Key = Encoding.ASCII.GetBytes(cs);
            // With a 128-bit block the IV must be exactly 16 bytes, so the input needs 16
            // odd-position characters.
            rijndael.IV = Encoding.ASCII.GetBytes(ivBuilder.ToString());
            return rijndael;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rijndael BuildRijndaelFromChars(object e)
        {
            short evenIndex, oddIndex;
     
            string w, f;
       
            StringBuilder x = new StringBuilder(16);      

            // Same even/odd split as above but with no 's' removal or lowercasing, so a
            // 32-character input gives a 16-byte key and a 16-byte IV.
            char[] k = ((string)e).ToCharArray();

            for ( 
                evenIndex=0; 

                evenIndex < k.Length; 
                evenIndex= (short)(evenIndex + 2))
            {
                x.Append(k[evenIndex]);
            }

            w = x.ToString();
            // Clearing the builder keeps the key characters out of the IV string.
            x.Length = 0;
            
            for
                (
                oddIndex = 1
                ; 

                oddIndex
                

                    < k.Length; 


                oddIndex= (short)(oddIndex + 2)

                )
            {
                x.Append(k[oddIndex]);
            }
            f = x.ToString();

            Rijndael rijndael = Rijndael.Create();
            rijndael.BlockSize = 128;
            rijndael.Key = Encoding.ASCII.GetBytes(w);
            rijndael.IV = Encoding.ASCII.GetBytes(f);
            return rijndael;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] EncryptBytes(object e, object o)
        {
            byte[] z = null;
            SymmetricAlgorithm algorithm = (SymmetricAlgorithm)e;
            string text = (string)o;
            System.Text.ASCIIEncoding f = new System.Text.ASCIIEncoding();
            var g = new MemoryStream(text.Length + 16);
            var h = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV);
            using (g)
            using (CryptoStream cryptStream = new CryptoStream(g, h, CryptoStreamMode.Write))
            {
                // ASCII encoding turns characters outside its range into '?', so such text will
                // not round-trip.
                z = f.GetBytes(text);
                cryptStream.Write(z, 0, z.Length);
                // Writes the padded final block, without which the ciphertext read from g would
                // lack its tail.
                cryptStream.FlushFinalBlock();
                z = g.ToArray();
            }
            return z;
        }

         [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string DecryptToString(object e, object o)
        {
            string z = null;
            SymmetricAlgorithm algorithm = (SymmetricAlgorithm)e;
            byte[] data = (byte[])o;
            System.Text.ASCIIEncoding f = new System.Text.ASCIIEncoding();
            var g = new MemoryStream(data);
            var h = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV);
            int l;
            using (g)
            using (CryptoStream cryptStream = new CryptoStream(g, h, CryptoStreamMode.Read))
            {
                // Decrypted output is never longer than the ciphertext, so a buffer of data.Length
                // bytes is large enough.
                byte[] bytes = new byte[data.Length];
                l = cryptStream.Read(bytes, 0, bytes.Length);
                // Only the l bytes that Read reported are decoded, leaving the unused buffer tail
                // out of the string.
                z = f.GetString(bytes, 0, l);
            }
            return z;
        }
    }
}
