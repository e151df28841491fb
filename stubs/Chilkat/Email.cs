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
                m_message = MimeMessage.Load(mimePath);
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
