/*
 * Holds one contact's address-book fields, grouped as identity, telephone and address properties,
 * together with the folder and vCard paths it belongs to. The constructor tags the item as
 * IPMClassType.Contact in the inherited m_objIPMClassType. Everything else is a plain
 * auto-property that starts at its default. [Serializable] lets binary serialization write the
 * item, so every value stored in it must be serializable too, including the contents of
 * UserProperties.
 */
using System;
using System.Collections;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// Unknown comes first, so it has the value 0 and is what a new ContactItem's Gender holds.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }

    /// <summary>
    /// A contact with the fields of an address book entry, and the vCard file it is written to.
    /// </summary>
    [Serializable]
    public class ContactItem : GenericMessageItem
    {
        public ContactItem()
        {
            // Sets the inherited class tag that marks this item as a contact rather than another
            // message type.
            m_objIPMClassType = IPMClassType.Contact;
        }

        public GenericItemID Contact_ID { get; set; }
        public string FoldePath { get; set; }
        public string VCardPath { get; set; }
        /// <summary>
        /// Starts null like all the string properties; no empty list is created for it.
        /// </summary>
        public ArrayList UserProperties { get; set; }
        public Gender Gender { get; set; }
        /// <summary>
        /// DateTime is not nullable, so an unset Birthday or Anniversary reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime Birthday { get; set; }
        public DateTime Anniversary { get; set; }

        public string Title { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string NickName { get; set; }
        public string Companies { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string ManagerName { get; set; }
        public string AssistantName { get; set; }
        public string Spouse { get; set; }
        public string Children { get; set; }
        public string Hobby { get; set; }
        public string ReferredBy { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string IMAddress { get; set; }
        public string WebPage { get; set; }
        public string PersonalHomePage { get; set; }
        public string BusinessHomePage { get; set; }

        /// <summary>
        /// Every number is kept as free text, and no format is checked.
        /// </summary>
        public string PrimaryTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string TTYTDDTelephoneNumber { get; set; }
        public string ISDNNumber { get; set; }
        public string PagerNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string OtherFaxNumber { get; set; }

        /// <summary>
        /// The home, business and other addresses each have the same six parts.
        /// </summary>
        public string HomeAddressStreet { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressCountry { get; set; }
        public string HomeAddressPostOfficeBox { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessAddressPostOfficeBox { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressCountry { get; set; }
        public string OtherAddressPostOfficeBox { get; set; }
    }
}
