/*
 * Holds the settings for one reading run: service-account credentials (email, P12 key and
 * password, or raw P12 bytes), the application name, the target mailbox, a date window and the
 * thread and pause counts.
 */
using System;
using System.Runtime.CompilerServices;

namespace PrinoVex.GoogleReader
{
    internal class SettingDtls
    {
        internal string ServiceAccountEmail;
        internal string ServiceAccountP12Key;
        internal string ServiceAccountP12Pass;
        internal string GoogleDeveloperAppName;
        internal string GoogleUserEmailAddress;
        internal DateTime FromDate;
        internal DateTime ToDate;
        internal int PauseReadingCount;
        internal int ResumeReadingCount;
        internal int UserThreadCount;
        internal byte[] P12FileBytes;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingDtls()
        {
            this.ServiceAccountEmail = string.Empty;
            this.ServiceAccountP12Key = string.Empty;
            this.ServiceAccountP12Pass = string.Empty;
            this.GoogleDeveloperAppName = string.Empty;
            this.GoogleUserEmailAddress = string.Empty;
            // By default the window runs from DateTime.MinValue to the moment of construction.
            // ToDate is fixed at that moment and does not advance afterward.
            this.FromDate = DateTime.MinValue;
            this.ToDate = DateTime.Now;
        }
    }
}
