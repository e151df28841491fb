/*
 * Holds the shared exception logger, named after this class, that the writer code uses for its
 * error and diagnostic entries.
 */
using Chilkat;
using TORTEZA.Writer;
using TORTEZA.Writer.IMailboxWriter;
using TORTEZA.Writer.SysWriterCommon;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;

namespace IMAPWriter
{
    internal class MessageConst
    {
        internal static Logger.ExceptionLogger m_ExceptionLogger = new Logger.ExceptionLogger("MessageConst");
    }
}
