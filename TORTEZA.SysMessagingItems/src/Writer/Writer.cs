using System;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Writer
{
    #region ====== DELEGATES ======
    public delegate void ExportSuccess(ItemInfo p_objItemInfo);
    public delegate void ExportFailure(ItemInfo p_objItemInfo);
    public delegate void ExportDriveFull();
    public delegate void ExportFileNameChanged(ExportFileInfo p_objExportFileInfo);
    #endregion

    /// <summary>
    /// What every writer offers its caller: folders and items are added one at a time, and the
    /// outcome of each item comes back through the export events.
    /// </summary>
    public interface IWriter
    {
        event ExportDriveFull OnExportDriveFull;
        event ExportFailure OnExportFailure;
        event ExportSuccess OnExportSuccess;
        event ExportFileNameChanged onExportFileNameChanged;

        bool DiskFullContinue { get; set; }

        bool AddFolder(Folder p_objFolder);
        bool AddItem(Folder p_objFolder, CreateParams p_objParams);
        void Release();
    }

    public enum ItemType
    {
        Mail
    }

    /// <summary>
    /// The item a writer reports on: the folder path starts with the user's name.
    /// </summary>
    public class ItemInfo
    {
        public ItemType Type { get; set; }
        public string FolderPath { get; set; }
        public string Subject { get; set; }
    }

    /// <summary>
    /// An output file the writer had to give another name.
    /// </summary>
    public class ExportFileInfo
    {
        public string OriginalFileName { get; set; }
        public string ChangedFileName { get; set; }
    }

    /// <summary>
    /// One item handed to a writer, with where it goes.
    /// </summary>
    public class CreateParams
    {
        public GenericMessageItem objGenericMsgItem;
        public string DestinationFolderPath;
        public string DestinationFileNameWithoutExtension;
        public string ShortFolderPath;
        public DemoLimitaionDetails demoLimitationDetails;
    }

    /// <summary>
    /// The demo's limits a writer keeps to.
    /// </summary>
    public class DemoLimitaionDetails
    {
    }
}
