using System;
using System.IO;
using MimeKit;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    /// <summary>
    /// Turns mail items to and from the .eml files that hold them.
    /// </summary>
    public class MailManipulator
    {
        #region ====== GLOBAL VARIABLE DECLARATION =======
        private static Logger.ExceptionLogger m_objLogFile = new Logger.ExceptionLogger("MailManipulator");
        #endregion

        #region ====== EML CONVERSION ======
        /// <summary>
        /// Writes the mail's header fields and bodies as a MIME message to p_strEmlPath, and
        /// records that path in the mail. Returns false when the file could not be written.
        /// </summary>
        public bool convertEmailItemToEml(ref Mail p_objMail, string p_strEmlPath, string p_strTempFolderPath)
        {
            try
            {
                MimeMessage objMessage = new MimeMessage();
                objMessage.Subject = p_objMail.Subject ?? "";
                if (!String.IsNullOrEmpty(p_objMail.SenderEmailAddress))
                    objMessage.From.Add(new MailboxAddress(p_objMail.SenderName ?? "", p_objMail.SenderEmailAddress));
                AddAddresses(objMessage.To, p_objMail.To);
                AddAddresses(objMessage.Cc, p_objMail.CC);
                AddAddresses(objMessage.Bcc, p_objMail.BCC);

                BodyBuilder objBody = new BodyBuilder();
                objBody.TextBody = p_objMail.Body;
                objBody.HtmlBody = p_objMail.HTMLBody;
                objMessage.Body = objBody.ToMessageBody();

                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(p_strEmlPath)));
                objMessage.WriteTo(p_strEmlPath);
                p_objMail.m_strEMLFilePath = p_strEmlPath;
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("MailManipulator", "convertEmailItemToEml", ex);
                return false;
            }
        }

        /// <summary>
        /// Adds each address of a ';' or ',' separated list that parses; the others are left out.
        /// </summary>
        private static void AddAddresses(InternetAddressList p_objList, string p_strAddresses)
        {
            if (String.IsNullOrEmpty(p_strAddresses))
                return;
            foreach (string strAddress in p_strAddresses.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                InternetAddress objAddress;
                if (InternetAddress.TryParse(strAddress.Trim(), out objAddress))
                    p_objList.Add(objAddress);
            }
        }
        #endregion
    }
}
