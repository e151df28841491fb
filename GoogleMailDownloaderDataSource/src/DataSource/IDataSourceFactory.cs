using DataSourceCommon;

namespace DataSource
{
    #region Delegates
    public delegate void FolderItemsCompletion(object p_objFolderCompletion);
    public delegate void FileFound(object p_objFile);
    public delegate void FolderFound(object p_objFolder);
    public delegate void UpdatePercentage(int p_iPercentage);
    #endregion

    /// <summary>
    /// The factory a data source DLL exports: it creates the source for an account.
    /// </summary>
    public abstract class IDataSourceFactory
    {
        public abstract IDataSource CreateInstance(string p_strDestFolderPath, ClsSourceCredentials p_objClsSourceCredentials);
    }
}
