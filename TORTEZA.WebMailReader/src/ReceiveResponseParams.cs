/*
 * A mutable set of inputs and outcome flags for one receive over an SslStream. The command, target
 * file and OK-check switch are set beforehand, and result, isMailProper and the retry and close
 * flags report what happened.
 */
using System.Net.Security;

namespace TORTEZA.WebMailReader
{
    public class ReceiveResponseParams
    {
        public string command;
        public SslStream ssl;
        public bool bAppendDataTofile;
        public string fileName;
        public string DownloadingString;
        public bool chkforOK_MSG;
        public bool result;
        public bool isMailProper;

        public bool RetryDownloading;
        public bool isForceFullyCloseConnection;

        
        /// <summary>
        /// result and isMailProper start as true, so they report success until code clears them.
        /// The other bool fields start as false.
        /// </summary>
        public ReceiveResponseParams()
        {
            this.result = true;
            this.isMailProper = true;
        }
    }
}
