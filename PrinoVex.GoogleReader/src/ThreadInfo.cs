/*
 * Declares two field-only holders with no methods: ThreadData groups a pair of long offsets with a
 * download URI, a file path and an optional size, and ThreadUSerData groups a user email, a reader
 * id, download parameters and an integer percentage.
 */
#region NameSpaces

using System.Windows.Forms;

    using PrinoVex.GoogleReader;    


using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;

using System.Net.Http;


using Google.Apis.Util;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Download;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Util.Store;

using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;

using DDay.iCal;

using System.Data.OleDb;
using System.Data.SqlClient;

#endregion

namespace PrinoVex.GoogleReader
{
    internal class ThreadData
    {
        internal long rangeFrom, rangeTO;
        internal string downloadUri;
        internal string FilePath;
        /// <summary>
        /// Nullable, so null can mean no size was set.
        /// </summary>
        internal long? fileSize;
    }

    public class ThreadUSerData
    {
        /// <summary>
        /// The two strings start empty rather than null.
        /// </summary>
        internal string UserEmail = "";
        internal string ReaderId = "";
        internal TORTEZA.MailExaminerCommon.DownloadParams p_objDownloadParams;

        /// <summary>
        /// Starts at zero until something assigns it.
        /// </summary>
        internal int PerUserPercentage = 0;
    }           
 }
