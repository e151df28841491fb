/*
 * Builds IMAP writers for the writer framework. CreateInstance checks that the parameters, temp
 * path, user name, password and server name are present, then constructs an IMAPWriter, which
 * connects and logs in at once. Any failure ends in a null return with no reason given: a missing
 * value, an exception from the constructor, or a login that left the status false. Callers can
 * only test the result for null.
 */
using System;
using TORTEZA.Writer;
using TORTEZA.Writer.IMailboxWriter;
using TORTEZA.Writer.SysWriterCommon;
using TORTEZA.MessagingHelper;
using Chilkat;


namespace IMAPWriter
{
    /// <summary>
    /// Returns objects of IMAPpWriter class
    /// </summary>
    public class IMAPWriterFactory : TORTEZA.Writer.IMailboxWriter.IMailboxWriterFactory
    {
        #region ====== GLOBAL VARIABLE DECLARATION =======
        public static Logger.ExceptionLogger m_objLogFile = new Logger.ExceptionLogger("");
        #endregion

        #region ====== OVERIDDEN METHODS ============
        public override TORTEZA.Writer.IMailboxWriter.IMailboxWriter CreateInstance(CreateMailboxWriterParams p_objCreateParam)
        {
            IMAPWriter obj_IMAPWriter = null;


            bool blnstatus = false;
            try
            {
                if (p_objCreateParam == null)
                    throw new Exception("CreateMailboxWriterParams is null");

                // The temp path must be non-empty, but user name, password and server name are
                // only checked for null, so empty strings reach the constructor.
                if (String.IsNullOrEmpty(p_objCreateParam.tempPath))
                    throw new Exception("temp storage path is empty");

                if (p_objCreateParam.UserAdmin.UserName == null)
                    throw new Exception("Username is empty");

                if (p_objCreateParam.UserAdmin.Password == null)
                    throw new Exception("Password is empty");

                if (p_objCreateParam.IMAPServerName == null)
                    throw new Exception("IMAP server name is empty");

                obj_IMAPWriter = new IMAPWriter(p_objCreateParam.UserAdmin.UserName,
                            p_objCreateParam.UserAdmin.Password,
                            p_objCreateParam.IMAPServerName,
                            p_objCreateParam.PortNumber,
                           ref blnstatus,
                            p_objCreateParam.tempPath);

                if (blnstatus == false)
                    obj_IMAPWriter = null;
            }
            catch (Exception ex) { }

            return obj_IMAPWriter;
        }
        #endregion
    }

}
