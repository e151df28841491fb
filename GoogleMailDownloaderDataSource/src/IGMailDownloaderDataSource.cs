/*
 * Declares the contract that GMailDownloaderDataSource implements, with a fourth Start argument
 * that the class stores as m_downloadStartTimeFactor.
 */
using System;

using TORTEZA;
using TORTEZA.SysMessagingItems;
using DataSource;
using DataSourceCommon;
using GoogleMailDownloaderDataSource.Events.WriterEvents;


namespace GoogleMailDownloaderDataSource
{
    public interface IGMailDownloaderDataSource
    {
        bool LogIn(DateTime dtFromDate, DateTime dtToDate, bool headerandbody);

        bool Start(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, string downloaderType, int blockCount, string backupType);      
        
    }
}
