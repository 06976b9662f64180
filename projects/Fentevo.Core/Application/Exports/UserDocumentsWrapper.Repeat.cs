/*
 * XML envelope for UserDocument records: a UserDocuments root with one UserDocument element per
 * item directly beneath it. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("UserDocuments")]
    public class UserDocumentsWrapper
    {
        public UserDocumentsWrapper()
        {
            listUserDocuments = new List<UserDocument>();
        }

        [XmlElement("UserDocument")]
        public List<UserDocument> listUserDocuments { get; set; }
    }
}
