/*
 * Holds a customer's contact details as a serializable record. IsChanged tells whether any
 * editable field differs from another instance, and Clone makes an independent copy.
 */
using System;


namespace Dchecker.Models
{
    [Serializable]
    public class CustomerInfo
    {
        [NonSerialized]
        public const String FILENAME = "CustomerInfo.dat";

        public string Id;
        public string Name;
        public string Section;
        public string PersonName;
        public string Address;
        public string Phone;
        public string Fax;
        public string Mail;
        public string SSPerson;
        public string SSName;
        public string Remarks;
        public DateTime LastUpdate;

        /// <summary>
        /// Every string starts as "", so the comparisons in IsChanged never see null unless a field
        /// is set to null later.
        /// </summary>
        public CustomerInfo(string id = "") {
            this.Id = id;
            Name = "";
            Section = "";
            PersonName = "";
            Address = "";
            Phone = "";
            Fax = "";
            Mail = "";
            SSPerson = "";
            SSName = "";
            Remarks = "";

            LastUpdate = DateTime.Now;
        }

        public Boolean IsChanged(CustomerInfo ci) {
            // Id is compared ignoring case, so "ab01" and "AB01" count as unchanged. The other
            // fields use exact string equality.
            if (this.Id.Equals(ci.Id, StringComparison.OrdinalIgnoreCase) == false) return true;
            if (this.Name != ci.Name) return true;
            if (this.Section != ci.Section) return true;
            if (this.PersonName != ci.PersonName) return true;
            if (this.Address != ci.Address) return true;
            if (this.Phone != ci.Phone) return true;
            if (this.Fax != ci.Fax) return true;
            if (this.Mail != ci.Mail) return true;
            if (this.SSPerson != ci.SSPerson) return true;
            if (this.SSName != ci.SSName) return true;
            if (this.Remarks != ci.Remarks) return true;
            // LastUpdate is not compared, so a timestamp change alone does not count as a change.
            return false;
        }

        public CustomerInfo Clone() {
             // A shallow copy is enough because every field is a string or a DateTime, and neither
             // can be changed in place.
             return (CustomerInfo)MemberwiseClone();
        }

    }
}
