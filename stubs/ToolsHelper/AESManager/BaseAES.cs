// Stand-in for ToolsHelper.AESManager.BaseAES of the maker's ToolsHelper library (not available),
// called by the silent-clean program (004 RegisterManager) to read the stored licence. It reads what
// PhoneCleanView's own Utilities/AESManager/BaseAES writes: AES-256, ECB, PKCS7, Base64, with the same
// placeholder key (the daemon can't reference that program). Failure gives "".
using System;
using System.Security.Cryptography;
using System.Text;

namespace ToolsHelper.AESManager
{
    public abstract class BaseAES
    {
        public static string DefaultKey = "PLACEHOLDER_AES_KEY";

        public static string DecryptData(string encryptStr)
        {
            try
            {
                byte[] key = new byte[32];
                byte[] keyBytes = Encoding.UTF8.GetBytes(DefaultKey);
                Array.Copy(keyBytes, key, Math.Min(keyBytes.Length, 32));
                RijndaelManaged rm = new RijndaelManaged { Key = key, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
                byte[] data = Convert.FromBase64String(encryptStr);
                byte[] result = rm.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
                return Encoding.UTF8.GetString(result);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
