/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace GoogleMailDownloaderDataSource.Events.WriterEvents
{
    class OnWriteDocumentEntryEntry
    {
        public OnWriteDocumentEntryEntry()
        {
 
        }
    }
}
