/*
 * Encrypts and decrypts strings with AES-256 in ECB mode with PKCS7 padding, and exchanges
 * ciphertext as Base64 text. A 32-byte key is derived from a pass phrase and kept in a static
 * field shared by every instance and subclass. A constructor given a non-empty phrase replaces
 * both the static default and the derived key. EncryptData and DecryptData derive the key from
 * DefaultKey on first use if none exists yet. Errors go to the debug output, and the public
 * methods return an empty or null string instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace PhoneCleanView.Utilities.AESManager
{
    /// <summary>
    /// AES 数据加密操作类
    /// </summary>
    public abstract class BaseAES
    {        
        //默认AES密钥信息
        public static string DefaultKey = "PLACEHOLDER_AES_KEY";

        //根据传入密钥信息生成转换后用于加密操作AES密钥
        private static byte[] _aesKey = null;
        /// <summary>
        /// Static, so the key last derived by any constructor is the one every later encrypt or
        /// decrypt call uses, across all instances.
        /// </summary>
        public static byte[] AesKey
        {
            get { return _aesKey; }
            set { _aesKey = value; }
        }

        public BaseAES()
        {
        }

        /// <summary>
        /// An empty argument keeps the current DefaultKey; the key is re-derived either way,
        /// overwriting any earlier AesKey.
        /// </summary>
        public BaseAES(string defaultKey)
        {            
            if (!string.IsNullOrEmpty(defaultKey))
            {
                DefaultKey = defaultKey;
            }

            ConvertPassKeyToByte(DefaultKey);
        }

        /// <summary>
        /// 根据传入密钥，生成转换后用于加密的密钥信息
        /// </summary>
        /// <param name="passKey">内置于加密类中的默认密钥数据</param>
        private static void ConvertPassKeyToByte(string passKey)
        {
            // An empty phrase leaves AesKey unchanged, so a previously derived key stays in use.
            if (string.IsNullOrEmpty(passKey))
            {
                Debug.Write("Password Key Is Null.");
                return;
            }

            // Longer phrases are cut to their first 32 characters before encoding.
            if (passKey.Length > 32)
            {
                try
                {
                    AesKey = Encoding.UTF8.GetBytes(passKey.Substring(0, 32));
                }
                catch (Exception ex)
                {
                    AesKey = null;
                    Debug.Write("Convert Key to byte is exception[>32]:" + ex.Message);
                }

            }
            else
            {

                // Shorter phrases are encoded and copied into a fixed 32-byte array with the rest
                // left as zero bytes. For example, a 3-character ASCII phrase gives its 3 bytes
                // followed by 29 zeros. Encoded bytes beyond 32 are dropped.
                AesKey = new byte[32];

                try
                {
                    byte[] keyBytes = Encoding.UTF8.GetBytes(passKey);
                    for (int i = 0; i < 32; i++)
                    {
                        if (i < keyBytes.Length)
                        {
                            AesKey[i] = keyBytes[i];
                        }
                        else
                        {
                            AesKey[i] = 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    AesKey = null;
                    Debug.Write("Convert Key to byte is exception:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 加密(ASCII)
        /// </summary>
        /// <param name="toEncrypt"></param>
        /// <returns></returns>
        private static string AESEncrypt(string toEncrypt)
        {
            string strResult = "";

            if (AesKey == null)
            {
                throw new Exception("AES Encrypt Key Is Null.");
            }

            // Only a 32-byte key is accepted, which makes this AES-256.
            if (AesKey.Length != 32)
            {
                throw new Exception("AES Encrypt Key Is Invalid.");
            }

            if (String.IsNullOrEmpty(toEncrypt))
            {
                throw new Exception("AES Encrypt Content Is Null.");
            }

            // RijndaelManaged keeps its default 128-bit block, so this is AES. ECB needs no IV, so
            // the same plaintext and key always give the same ciphertext.
            RijndaelManaged rm = new RijndaelManaged();
            rm.Key = AesKey;
            rm.Mode = CipherMode.ECB;
            rm.Padding = PaddingMode.PKCS7;

            try
            {

                byte[] toEncryptArray = Encoding.ASCII.GetBytes(toEncrypt);

                ICryptoTransform cTransform = rm.CreateEncryptor();
                // PKCS7 pads to a whole block: a 5-character plaintext becomes 16 bytes of
                // ciphertext, which Base64 encodes as 24 characters.
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                strResult = Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }
            catch (Exception ex)
            {
                // A transform error makes this return null, not an empty string, and EncryptData
                // passes that null on.
                strResult = null;
                Debug.Write("AESEncrypt Is Exception:" + ex.Message);
            }

            return strResult;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="toDecrypt"></param>
        /// <returns></returns>
        private static string AESDecrypt(string toDecrypt)
        {
            string strResult = "";

            if (AesKey == null)
            {
                throw new Exception("AES Decrypt Key Is Null.");
            }

            if (AesKey.Length != 32)
            {
                throw new Exception("AES Decrypt Key Is Invalid.");
            }

            if (String.IsNullOrEmpty(toDecrypt))
            {
                throw new Exception("AES Decrypt Content Is Null.");
            }

            RijndaelManaged rm = new RijndaelManaged();
            rm.Key = AesKey;
            rm.Mode = CipherMode.ECB;
            rm.Padding = PaddingMode.PKCS7;

            try
            {
                // Invalid Base64, a wrong key and bad padding all land in the catch below and
                // yield an empty string.
                byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);

                ICryptoTransform cTransform = rm.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                // Plaintext is encoded as ASCII on encryption and decoded as UTF-8 here; the two
                // agree for ASCII text.
                strResult = Encoding.UTF8.GetString(resultArray);
            }
            catch (Exception ex)
            {
                strResult = "";
                Debug.Write("AESDecrypt Is Exception:" + ex.Message);
            }

            return strResult;
        }

        /// <summary>
        /// 加密操作
        /// </summary>
        /// <param name="plainStr"></param>
        /// <returns></returns>
        public static string EncryptData(string plainStr)
        {
            string strReturn = string.Empty;

            try
            {

                // The key is derived lazily from DefaultKey when no constructor has run yet. If
                // that still leaves no key, an empty string is returned without attempting
                // encryption.
                if (AesKey == null)
                {
                    ConvertPassKeyToByte(DefaultKey);
                }

                if (AesKey == null)
                {
                    return strReturn;
                }

                // Exceptions from the checks in AESEncrypt, such as empty input or a key that is
                // not 32 bytes, are caught below and become an empty string.
                strReturn = AESEncrypt(plainStr);
            }
            catch (Exception ex)
            {
                strReturn = string.Empty;
                Debug.Write("Encrypt Exception:" + ex.Message);

            }
            return strReturn;
        }

        /// <summary>
        /// 解密操作
        /// </summary>
        /// <param name="encryptStr"></param>
        /// <returns></returns>
        public static string DecryptData(string encryptStr)
        {
            string strReturn = string.Empty;

            try
            {
                if (AesKey == null)
                {
                    ConvertPassKeyToByte(DefaultKey);
                }

                if (AesKey == null)
                {
                    return strReturn;
                }

                // Uses the same lazy key setup as EncryptData, and the checks thrown by AESDecrypt
                // likewise end as an empty string.
                strReturn = AESDecrypt(encryptStr);
            }
            catch (Exception ex)
            {
                strReturn = string.Empty;
                Debug.Write("Decrypt Exception:" + ex.Message);
            }

            return strReturn;
        }
    }

    /// <summary>
    /// Uses the given code as the pass phrase, so constructing one switches the shared static key
    /// for all callers to one derived from that code.
    /// </summary>
    public class OnlineActivateAES : BaseAES
    {
        public OnlineActivateAES(string cpuCode)
            : base(cpuCode)
        {
            AesKey1 = cpuCode;
        }
        /// <summary>
        /// Holds the last code passed to the constructor, static like the key.
        /// </summary>
        public static string AesKey1 = "";
    }
}
