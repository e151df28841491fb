/*
 * Every picture property calls Blank, so each read returns a new 16 by 16 bitmap rather than one
 * shared instance. A caller that reads a property twice gets two separate Bitmap objects. Each
 * bitmap belongs to the caller that read it, and that caller disposes it.
 */
using System.Drawing;

namespace GMailBackup.Properties
{
    /// <summary>
    /// The program's pictures. Their art is not part of this source, so each one is a blank
    /// placeholder of an icon's size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Abouts { get { return Blank(); } }
        internal static Bitmap Buy_Now { get { return Blank(); } }
        internal static Bitmap Header_Image_For_SingleUser_BackUP { get { return Blank(); } }
        internal static Bitmap back1 { get { return Blank(); } }
        internal static Bitmap back3 { get { return Blank(); } }
        internal static Bitmap backup { get { return Blank(); } }
        internal static Bitmap backup4 { get { return Blank(); } }
        internal static Bitmap create_profile1 { get { return Blank(); } }
        internal static Bitmap exit_icon { get { return Blank(); } }
        internal static Bitmap google_apps_backup_new { get { return Blank(); } }
        internal static Bitmap google_apps_to_ibm_verse { get { return Blank(); } }
        internal static Bitmap header_googleapp_ibm_verse { get { return Blank(); } }
        internal static Bitmap help_2 { get { return Blank(); } }
        internal static Bitmap history { get { return Blank(); } }
        internal static Bitmap preferences { get { return Blank(); } }
        internal static Bitmap processing { get { return Blank(); } }
        internal static Bitmap sectionheader { get { return Blank(); } }
        internal static Bitmap support2 { get { return Blank(); } }
        internal static Bitmap view_profile11 { get { return Blank(); } }
        internal static Bitmap User { get { return Blank(); } }

        /// <summary>
        /// new Bitmap(width, height) makes 32-bit ARGB pixels that are all zero, so the picture is
        /// fully transparent.
        /// </summary>
        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
