/*
 * Wraps one log4net logger, chosen by class name at construction, and prefixes each error with the
 * calling class and method.
 */
using System;
using log4net;

namespace Logger
{
    /// <summary>
    /// Writes the errors, information and debug lines of one class to the log4net logger named
    /// after that class; the program's config file decides where they go.
    /// </summary>
    public class ExceptionLogger
    {
        #region ====== GLOBAL VARIABLE DECLARATION =======
        private readonly ILog m_objLog;
        #endregion

        #region ====== CONSTRUCTOR ======
        public ExceptionLogger(string p_strClassName)
        {
            // A null or empty name falls back to the logger named TORTEZA.
            m_objLog = LogManager.GetLogger(String.IsNullOrEmpty(p_strClassName) ? "TORTEZA" : p_strClassName);
        }
        #endregion

        #region ====== LOGGING ======
        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage)
        {
            // Messages read "Class::Method :: text". The class given here is only written into the
            // text and does not choose the logger.
            m_objLog.Error(p_strClassName + "::" + p_strMethodName + " :: " + p_strMessage);
        }

        public void LogError(string p_strClassName, string p_strMethodName, Exception p_objException)
        {
            // Passing the exception as log4net's second argument lets the layout print its type,
            // message and stack trace.
            m_objLog.Error(p_strClassName + "::" + p_strMethodName, p_objException);
        }

        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage, Exception p_objException)
        {
            m_objLog.Error(p_strClassName + "::" + p_strMethodName + " :: " + p_strMessage, p_objException);
        }

        public void LogInformation(string p_strMessage)
        {
            m_objLog.Info(p_strMessage);
        }

        public void LogDebug(string p_strMessage)
        {
            m_objLog.Debug(p_strMessage);
        }
        #endregion
    }
}
