// Stand-in for Chilkat.Email of the Chilkat .NET library, which no registry serves: the members
// this project calls, over a MimeKit message.
using System;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;

namespace Chilkat
{
    public class Email : IDisposable
    {
        private MimeMessage m_message = new MimeMessage();

        public Email() { }

        /// <summary>A mail fetched from a mailbox, with its UID, flags and size there.</summary>
        internal Email(MimeMessage message, uint uid, MailKit.MessageFlags flags, int size)
        {
            m_message = message;
            Uid = uid;
            Flags = flags;
            Size = size;
        }

        internal uint Uid { get; private set; }
        internal MailKit.MessageFlags Flags { get; private set; }
        public int Size { get; private set; }

        /// <summary>Why the last load failed.</summary>
        public string LastErrorText { get; private set; } = "";

        public bool LoadEml(string mimePath)
        {
            try
            {
                // A message saved from an IMAP FETCH answer may still begin with its "* n FETCH"
                // line; as Chilkat does, the message is read from the first header on.
                byte[] data = File.ReadAllBytes(mimePath);
                int start = data.Length > 1 && data[0] == '*' && data[1] == ' ' ? Array.IndexOf(data, (byte)'\n') + 1 : 0;
                m_message = MimeMessage.Load(new MemoryStream(data, start, data.Length - start));
                LastErrorText = "";
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.GetType().Name + ": " + ex.Message;
                return false;
            }
        }

        /// <summary>Loads the message from MIME text (headers alone are a message too).</summary>
        public bool SetFromMimeText(string mimeText)
        {
            try
            {
                m_message = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mimeText ?? "")));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SaveEml(string emlPath)
        {
            try
            {
                m_message.WriteTo(emlPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string Subject
        {
            get { return m_message.Subject ?? ""; }
        }

        /// <summary>The message's date in local time.</summary>
        public DateTime LocalDate
        {
            get { return m_message.Date.LocalDateTime; }
        }

        /// <summary>The sender as "Name &lt;address&gt;".</summary>
        public string From { get { return m_message.From.ToString(); } }
        public string FromName { get { return Sender == null ? "" : Sender.Name ?? ""; } }
        public string FromAddress { get { return Sender == null ? "" : Sender.Address; } }
        private MailboxAddress Sender { get { return m_message.From.Mailboxes.FirstOrDefault(); } }

        /// <summary>The Date header as it was written (its own time zone's clock time).</summary>
        public DateTime EmailDate { get { return m_message.Date.DateTime; } }

        /// <summary>The plain-text body, else the HTML body.</summary>
        public string Body { get { return m_message.TextBody ?? m_message.HtmlBody ?? ""; } }

        public int NumTo { get { return m_message.To.Mailboxes.Count(); } }
        public int NumCC { get { return m_message.Cc.Mailboxes.Count(); } }
        public int NumBcc { get { return m_message.Bcc.Mailboxes.Count(); } }
        public string GetToName(int index) { return m_message.To.Mailboxes.ElementAt(index).Name ?? ""; }
        public string GetToAddr(int index) { return m_message.To.Mailboxes.ElementAt(index).Address; }
        public string GetCcName(int index) { return m_message.Cc.Mailboxes.ElementAt(index).Name ?? ""; }
        public string GetCcAddr(int index) { return m_message.Cc.Mailboxes.ElementAt(index).Address; }
        public string GetBccName(int index) { return m_message.Bcc.Mailboxes.ElementAt(index).Name ?? ""; }
        public string GetBccAddr(int index) { return m_message.Bcc.Mailboxes.ElementAt(index).Address; }
        /// <summary>A recipient as "Name &lt;address&gt;".</summary>
        public string GetTo(int index) { return m_message.To.Mailboxes.ElementAt(index).ToString(); }
        public string GetCC(int index) { return m_message.Cc.Mailboxes.ElementAt(index).ToString(); }
        public string GetBcc(int index) { return m_message.Bcc.Mailboxes.ElementAt(index).ToString(); }

        /// <summary>The charset of the message's first text part, utf-8 when it names none.</summary>
        public string Charset
        {
            get { return m_message.BodyParts.OfType<TextPart>().Select(p => p.ContentType.Charset).FirstOrDefault(c => c != null) ?? "utf-8"; }
        }

        /// <summary>The HTML body, or null when the mail has none.</summary>
        public string GetHtmlBody() { return m_message.HtmlBody; }

        /// <summary>The HTML body in the charset named (UTF-8 when the name is not a charset).</summary>
        public byte[] GetMbHtmlBody(string charset)
        {
            return m_message.HtmlBody == null ? null : EncodingNamed(charset).GetBytes(m_message.HtmlBody);
        }

        /// <summary>The plain-text body in the charset named (UTF-8 when the name is not a charset).</summary>
        public byte[] GetMbPlainTextBody(string charset)
        {
            return m_message.TextBody == null ? null : EncodingNamed(charset).GetBytes(m_message.TextBody);
        }

        private static Encoding EncodingNamed(string name)
        {
            try { return Encoding.GetEncoding(name); }
            catch (Exception) { return Encoding.UTF8; }
        }

        public int NumAttachments { get { return m_message.Attachments.Count(); } }
        public string GetAttachmentFilename(int index) { return Attachment(index).ContentDisposition?.FileName ?? Attachment(index).ContentType.Name ?? ""; }
        public string GetAttachmentContentType(int index) { return Attachment(index).ContentType.MimeType; }
        public string GetAttachmentContentID(int index) { return Attachment(index).ContentId ?? ""; }
        /// <summary>The value of a header field of the attachment's MIME part.</summary>
        public string GetAttachmentHeader(int index, string fieldName) { return Attachment(index).Headers[fieldName] ?? ""; }
        public int GetAttachmentSize(int index) { return GetAttachmentData(index).Length; }

        public byte[] GetAttachmentData(int index)
        {
            using (MemoryStream content = new MemoryStream())
            {
                MimePart part = Attachment(index) as MimePart;
                if (part != null) part.Content.DecodeTo(content);
                else ((MessagePart)Attachment(index)).Message.WriteTo(content);
                return content.ToArray();
            }
        }

        private MimeEntity Attachment(int index) { return m_message.Attachments.ElementAt(index); }

        public string GetMime()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                m_message.WriteTo(stream);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public void Dispose() { }
    }
}
