/*
 * Declares login, download, folder-listing and per-folder mail steps, each returning success as a
 * Boolean.
 */
using System;
using System.Windows.Forms;
using Chilkat;

namespace GoogleMailDownloaderDataSource
{
    interface IMailBox
    {
        
        Boolean Login();
        Boolean StartDownLoading();
        Boolean GetSourceFolders();
        Boolean GetSourceMailsInFolder();
       
        
    }
}
