using System;

namespace IMAPWriter
{
    /// <summary>
    /// Process-wide connection settings, written by each writer's constructor and read on
    /// reconnect; they are shared by all writer instances.
    /// </summary>
    static class Constants
    {
        public static String IMAPServerName;
        public static String UserID;
        public static String Password;
        public static Int32 PortNumber;
    }
}
