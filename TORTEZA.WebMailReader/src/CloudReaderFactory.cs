using System;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader.Reader2.ICloudReader;

namespace TORTEZA.WebMailReader
{
    /// <summary>
    /// Returns objects of the CloudMailReader class; the data source finds it by name in
    /// WebMailReader.dll and hands on the reader's key.
    /// </summary>
    public class CloudReaderFactory : ICloudReaderFactory
    {
        #region ====== OVERIDDEN METHODS ============
        public override ICloudReader CreateInstance(CreateCloudParams p_objParams, string p_strKey)
        {
            return new CloudMailReader(p_objParams, p_strKey);
        }

        public override IReader2 CreateInstance(CreateParam p_objParams, string p_strKey)
        {
            return new CloudMailReader(p_objParams, p_strKey);
        }
        #endregion
    }
}
