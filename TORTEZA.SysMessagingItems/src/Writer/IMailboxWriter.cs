using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.Writer.IMailboxWriter
{
    /// <summary>
    /// A writer into a mail server's mailboxes; its caller uses it as an IWriter.
    /// </summary>
    public interface IMailboxWriter : IWriter
    {
    }

    /// <summary>
    /// The factory a mailbox writer DLL exports. Writer managers find it by this base type's name,
    /// create it with its parameterless constructor and call CreateInstance.
    /// </summary>
    public abstract class IMailboxWriterFactory
    {
        public abstract IMailboxWriter CreateInstance(CreateMailboxWriterParams p_objCreateParam);
    }
}
