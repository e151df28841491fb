using System;

namespace GoogleMailDownloaderDataSource.Events.WriterEvents
{
  /// <summary>
  /// Carries one mail item, or a batch of items, to a writer, with the destination path and output
  /// format.
  /// </summary>
  public class OnWriteEmailEntry
    {
      /// <summary>
      /// This PRIVATE VARIABLE SETS MAIL ENTRY OBJECT WHICH WILL PASS AT THE TIME OF CREATING THIS EVENT ARGS
      /// THIS OBJECT SHOULD BE USED BY EVENTHANDLER TO WRITE A NEW EML FILE
      /// </summary>
      private Chilkat.Email m_objEmailToWrite;

      /// <summary>
      /// Not set by either constructor; a caller must assign it through the property.
      /// </summary>
      private TORTEZA.SysMessagingItems.Mail m_objSYSMailobj;


      /// <summary>
      /// The batch arrays and the single-item fields are meant as alternatives; fill one or the
      /// other, as the property note says.
      /// </summary>
      private TORTEZA.SysMessagingItems.GenericMessageItem[] m_objItemsCollection;
      private TORTEZA.Writer.CreateParams[] m_objCreateParamsItemsCollection;

      /// <summary>
      /// This private variable sets the folder object which is passed at the time of creating this eventargs.
      /// </summary>
      private TORTEZA.SysMessagingItems.Folder m_objSYSFolder;
      /// <summary>
      /// This PRIVATE VARIABLE WILL BE USED TO SET DESTINATION PATH
      /// </summary>
      private String m_strDestinationPath;
      /// <summary>
      /// This PROPERTY HOLDS FORMAT IN WHICH FILE TO BE CREATED EML OC WHATEVER
      /// </summary>
      private DataSourceCommon.OUTPUT_MAILSTORE_TYPE m_strEmlFormat;

      /// <summary>
      /// This private Variable will set CreateparamObj TO BE PASSED TO WRITER;
      /// </summary>
      private TORTEZA.Writer.CreateParams m_objCreateParamForSigleItem;
      /// <summary>
      /// This private Object will Set TORTEZAGeneric ITem to be passed to Writer SDK;
      /// </summary>
      private TORTEZA.SysMessagingItems.GenericMessageItem m_objGenericMessageForSingleItem;
      /// <summary>
      /// This Varibale will set Preference whihc is Login through Oauth in case of Google Drive
      /// </summary>
      private bool m_ISOAuthReader = false;
      /// <summary>
      /// Stays false unless set, since neither constructor touches it.
      /// </summary>
      public bool ISOAuth
      {
          get
          {
              return m_ISOAuthReader;
          }
          set
          {
              m_ISOAuthReader = value;
          }
      }
      /// <summary>
      /// This PROPERTY SETS GENERIC ITEM FOR A SINGLE MESSAGE
      /// PLEASE USE IT EITHER THIS OR ITEM COLLECTION        
      /// </summary>
      public TORTEZA.SysMessagingItems.GenericMessageItem GENERIC_MESSAGE_FOR_SINGLE_ITEM
      {
          get
          {
              return m_objGenericMessageForSingleItem;
          }
          set
          {
              m_objGenericMessageForSingleItem = value;
          }
      }

      /// <summary>
      /// this private variabel will se create parameter object to passed to writer
      /// </summary>
        public TORTEZA.Writer.CreateParams CREATE_PARAMS_FOR_SINGLE_ITEM
      {
          get
          {
              return m_objCreateParamForSigleItem;
          }
          set
          {
              m_objCreateParamForSigleItem = value;
          }
      }

        /// <summary>
        /// Should match the item collection entry for entry, since each array holds one part of
        /// what the writer gets.
        /// </summary>
        public TORTEZA.Writer.CreateParams[] CREATE_PARAMS_ITEM_COLLECTION
        {
            get
            {
                return m_objCreateParamsItemsCollection;
            }
            set
            {
                m_objCreateParamsItemsCollection = value;
            }
        }

        public TORTEZA.SysMessagingItems.GenericMessageItem[] GENERIC_ITEM_COLLECTION
        {
            get { return m_objItemsCollection; }
            set { m_objItemsCollection = value; }
        }

      /// <summary>
      /// Get Set for chilkut 
      /// </summary>
      public Chilkat.Email OBJ_CHILKUT_MAIL
      {
            get
            {
                return m_objEmailToWrite;
            }
            set
            {
                m_objEmailToWrite = value;
            }
      }

      /// <summary>
      /// Get Set for Sys Mesaging
      /// </summary>
      public TORTEZA.SysMessagingItems.Mail SYS_MESSAGING_MAIL
      {
          get
          {
              return m_objSYSMailobj;
          }
          set
          {
              m_objSYSMailobj = value;
          }
      }
      public TORTEZA.SysMessagingItems.Folder SYS_FOLDER
      {
          get
          {
              return m_objSYSFolder;
          }
          set
          {
              m_objSYSFolder = value;
          }
      }
      
      /// <summary>
      /// THIS PROPERTY SETS DESTINATION PATH WHERE EML FILE TO BE CREATED
      /// </summary>
      public string EML_WRITE_DESTINATION_PATH
      {
            get
            {
                return m_strDestinationPath;
            }
            set
            {
                m_strDestinationPath = value;
            }
      }
      /// <summary>
      /// THIS PROPERTY SETS FORMAT OF OUTFILE EML OR CONTENT
      /// </summary>
      public DataSourceCommon.OUTPUT_MAILSTORE_TYPE EML_FORMAT
      {
            get
            {
                return m_strEmlFormat;
            }
            set
            {
                m_strEmlFormat = value;
            }
      }
      #region "constructor"
      /// <summary>
      /// this the constructor to create thie object
      /// </summary>
      public OnWriteEmailEntry(Chilkat.Email p_objEmailToWrite, String p_strDestinationPath
                               , DataSourceCommon.OUTPUT_MAILSTORE_TYPE p_strEmlFormat)
      {
          // This constructor fills only the Chilkat mail, so the generic item, create params,
          // folder and collections stay null.
          m_strDestinationPath = string.Empty;
          m_objEmailToWrite = p_objEmailToWrite;
          m_strDestinationPath = p_strDestinationPath;
          m_strEmlFormat = p_strEmlFormat; 
      }


      /// <summary>
      ///  this the constructor to create thie object
      /// </summary>
      public OnWriteEmailEntry(TORTEZA.SysMessagingItems.GenericMessageItem p_objEmailToWrite, String p_strDestinationPath
                                , DataSourceCommon.OUTPUT_MAILSTORE_TYPE p_strEmlFormat)
      {
          // This constructor fills only the generic item, so the Chilkat mail stays null; handlers
          // must check which one is set.
          m_strDestinationPath = string.Empty;
          m_objGenericMessageForSingleItem = p_objEmailToWrite;
          m_strDestinationPath = p_strDestinationPath;
          m_strEmlFormat = p_strEmlFormat;
      }


      #endregion
    }
}
