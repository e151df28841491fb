/*
 * Declares a login step and a download step that take string dates, a downloader type and a block
 * count.
 */
using System;
using DataSourceCommon;


namespace GoogleMailDownloaderDataSource
{
    public interface IDownLoadMails
    {
        bool Login();

        bool Start(String dtStartDate,String dtEndDate, bool headerandbody, string downloaderType, int blockCount);
        
    }

    
}
