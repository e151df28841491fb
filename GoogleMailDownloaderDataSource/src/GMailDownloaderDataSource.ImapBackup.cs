/*
 * Downloads mail from a Gmail account over IMAP with the Chilkat client and reports each message,
 * connection result, login result and progress through events. ConnectToImapServer turns on SSL,
 * connects to imap.gmail.com and logs in, raising success or failure events. IterateMails cuts a
 * message set into batches of downloadGroupCount and fetches headers and full messages for each
 * batch, reconnecting and retrying when a fetch comes back empty. IterateHeaders walks the set in
 * groups of 50 and passes each group to SaveEmlFromMSet, which fetches messages one at a time and
 * has generateEMLPath write each to a .eml file under Profile, user, start-time and folder
 * directories. Class fields such as newPath, FolderName, Message and PercentageWhole carry state
 * between these methods, and the static m_stopDownLoading flag set by stopDownloading lets
 * IterateMails end early.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using DataSource;
using Logger;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;
using Chilkat;
namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource: IGMailDownloaderDataSource, IDataSource
    {
        #region data events

        /// <summary>
        /// Subscriptions use a lock-free compare-and-swap loop instead of a lock. Each pass reads
        /// the current delegate, builds a new combined one, and installs it only if the field still
        /// holds what was read. If another thread changed the field in between, the pass is retried
        /// with the newer value, so two concurrent subscribers cannot overwrite each other.
        /// </summary>
        public event OnLoginSuccessEventHandler OnLoginSuccessEvent
        {
            add
            {
                var handler = m_LoginSuccess;
                OnLoginSuccessEventHandler comparand;
                do
                {
                    comparand = handler;
                    // Delegate.Combine returns value itself when comparand is null, so the first
                    // subscriber becomes the whole invocation list.
                    OnLoginSuccessEventHandler value2 = (OnLoginSuccessEventHandler)Delegate.Combine(comparand, value);
                    // CompareExchange returns the field's previous contents; the loop ends only
                    // when that equals comparand, meaning the swap happened.
                    handler = System.Threading.Interlocked.CompareExchange(ref m_LoginSuccess, value2, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                var handler = m_LoginSuccess;
                OnLoginSuccessEventHandler comparand;
                do
                {
                    comparand = handler;
                    // Delegate.Remove drops the last matching occurrence of value; if the handler
                    // is not subscribed the list is returned unchanged, and removing the only
                    // handler leaves null.
                    OnLoginSuccessEventHandler value2 = (OnLoginSuccessEventHandler)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_LoginSuccess, value2, comparand);
                }
                while (handler != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern over m_LoginFailure, which ConnectToImapServer raises when
        /// Login returns false.
        /// </summary>
        public event OnLoginFailureEventHandler OnLoginFailureEvent
        {
            add
            {
                var handler = m_LoginFailure;
                OnLoginFailureEventHandler comparand;
                do
                {
                    comparand = handler;
                    OnLoginFailureEventHandler value2 = (OnLoginFailureEventHandler)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_LoginFailure, value2, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                var handler = m_LoginFailure;
                OnLoginFailureEventHandler comparand;
                do
                {
                    comparand = handler;
                    OnLoginFailureEventHandler value2 = (OnLoginFailureEventHandler)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_LoginFailure, value2, comparand);
                }
                while (handler != comparand);
            }
        }


        /// <summary>
        /// Same compare-and-swap pattern over m_ConnectionSuccess, raised by ConnectToImapServer
        /// once Connect returns true.
        /// </summary>
        public event ConnectionSuccessEventHandler ConnectionSuccessEvent
        {
            add
            {
                var handler = m_ConnectionSuccess;
                ConnectionSuccessEventHandler comparand;
                do
                {
                    comparand = handler;
                    ConnectionSuccessEventHandler value2 = (ConnectionSuccessEventHandler)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_ConnectionSuccess, value2, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                var handler = m_ConnectionSuccess;
                ConnectionSuccessEventHandler comparand;
                do
                {
                    comparand = handler;
                    ConnectionSuccessEventHandler value2 = (ConnectionSuccessEventHandler)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_ConnectionSuccess, value2, comparand);
                }
                while (handler != comparand);
            }
        }



        /// <summary>
        /// Same compare-and-swap pattern over m_ConnectionFailure, raised by ConnectToImapServer
        /// when Connect returns false.
        /// </summary>
        public event ConnectionFailureEventHandler ConnectionFailureEvent
        {
            add
            {
                var handler = m_ConnectionFailure;
                ConnectionFailureEventHandler comparand;
                do
                {
                    comparand = handler;
                    ConnectionFailureEventHandler value2 = (ConnectionFailureEventHandler)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_ConnectionFailure, value2, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                var handler = m_ConnectionFailure;
                ConnectionFailureEventHandler comparand;
                do
                {
                    comparand = handler;
                    ConnectionFailureEventHandler value2 = (ConnectionFailureEventHandler)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_ConnectionFailure, value2, comparand);
                }
                while (handler != comparand);
            }
        }


        /// <summary>
        /// Same compare-and-swap pattern over the m_FolderRead backing field.
        /// </summary>
        public event OnFolderReadEventHandler OnFolderReadEvent
        {
            add
            {
                var handler = m_FolderRead;
                OnFolderReadEventHandler comparand;
                do
                {
                    comparand = handler;
                    OnFolderReadEventHandler value2 = (OnFolderReadEventHandler)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_FolderRead, value2, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                var handler = m_FolderRead;
                OnFolderReadEventHandler comparand;
                do
                {
                    comparand = handler;
                    OnFolderReadEventHandler value2 = (OnFolderReadEventHandler)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_FolderRead, value2, comparand);
                }
                while (handler != comparand);
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Processes ms in two kinds of pass, controlled by MesSetCount, the number of messages
        /// still to handle. While it is at least downloadGroupCount, full batches are taken from
        /// the front of ms. Once it is smaller, the else branch takes the remaining tail in one
        /// request. Example: 250 messages with groups of 100 gives two batches (indexes 0–99 and
        /// 100–199), leaving MesSetCount at 50; the next pass fetches indexes 200–249. Each message
        /// is handed to m_MailRead. Returns false when the stop flag is seen or after repeated
        /// empty batches, and true when a pass ends normally.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IterateMails(MessageSet ms, string fName, Imap impClient, string UName, string PassWord, int downloadGroupCount)
        {
            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "Iterate Mails");
            bool istatus = false;
            // Decremented once per message handled and by downloadGroupCount for each abandoned
            // batch; the outer while ends when it reaches zero or below.
            int MesSetCount = ms.Count;
            int Partperc = 0;
            int totalParts = 0;
            int counter = 0;
            while (MesSetCount > 0)
            {
                if (MesSetCount >= downloadGroupCount)
                {
                    // Integer division keeps only whole batches, for example 250 / 100 = 2; the
                    // leftover 50 is handled by the else branch on the next while pass.
                    totalParts = MesSetCount / downloadGroupCount;

                    // startIndex and endIndex bound the half-open window [startIndex, endIndex) of
                    // ms indexes for the current batch. fetchBundleRetries counts consecutive
                    // empty fetches and is cleared only after a non-empty one.
                    int startIndex = 0; int endIndex = downloadGroupCount; int fetchBundleRetries = 0;

                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "Total loops " + totalParts.ToString());

                    // loopindex is stepped back on a retry so the for loop repeats the same batch
                    // instead of counting it as done.
                    for (int loopindex=1; loopindex <= totalParts; loopindex++)
                    {

                        try
                        {
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "loops "+ loopindex.ToString());

                            MessageSet ms_group = new MessageSet();

                            for (int i1 = startIndex; i1 < endIndex; i1++)
                            {

                                try
                                {
                                    // An ID of -1 is skipped and not put into the batch.
                                    int ID = ms.GetId(i1);
                                    if (ID == -1)
                                    {
                                        continue;
                                    }
                                    ms_group.InsertId(ID);
                                }
                                catch (Exception)
                                {
                                    // A failing index is logged and skipped; the rest of the batch
                                    // is still built.
                                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", " for (int i = startIndex; i < endIndex; i++)" + totalParts.ToString());
                                }

                                Partperc++;
                            }
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "check 1 " + loopindex.ToString());

                            EmailBundle emailBundle = new EmailBundle();
                            EmailBundle bundle = new EmailBundle();
                            // The batch is fetched twice, once as headers only and once as full
                            // messages, and the two bundles are later paired by position g.
                            emailBundle = impClient.FetchHeaders(ms_group);
                            bundle = impClient.FetchBundle(ms_group);
                            // The window moves forward before the empty check below, which is why
                            // a retry has to move it back.
                            startIndex += downloadGroupCount;
                            endIndex += downloadGroupCount;

                            // Empty results are handled in three steps, with a 20-second wait
                            // before each. The first and second consecutive empties retry the same
                            // batch. The third and fourth give up the current batch and move on.
                            // The fifth reports once, sets the stop flag and returns false.
                            if (bundle.MessageCount == 0)
                            {
                                Thread.Sleep(20000);

                                fetchBundleRetries++;
                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "Total loops " + totalParts.ToString());

                                if (fetchBundleRetries <= 2)
                                {
                                    // Undoes the window advance so the reconnected client fetches
                                    // exactly the same indexes again.
                                    startIndex -= downloadGroupCount;
                                    endIndex -= downloadGroupCount;
                                    loopindex--;
                                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "fetchBundleRetries" + fetchBundleRetries);
                                    // Reconnect, login and mailbox selection must run in this
                                    // order before fetching again. The mailbox selected is the
                                    // class field FolderName, not the fName parameter.
                                    impClient.Connect("imap.gmail.com");
                                    impClient.Login(UName, PassWord);
                                    impClient.SelectMailbox(FolderName);
                                    continue;
                                }
                                else if (fetchBundleRetries < 5)
                                {
                                    // The window was already moved forward after the fetch, so
                                    // the next pass of the for loop takes the following batch.
                                    if (m_MailRead != null)
                                    {
                                        try
                                        {
                                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "IN -> bundle.MessageCount == 0");
                                            // Raises one "NetworkInterrupt" read event for each
                                            // message given up in this window, so
                                            // downloadGroupCount events are raised.
                                            for (int i2 = 0; i2 < downloadGroupCount; ++i2)
                                            {
                                                m_MailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, null, counter, "NetworkInterrupt"));
                                            }
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                    // Takes the abandoned messages off the remaining count so the
                                    // outer while can still end. This uses the same
                                    // downloadGroupCount figure as the event loop above.
                                    MesSetCount -= downloadGroupCount;
                                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "fetchBundleRetries" + fetchBundleRetries);
                                    impClient.Connect("imap.gmail.com");
                                    impClient.Login(UName, PassWord);
                                    impClient.SelectMailbox(FolderName);
                                    continue;
                                }
                                // Reached only on the fifth consecutive empty fetch, after both
                                // retry tiers have been used up.
                                if (m_MailRead != null)
                                {
                                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "IN -> bundle.MessageCount == 0");
                                    m_MailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, null, counter, "NetworkInterrupt"));
                                }
                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "IN -> m_stopDownLoading = true");
                                // The flag is static, so every instance sees it, and any loop that
                                // checks it stops as well.
                                m_stopDownLoading = true;
                                return false;
                            }

                            // startOne is where the per-message loop resumes after a reconnect.
                            // strMessage holds exception text until the next read event delivers
                            // it.
                            int startOne = 0;
                            string strMessage = null;

                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "Else part");

                            fetchBundleRetries = 0;

                            // When a full message comes back null, the for loop breaks after
                            // reconnecting, and this while restarts it at the following index over
                            // the same two bundles.
                            bool restart = true;
                            while (restart)
                            {
                                restart = false;
                                for (int g = startOne; g < bundle.MessageCount; g++)
                                {
                                    try
                                    {
                                        // The stop flag is checked before every message, so a stop
                                        // request takes effect between messages rather than
                                        // mid-message.
                                        if (m_stopDownLoading == true)
                                        {
                                            return false;
                                        }
                                        // The count is lowered before the message is examined, so
                                        // messages that fail are still counted as handled.
                                        MesSetCount = MesSetCount - 1;
                                        Email emailHeaders = null, emailWithBundle = null;
                                        try
                                        {
                                            try
                                            {
                                                // A header failure is only logged; emailHeaders
                                                // stays null and the full message is still tried.
                                                emailHeaders = emailBundle.GetEmail(g);
                                            }
                                            catch (Exception ex)
                                            {
                                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", ex);
                                            }
                                            emailWithBundle = bundle.GetEmail(g);

                                            // A null full message is reported with its headers and
                                            // any pending error text. The client then waits 20
                                            // seconds, reconnects, and resumes at g + 1 without
                                            // retrying this message.
                                            if (emailWithBundle == null)
                                            {
                                                try
                                                {
                                                    if (m_MailRead != null)
                                                    {
                                                        m_MailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, emailHeaders, counter, strMessage));

                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", ex);
                                                }
                                                startOne = g + 1;
                                                Thread.Sleep(20000);
                                                impClient.Connect("imap.gmail.com");
                                                impClient.Login(UName, PassWord);
                                                impClient.SelectMailbox(FolderName);
                                                restart = true;
                                                break;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // The exception text and stack trace are joined with
                                            // '|' and passed to the next read event, then cleared
                                            // once reported.
                                            strMessage = ex.Message + "|" + ex.StackTrace;
                                        }

                                        if (m_MailRead != null)
                                        {
                                            // If GetEmail threw above, emailWithBundle is null
                                            // here, so reading Subject throws into the catch
                                            // below. No event is raised for that message, and
                                            // strMessage stays pending for the next one.
                                            var varSubject = emailWithBundle.Subject;
                                            m_MailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, emailWithBundle, counter, strMessage));
                                            strMessage = null;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", ex);
                                    }
                                }
                            }
                            // Raised once per batch after all its messages are handled, using the
                            // shared Message text and counter.
                            if (m_Progress != null)
                            {
                                m_Progress(this, new OnProgressEventArgs(m_UserName, Message, counter));
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error anywhere in a batch is logged, and the for loop goes on to
                            // the next batch.
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", ex);
                        }
                    }
                }
                else
                {
                    // Handles the tail, fewer than downloadGroupCount messages, in one request
                    // after checking for a stop request.
                    if (m_stopDownLoading == true)
                    {
                        return false;
                    }

                    try
                    {
                        MessageSet ms_group = new MessageSet();
                        // Takes the last MesSetCount indexes of ms. With 250 messages and 50 left,
                        // i1 runs from 200 through 249.
                        for (int i1 = ms.Count - MesSetCount; i1 <= (ms.Count - 1); i1++)
                        {
                            try
                            {
                                int ID = ms.GetId(i1);
                                ms_group.InsertId(ID);
                                Partperc++;
                            }
                            catch(Exception ex)
                            {

                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", ex);
                            }
                        }

                        EmailBundle emailBundle = new EmailBundle();
                        EmailBundle bundle = new EmailBundle();
                        emailBundle = impClient.FetchHeaders(ms_group);
                        bundle = impClient.FetchBundle(ms_group);
                        // time counts empty header fetches for this tail request.
                        int time = 0;

                        // Unlike the batch path, this retry tests the header bundle. On the first
                        // and second empties it reports, waits 20 seconds, reconnects and
                        // refetches both bundles. On the third it sets the stop flag and returns
                        // true.
                        do
                        {
                            if (emailBundle.MessageCount == 0)
                            {
                                time++;
                                if (time < 3)
                                {
                                    if (m_MailRead != null)
                                    {
                                        try
                                        {
                                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "IN -> bundle.MessageCount == 0");

                                            m_MailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, null, counter, "NetworkInterrupt"));
                                        }
                                        catch (Exception ex)
                                        {
                                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", ex);
                                        }
                                    }
                                    Thread.Sleep(20000);
                                    impClient.Connect("imap.gmail.com");
                                    impClient.Login(UName, PassWord);
                                    impClient.SelectMailbox(FolderName);
                                    emailBundle = impClient.FetchHeaders(ms_group);
                                    bundle = impClient.FetchBundle(ms_group);
                                }
                                else
                                {
                                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", "IN -> m_stopDownLoading_TWO = true");
                                    m_stopDownLoading = true;
                                    return true;
                                }
                            }
                        } while (emailBundle.MessageCount == 0);
                        try
                        {
                            string strMessage = null;
                            int start = 0;
                            bool restart = true;
                            while (restart)
                            {
                                restart = false;
                                for (int i1 = start; i1 < bundle.MessageCount; i1++)
                                {
                                    try
                                    {
                                        if (m_stopDownLoading == true)
                                        {
                                            return false;
                                        }
                                        Email bundleEmail = null;
                                        Email emailPlaceHolder = null;

                                        try
                                        {
                                            // The count is lowered inside the inner try, before
                                            // either bundle is read.
                                            MesSetCount = MesSetCount - 1;
                                            emailPlaceHolder = emailBundle.GetEmail(i1);
                                            bundleEmail = bundle.GetEmail(i1);

                                            if (bundleEmail == null)
                                            {
                                                try
                                                {
                                                    if (m_MailRead != null)
                                                    {
                                                        m_MailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, emailPlaceHolder, counter, null));
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                MesSetCount--;
                                                // Resumes at the next index after reconnecting;
                                                // unlike the batch path, there is no 20-second wait
                                                // here.
                                                start = i1 + 1;
                                                impClient.Connect("imap.gmail.com");
                                                impClient.Login(UName, PassWord);
                                                impClient.SelectMailbox(FolderName);
                                                restart = true;
                                                break;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            strMessage = ex.Message + "|" + ex.StackTrace;
                                        }

                                        if (m_MailRead != null)
                                        {
                                            // If GetEmail threw, bundleEmail is null and this line
                                            // throws into the outer catch, so the pending
                                            // strMessage is kept for the next event.
                                            var varSubject = bundleEmail.Subject;
                                            m_MailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, bundleEmail, counter, strMessage));
                                            strMessage = null;
                                        }
                                    }
                                    catch (Exception ex)
                                    { 
                                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", ex);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", ex);
                        }
                        // One progress event follows the whole tail request.
                        if (m_Progress != null)
                        {
                            m_Progress(this, new OnProgressEventArgs(m_UserName, Message, counter));
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateMails", ex);
                    }
                }
                // Set after each pass of the while; a later pass can still return false through a
                // stop or give-up path.
                istatus = true;
            }
            return istatus;
        }

        /// <summary>
        /// Fetches headers in groups of 50 and hands each group to SaveEmlFromMSet, which downloads
        /// and saves every message. A pass first does all whole groups of 50. The remainder, always
        /// fewer than 50, is then fetched in one request on a second pass, so there are at most two
        /// passes. Example: 120 messages gives groups at indexes 0–49 and 50–99, then a second pass
        /// for 100–119. totalParts, PercentageFolder, Message and PercentageWhole are class fields
        /// updated here. A null fetch returns at once, and exceptions are logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IterateHeaders(MessageSet ms, string fName, Imap impClient, string UName, string PassWord)
        {
            bool istatus = false;
            EmailBundle eBundle = new EmailBundle();
            int MesSetCount = ms.Count;
            // MesCink is the count still to fetch; MesSetCount keeps the full size of ms for index
            // arithmetic.
            int MesCink = ms.Count;
            try
            {
                while (MesCink > 0)
                {
                    // For 120 messages this gives 2 whole groups, and then 0 on the pass for the
                    // remaining 20.
                    int groupCount = MesCink / 50;
                    totalParts = groupCount + 1;
                    // Integer division: three parts give 33, and a single part gives 100.
                    PercentageFolder = 100 / totalParts;
                    Message = "Downloading.";
                    int dif;
                    int i2 = 0;
                    // Fewer than 50 messages: the whole set is fetched in one request, and the
                    // remaining count is set to ms.Count. After the groups of an earlier pass,
                    // only the messages they left are fetched.
                    if (groupCount == 0)
                    {
                        // On a first pass with fewer than 50 messages, ms is used as is; otherwise
                        // a new set is built from the tail.
                        MessageSet remaining = ms;
                        if (MesCink < MesSetCount)
                        {
                            remaining = new MessageSet();
                            // For 120 messages with 20 left, z runs from 100 through 119.
                            for (int z = MesSetCount - MesCink; z < MesSetCount; z++)
                                remaining.InsertId(ms.GetId(z));
                        }
                        eBundle = impClient.FetchHeaders(remaining);
                        // A null bundle ends the whole method at once, with istatus still false.
                        if (eBundle == null)
                        {
                            return istatus;
                        }
                        SaveEmlFromMSet(impClient, eBundle, fName, UName, PassWord, remaining);
                        for (int j = 0; j < eBundle.MessageCount; j++)
                        {
                            try
                            {
                                i2 = (100 * (j + 1)) / eBundle.MessageCount;
                                Email emailObj = eBundle.GetEmail(j);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        if (m_Progress != null)
                        {
                            // This branch reports PercentageWhole as it stands, without changing
                            // it.
                            m_Progress(this, new OnProgressEventArgs(m_UserName, Message, PercentageWhole));
                        }

                        // Setting dif to ms.Count makes the remaining count below come out to
                        // zero, ending the loop.
                        dif = ms.Count;
                    }
                    else
                    {
                        int index = 0;
                        // from and to carry across passes, so each group asks for the next 50
                        // indexes of ms.
                        int from = 0, to = 49;
                        for (int chunkSize = 1; chunkSize <= groupCount; chunkSize++)
                        {
                            MessageSet group = new MessageSet();
                            // The bounds are inclusive, so each group holds 50 IDs; the second
                            // group covers indexes 50 through 99.
                            for (int z = from; z <= to; z++)
                            {
                                int id = ms.GetId(z);
                                group.InsertId(id);
                            }
                            eBundle = impClient.FetchHeaders(group);
                            if (eBundle == null)
                            {
                                return istatus;
                            }
                            SaveEmlFromMSet(impClient, eBundle, fName, UName, PassWord, group);
                            for (int j = 0; j < eBundle.MessageCount; j++)
                            {
                                // index is raised only when m_MailRead has a subscriber. For 120
                                // messages, the last header of the first group computes 100 * 49 /
                                // 120 = 40, which is the value then reported as progress.
                                i2 = 100 * index / ms.Count;
                                Email email = eBundle.GetEmail(j);
                                if (m_MailRead != null)
                                {
                                    index = index + 1;
                                }
                            }
                            if (m_Progress != null)
                            {
                                m_Progress(this, new OnProgressEventArgs(m_UserName, Message, i2));
                            }
                            from = from + 50;
                            to = to + 50;
                        }
                        // Marks groupCount * 50 messages as done, matching the groups planned
                        // at 50 each.
                        dif = groupCount * 50;
                    }
                    // For 120 messages this leaves 120 - 100 = 20, which the next pass fetches as
                    // its tail.
                    MesCink = MesSetCount - dif;
                    dif = MesCink;
                    if (dif == 0)
                    {
                        if (m_Progress != null)
                        {
                            m_Progress(this, new OnProgressEventArgs(fName, Message, PercentageWhole));
                        }
                        return istatus;
                    }
                    if (m_Progress != null)
                    {
                        // The assignment inside the call doubles PercentageWhole and stores it, so
                        // 10 becomes 20 before it is sent. This event carries fName where the
                        // others carry m_UserName.
                        m_Progress(this, new OnProgressEventArgs(fName, Message, PercentageWhole = PercentageWhole + PercentageWhole));
                    }
                }
                istatus = true;
            }
            catch (Exception ex)
            {
                istatus = false;
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IterateHeaders", ex);
            }
            return istatus;
        }

        /// <summary>
        /// Downloads and saves each message of a group one at a time. Positions 1 through
        /// eBundle.MessageCount map to mSet indexes 0 through MessageCount - 1, and each ID is
        /// fetched with FetchSingle. HasUids tells Chilkat whether the IDs are UIDs or sequence
        /// numbers. Each message is written by generateEMLPath and reported through m_MailRead with
        /// PercentageWhole as the count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveEmlFromMSet(Imap ImapClient, EmailBundle eBundle, string fname, string userName, string passWord, MessageSet mSet)
        {
            int startpoint = 1;
            do
            {
                // An empty bundle writes nothing, and the method returns after the single pass.
                if (eBundle.MessageCount != 0)
                {
                    // Message numbers here start at 1 and run up to and including MessageCount.
                    // The ID at position i - 1 in mSet is passed to FetchSingle.
                    for (int i = startpoint; i <= eBundle.MessageCount; i++)
                    {
                        try
                        {
                            Email email = null;
                            try
                            {
                                Email em = eBundle.GetEmail(i);
                            }
                            catch
                            {

                            }
                            // Each message is fetched on its own by its ID in mSet, separately
                            // from eBundle.
                            email = ImapClient.FetchSingle(mSet.GetId(i - 1), mSet.HasUids);
                            EmailClass ecObj = new EmailClass(email);
                            // A null fetch is treated as a dropped connection: disconnect,
                            // reconnect, log in, select the mailbox, then go on to the next
                            // number. The failed message is not retried.
                            if (email == null)
                            {
                                try
                                {

                                }
                                finally
                                {
                                    // The client is disconnected before reconnecting, so the new
                                    // Connect starts from a closed session.
                                    ImapClient.Disconnect();
                                }
                                startpoint = i + 1;
                                ImapClient.Connect("imap.gmail.com");
                                ImapClient.Login(userName, passWord);
                                ImapClient.SelectMailbox(FolderName);
                                // continue applies to the for loop, so the next position is
                                // fetched on the new connection.
                                continue;

                            }
                            // The path string is passed by value, so the directories built inside
                            // generateEMLPath do not change newPath. The field newFileName does
                            // end up holding the saved file name.
                            generateEMLPath(email, intYear, newPath, fname);
                            if (m_MailRead != null)
                            {
                                // newPath here is the folder path last set by SaveEmptyFolder or
                                // other class code, not the .eml file path.
                                m_MailRead(this, new OnMailReadEventArgs(userName, "imap.gmail.com", fname, newPath, email, PercentageWhole, null));
                            }
                        }
                        catch (Exception ex)
                        {
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "SaveEmlFromMSet", ex);
                        }
                    }
                }

                // The unconditional break ends the do-while after one pass; the for loop alone
                // walks the messages.
                break;
            } while (startpoint < eBundle.MessageCount);
        }

        /// <summary>
        /// Builds m_DestiPath\Profile\m_UserName\m_downloadStartTimeFactor\fname one level at a
        /// time, creating each directory. newPath is left pointing at the folder directory, and
        /// read events later pass that value. Directory.CreateDirectory does nothing for a
        /// directory that already exists, so repeated calls are harmless. PercentageFolder is set
        /// to 100.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveEmptyFolder(string fname, int intYr)
        {
            try
            {
                PercentageFolder = 100;
                // intYr is a by-value parameter, so this assignment affects only the local copy.
                intYr = intYear;
                newPath = Path.Combine(m_DestiPath, "Profile");
                Directory.CreateDirectory(newPath);
                newFileName = m_UserName;
                newPath = Path.Combine(newPath, newFileName);
                Directory.CreateDirectory(newPath);
                newFileName = m_downloadStartTimeFactor;
                newPath = Path.Combine(newPath, newFileName);
                Directory.CreateDirectory(newPath);
                newFileName = fname;
                newPath = Path.Combine(newPath, newFileName);
                Directory.CreateDirectory(newPath);
            }

            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "SaveEmptyFolder", ex);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Writes one message's full MIME text to a .eml file named after its subject. The file
        /// goes under the same Profile, user, start-time and folder tree that SaveEmptyFolder
        /// creates. Any failure, including a null email or subject, is logged and nothing is
        /// rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void generateEMLPath(Email email, int Year, string Path, string folderName)
        {
            try
            {
                email.GetMime();                
                DateTime emailDate = email.EmailDate;
                Year = emailDate.Year;
                
                Path = System.IO.Path.Combine(m_DestiPath, "Profile");
                Directory.CreateDirectory(Path);
                newFileName = m_UserName;
                Path = System.IO.Path.Combine(Path, newFileName);
                Directory.CreateDirectory(Path);
                newFileName = m_downloadStartTimeFactor;
                Path = System.IO.Path.Combine(Path, newFileName);
                Directory.CreateDirectory(Path);
                newFileName = folderName;
                Path = System.IO.Path.Combine(Path, newFileName);
                Directory.CreateDirectory(Path);
                // The file name is the subject with every invalid file-name character replaced by
                // '_'. A numbered suffix is added when a file with that name already exists.
                newFileName = email.Subject.ToString();
                foreach (char invalidChar in System.IO.Path.GetInvalidFileNameChars())
                {
                    newFileName = newFileName.Replace(invalidChar, '_');
                }
                string baseFileName = newFileName;
                newFileName = baseFileName + ".eml";
                int copyNumber = 1;
                // The first clash gives name_1.eml, the next name_2.eml, and so on until a free
                // name is found.
                while (File.Exists(System.IO.Path.Combine(Path, newFileName)))
                {
                    newFileName = baseFileName + "_" + copyNumber + ".eml";
                    copyNumber++;
                }
                Path = System.IO.Path.Combine(Path, newFileName);
                // The StreamWriter is opened in append mode; each message has its own file name,
                // so messages with the same subject are kept in separate .eml files.
                StreamWriter sw = new StreamWriter(Path, true);
                // WriteLine adds a line terminator after the MIME text.
                sw.WriteLine(email.GetMime());
                sw.Close();
            }
            catch(Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "generateEMLPath", ex);
            }
        }

        /// <summary>
        /// Runs IterateHeaders with the stored m_UserName and m_Password. Its bool result is
        /// discarded, so callers learn of failures only through the log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void retrieveHeaders(MessageSet messageSet, Imap imapClient, string folderName)
        {
            try
            {
                IterateHeaders(messageSet, folderName, imapClient, m_UserName, m_Password);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "retrieveHeaders", ex);
            }
        }
       
        /// <summary>
        /// Runs IterateMails with the stored credentials and batch size. Its bool result is
        /// discarded and exceptions are only logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void retrieveandCreateEmailClObject(MessageSet messageset,Imap imapClient, string folderName, int downloadGroupCount)
        {
            try
            {
                IterateMails(messageset,folderName,imapClient, m_UserName,m_Password, downloadGroupCount);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "retrieveandCreateEmailClObject", ex);
            }
        }

        /// <summary>
        /// Maps 1 through 12 to an upper-case three-letter month abbreviation, for example 8 to
        /// "AUG". Any other number returns the empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public string getMonthByName(int intnoOfMonth)
        {
            string strMonthName = "";
            try
            {
                switch (intnoOfMonth)
                {
                    case 1:
                        strMonthName = "JAN";
                        break;
                    case 2:
                        strMonthName = "FEB";
                        break;
                    case 3:
                        strMonthName = "MAR";
                        break;
                    case 4:
                        strMonthName = "APR";
                        break;
                    case 5:
                        strMonthName = "MAY";
                        break;
                    case 6:
                        strMonthName = "JUN";
                        break;
                    case 7:
                        strMonthName = "JUL";
                        break;
                    case         8:
                        strMonthName = "AUG";
                        break;
                    case 9:
                        strMonthName = "SEP";
                        break;
                    case         10:
                        strMonthName = "OCT";
                        break;
                    case         11:
                        strMonthName = "NOV";
                        break;
                    case    12:
                        strMonthName = "DEC";
                        break;
                }

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "getMonthByName", ex);
            }

            return strMonthName;
        }

        /// <summary>
        /// Lists every mailbox under FPath using the IMAP wildcard "*", which also matches across
        /// hierarchy levels. Returns null when the list call returns null or throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Mailboxes getAllFolders(Imap imap,string FPath)
        {
            Mailboxes MailBox = null;

            string  pattern = "*";

            try
            {
                MailBox = imap.ListMailboxes(FPath, pattern);
                if (MailBox == null)
                {
                    return (null);
                }
            }

            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "getAllFolders", ex);
            }
            return MailBox;
        }

        /// <summary>
        /// Turns on SSL and unlocks the Chilkat component before any network call. It then
        /// connects, and logs in only when both credentials are non-null. Connect success raises
        /// code 3, login success code 4 and login failure code 2. The return value is the last
        /// Connect or Login result, so with null credentials it only reports whether the connection
        /// worked. An exception is logged and the value assigned before it is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConnectToImapServer(ref Imap imapClient, string Username, string Password)
        {
            bool istatus = false;
            imapClient.Ssl = true;
            imapClient.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
            
            try
            {
                istatus = imapClient.Connect("imap.gmail.com");
                if (istatus)
                {
                    if (this.m_ConnectionSuccess != null)
                    {
                        var objMessage = new BackupErrorMessages();
                        m_ConnectionSuccess(this, new ConnectionSuccessEventArgs("imap.gmail.com", 3, BackupErrorMessages.CONNECTION_SUCCESS));
                    }
                    if (Username != null && Password != null)
                    {
                        istatus = imapClient.Login(Username, Password);
                        if (istatus)
                        {
                            if (m_LoginSuccess != null)
                            {
                                var objMessage = new BackupErrorMessages();
                                m_LoginSuccess(this, new OnLoginSuccessEventArgs(m_UserName, 4, BackupErrorMessages.AUTHENTICATION_SUCCESS));
                            }
                        }
                        else
                        {
                            if (m_LoginFailure != null)
                            {
                                var objMessage = new BackupErrorMessages();
                                m_LoginFailure(this, new OnLoginFailureEventArgs(m_UserName, 2, BackupErrorMessages.AUTHENTICATION_FAILED));
                            }
                        }
                    }
                }
                else
                {
                    // LastErrorText is captured for callers before any event handler runs.
                    m_ErrorMessage = imapClient.LastErrorText;
                    if (m_ConnectionFailure != null)
                    {
                        var objMessage = new BackupErrorMessages();
                        // The connection-failure event is sent with the connection event code 3
                        // and the connection-failure text.
                        m_ConnectionFailure(this, new ConnectionFailureEventArgs("imap.gmail.com", 3, BackupErrorMessages.CONNECTION_FAILED));
                    }
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ConnectToImapServer", "CONNECTION TO THE IMAP SERVER FAILED.");

                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ConnectToImapServer", ex);
            }
            return istatus;
        }

        /// <summary>
        /// Builds day-month-year with the month text from getMonthValue. Day and year are not
        /// padded, so day 5 gives "5-". An out-of-range month yields null, which concatenates as an
        /// empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getDateString(DateTime date)
        {
            string strDate = null;
            strDate = date.Day.ToString() + "-";
            strDate += getMonthValue(date.Month) + "-";
            strDate += date.Year;
            return strDate;
        }

        /// <summary>
        /// Returns the MessageClass month constant for 1 through 12, and null for any other number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getMonthValue(int number)
        {
            string strMonth = null;
            try
            {
                switch (number)
                {
                    case 1:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.January;
                        break;
                    case 2:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.February;
                        break;
                    case 3:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.March;
                        break;
                    case 4:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.April;
                        break;
                    case 5:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.May;
                        break;
                    case 6:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.June;
                        break;
                    case 7:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.July;
                        break;
                    case 8:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.August;
                        break;
                    case 9:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.September;
                        break;
                    case 10:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.October;
                        break;
                    case 11:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.November;
                        break;
                    case 12:
                        strMonth = GoogleMailDownloaderDataSource.Classes.MessageClass.December;
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "[ getMonthValue ] ", ex);

            }
            return strMonth;
        }

        /// <summary>
        /// Sets the static stop flag and returns its new value. IterateMails checks the flag before
        /// each message and at the start of its tail pass, so a running download returns false at
        /// the next such check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool stopDownloading(bool f_stopDownloading)
        {
            try
            {
                m_stopDownLoading= f_stopDownloading;
            }
            catch (Exception) { }
            return m_stopDownLoading;
        }

        #endregion
    }

}
