/*
 * Downloads the signed-in user's Google contacts page by page. Each contact is flattened into a
 * one-row DataTable whose columns are named after address-book fields, and that row is handed to
 * the file write manager to be saved under a Contacts folder. CreateVCard drives the whole
 * process: it checks connectivity, authenticates, builds the contacts request and walks each feed
 * chunk, skipping IDs already recorded in m_ContactIDList or m_ArrContactEntry. createDataTable
 * supplies the column schema that every dataRow key in CreateVCard must match, and ContactFound
 * reports the running count after each saved row. Shared flags such as m_bPause, m_ISTimerElapsed
 * and m_ISNetworkNotAvailable let the rest of the class pause, refresh or flag the download while
 * it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;

using TORTEZA.SysMessagingItems;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;

using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events.WriterEvents;

namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource
    {
        #region USER DEFINED FUNCTIONS

        /// <summary>
        /// Fetches every contact for m_UserName and writes each one as its own single-row table;
        /// p_isPST is only passed through to the writer. The method returns early without error
        /// when the network is down, which sets m_ISNetworkNotAvailable, or when m_bPause is seen
        /// mid-page. Exceptions are logged here rather than thrown, and the finally block stops
        /// m_timer on every exit path, including those early returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateVCard(bool p_isPST)
        {
            // The output folder is the user's destination folder plus a Contacts subfolder, so a
            // destination of <dest> gives <dest>\Contacts. The same path is handed to every
            // OnWriteContactEntry built below.
            sDownloadPath = m_strDestinationFolderPathWithUser;
            sDownloadPath = Path.Combine(sDownloadPath, "Contacts");
            ContactItem objContact = new ContactItem();
            
            try
            {
                // The first connectivity check happens before authenticating, so an offline start
                // neither signs in nor changes m_FolderType. The early return still runs the
                // finally block and stops the timer.
                if (!CheckForInternetConnection())
                {
                    m_ISNetworkNotAvailable = true;
                    return;
                }
                // authenticateUser must run before the RequestSettings line, because that line
                // reads the access token from m_UserCredentials. m_FolderType is set first because
                // it is passed into authenticateUser.
                m_FolderType = "CONTACTS";
                authenticateUser(m_UserName, m_FolderType);

                // The request settings carry the application name and the access token. The
                // ContactsRequest built from them is kept in a field so that the photo download
                // and the paging further down reuse the same service.
                m_requestSetting = new RequestSettings("exampleCo-exampleApp-1", m_UserCredentials.Token.AccessToken);

                 m_contactsRequest = new ContactsRequest(m_requestSetting);

                 if (m_contactsRequest == null)
                 {
                     m_objExceptionLogger.LogInformation(m_UserName + "=> ContactsRequest object not retrieved");
                 }

                // Only the first page is fetched here; later pages come from the NextChunk
                // handling at the bottom of the while loop.
                Feed<Contact> returnFeed = m_contactsRequest.GetContacts();

                // A null first feed is only logged; the while condition then skips the loop
                // entirely, so the method ends having written nothing.
                if (returnFeed == null)
                {
                    m_objExceptionLogger.LogInformation(m_UserName + "=> Contacts Feed object not retrieved");
                }

                // One table is reused for every contact. A row is added, written and then cleared,
                // so the table holds at most one row at a time and the writer always receives just
                // the current contact.
                DataTable dataTable = createDataTable();

                // iContctCount counts contacts reached across all pages, not only those written.
                // It drives the demo cap and is the number sent to ContactFound.
                int iCount = 0;
                int iContctCount = 0;

                // Each pass handles one feed page, and returnFeed is replaced by the next chunk at
                // the bottom. The loop ends by break when there is no next chunk, when fetching it
                // fails, on pause, on the demo cap, or when the network is found missing between
                // pages.
                while (returnFeed != null)
                {
                    iCount++;
                    if (m_bPause)
                    {
                        break;
                    }
                    // This demo cap is checked per page: once more than 25 contacts have been
                    // reached, no further page is processed. Together with the inner check below,
                    // a demo run writes at most 25 contacts.
                    if (m_bISDemoVersion && iContctCount > 25)
                    {
                        break;
                    }
                    
                    // Connectivity is checked again for each page. If it is lost between pages,
                    // the else branch at the bottom stops the whole download and notifies
                    // listeners.
                    if (CheckForInternetConnection())
                    {
                        foreach (Google.Contacts.Contact c in returnFeed.Entries)
                        {
                            // The counter rises before any skip or failure test, so skipped,
                            // already-downloaded contacts count as well. A contact that fails is
                            // taken back off the count in the catch below.
                            iContctCount++;
                            // A pause inside a page returns at once, leaving the rest of the page
                            // and all later pages unread. Contacts written before the pause stay
                            // recorded in both ID lists.
                            if (m_bPause)
                            {
                                return;
                            }
                            // A connection lost mid-page ends the method at once. Unlike the
                            // between-pages case, only m_ISNetworkNotAvailable is set here;
                            // m_bPause, m_bIsCompleteUser and m_NetworkFail are left alone.
                            if (!CheckForInternetConnection())
                            {
                                m_ISNetworkNotAvailable = true;
                                return;
                            }
                            // The flag is cleared before RestartServiceObject is called, so each
                            // raised flag leads to one restart attempt. If the restart fails, the
                            // rest of this page is dropped and control moves on to fetching the
                            // next chunk.
                            if (m_ISTimerElapsed)
                            {
                                m_ISTimerElapsed = false;
                                if (!RestartServiceObject())
                                {
                                    break;
                                }
                            }
                            // Contacts already present in m_ContactIDList, when that list exists,
                            // or in m_ArrContactEntry are skipped. Both lists are filled only
                            // after a successful write, so a contact is never written twice by
                            // this method.
                            if (m_ContactIDList != null && m_ContactIDList.Contains(c.Id))
                            {
                                continue;
                            }
                            if (m_ArrContactEntry.Contains(c.Id))
                            {
                                continue;
                            }
                            try
                            {
                                // A second demo check is needed because the counter has already
                                // risen for this entry. For the 26th entry iContctCount is 26, so
                                // the page loop ends before anything is written for it.
                                if (m_bISDemoVersion && iContctCount > 25)
                                {
                                    break;
                                }

                                // Columns not set below stay DBNull. DBNull.ToString() returns an
                                // empty string, which the Title and Children tests rely on to tell
                                // a first value from a later one.
                                DataRow dataRow = dataTable.NewRow();
                                if (c.Name != null)
                                {
                                    Name name = c.Name;
                                    if (!string.IsNullOrEmpty(name.FullName))
                                    {
                                        dataRow["Name"] = name.FullName;
                                    }
                                    if (!string.IsNullOrEmpty(name.GivenName))
                                    {
                                        dataRow["First Name"] = name.GivenName;
                                    }
                                    if (!string.IsNullOrEmpty(name.AdditionalName))
                                    {
                                        dataRow["Middle Name"] = name.AdditionalName;
                                    }
                                    if (!string.IsNullOrEmpty(name.FamilyName))
                                    {
                                        dataRow["Last Name"] = name.FamilyName;
                                    }
                                    // Only non-empty name parts are copied. Title gets the prefix
                                    // first and the suffix after a semicolon, so prefix Dr and
                                    // suffix Jr give Dr;Jr, while a suffix alone gives just Jr.
                                    if (!string.IsNullOrEmpty(name.NamePrefix))
                                    {
                                        dataRow["Title"] = name.NamePrefix;
                                    }
                                    if (!string.IsNullOrEmpty(name.NameSuffix))
                                    {
                                        if (string.IsNullOrEmpty(dataRow["Title"].ToString()))
                                        {
                                            dataRow["Title"] = name.NameSuffix;
                                        }
                                        else
                                        {
                                            dataRow["Title"] = dataRow["Title"] + ";" + name.NameSuffix;
                                        }
                                    }
                                }
                                // Only the first organization supplies Company and Job Title; any
                                // further organizations are ignored.
                                if (c.Organizations.Count > 0)
                                {
                                    dataRow["Company"] = c.Organizations[0].Name;
                                    dataRow["Job Title"] = c.Organizations[0].Title;
                                }
                                // The primary address is preferred, with the first entry in Emails
                                // as the fallback. When the contact has no email at all, Emails[0]
                                // throws and the empty catch leaves the column DBNull without
                                // failing the contact.
                                try
                                {
                                    if (c.PrimaryEmail != null)
                                    {
                                        dataRow["E-mail Address"] = c.PrimaryEmail.Address;
                                    }
                                    else
                                    {
                                        dataRow["E-mail Address"] = c.Emails[0].Address;
                                    }
                                }
                                catch
                                {
                                }
                                // Only the first IM address is kept.
                                if (c.IMs.Count > 0)
                                {
                                    dataRow["IM Address"] = c.IMs[0].Address;
                                }
                                // Alternate Emails lists every address that differs from the one
                                // chosen above, joined by semicolons. For example, addresses a, b
                                // and c with b as primary give a;c. With one email or none, the
                                // column is set to an empty string rather than left DBNull.
                                string alternateEmails = "";
                                if (c.Emails.Count > 1)
                                {
                                    for (int i = 0; i < c.Emails.Count; i++)
                                    {
                                        if (c.Emails[i].Address != dataRow["E-mail Address"].ToString())
                                        {
                                            if (alternateEmails == "")
                                            {
                                                alternateEmails = c.Emails[i].Address;
                                            }
                                            else
                                            {
                                                alternateEmails = alternateEmails + ";" + c.Emails[i].Address;
                                            }
                                        }
                                    }
                                }
                                dataRow["Alternate Emails"] = alternateEmails;
                                // Each number is tested against every GData phone type, so its
                                // type picks the column. When two numbers share a type, the later
                                // one overwrites the earlier, and a number whose type matches none
                                // of these tests is not stored. A failure on one number is logged
                                // without losing the others.
                                foreach (Google.GData.Extensions.PhoneNumber p in c.Phonenumbers)
                                {
                                    try
                                    {
                                        if (p.IsType("http://schemas.google.com/g/2005#home"))
                                            dataRow["Home Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#work"))
                                            dataRow["Business Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#mobile"))
                                            dataRow["Mobile Phone"] = p.Value;

                                        if (p.IsType("http://schemas.google.com/g/2005#home_fax"))
                                            dataRow["Home Fax"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#work_fax"))
                                            dataRow["Business Fax"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#pager"))
                                            dataRow["Pager"] = p.Value;

                                        if (p.IsType("http://schemas.google.com/g/2005#other"))
                                            dataRow["Other Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#other_fax"))
                                            dataRow["Other Fax"] = p.Value;

                                        if (p.IsType("http://schemas.google.com/g/2005#assistant"))
                                            dataRow["Assistant Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#callback"))
                                            dataRow["Callback Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#car"))
                                            dataRow["Car Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#company_main"))
                                            dataRow["Company Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#isdn"))
                                            dataRow["ISDN Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#main"))
                                            dataRow["Primary Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#radio"))
                                            dataRow["Radio Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#tty_tdd"))
                                            dataRow["TTY_TDD Phone"] = p.Value;
                                        if (p.IsType("http://schemas.google.com/g/2005#telex"))
                                            dataRow["Telex Phone"] = p.Value;
                                    }
                                    catch (System.Exception exp)
                                    {
                                        MessageClass.m_objLogFile.Error("Contacts()phone addition : " + exp.Message);
                                        MessageClass.m_objLogFile.Error("Contacts : " + exp.StackTrace);
                                    }
                                }

                                // Nickname, Notes (taken from the entry's content) and Birthday
                                // are copied without any checks.
                                dataRow["Nickname"] = c.ContactEntry.Nickname;
                                dataRow["Notes"] = c.Content;
                                dataRow["Birthday"] = c.ContactEntry.Birthday;
                                try
                                {
                                    // Only events whose rel contains anniversary are used, and
                                    // their start time is stored; with several such events the
                                    // last one wins. Because the catch surrounds the whole loop,
                                    // one failure drops the remaining events but not the contact.
                                    if (c.ContactEntry.Events.Count > 0)
                                    {
                                        foreach (Google.GData.Contacts.Event ev in c.ContactEntry.Events)
                                        {
                                            if (ev.Relation.Contains("anniversary"))
                                            {
                                                dataRow["Anniversary"] = ev.When.StartTime;
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception exp)
                                {
                                    MessageClass.m_objLogFile.Error("Contacts()events addition : " + exp.Message);
                                    MessageClass.m_objLogFile.Error("Contacts : " + exp.StackTrace);
                                }

                                // Websites are sorted by a substring of their rel. A rel
                                // containing home fills Personal Web Page, one containing work
                                // fills Business Web Page, and others are dropped; later matches
                                // overwrite earlier ones.
                                foreach (Website ws in c.ContactEntry.Websites)
                                {
                                    try
                                    {
                                        if (ws.Rel.Contains("home") || ws.Rel.Contains("home-page"))
                                        {
                                            dataRow["Personal Web Page"] = ws.Href;
                                        }

                                        if (ws.Rel.Contains("work"))
                                        {
                                            dataRow["Business Web Page"] = ws.Href;
                                        }
                                    }
                                    catch (System.Exception exp)
                                    {
                                        MessageClass.m_objLogFile.Error("Contacts()website addition : " + exp.Message);
                                        MessageClass.m_objLogFile.Error("Contacts : " + exp.StackTrace);
                                    }
                                }

                                // Each postal address fills one of three column groups. Work is
                                // tested first, then home, and anything else, including a null
                                // rel, goes to Other. A second address in the same group replaces
                                // all six fields of the first.
                                foreach (StructuredPostalAddress spa in c.PostalAddresses)
                                {
                                    try
                                    {
                                        if (spa.Rel != null && spa.Rel.Contains("work"))
                                        {
                                            dataRow["Business Street"] = spa.Street;
                                            dataRow["Business State"] = spa.Region;
                                            dataRow["Business City"] = spa.City;
                                            dataRow["Business Country/Region"] = spa.Country;
                                            dataRow["Business Postal Code"] = spa.Postcode;
                                            dataRow["Business POBox"] = spa.Pobox;
                                        }
                                        else if (spa.Rel != null && spa.Rel.Contains("home"))
                                        {
                                            dataRow["Home Street"] = spa.Street;
                                            dataRow["Home State"] = spa.Region;
                                            dataRow["Home City"] = spa.City;
                                            dataRow["Home Country/Region"] = spa.Country;
                                            dataRow["Home Postal Code"] = spa.Postcode;
                                            dataRow["Home POBox"] = spa.Pobox;
                                        }
                                        else
                                        {
                                            dataRow["Other Street"] = spa.Street;
                                            dataRow["Other State"] = spa.Region;
                                            dataRow["Other City"] = spa.City;
                                            dataRow["Other Country/Region"] = spa.Country;
                                            dataRow["Other Postal Code"] = spa.Postcode;
                                            dataRow["Other POBox"] = spa.Pobox;
                                        }
                                    }
                                    catch (System.Exception exp)
                                    {
                                        MessageClass.m_objLogFile.Error("Contacts()address addition : " + exp.Message);
                                        MessageClass.m_objLogFile.Error("Contacts : " + exp.StackTrace);
                                    }
                                }
                                try
                                {
                                    // A photo is fetched only when the contact has a photo ETag.
                                    // The stream is copied in 8192-byte blocks to test.jpg in the
                                    // process's current directory, read back, stored as a Base64
                                    // string in ImageByteArray, and then the file is deleted. Any
                                    // error is logged and the contact is still written without the
                                    // image.
                                    if (c.PhotoEtag != null)
                                    {
                                        Stream fs = m_contactsRequest.Service.Query(c.PhotoUri);
                                        FileStream fileToupload = new FileStream("test.jpg", FileMode.Create, FileAccess.Write);
                                        int bufferSizeToUpload = 8192;
                                        byte[] bufferToUpload = new byte[bufferSizeToUpload];
                                        int readCountToUpload = fs.Read(bufferToUpload, 0, bufferSizeToUpload);
                                        while (readCountToUpload > 0)
                                        {
                                            fileToupload.Write(bufferToUpload, 0, readCountToUpload);
                                            readCountToUpload = fs.Read(bufferToUpload, 0, bufferSizeToUpload);
                                        }
                                        fs.Close();
                                        fileToupload.Close();

                                        dataRow["ImageByteArray"] = Convert.ToBase64String(File.ReadAllBytes("test.jpg"));
                                        File.Delete("test.jpg");
                                    }
                                }
                                catch (System.Exception exp)
                                {
                                    MessageClass.m_objLogFile.Error("Contacts : photo addition : " + exp.Message);
                                    MessageClass.m_objLogFile.Error("Contacts :  " + exp.StackTrace);
                                }

                                // Relations are matched by substring of their rel, so one relation
                                // can fill several columns; domestic-partner also contains partner
                                // and fills both. Each relation type keeps the last value seen,
                                // except children, whose values are joined.
                                if (c.ContactEntry.Relations.Count > 0)
                                {
                                    Hashtable ht = new Hashtable();
                                    foreach (Google.GData.Contacts.Relation r in c.ContactEntry.Relations)
                                    {
                                        try
                                        {
                                            if (r.Rel.Contains("spouse"))
                                            {
                                                dataRow["spouse"] = r.Value;
                                            }
                                            if (r.Rel.Contains("sister"))
                                            {
                                                dataRow["sister"] = r.Value;
                                            }
                                            if (r.Rel.Contains("relative"))
                                            {
                                                dataRow["relative"] = r.Value;
                                            }
                                            if (r.Rel.Contains("referred-by"))
                                            {
                                                dataRow["referred-by"] = r.Value;
                                            }
                                            if (r.Rel.Contains("partner"))
                                            {
                                                dataRow["partner"] = r.Value;
                                            }
                                            if (r.Rel.Contains("parent"))
                                            {
                                                dataRow["parent"] = r.Value;
                                            }
                                            if (r.Rel.Contains("mother"))
                                            {
                                                dataRow["mother"] = r.Value;
                                            }
                                            if (r.Rel.Contains("manager"))
                                            {
                                                dataRow["manager"] = r.Value;
                                            }
                                            if (r.Rel.Contains("friend"))
                                            {
                                                dataRow["friend"] = r.Value;
                                            }
                                            if (r.Rel.Contains("father"))
                                            {
                                                dataRow["father"] = r.Value;
                                            }
                                            if (r.Rel.Contains("domestic-partner"))
                                            {
                                                dataRow["domestic-partner"] = r.Value;
                                            }
                                            // Children accumulate with commas, so children A then
                                            // B give A,B.
                                            if (r.Rel.Contains("child"))
                                            {
                                                if (string.IsNullOrEmpty(dataRow["Children"].ToString()))
                                                {
                                                    dataRow["Children"] = r.Value;
                                                }
                                                else
                                                {
                                                    dataRow["Children"] = dataRow["Children"] + "," + r.Value;
                                                }
                                                ht.Add("Children", r.Value);
                                            }
                                            if (r.Rel.Contains("brother"))
                                            {
                                                dataRow["brother"] = r.Value;
                                            }
                                            // No column is named in exactly this lowercase form.
                                            // DataColumnCollection falls back to a
                                            // case-insensitive lookup, so this writes to the
                                            // Assistant column.
                                            if (r.Rel.Contains("assistant"))
                                            {
                                                dataRow["assistant"] = r.Value;
                                            }
                                        }
                                        catch (System.Exception exp)
                                        {
                                            MessageClass.m_objLogFile.Error("Contacts()relations addition : " + exp.Message);
                                            MessageClass.m_objLogFile.Error("Contacts : " + exp.StackTrace);
                                        }
                                    }
                                }
                                // The summary, when present, goes to Body, which is separate from
                                // the Notes column filled from the content.
                                if (c.Summary != null)
                                {
                                    dataRow["Body"] = c.Summary;
                                }
                                // Gender is matched case-insensitively in its own if statement, so
                                // a gender field also continues into the chain below. Since it
                                // matches nothing there, it is kept in the UserDefined list as
                                // well. The chain stops at its first match: Messaging Id is
                                // compared case-insensitively, and the remaining keys are tested
                                // with case-sensitive Contains.
                                if (c.ContactEntry.UserDefinedFields != null && c.ContactEntry.UserDefinedFields.Count > 0)
                                {
                                    List<KeyValuePair<string, string>> lstUserDefined = new List<KeyValuePair<string, string>>();
                                    bool hasUserDefined = false;
                                    foreach (UserDefinedField userDef in c.ContactEntry.UserDefinedFields)
                                    {
                                        if (string.Equals(userDef.Key, "gender", StringComparison.OrdinalIgnoreCase))
                                        {
                                            dataRow["Gender"] = userDef.Value;
                                        }
                                        if (string.Equals(userDef.Key, "Messaging Id", StringComparison.OrdinalIgnoreCase))
                                        {
                                            dataRow["Messaging Id"] = userDef.Value;
                                        }
                                        else if (userDef.Key.Contains("Manager") && !userDef.Key.Contains("phone"))
                                        {
                                            dataRow["manager"] = userDef.Value;
                                        }
                                        else if (userDef.Key.Contains("Assistant") && !userDef.Key.Contains("phone"))
                                        {
                                            dataRow["Assistant"] = userDef.Value;
                                        }
                                        else if (userDef.Key.Contains("Assistant") && userDef.Key.Contains("phone"))
                                        {
                                            dataRow["Assistant Phone"] = userDef.Value;
                                        }
                                        else if (userDef.Key.Contains("Location"))
                                        {
                                            dataRow["Office Location"] = userDef.Value;
                                        }
                                        else if (userDef.Key.Contains("WebSite"))
                                        {
                                            dataRow["WebSite"] = userDef.Value;
                                        }
                                        else if (userDef.Key.Contains("Blogsite"))
                                        {
                                            dataRow["Blogsite"] = userDef.Value;
                                        }
                                        else if (userDef.Key.Contains("Hobby"))
                                        {
                                            dataRow["Hobby"] = userDef.Value;
                                        }
                                        else
                                        {
                                            hasUserDefined = true;
                                            lstUserDefined.Add(new KeyValuePair<string, string>(userDef.Key, userDef.Value));
                                        }

                                    }
                                    // The list column is set only when at least one field fell
                                    // through the chain, so contacts without leftover fields keep
                                    // UserDefined as DBNull.
                                    if (hasUserDefined) dataRow["UserDefined"] = lstUserDefined;
                                }
                                // The row is written before its ID is recorded. If the writer
                                // throws, the contact is not marked as done in either list, and
                                // the catch below takes it off the count.
                                dataTable.Rows.Add(dataRow);
                                // The first argument is passed as an empty string. The table holds
                                // only this contact's row, and p_isPST is forwarded unchanged.
                                OnWriteContactEntry objWriteContactEntry = new OnWriteContactEntry("", sDownloadPath, dataTable, p_isPST);
                                WriteContactEntry(objWriteContactEntry);
                                // Listeners receive the running count, which includes skipped
                                // contacts. After two skipped entries and one written entry, the
                                // number reported is 3.
                                ContactFound(iContctCount);
                                // Clearing the table here keeps the next contact's write from
                                // including this row again.
                                dataTable.Rows.Clear();
                                m_ContactIDList.Add(c.Id);
                                m_ArrContactEntry.Add(c.Id);

                            }
                            catch (System.Exception exp)
                            {
                                // The failed contact's count is undone, and any row already added
                                // is cleared so the next write does not repeat it.
                                iContctCount--;
                                dataTable.Rows.Clear();
                                try
                                {
                                    // This message uses Emails[0], which throws for a contact with
                                    // no email. The inner catch keeps that exception from escaping
                                    // the page loop.
                                    m_objExceptionLogger.LogInformation(m_UserName + "=>" + c.Title + "=>" + c.Emails[0].Address + "=>" + exp.Message);
                                }
                                catch (System.Exception exp2)
                                {
                                    MessageClass.m_objLogFile.Error("Contacts Class -> CreateVCard for loop1() :: " + exp2.Message);
                                    MessageClass.m_objLogFile.Error("Stack Strace :: " + exp2.StackTrace);
                                }
                                MessageClass.m_objLogFile.Error("Contacts Class -> CreateVCard for loop() :: " + exp.Message);
                                MessageClass.m_objLogFile.Error("Stack Strace :: " + exp.StackTrace);
                            }
                        }//End foreach
                        //Getting the enxt batch of Feed items.
                        try
                        {
                            // For paging, the feed's NextChunk link becomes a new ContactsQuery
                            // for the next page. No link means the last page is done. A failed
                            // fetch is logged and also ends the download, keeping everything
                            // already written.
                            if (returnFeed.AtomFeed.NextChunk != null)
                            {
                                ContactsQuery query = new ContactsQuery(returnFeed.AtomFeed.NextChunk);

                                returnFeed = m_contactsRequest.Get<Google.Contacts.Contact>(query);
                            }
                            else
                                break;
                        }
                        catch (System.Exception exp)
                        {
                            MessageClass.m_objLogFile.Error("Contacts Class -> CreateVCard() next feed :: " + exp.Message);
                            MessageClass.m_objLogFile.Error("Stack Strace :: " + exp.StackTrace);
                            break;
                        }
                    }
                    else 
                    {
                        // On network loss between pages, the code marks the network as
                        // unavailable, sets m_bPause and clears m_bIsCompleteUser. It then raises
                        // m_NetworkFail, when a handler is attached, with the user name from the
                        // source credentials and a fixed message.
                        m_ISNetworkNotAvailable = true;
                        m_bPause = true;
                        m_bIsCompleteUser = false;
                        if (m_NetworkFail != null)
                        {
                            m_NetworkFail(m_objClassSourceCredentials.STR_USER_NAME, "Network Failure");
                        }
                        break;
                    }
                }//End while
                
            }
            catch (System.Exception exp)
            {
                // Any exception not caught inside the loops, such as one from authentication or
                // the first GetContacts call, is logged here and not rethrown. Callers therefore
                // see no failure beyond the flags set above.
                MessageClass.m_objLogFile.Error("Contacts Class -> CreateVCard() :: " + exp.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + exp.StackTrace);
            }
            finally
            {
                // This runs on every exit, including the early returns for pause and lost network.
                m_timer.Stop();
            }
        }

        /// <summary>
        /// Builds the schema shared by every row in CreateVCard; each name used in a dataRow[...]
        /// assignment there must exist here, or that assignment throws. All columns take the
        /// default string type except UserDefined, which holds the list of leftover key/value
        /// pairs. On failure the error is logged, and the table is returned with whatever columns
        /// were added so far.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataTable createDataTable()
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable.Columns.Add("Last Name");
                dataTable.Columns.Add("Middle Name");
                dataTable.Columns.Add("First Name");
                dataTable.Columns.Add("Name");
                dataTable.Columns.Add("Gender");
                dataTable.Columns.Add("Company");
                dataTable.Columns.Add("Department");
                dataTable.Columns.Add("Job Title");
                dataTable.Columns.Add("Business Phone");
                dataTable.Columns.Add("Home Phone");
                dataTable.Columns.Add("Home Fax");
                dataTable.Columns.Add("Mobile Phone");
                dataTable.Columns.Add("Business Fax");
                dataTable.Columns.Add("Home POBox");
                dataTable.Columns.Add("Business POBox");
                dataTable.Columns.Add("Home Street");
                dataTable.Columns.Add("Home City");
                dataTable.Columns.Add("Home State");
                dataTable.Columns.Add("Title");
                dataTable.Columns.Add("Home Country/Region");
                dataTable.Columns.Add("Home Postal Code");
                dataTable.Columns.Add("Business Street");
                dataTable.Columns.Add("Business City");
                dataTable.Columns.Add("Business State");
                dataTable.Columns.Add("Business Postal Code");
                dataTable.Columns.Add("Office Location");
                dataTable.Columns.Add("Business Country/Region");
                dataTable.Columns.Add("Personal Web Page");
                dataTable.Columns.Add("Business Web Page");
                dataTable.Columns.Add("E-mail Address");
                dataTable.Columns.Add("Alternate Emails");
                dataTable.Columns.Add("Other POBox");
                dataTable.Columns.Add("Other Street");
                dataTable.Columns.Add("Other City");
                dataTable.Columns.Add("Other State");
                dataTable.Columns.Add("Other Country/Region");
                dataTable.Columns.Add("Other Postal Code");
                dataTable.Columns.Add("Birthday");
                dataTable.Columns.Add("Notes");
                dataTable.Columns.Add("Nickname");
                dataTable.Columns.Add("Pager");
                dataTable.Columns.Add("IM Address");
                dataTable.Columns.Add("spouse");
                dataTable.Columns.Add("sister");
                dataTable.Columns.Add("relative");
                dataTable.Columns.Add("referred-by");
                dataTable.Columns.Add("partner");
                dataTable.Columns.Add("parent");
                dataTable.Columns.Add("mother");
                dataTable.Columns.Add("manager");
                dataTable.Columns.Add("friend");
                dataTable.Columns.Add("father");
                dataTable.Columns.Add("domestic-partner");
                dataTable.Columns.Add("Children");
                dataTable.Columns.Add("brother");
                dataTable.Columns.Add("Assistant");
                dataTable.Columns.Add("Other Phone");
                dataTable.Columns.Add("Other Fax");
                dataTable.Columns.Add("Assistant Phone");
                dataTable.Columns.Add("Callback Phone");
                dataTable.Columns.Add("Car Phone");
                dataTable.Columns.Add("Company Phone");
                dataTable.Columns.Add("ISDN Phone");
                dataTable.Columns.Add("Primary Phone");
                dataTable.Columns.Add("Radio Phone");
                dataTable.Columns.Add("TTY_TDD Phone");
                dataTable.Columns.Add("Telex Phone");
                dataTable.Columns.Add("Anniversary");
                dataTable.Columns.Add("ImageByteArray");
                dataTable.Columns.Add("WebSite");
                dataTable.Columns.Add("Blogsite");
                dataTable.Columns.Add("Hobby");
                dataTable.Columns.Add("Body");
                dataTable.Columns.Add("Messaging Id");
                DataColumn userDefined = new DataColumn("UserDefined", typeof(List<KeyValuePair<string, string>>));
                dataTable.Columns.Add(userDefined);
            }
            catch (Exception exp)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "createDataTable", exp);
            }
            return dataTable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void FindParentFolders()
        {
        }

        /// <summary>
        /// Thin wrapper that hands the event object, carrying the folder, the one-row table and the
        /// PST flag, to m_objFileWriteManager.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteContactEntry(OnWriteContactEntry p_objWriteCalenderEntry)
        {
            try
            {
                // Errors from the writer are logged and passed on, so the caller does not count
                // the contact as saved.
                m_objFileWriteManager.WriteContactEntry(p_objWriteCalenderEntry);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "WriteContactEntry", ex);
                // Using throw; keeps the original stack trace for the per-contact catch in
                // CreateVCard, which logs it and undoes the count.
                throw;
            }
        }

        /// <summary>
        /// Raises m_EntryFound with the count, the Contact download type and the user name when a
        /// handler is attached. An exception from a handler is logged and swallowed, so CreateVCard
        /// still goes on to record the contact's ID in both lists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ContactFound(int iCount)
        {
            try
            {
                if (m_EntryFound != null)
                {
                    Events.OnEntryFoundEventArgs eav = new Events.OnEntryFoundEventArgs(iCount, DataSourceCommon.DOWNLOAD_TYPE.Contact, m_UserName);
                    m_EntryFound(this, eav);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ContactFound", ex);
            }
        }

        #endregion
    }
}
