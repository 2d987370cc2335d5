// Stand-in for the MAPIEx library: a contact is a Contact element of the store file (NetMAPI.cs).
using System.Text;

namespace MAPIEx
{
    public class MAPIContact : MAPIObject
    {
        public enum NameType { Normal }
        public enum AddressType { Business }
        public enum PhoneType { Business }

        public class ContactAddress
        {
            public string Street;
            public string City;
            public string StateOrProvince;
            public string Country;
            public string PostalCode;
        }

        public bool GetName(StringBuilder name, NameType type) { return Get(name, "Name"); }
        public bool GetEmail(StringBuilder email) { return Get(email, "Email"); }
        public bool GetCategories(StringBuilder categories) { return Get(categories, "Categories"); }
        public bool GetPhoneNumber(StringBuilder phone, PhoneType type) { return Get(phone, "Phone"); }

        /// <summary>
        /// False where the contact has no address at all.
        /// </summary>
        public bool GetAddress(out ContactAddress address, AddressType type)
        {
            address = new ContactAddress
            {
                Street = Element.GetAttribute("Street"),
                City = Element.GetAttribute("City"),
                StateOrProvince = Element.GetAttribute("StateOrProvince"),
                Country = Element.GetAttribute("Country"),
                PostalCode = Element.GetAttribute("PostalCode")
            };
            return (address.Street + address.City + address.StateOrProvince + address.Country + address.PostalCode) != "";
        }

        public bool GetBody(out string notes)
        {
            notes = Element.GetAttribute("Notes");
            return notes != "";
        }

        public bool HasPicture()
        {
            return Element.GetAttribute("HasPicture") == "true";
        }
    }
}
