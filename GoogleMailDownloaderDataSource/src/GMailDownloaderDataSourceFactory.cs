/*
 * Creates GMailDownloaderDataSource instances for the data-source framework. When m_p12Key is set,
 * the public fields are passed with the credentials to the eight-argument constructor; otherwise
 * only the credentials are passed. A constructor exception is logged and null is returned.
 */
using System;
using DataSource;
using Logger;
namespace GoogleMailDownloaderDataSource
{
    public class GMailDownloaderDataSourceFactory : IDataSourceFactory
    {
        /// <summary>
        /// To Log Exceptions
        /// </summary>
        private Logger.ExceptionLogger m_objExceptionLogger;

       
        public string m_projname = "";
        public string m_SerEmailID;
      
        public string m_p12Key;
        public string m_p12FileBytes;
      
        public string m_CSVfileapth;
        public string m_From;
        public string m_To;

        public override IDataSource CreateInstance(string p_strDestFolderPath, DataSourceCommon.ClsSourceCredentials p_objClsSourceCredentials)
        {
            string strMethodName = "CreateInstance";
            // A fresh logger is made on every call, so it is ready before anything can fail.
            m_objExceptionLogger = new ExceptionLogger("GMailDownloaderDataSource");
            IDataSource factory = null;
            try
            {
                // Only a null check decides the constructor, so an empty m_p12Key still selects
                // the eight-argument form.
                if (m_p12Key != null)
                {
                    factory =
               new GMailDownloaderDataSource(p_objClsSourceCredentials, m_projname, m_SerEmailID, m_p12Key, m_p12FileBytes, m_CSVfileapth, m_From, m_To);

                }
                else
                {
                    factory =
              new GMailDownloaderDataSource(p_objClsSourceCredentials);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strMethodName, ex);

            }
                // factory stays null when construction threw, so callers must check for null.
                return factory;
           
        }
    }
}
