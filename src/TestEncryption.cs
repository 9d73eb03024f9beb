/*
 * Decrypts a hard-coded Base64 DES ciphertext at startup and logs the result. The DES key is eight
 * ASCII bytes, and the same bytes also serve as the IV. Decrypt checks the key size and the
 * ciphertext length, logs the provider's settings in debug builds, then switches to CBC with PKCS7
 * padding and decrypts everything in one TransformFinalBlock call.
 */
using System;
using System.Text;
using System.Security.Cryptography;

using UnityEngine;

public class TestEncryption : MonoBehaviour
{
    private byte[] bytes;
    private string str = "hD12iUhZxKOTyg7jgO/95pxibZXJY0AJLGgQ1Yi0PtRzN3+/EZtyfRDi5dau4xdoIFWgm+aUc+tvP7slY9sR10aU5y0t3BnD/0DwCvUz//m7PsxJ76Ly5Y0Ip6/lxc6L6mPjBuZVavLOH9TcJHxnYEDkg+sqnYapNGDD74/5VUGIE/Bz5Mrb9f+07qioZsWx2W53Pt4F4ZHUyMf4jz+5yxk3fiu8GPzzsSCOLoKHoqKPhbP7DsWf3dDrmfXrtRgfwsDOxtSOxMJTZk1RClkEFA+mi4yEGWEW72PFfOOnhSrnutpTkunLwvfNRHKdbyiGujepqWBFZfGyVqp64xVhIM87Obj+pSQ1hxKrQDyjsxbYzhloskCQYeneUmEJB7SIhNZEfmOhUwxRolmr/nxfP737OYREUzEzWpzsZWrIegCVGsfzZ54Mwnjm6kfUR22oXPPPp6kl0NsBTO7rHqlyhhCAqX/yuy9p3U1jITNwfUj7WxoegRS9DIvst5qwu4vOZ9+QAPa4wPFKKK0mz3Lf3JkdcM5ixOdcbbys6gpxKfHcGZpC8XkmkTb0MroS2Awmhk9lcojZVJSqD+aSVs5OmNxEPTl7qGhXrcI+SF8PKuWzIW/JDdBZxjN4NHu5lay5/ujyxrNhy5af+vnceNy9u4fuzVrvgH6sN1rCUFeOHO9gvM6mxPDRWN03FpvKqWNiz6d4hMrlahgNWUf9g4NPLKlgufT7PZb0lTt5enpCW9hmaEaiRZ8SE/1/uhUElFHuv1AYwipcCTwUsvZ1FquU8kQD7rpTAX67b9CiPs9xGJcNDmXBRNk/SmYK1vP/8oLuajFRSIR2jFm0oHrn5yKMF1lkAYmJ/dkDaA+hRhX0zpz5BrB2CXeNcCDYfbnNTTMUdxUYbETMGBxE0dy7TF1BN41v11UE8/uyq6zXkr+VPs/9lSqJrJz13uRPFIiW776Mci8UtvKzgrGLBB7+aEovd+O9263s4PUoc1BUbne+lmBfuz5rBGqVIxIxdXr08Ed";

    void Start()
    {
        // Builds eight bytes from a fixed four-character prefix plus the first four identifier
        // characters. Substring throws if the identifier is shorter than four characters.
        bytes = Encoding.ASCII.GetBytes("iw3q" + SystemInfo.deviceUniqueIdentifier.Substring(0, 4));
        Debug.Log(Decrypt(str));
    }

    /// <summary>
    /// Depends on Start having set bytes; if it is called earlier, bytes.Length throws
    /// NullReferenceException. Invalid Base64 input throws FormatException.
    /// </summary>
    public string Decrypt(string cryptedString)
    {
         if (string.IsNullOrEmpty(cryptedString))
         {
             return string.Empty;
         }
		
         byte[] encryptedData = Convert.FromBase64String(cryptedString);
         using (DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider())
         {
             // DES accepts only 64-bit keys, so bytes must be exactly eight long.
             if (!cryptic.ValidKeySize(bytes.Length * 8))
             {
                 throw new CryptographicException("Key with invalid size has been specified");
             }
             // The provider's IV is eight bytes, so the ciphertext must be longer than one block.
             if (encryptedData.Length <= cryptic.IV.Length)
             {
                 throw new CryptographicException("Too short encrypted data has been specified");
             }


             if (Debug.isDebugBuild)
             {
                 Debug.Log(cryptedString);
             }
			
             if (Debug.isDebugBuild)
             {
                 // Key and IV are byte arrays, so they print only their type name. They are also
                 // the provider's own generated values, not bytes.
                 Debug.Log(" Key: " + cryptic.Key +
                           " Key Size: " + cryptic.KeySize +
                           " IV: " + cryptic.IV +
                           " Mode: " + cryptic.Mode +
                           " Padding: " + cryptic.Padding +
                           " BlockSize: " + cryptic.BlockSize +
                           " FeedbackSize: " + cryptic.FeedbackSize);
             }
			
             cryptic.Mode = CipherMode.CBC;
             cryptic.Padding = PaddingMode.PKCS7;
             cryptic.BlockSize = 64;
			
             using (ICryptoTransform decryptor = cryptic.CreateDecryptor(bytes, bytes))
             {
                 // Throws CryptographicException when the key or padding does not match the
                 // ciphertext.
                 byte[] originalData = decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
                 string decryptedStr = Encoding.UTF8.GetString(originalData);
                 if (Debug.isDebugBuild)
                 {
                     Debug.Log("IV Length: " + cryptic.IV.Length);
                     Debug.Log(decryptedStr);
                 }
                 return decryptedStr;
             }
         }
     }
}
