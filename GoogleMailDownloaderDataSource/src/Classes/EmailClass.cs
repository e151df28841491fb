/*
 * Copies one Chilkat email into a plain object. The subject, sender, To/CC/BCC recipients, HTML
 * and plain-text bodies and attachments are read once in the constructor into private fields and
 * arrays. Each recipient list and the attachment array is allocated only when the email has at
 * least one item, so an email with none leaves that array null. The public Subject, To, CC and BCC
 * properties read string fields whose setters are limited to this assembly.
 */
using System;
using Chilkat;

namespace GoogleMailDownloaderDataSource.Classes
{
    public class EmailClass
    {
        // some private members to hold the email structure
        private String m_subject;
        private String m_from;
        private String m_to;
        private String m_cc;
        private String m_bcc;
        private Byte[] m_plaintextbody;
        private Byte[] m_htmlbody;
        /// <summary>
        /// Each array is either null or sized to exactly the count the email reports.
        /// </summary>
        private Attachment[] objAttachment;
        private To[] objTo;
        private CC[] objCC;
        private BCC[] objBCC;
        private From objFrom;

        public EmailClass(Chilkat.Email email)
        {
            objFrom = new From();

            m_subject = email.Subject;

            // The sender name and address are filled only when From is not null; otherwise objFrom
            // keeps the defaults of a new From.
            if (email.From != null)
            {
                objFrom.m_userName = email.FromName;
                objFrom.m_emailAddress = email.FromAddress;
            }

            if (email.NumTo != 0)
            {
                objTo = new To[email.NumTo];
                for (int i = 0; i < email.NumTo; i++)
                {
                    objTo[i] = new To();

                    // A display name is kept only when both the name and the address are non-null
                    // and non-empty. The address is stored for every recipient, even when it is
                    // empty.
                    if (email.GetToAddr(i) != null && email.GetToName(i) != null && email.GetToAddr(i) != "" && email.GetToName(i) != "")
                        objTo[i].m_userName = email.GetToName(i);

                    objTo[i].m_emailAddress = email.GetToAddr(i);
                }
            }

            if (email.NumCC != 0)
            {
                objCC = new CC[email.NumCC];
            }
            // This loop runs zero times when NumCC is 0, so the array left null above is never
            // indexed.
            for (int i = 0; i < email.NumCC; i++)
            {
                objCC[i] = new CC();
                objCC[i].m_userName = email.GetCcName(i);
                objCC[i].m_emailAddress = email.GetCcAddr(i);
            }

            if (email.NumBcc != 0)
            {
                objBCC = new BCC[email.NumBcc];
            }
            for (int i = 0; i < email.NumBcc; i++)
            {
                objBCC[i] = new BCC();
                objBCC[i].m_userName = email.GetBccName(i);
                objBCC[i].m_emailAddress = email.GetBccAddr(i);
            }          

            // Both bodies are fetched as bytes in the email's own charset, so reading them as text
            // needs that same charset.
            m_htmlbody = email.GetMbHtmlBody(email.Charset);

            m_plaintextbody = email.GetMbPlainTextBody(email.Charset);

            if (email.NumAttachments != 0)
                objAttachment = new Attachment[email.NumAttachments];

            for (int i = 0; i < email.NumAttachments; i++)
            {
                objAttachment[i] = new Attachment();

                objAttachment[i].m_AttachmentFileName = email.GetAttachmentFilename(i);

                // This field receives the MIME content type, for example "application/pdf".
                objAttachment[i].m_AttachmentExtension = email.GetAttachmentContentType(i);

                objAttachment[i].m_AttachmentHeader = email.GetAttachmentHeader(i, email.GetAttachmentFilename(i));

                objAttachment[i].m_AttachmentId = email.GetAttachmentContentID(i);

                objAttachment[i].m_AttachmentSize = email.GetAttachmentSize(i);

                objAttachment[i].m_AttachmentData = email.GetAttachmentData(i);
            }
        }

        public String Subject
        {
            get
            {
                return m_subject;
            }
            internal set
            {
                m_subject = value;
            }
        }

        /// <summary>
        /// Returns m_to, a string field separate from the objTo array that the constructor builds.
        /// </summary>
        public String To
        {
            get
            {
                return m_to;
            }
            internal set
            {
                m_to = value;
            }
        }


        public String CC
        {
            get
            {
                return m_cc;
            }
            internal set
            {
                m_cc = value;
            }
        }

        public String BCC
        {
            get
            {
                return m_bcc;
            }
            internal set
            {
                m_bcc = value;
            }
        }
    }
}
