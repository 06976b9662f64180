/*
 * Carries a user's id, names, department and email across a data contract, and builds one display
 * name from the last and first names.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Web;
using System.IO.Compression;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
    [DataContract]
    public class BasicUserInfo
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Firstname { get; set; }
        [DataMember]
        public string Lastname { get; set; }
        [DataMember]
        public string DepartmentName { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string LastAndFirstname
        {
            get
            {
                // Null and empty count as unset: "Doe" and "Jane" give "Doe Jane", only "Jane"
                // gives "Jane", and neither gives an empty string, never null.
                bool lastNameSet = !string.IsNullOrEmpty(Lastname);
                bool firstnameSet = !string.IsNullOrEmpty(Firstname);

                if (lastNameSet && firstnameSet)
                {
                    return Lastname + " " + Firstname;
                }
                else if (lastNameSet && !firstnameSet)
                {
                    return Lastname;
                }
                else if (!lastNameSet && firstnameSet)
                {
                    return Firstname;
                }
                else
                    return string.Empty;
            }
            // Set accepts and drops any value so the data-contract serializer can take the member,
            // while the name always comes from the two fields.
            set { }
        }
    }
}
