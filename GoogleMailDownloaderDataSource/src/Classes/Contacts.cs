/*
 * Turns the rows of a contacts DataTable into vCard 2.1 text and writes one .vcf file per row
 * under the download folder, in a subfolder named after the user and then a Contacts folder. A
 * constructor stores the user name, builds that folder path and creates it if needed.
 * ExportDataTableToVCARD then walks the rows, builds one BEGIN:VCARD to END:VCARD block per row,
 * raises OnContactEvent with a running count and hands each block to SaveSingleVCard, which picks
 * a free file name. When a row or a file fails, the error is logged through MessageClass and
 * written as a row of ContactsError.csv by writeToFile, and the loop moves on to the next row. The
 * invalid file name characters read in the constructor are shared by both save methods, which use
 * them to turn names into file names.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DataSourceCommon;

using log4net;
using log4net.Config;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using GoogleMailDownloaderDataSource.Events;
using GoogleMailDownloaderDataSource.Events.WriterEvents;

namespace GoogleMailDownloaderDataSource.Classes
{
    /// <summary>
    /// Holds one user's credentials and card folder, and writes that user's contacts as vCard
    /// files; callers follow progress through OnContactEvent.
    /// </summary>
    class Contacts
    {
        #region Private Variables
        /// <summary>
        /// Account name; it names the card folder, the file written by SaveVCard and the first
        /// column of every error row.
        /// </summary>
        private string sUsername;
        private string sPassword;
        private string sDomain;
        /// <summary>
        /// Characters from Path.GetInvalidFileNameChars; each one found in a file name is replaced
        /// with '_' before the file is created.
        /// </summary>
        private char[] f_invalid;
        /// <summary>
        /// Full path of the folder that receives the .vcf files, fixed by the constructor.
        /// </summary>
        private string sDownloadPath;
        #endregion

        /// <summary>
        /// Signature for handlers that receive an OnWriteContactEntry object.
        /// </summary>
        public delegate void OnContactEntryFoundEvent(OnWriteContactEntry p_objWriteCalenderEntry);
        public event OnContactEntryFoundEvent OnContactEntryFoundForWrite;

        /// <summary>
        /// Signature for progress handlers; iCount is the number of cards built so far in the
        /// current export.
        /// </summary>
        public delegate void OnContactEventCreated(int iCount);
        public event OnContactEventCreated OnContactEvent;


        #region Constructor
        internal Contacts(string strUsername, string strPassword, string strDomain, string sDownloadFolder)
        {
            try
            {


                MessageClass.m_objAppLogFile.Error("CalenderLOg:- Contacts --> Contacts() Method Started");
                sUsername = strUsername;
                sPassword = strPassword;
                sDomain = strDomain;
                f_invalid = Path.GetInvalidFileNameChars();
                // The user name is joined with a literal backslash as it stands; it is not cleaned
                // of invalid characters the way the file names in the save methods are.
                sDownloadPath = sDownloadFolder + "\\" + strUsername;
                sDownloadPath = Path.Combine(sDownloadPath, "Contacts");
                if (!Directory.Exists(sDownloadPath))
                {
                    Directory.CreateDirectory(sDownloadPath);
                }
                MessageClass.m_objAppLogFile.Error("CalenderLOg:- Contacts --> Contacts() out from method.");
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Contacts -->Contaxct() : " + ex.Message);
                MessageClass.m_objLogFile.Error("Contacts : " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Same setup as the other constructor, but takes the user name, password and destination
        /// folder from a credentials object.
        /// </summary>
        internal Contacts(DataSourceCommon.ClsSourceCredentials p_objClassSourceCredentials)
        {
            try
            {


                MessageClass.m_objAppLogFile.Error("CalenderLOg:- Contacts --> Contacts() Method Started");
                sUsername = p_objClassSourceCredentials.STR_USER_NAME;
                sPassword = p_objClassSourceCredentials.STR_USER_PASSWORD;
                // This stores the four-letter text "null", not a null reference.
                sDomain = "null";
                f_invalid = Path.GetInvalidFileNameChars();
                sDownloadPath = p_objClassSourceCredentials.STR_DESTPATH + "\\" + sUsername;
                sDownloadPath = Path.Combine(sDownloadPath, "Contacts");
                if (!Directory.Exists(sDownloadPath))
                {
                    Directory.CreateDirectory(sDownloadPath);
                }
                MessageClass.m_objAppLogFile.Error("CalenderLOg:- Contacts --> Contacts() out from method.");
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Contacts -->Contaxct() : " + ex.Message);
                MessageClass.m_objLogFile.Error("Contacts : " + ex.StackTrace);
            }
        }
        #endregion

        #region Exposed Private Methods
        internal void CreateVCard(bool p_isPST)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one vCard per row and saves each one right away through SaveSingleVCard. The
        /// vCard text for a row is not kept after that row is saved. Every column named in the row
        /// code must exist in the table: a missing column throws inside the row's try block, that
        /// row is logged and recorded with writeToFile, and the loop continues. The method returns
        /// false only for a null table or an empty destination path; once the loop starts it
        /// returns true, even when rows or files failed.
        /// </summary>
        private bool ExportDataTableToVCARD(DataTable p_dataTableObj, string p_strDestPath)
        {

            // A null path is not equal to string.Empty, so it passes this check.
            if (p_dataTableObj == null || p_strDestPath == string.Empty)
            {
                return false;
            }

            // Text of the card for the current row only; it is cleared after each save.
            string strExportString = "";
            string strTempString = "";
            // Running number of rows that got past the field code; it is reported through
            // OnContactEvent and used in the error log messages.
            int count = 0;




            try
            {
                // File name for the card: the Name column, replaced by the raw E-mail Address when
                // that is set. It stays empty when neither is set, which gives a file named
                // ".vcf".
                string strName = "";

                foreach (DataRow dr in p_dataTableObj.Rows)
                {

                    #region Create Total File
                    strName = "";
                    // Each row has its own try block, so a bad row cannot stop the rows after it.
                    try
                    {
                        strExportString += "BEGIN:VCARD";
                        // Every property after this one begins with Environment.NewLine, so the
                        // card has no blank lines between properties.
                        strExportString += System.Environment.NewLine + "VERSION:2.1";

                        // The N line is written when any of the three name parts is set. The empty
                        // parts keep their places, so Last "A", First "B" and an empty Middle give
                        // "A;B;". A Title is added as a fourth part only when it is set.
                        if (dr["Last Name"].ToString() != "" || dr["First Name"].ToString() != "" || dr["Middle Name"].ToString() != "")
                        {
                            // TrimEnd('\0') removes trailing NUL characters from the column text;
                            // the same trim is used on nearly every field below.
                            strTempString = dr["Last Name"].ToString().TrimEnd('\0') + ";" + dr["First Name"].ToString().TrimEnd('\0') + ";" + dr["Middle Name"].ToString().TrimEnd('\0');

                            if (dr["Title"].ToString() != "")
                                strTempString += ";" + dr["Title"].ToString().TrimEnd('\0');

                            strExportString += System.Environment.NewLine + "N;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        #region For FN
                        // Sets strName here, so a contact with no e-mail address still gets a file
                        // named after its display name.
                        if (dr["Name"].ToString() != "")
                        {
                            // The text is encoded to UTF-16 bytes and decoded back with the same
                            // encoding before it is added to the card.
                            System.Text.UnicodeEncoding objClassUnicodeEncoding = new System.Text.UnicodeEncoding();
                            strTempString = dr["Name"].ToString().TrimEnd('\0');
                            strName = strTempString;
                            strExportString += System.Environment.NewLine + "FN;ENCODING=QUOTED-PRINTABLE:" + objClassUnicodeEncoding.GetString(objClassUnicodeEncoding.GetBytes(strTempString));
                        }
                        #endregion

                        // The gender text is copied as it is into the X-WAB-GENDER line, without
                        // conversion.
                        if (dr["Gender"].ToString() != "")
                        {
                            strTempString = dr["Gender"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "X-WAB-GENDER:" + strTempString;
                        }

                        // ORG holds Company, plus ";Department" only when a Company is present; a
                        // Department on its own is not written.
                        if (dr["Company"].ToString() != "")
                        {
                            strTempString = dr["Company"].ToString().TrimEnd('\0');
                            if (dr["Department"].ToString() != "")
                                strTempString += ";" + dr["Department"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "ORG;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Job Title"].ToString() != "")
                        {
                            strTempString = dr["Job Title"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TITLE;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        // Each phone column that is set gives one TEL or X-MS-TEL line, and the
                        // type parameters tell the kinds apart. Business Phone gives WORK;VOICE,
                        // Home Fax gives HOME;FAX, and so on.
                        if (dr["Business Phone"].ToString() != "")
                        {
                            strTempString = dr["Business Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;WORK;VOICE;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Home Phone"].ToString() != "")
                        {
                            strTempString = dr["Home Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;HOME;VOICE;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Home Fax"].ToString() != "")
                        {
                            strTempString = dr["Home Fax"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;HOME;FAX;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Mobile Phone"].ToString() != "")
                        {
                            strTempString = dr["Mobile Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;CELL;VOICE;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Business Fax"].ToString() != "")
                        {
                            strTempString = dr["Business Fax"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;WORK;FAX;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Pager"].ToString() != "")
                        {
                            strTempString = dr["Pager"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;PAGER;VOICE;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Other Phone"].ToString() != "")
                        {
                            strTempString = dr["Other Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;VOICE;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Other Fax"].ToString() != "")
                        {
                            strTempString = dr["Other Fax"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;FAX;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Assistant Phone"].ToString() != "")
                        {
                            strTempString = dr["Assistant Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "X-MS-TEL;VOICE;ASSISTANT;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Callback Phone"].ToString() != "")
                        {
                            strTempString = dr["Callback Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "X-MS-TEL;VOICE;CALLBACK;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Car Phone"].ToString() != "")
                        {
                            strTempString = dr["Car Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;CAR;VOICE;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["ISDN Phone"].ToString() != "")
                        {
                            strTempString = dr["ISDN Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;ISDN;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        // PREF marks this number as the preferred one among the TEL lines.
                        if (dr["Primary Phone"].ToString() != "")
                        {
                            strTempString = dr["Primary Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "TEL;PREF;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Radio Phone"].ToString() != "")
                        {
                            strTempString = dr["Radio Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "X-MS-TEL;VOICE;RADIO;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["TTY_TDD Phone"].ToString() != "")
                        {
                            strTempString = dr["TTY_TDD Phone"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "X-MS-TEL;TTYTDD;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        // The address value follows the vCard order
                        // POBox;extended;Street;City;State;PostalCode;Country, and the extended
                        // part is always empty. For example, POBox "12", Street "Main St" and City
                        // "X" with everything else empty give "12;;Main St;X;;;".
                        if (dr["Home POBox"].ToString() != "" || dr["Home Street"].ToString() != "" || dr["Home City"].ToString() != "" || dr["Home Country/Region"].ToString() != "" || dr["Home Postal Code"].ToString() != "")
                        {
                            strTempString = dr["Home POBox"].ToString().TrimEnd('\0') + ";;" + dr["Home Street"].ToString().TrimEnd('\0') + ";" + dr["Home City"].ToString().TrimEnd('\0') + ";" + dr["Home State"].ToString().TrimEnd('\0') + ";" + dr["Home Postal Code"].ToString().TrimEnd('\0') + ";" + dr["Home Country/Region"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "ADR;HOME;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        // Same layout as the home address, written as ADR;WORK. This condition
                        // tests State where the home address condition tests Country.
                        if (dr["Business POBox"].ToString() != "" || dr["Business Street"].ToString() != "" || dr["Business City"].ToString() != "" || dr["Business State"].ToString() != "" || dr["Business Postal Code"].ToString() != "")
                        {
                            strTempString = dr["Business POBox"].ToString().TrimEnd('\0') + ";;" + dr["Business Street"].ToString().TrimEnd('\0') + ";" + dr["Business City"].ToString().TrimEnd('\0') + ";" + dr["Business State"].ToString().TrimEnd('\0') + ";" + dr["Business Postal Code"].ToString().TrimEnd('\0') + ";" + dr["Business Country/Region"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "ADR;WORK;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        // The Other address is written with the POSTAL type.
                        if (dr["Other POBox"].ToString() != "" || dr["Other Street"].ToString() != "" || dr["Other City"].ToString() != "" || dr["Other Country/Region"].ToString() != "" || dr["Other Postal Code"].ToString() != "")
                        {
                            strTempString = dr["Other POBox"].ToString().TrimEnd('\0') + ";;" + dr["Other Street"].ToString().TrimEnd('\0') + ";" + dr["Other City"].ToString().TrimEnd('\0') + ";" + dr["Other State"].ToString().TrimEnd('\0') + ";" + dr["Other Postal Code"].ToString().TrimEnd('\0') + ";" + dr["Other Country/Region"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "ADR;POSTAL;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Personal Web Page"].ToString() != "")
                        {
                            strTempString = dr["Personal Web Page"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "URL;HOME;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        if (dr["Business Web Page"].ToString() != "")
                        {
                            strTempString = dr["Business Web Page"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "URL;WORK;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        // The file name switches to the e-mail address, read before the trim, so
                        // the address is preferred over the display name for naming the file.
                        if (dr["E-mail Address"].ToString() != "")
                        {
                            strTempString = dr["E-mail Address"].ToString().TrimEnd('\0');
                            strName = dr["E-mail Address"].ToString();
                            strExportString += System.Environment.NewLine + "EMAIL;PREF;INTERNET;ENCODING=QUOTED-PRINTABLE:" + strTempString;

                        }

                        #region Alternate Emails
                        // Alternate addresses are split on ';'. Any entry equal to the primary
                        // address is skipped, so it is not written twice. For example, "a@x;b@x"
                        // with primary "a@x" writes only an EMAIL line for b@x, without the PREF
                        // flag.
                        if (dr["Alternate Emails"].ToString() != "")
                        {
                            strTempString = dr["Alternate Emails"].ToString().TrimEnd('\0');
                            string[] strAltEmailsArr = strTempString.Split(';');
                            for (int ik = 0; ik < strAltEmailsArr.Length; ik++)
                            {
                                if (strAltEmailsArr[ik] != dr["E-mail Address"].ToString())
                                    strExportString += System.Environment.NewLine + "EMAIL;INTERNET;ENCODING=QUOTED-PRINTABLE:" + strAltEmailsArr[ik].TrimEnd('\0');
                            }
                        }
                        #endregion

                        // The IM address, manager, assistant and spouse below use X-MS- extension
                        // properties without an ENCODING parameter.
                        if (dr["IM Address"].ToString() != "")
                        {
                            strTempString = dr["IM Address"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "X-MS-IMADDRESS:" + strTempString;
                        }

                        if (dr["Manager"].ToString() != "")
                        {
                            strTempString = dr["Manager"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "X-MS-MANAGER:" + strTempString;
                        }


                        if (dr["Assistant"].ToString() != "")
                        {
                            strTempString = dr["Assistant"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "X-MS-ASSISTANT:" + strTempString;
                        }

                        if (dr["Spouse"].ToString() != "")
                        {
                            strTempString = dr["Spouse"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "X-MS-SPOUSE:" + strTempString;
                        }

                        // Convert.ToDateTime reads a text cell using the current culture's date
                        // rules, so the way the cell text is read depends on the machine's
                        // settings.
                        if (dr["Birthday"].ToString() != "")
                        {
                            try
                            {
                                DateTime objDatetimeBirthday = Convert.ToDateTime(dr["Birthday"]);
                                // The month and day get a leading zero, so 5 March 1990 becomes
                                // "1990-03-05". If the value cannot be
                                // converted, the error is logged and the card simply has no BDAY
                                // line.
                                strExportString += System.Environment.NewLine + "BDAY:" + objDatetimeBirthday.Year + "-" + (objDatetimeBirthday.Month.ToString().Length == 2 ? objDatetimeBirthday.Month + "" : "0" + objDatetimeBirthday.Month) + "-" + objDatetimeBirthday.Day.ToString("00");
                            }
                            catch (Exception ex)
                            {
                                MessageClass.m_objLogFile.Error("Contacts Class -> ExportDataTabletoVCard() :: " + ex.Message);
                                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
                            }

                        }

                        // Same handling as Birthday: a value that cannot be read is logged, and
                        // only this property is dropped.
                        if (dr["Anniversary"].ToString() != "")
                        {
                            try
                            {
                                DateTime objDatetimeAnniversary = Convert.ToDateTime(dr["Anniversary"]);
                                // The month is padded to two
                                // digits and the day is not.
                                strExportString += System.Environment.NewLine + "X-MS-ANNIVERSARY:" + objDatetimeAnniversary.Year + "-" + (objDatetimeAnniversary.Month.ToString().Length == 2 ? objDatetimeAnniversary.Month + "" : "0" + objDatetimeAnniversary.Month) + "-" + objDatetimeAnniversary.Day;
                            }
                            catch (Exception ex)
                            {
                                MessageClass.m_objLogFile.Error("Contacts Class -> ExportDataTabletoVCard() :: " + ex.Message);
                                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
                            }

                        }

                        if (dr["Notes"].ToString() != "")
                        {
                            strTempString = dr["Notes"].ToString().TrimEnd('\0');
                            // Notes must stay on one property line. The platform NewLine
                            // sequence and any lone '\n' or '\r' are replaced with a space.
                            strTempString = strTempString.Replace(System.Environment.NewLine, " ").Replace("\r", " ").Replace("\n", " ");
                            strExportString += System.Environment.NewLine + "NOTE;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        // The nickname, when set, is added as a NICKNAME line.
                        if (dr["Nickname"].ToString() != "")
                        {
                            strTempString = dr["Nickname"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "NICKNAME;ENCODING=QUOTED-PRINTABLE:" + strTempString;
                        }

                        // The count goes up only when a row gets this far without an exception, so
                        // rows that failed earlier do not raise the progress event.
                        count++;
                        int count1 = (count * 100 / p_dataTableObj.Rows.Count);

                        // The column is expected to hold base64 text already. It goes on its own
                        // line after the PHOTO header, followed by an extra line break before
                        // END:VCARD.
                        if (dr["ImageByteArray"].ToString() != "")
                        {
                            strTempString = dr["ImageByteArray"].ToString().TrimEnd('\0');
                            strExportString += System.Environment.NewLine + "PHOTO;ENCODING=BASE64;TYPE=JPEG:" + System.Environment.NewLine + strTempString + System.Environment.NewLine;
                        }

                        // The trailing NewLine ends the file with a line break after END:VCARD.
                        strExportString += System.Environment.NewLine + "END:VCARD";
                        strExportString += System.Environment.NewLine;

                        // Handlers get the running count, not a percentage; with no subscribers
                        // the event is skipped.
                        if (OnContactEvent != null)
                        {
                            OnContactEvent(count);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The count in this message is the number of rows that finished before
                        // this one.
                        MessageClass.m_objLogFile.Fatal("exportDataTableToVCARD: Exception exporting contacts no:" + count + "; Exception 1: " + ex.Message);
                        try
                        {
                            string sName = "";
                            string sEmail = "";
                            // A missing column throws here as well, which the inner try below
                            // catches.
                            if (dr["Name"] != null)
                            {
                                sName = dr["Name"].ToString();
                            }
                            if (dr["E-mail Address"] != null)
                            {
                                sEmail = dr["E-mail Address"].ToString();
                            }
                            // Adds a row to ContactsError.csv with this row's name, e-mail and the
                            // exception message.
                            writeToFile(sUsername, sName, sEmail, ex.Message);
                        }
                        catch (Exception e)
                        {                            
                            MessageClass.m_objLogFile.Error("exportDataTableToVCARD:error writing file:" + count + "; Exception 1: " + e.Message);
                        }
                    }
                    // This runs after the try/catch, so a row that failed partway is still saved
                    // with the properties built before the failure. Its file name falls back to
                    // whatever strName held at that point.
                    SaveSingleVCard(p_strDestPath, strExportString, strName);
                    strExportString = "";
                    #endregion
                }
                // Reached after every row has been tried, even when some of them failed.
                MessageClass.m_objLogFile.Error("Contact log:- Contacts-->ExportDataTableToVCARD()  Out Sucessfully.");
            }
            catch (Exception ex)
            {

                // Catches errors outside the per-row handling, such as a failure while reading the
                // rows; it logs the error and still returns true.
                MessageClass.m_objLogFile.Fatal("exportDataTableToVCARD: Exception exporting contacts no:" + ex.Message);

            }
            return true;
        }
       
        /// <summary>
        /// Writes all the card data to one file named after the cleaned user name, replacing any
        /// earlier file with that name. It returns false and logs the error when the file cannot be
        /// written.
        /// </summary>
        private bool SaveVCard(string strDestination, string data)
        {
            try
            {
                // First delete the file if exists 
                string userFolder = sUsername;
                // For example, a name containing ':' or '/' gets a '_' in place of each such
                // character.
                foreach (char c in f_invalid)
                {
                    userFolder = userFolder.Replace(c, '_');
                }
                strDestination = strDestination + "\\" + userFolder + ".vcf";
                // Deleting first means the new file replaces the old one rather than being added
                // to it.
                if (File.Exists(strDestination))
                    File.Delete(strDestination);

                // File.Create truncates or creates the file.
                FileStream fileStream = File.Create(strDestination);

                BinaryWriter writer =
                    new BinaryWriter(fileStream, System.Text.Encoding.ASCII);

                // The bytes come from Encoding.Default, the system ANSI code page. Writing a byte
                // array does not use the writer's ASCII setting, so characters that
                // Encoding.Default cannot represent are replaced during this conversion.
                writer.Write(System.Text.Encoding.Default.GetBytes(data));
                writer.Close();
                fileStream.Close();
                MessageClass.m_objLogFile.Error("Contact log:- Contacts-->SaveVCard(string strDestination, string data)  Out Sucessfully.");
                return true;
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Fatal("Couldn't create file " + strDestination + " Exception : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Saves one card under a name made from sEmail, which holds the address or display name
        /// chosen by the caller. Existing files are never overwritten; a free numbered name is
        /// chosen instead. It returns true on success, and false after logging and recording the
        /// error.
        /// </summary>
        private bool SaveSingleVCard(string strDestination, string data,string sEmail)
        {
            try
            {
                // Characters not valid in a file name are replaced with '_'.
                foreach (char c in f_invalid)
                {
                    sEmail = sEmail.Replace(c, '_');
                }
                // The name is cleaned of invalid characters. A second contact with the same name
                // gets a numeric suffix: name_1.vcf, then name_2.vcf, and so on.
                string strCardPath = strDestination + "\\" + sEmail;
                strDestination = strCardPath + ".vcf";
                for (int iCheckLoopFlag = 1; File.Exists(strDestination); iCheckLoopFlag++)
                    strDestination = strCardPath + "_" + iCheckLoopFlag + ".vcf";

                // After the numbering loop, the chosen name did not exist when it was checked.
                FileStream fileStream = File.Create(strDestination);

                BinaryWriter writer =
                    new BinaryWriter(fileStream, System.Text.Encoding.ASCII);

                // As in SaveVCard, the bytes come from Encoding.Default and the writer's ASCII
                // setting is not used for them.
                writer.Write(System.Text.Encoding.Default.GetBytes(data));
                writer.Close();
                fileStream.Close();
            }
            catch (Exception ex)
            {
                try
                {
                    // The cleaned name is written in both the name and e-mail columns, because
                    // this method only knows that one value.
                    writeToFile(sUsername, sEmail, sEmail, ex.Message);
                }
                catch (Exception e)
                {
                    MessageClass.m_objLogFile.Error("SaveSingleVCard WritetoFile: " + e.Message);
                    MessageClass.m_objLogFile.Error("StackTrace : " + e.StackTrace);
                }
                MessageClass.m_objLogFile.Fatal("Couldn't create file " + strDestination + " Exception : " + ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Adds one row to ContactsError.csv, in the folder held by MessageClass.sDestination. The
        /// four values are joined with plain commas and are not quoted. Any error is logged and
        /// swallowed, so callers go on even when the error file cannot be written.
        /// </summary>
        internal void writeToFile(string UserName, string ContactName, string ContactEmail, string reason)
        {
            try
            {
                TextWriter sw = null;

                String sfileName = null;


                sfileName = MessageClass.sDestination;
                sfileName += "\\ContactsError.csv";
                // The header row is written only when the file is new; later calls open it in
                // append mode so earlier rows are kept.
                if (!File.Exists(sfileName))
                {
                    sw = new StreamWriter(sfileName);
                    sw.WriteLine("UserName,Contact Name,Contact Email,Reason");
                }
                else
                {
                    sw = new StreamWriter(sfileName, true);
                }

                sw.WriteLine(UserName + "," + ContactName + "," + ContactEmail + "," + reason);

                // Flush and Close save the row to disk before the success log line is written.
                sw.Flush();
                sw.Close();
                MessageClass.m_objLogFile.Error("Contact log:- Contacts-->WriteToFile()  Successfully out.");
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Function:Contacts class -> writeToFile");
                MessageClass.m_objLogFile.Error("Message : " + ex.Message);
                MessageClass.m_objLogFile.Error("StackTrace : " + ex.StackTrace);
            }
        }
        #endregion
    }
}
