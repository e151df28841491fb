/*
 * Declares public string constants, each beginning with a colon. The class holds no state or
 * methods, so code reaches these values through the type name.
 */
namespace TORTEZA.SysMessagingItems
{
    public class ClientRequest
    {
        #region Constants

        /// <summary>
        /// Const values are copied into each assembly that references them, so changing a string
        /// here needs those callers rebuilt too.
        /// </summary>
        public const string INDEX = ":INDEX";
        public const string RESET = ":ResetVariables";
        public const string LOAD_DLL = ":LoadDll";
        public const string SEARCH = ":Search";
        public const string CREATE = ":CreateInstance";
        public const string IS_INSTANTIATED = ":IsSearchObjectInstantiated";
        public const string GETLIST_OF_FIELDS = ":GetListOfFieldsForIndexing";
        public const string GETLIST_FROM_XML = ":GetDllNameAndCategoryFromXmlFile";
        public const string PARAMS = ":PARAMS";

        #endregion
    }
}
