/*
 * Checks the IMAP writer against a test account. Each test builds parameters with Params, creates
 * the writer through its factory, adds a folder, writes one item and releases the writer, then
 * reads the folder back through TestImap. The wrong-password case shows that login happens inside
 * CreateInstance, which then returns null.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using IMAPWriter;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

namespace GMailBackup.Tests.IMAPWriterTests
{
    public class IMAPWriterTests
    {
        private const string User = "verse1@verse.test";
        private const string Password = "Verse1Pass";

        /// <summary>
        /// The server host comes from app settings under that key, on port 993; only the password
        /// varies between tests.
        /// </summary>
        private static CreateMailboxWriterParams Params(string password)
        {
            return new CreateMailboxWriterParams
            {
                tempPath = Path.GetTempPath(),
                UserAdmin = new Credentials(User, password),
                IMAPServerName = ConfigurationManager.AppSettings["imap.notes.ap.collabserv.com"],
                PortNumber = 993
            };
        }

        [Fact]
        public void AddItem_AppendsTheEmlToTheFolder_AndReportsSuccess()
        {
            TestImap.Clear(User, Password);
            string eml = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".eml");
            // The fixture is copied to a random temp name because the writer deletes the EML after
            // a successful append, which the last assertion checks.
            File.Copy(Path.Combine("data", "quarterly-report.eml"), eml);

            IWriter writer = new IMAPWriterFactory().CreateInstance(Params(Password));
            List<ItemInfo> exported = new List<ItemInfo>();
            writer.OnExportSuccess += exported.Add;
            Folder folder = new Folder { m_folderPath = "\\Reports\\" };

            Assert.True(writer.AddFolder(folder));
            writer.AddItem(folder, new CreateParams { objGenericMsgItem = new Mail { m_strEMLFilePath = eml } });
            writer.Release();

            Assert.Equal(new[] { "Quarterly report" }, TestImap.Subjects(User, Password, "Reports"));
            ItemInfo info = Assert.Single(exported);
            // The folder path is reported without its surrounding backslashes.
            Assert.Equal("Reports", info.FolderPath);
            Assert.Equal("Quarterly report", info.Subject);
            Assert.False(File.Exists(eml));
        }

        [Fact]
        public void AddItem_WritesAMailWithoutAnEmlFromItsFields()
        {
            TestImap.Clear(User, Password);
            IWriter writer = new IMAPWriterFactory().CreateInstance(Params(Password));
            Folder folder = new Folder { m_folderPath = "Drafts" };
            // No EML path is set, so the writer has to build the message from these fields.
            Mail mail = new Mail { Subject = "Built from fields", SenderEmailAddress = "alice@gmail.test", To = "bob@gmail.test", Body = "Hello" };

            writer.AddFolder(folder);
            writer.AddItem(folder, new CreateParams { objGenericMsgItem = mail });
            writer.Release();

            Assert.Equal(new[] { "Built from fields" }, TestImap.Subjects(User, Password, "Drafts"));
        }

        [Fact]
        public void CreateInstance_WithAWrongPassword_GivesNoWriter()
        {
            Assert.Null(new IMAPWriterFactory().CreateInstance(Params("wrong")));
        }
    }
}
