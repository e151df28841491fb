using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace PrinoVex.Gadgets
{
    /// <summary>
    /// The product's utilities shared by its parts: alerts, the encryption of its settings, and
    /// the licence check.
    /// </summary>
    public static class Util
    {
        #region Variables
        private const string SETTINGS_KEY = "PrinoVex.Gadgets.Settings";
        #endregion

        #region Alerts
        public static void ShowAlert(string p_strTitle, string p_strMessage)
        {
            MessageBox.Show(p_strMessage, p_strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        #endregion

        #region Settings Encryption
        /// <summary>
        /// Encrypts a setting (Triple DES; with p_bUseHashing the key is the MD5 of the product's
        /// key) into Base64 text.
        /// </summary>
        public static string EncodePasswordWithKey(string p_strValue, bool p_bUseHashing)
        {
            using (TripleDESCryptoServiceProvider objDes = Cipher(p_bUseHashing))
            {
                byte[] arrData = Encoding.UTF8.GetBytes(p_strValue);
                return Convert.ToBase64String(objDes.CreateEncryptor().TransformFinalBlock(arrData, 0, arrData.Length));
            }
        }

        /// <summary>
        /// The setting EncodePasswordWithKey encrypted, or null when the value is not such a text
        /// (plain text, for one).
        /// </summary>
        public static string Decrypt(string p_strValue, bool p_bUseHashing)
        {
            try
            {
                byte[] arrData = Convert.FromBase64String(p_strValue);
                using (TripleDESCryptoServiceProvider objDes = Cipher(p_bUseHashing))
                {
                    return Encoding.UTF8.GetString(objDes.CreateDecryptor().TransformFinalBlock(arrData, 0, arrData.Length));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static TripleDESCryptoServiceProvider Cipher(bool p_bUseHashing)
        {
            byte[] arrKey = Encoding.UTF8.GetBytes(SETTINGS_KEY);
            if (p_bUseHashing)
            {
                using (MD5 objMD5 = MD5.Create())
                    arrKey = objMD5.ComputeHash(arrKey);
            }
            else
            {
                Array.Resize(ref arrKey, 24);
            }
            return new TripleDESCryptoServiceProvider { Key = arrKey, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
        }
        #endregion

        #region Licence
        /// <summary>
        /// The licence check: only a registered full licence makes this true, and no key exists
        /// for this build, so the demo's limits apply.
        /// </summary>
        public static bool IsFullVersion()
        {
            return false;
        }
        #endregion
    }
}
