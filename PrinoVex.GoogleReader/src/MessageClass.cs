/*
 * Static helpers for reading a Google mailbox: a fixed list of system label IDs to skip, a test of
 * whether a label is in that list, and a DNS-based check for internet access. Callers pass the
 * result of GetExcludeLabelList into IsExcludeLabel. CheckInternetConnection wraps
 * InternetConnection and logs through the shared logger. The class also holds process-wide retry
 * and sleep settings and the token server address.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Logger;

namespace PrinoVex.GoogleReader
{
    internal static class MessageClass
    {
        /// <summary>
        /// Mutable static settings shared by the whole process; no method in this class reads them.
        /// </summary>
        internal static int RetryCount = 3;
        internal static int GCClearCount = 5;
        internal static int RetryChkConnectionCount = 3;
        internal static int InternetNotAvailSleepTime = 1;
        /// <summary>
        /// Google's token server, where a service account gets its access tokens; the app setting
        /// GoogleTokenServerUrl points it elsewhere.
        /// </summary>
        internal static readonly string TokenServerUrl = System.Configuration.ConfigurationManager.AppSettings["GoogleTokenServerUrl"] ?? Google.Apis.Auth.OAuth2.GoogleAuthConsts.OidcTokenUrl;
        /// <summary>
        /// Only CheckInternetConnection writes to this logger.
        /// </summary>
        private static ExceptionLogger m_objLogFile = new ExceptionLogger("MessageClass");

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ArrayList GetExcludeLabelList()
        {
            // A new list is built on each call, so a caller can change its copy without affecting
            // other callers.
            ArrayList ExcludeLabelList = new ArrayList();
            try
            {
                ExcludeLabelList.Clear();
                ExcludeLabelList.Add("CATEGORY_PERSONAL");
                ExcludeLabelList.Add("CATEGORY_SOCIAL");
                ExcludeLabelList.Add("CATEGORY_FORUMS");
                ExcludeLabelList.Add("CATEGORY_PROMOTIONS");
                ExcludeLabelList.Add("UNREAD");
                ExcludeLabelList.Add("CATEGORY_UPDATES");
                ExcludeLabelList.Add("CHAT");
            }
            catch (Exception exception1)
            {
                Exception ex = exception1;
                throw ex;
            }
            return ExcludeLabelList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsExcludeLabel(string LabelID, ArrayList ExcludeLabelList, string LabelType)
        {
            bool flag = false;
            try
            {
                // Only labels whose type is "SYSTEM", in any letter case, can be excluded, so user
                // labels always give false. For example, ("unread", list, "system") gives true,
                // but ("UNREAD", list, "user") gives false.
                if (!string.IsNullOrEmpty(LabelType) && LabelType.ToUpper() == "SYSTEM")
                {
                    // A null list or label ID gives false instead of throwing.
                    if (ExcludeLabelList == null || LabelID == null)
                    {
                        return false;
                    }
                    LabelID = LabelID.ToUpper();
                    int num = 0;
                    while (num < ExcludeLabelList.Count)
                    {
                        // The "as" cast gives null for entries that are not strings, and empty or
                        // null entries are skipped.
                        string str = ExcludeLabelList[num] as string;
                        if (!string.IsNullOrEmpty(str) && LabelID.ToUpper() == str.ToUpper())
                        {
                            flag = true;
                            break;
                        }
                        num += 1;
                    }
                }
            }
            catch (Exception exception1)
            {
                Exception ex = exception1;
                throw ex;
            }
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InternetConnection()
        {
            try
            {
                System.Net.Dns.GetHostEntry(System.Configuration.ConfigurationManager.AppSettings["www.google.com"] ?? "www.google.com");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckInternetConnection()
        {
            string strMethodName = "CheckInternetConnection";
            bool flag = false;
            try
            {
                if (InternetConnection())
                {
                    flag = true;
                }
            }
            catch (Exception exception1)
            {
                Exception exp = exception1;
                m_objLogFile.LogError("MessageClass", strMethodName, exp);
            }
            return flag;
        }
    }
}
