/*
 * Base request that creates its TAChangeInfo up front, so ChangeInfo stays non-null when the XML
 * lacks that element.
 */
using Fentevo.Models;
using System.Xml.Serialization;

namespace Fentevo.Rest.Shared.Requests
{
    public class TAEventsEditorRequestBase
    {
        public TAEventsEditorRequestBase()
        {
            this.ChangeInfo = new TAChangeInfo();
        }

        [XmlElement]
        public TAChangeInfo ChangeInfo
        {
            get;
            set;
        }
    }
}
