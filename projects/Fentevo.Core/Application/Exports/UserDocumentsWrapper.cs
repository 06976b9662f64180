/*
 * Wraps UserDocument items as repeated UserDocument elements under a UserDocuments root; the list
 * starts empty, not null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("UserDocuments")]
  public class UserDocumentsWrapper
  {
    [XmlElement("UserDocument")]
    public List<UserDocument> listUserDocuments { get; set; }

    public UserDocumentsWrapper()
    {
      listUserDocuments = new List<UserDocument>();
    }
  }
}
