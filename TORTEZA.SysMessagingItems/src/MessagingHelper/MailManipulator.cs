using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using MimeKit;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    public delegate void AttachmentFound1(object p_objAttachment);

    /// <summary>
    /// Turns mail items to and from the .eml files that hold them.
    /// </summary>
    public class MailManipulator
    {
        #region ====== GLOBAL VARIABLE DECLARATION =======
        private static Logger.ExceptionLogger m_objLogFile = new Logger.ExceptionLogger("MailManipulator");

        /// <summary>Raised with each attachment that MailHeaderPropertiesMapping finds.</summary>
        public event AttachmentFound1 eGetAttachment;

        /// <summary>The mail being filled; a new manipulator starts with an empty one.</summary>
        public Mail m_objMail { get; set; } = new Mail();
        #endregion

        #region ====== EML READING ======
        /// <summary>
        /// Reads the .eml's header fields, bodies and attachments into m_objMail, which keeps the
        /// folder path it was found in.
        /// </summary>
        public void MailHeaderPropertiesMapping(string p_strEmlPath, string p_strFolderPath, string p_strDestPath, AttachFilterOptions p_objFilter)
        {
            MimeMessage objMessage = LoadEml(p_strEmlPath);
            MailboxAddress objSender = objMessage.From.Mailboxes.FirstOrDefault();

            m_objMail.Subject = objMessage.Subject ?? "";
            m_objMail.SenderName = objSender == null ? "" : objSender.Name;
            m_objMail.SenderEmailAddress = objSender == null ? "" : objSender.Address;
            m_objMail.To = String.Join(";", objMessage.To.Mailboxes.Select(a => a.Address));
            m_objMail.CC = String.Join(";", objMessage.Cc.Mailboxes.Select(a => a.Address));
            m_objMail.BCC = String.Join(";", objMessage.Bcc.Mailboxes.Select(a => a.Address));
            m_objMail.Body = objMessage.TextBody;
            m_objMail.HTMLBody = objMessage.HtmlBody;
            m_objMail.m_strFolderPath = p_strFolderPath;

            foreach (MimeEntity objEntity in objMessage.Attachments)
            {
                Attachment objAttachment = ToAttachment(objEntity);
                m_objMail.Attachments.Add(objAttachment);
                if (eGetAttachment != null)
                    eGetAttachment(objAttachment);
            }
        }

        /// <summary>The hex MD5 of the mail's .eml file, by which a mail is known again.</summary>
        public string GetMD5Value(Mail p_objMail)
        {
            using (MD5 objMD5 = MD5.Create())
            {
                return BitConverter.ToString(objMD5.ComputeHash(File.ReadAllBytes(p_objMail.m_strEMLFilePath))).Replace("-", "");
            }
        }

        /// <summary>
        /// The mail's attachment; an attachment ID names the mail only, so that is its first one.
        /// Null when the mail has none.
        /// </summary>
        public Attachment GetAttachment(string p_strEmlPath, AttachmentID p_objAttachmentID, string p_strFolderPath, string p_strDestPath)
        {
            MimeEntity objEntity = LoadEml(p_strEmlPath).Attachments.FirstOrDefault();
            return objEntity == null ? null : ToAttachment(objEntity);
        }

        /// <summary>
        /// Loads a reader's .eml, which may still begin with the IMAP "* n FETCH (... {size}" line
        /// that carried it: the message starts on the next line.
        /// </summary>
        private static MimeMessage LoadEml(string p_strEmlPath)
        {
            byte[] arrData = File.ReadAllBytes(p_strEmlPath);
            int iStart = arrData.Length > 1 && arrData[0] == '*' && arrData[1] == ' ' ? Array.IndexOf(arrData, (byte)'\n') + 1 : 0;
            return MimeMessage.Load(new MemoryStream(arrData, iStart, arrData.Length - iStart));
        }

        private static Attachment ToAttachment(MimeEntity p_objEntity)
        {
            Attachment objAttachment = new Attachment();
            using (MemoryStream objStream = new MemoryStream())
            {
                MimePart objPart = p_objEntity as MimePart;
                if (objPart != null)
                {
                    objPart.Content.DecodeTo(objStream);
                    objAttachment.FileName = objPart.FileName;
                }
                else
                {
                    ((MessagePart)p_objEntity).Message.WriteTo(objStream);
                    objAttachment.FileName = "message.eml";
                }
                objAttachment.AsArray = objStream.ToArray();
            }
            return objAttachment;
        }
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
