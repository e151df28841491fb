// Stand-in for Chilkat.Imap of the Chilkat .NET library, which no registry serves. It holds only
// the members this project calls, and hands the IMAP work to MailKit. UnlockComponent is a licence
// check and always refuses; the other members work whatever it answered.
using System;
using System.IO;
using System.Text;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MimeKit;

namespace Chilkat
{
    public class Imap
    {
        private ImapClient m_client;
        private string m_host;

        public bool Ssl { get; set; }
        public bool PeekMode { get; set; }
        public int Port { get; set; } = 143;
        public string LastErrorText { get; private set; } = "";

        public void ClearSessionLog() { }

        /// <summary>The licence check: no key is made for the stand-in, so it always refuses.</summary>
        public bool UnlockComponent(string unlockCode)
        {
            LastErrorText = "UnlockComponent: no licence; the component stays locked.";
            return false;
        }

        public bool Connect(string hostname)
        {
            return Run(() =>
            {
                m_client = new ImapClient();
                // As Chilkat by default, the server's certificate is not verified.
                m_client.ServerCertificateValidationCallback = (s, c, h, e) => true;
                m_client.Connect(hostname, Port, Ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
                m_host = hostname;
            });
        }

        public bool Login(string login, string password)
        {
            return Run(() => m_client.Authenticate(login, password));
        }

        public string Capability()
        {
            if (m_client == null || !m_client.IsConnected) { LastErrorText = "Not connected."; return null; }
            return "* CAPABILITY " + m_client.Capabilities;
        }

        public bool CreateMailbox(string mailbox)
        {
            return Run(() =>
            {
                IMailFolder parent = m_client.GetFolder(m_client.PersonalNamespaces[0]);
                parent.Create(mailbox, true);
            });
        }

        public bool SelectMailbox(string mailbox)
        {
            return Run(() => m_client.GetFolder(mailbox).Open(PeekMode ? FolderAccess.ReadOnly : FolderAccess.ReadWrite));
        }

        public bool Noop()
        {
            return Run(() => m_client.NoOp());
        }

        public bool AppendMimeWithDate(string mailbox, string mimeText, DateTime internalDate)
        {
            return Run(() =>
            {
                MimeMessage message = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mimeText)));
                m_client.GetFolder(mailbox).Append(new AppendRequest(message) { InternalDate = internalDate });
            });
        }

        public bool Logout()
        {
            return Run(() => { if (m_client != null && m_client.IsConnected) m_client.Disconnect(true); });
        }

        public bool Disconnect()
        {
            return Run(() => { if (m_client != null) m_client.Dispose(); m_client = null; });
        }

        /// <summary>
        /// Runs one IMAP step; a failure (a step before Connect included) answers false and leaves
        /// its reason in LastErrorText.
        /// </summary>
        private bool Run(Action step)
        {
            try
            {
                step();
                LastErrorText = "";
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.GetType().Name + ": " + ex.Message;
                return false;
            }
        }
    }
}
