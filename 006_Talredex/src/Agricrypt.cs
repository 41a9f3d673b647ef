/*
 * Encrypts a string with AES under a UTF-8 key and turns the result into a URL-friendly Base64
 * token, and reverses that. The token is the random IV followed by the ciphertext, Base64-encoded,
 * with '+', '/' and '=' swapped for '~', '_' and '-'. DecryptUrl undoes the swap, reads the IV
 * back from the front and decrypts the rest with the same key. Both methods write failures to the
 * console and return null instead of throwing.
 */
using System.Security.Cryptography;
using System.Text;

namespace Talredex;

public class Agricrypt {
    public static string GetEncryptedUrl(string message, string keyString) {
        string encryptedMsg;

        try {
            using (MemoryStream memStream = new()) {
                using (Aes aes = Aes.Create()) {
                    byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(keyString);
                    // The key's UTF-8 byte count must be a valid AES key size (16, 24 or 32
                    // bytes), or this assignment throws and the method returns null.
                    aes.Key = keyArray;

                    byte[] IV = aes.IV;
                    // The IV goes first and unencrypted, so the decryptor can recover it from the
                    // token itself.
                    memStream.Write(IV, 0, IV.Length);
                    System.Console.WriteLine($"IV length {IV.Length}");

                    using (CryptoStream cryptoStream = new(memStream, aes.CreateEncryptor(), CryptoStreamMode.Write)) {
                        using (StreamWriter encryptWriter = new(cryptoStream)) {
                            // WriteLine appends a newline, so the decrypted text comes back with
                            // that line terminator at its end.
                            encryptWriter.WriteLine(message);
                        }
                    }
                }

                encryptedMsg = Convert.ToBase64String(memStream.ToArray());
            }
        } catch (Exception ex) {
            Console.WriteLine($"The encryption failed. {ex}");
            return null!;
        }


        var specialChars = new[] { '+', '/', '=' };
        var specialValues = new[] { '~', '_', '-' };

        // Swaps characters that need escaping in URLs, e.g. "ab+/==" becomes "ab~_--".
        for (int i = 0; i < specialChars.Length; i++)
            encryptedMsg = encryptedMsg.Replace(specialChars[i], specialValues[i]);

        return encryptedMsg;
    }

    public static async Task<string> DecryptUrl(string encodedurl, string keyString) {
        string encodedmessage = encodedurl;

        try {
            char[] specialChars = new[] { '+', '/', '=' };
            char[] specialValues = new[] { '~', '_', '-' };

            // The replacement characters never occur in standard Base64, so swapping them back is
            // unambiguous.
            for (int i = 0; i < specialChars.Length; i++)
                encodedmessage = encodedmessage.Replace(specialValues[i], specialChars[i]);

            byte[] message = Convert.FromBase64String(encodedmessage);
            using (MemoryStream memStream = new(message)) {
                using (Aes aes = Aes.Create()) {
                    byte[] IV = new byte[aes.IV.Length];
                    int byteRead = aes.IV.Length;
                    int totalRead = 0;

                    // Loops because Stream.Read may return fewer bytes than asked, and stops early
                    // if the stream ends before a full IV has been read.
                    while (byteRead > 0) {
                        int num = memStream.Read(IV, totalRead, byteRead);

                        if (num == 0)
                            break;

                        totalRead += num;
                        byteRead -= num;
                    }

                    byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(keyString);

                    using (CryptoStream cryptoStream = new CryptoStream(
                               memStream,
                               aes.CreateDecryptor(keyArray, IV),
                               CryptoStreamMode.Read)) {
                        using (StreamReader decryptReader = new StreamReader(cryptoStream)) {
                            return await decryptReader.ReadToEndAsync();
                        }
                    }
                }
            }
        } catch (Exception ex) {
            Console.WriteLine($"The decryption failed. {ex}");
        }

        return null!;
    }
}
