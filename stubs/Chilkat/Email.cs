// Stand-in for Chilkat.Email of the Chilkat .NET library, which no registry serves: the members
// this project calls, over a MimeKit message.
using System;
using System.IO;
using System.Text;
using MimeKit;

namespace Chilkat
{
    public class Email : IDisposable
    {
        private MimeMessage m_message = new MimeMessage();

        public bool LoadEml(string mimePath)
        {
            try
            {
                // A message saved from an IMAP FETCH answer may still begin with its "* n FETCH"
                // line; as Chilkat does, the message is read from the first header on.
                byte[] data = File.ReadAllBytes(mimePath);
                int start = data.Length > 1 && data[0] == '*' && data[1] == ' ' ? Array.IndexOf(data, (byte)'\n') + 1 : 0;
                m_message = MimeMessage.Load(new MemoryStream(data, start, data.Length - start));
                return true;
            }
            catch (Exception)
            {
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
