/*
 * Records one action on a finger template for a user at a place. The table name is given
 * explicitly as FingerTemplateActivities. The class only carries the ids and the action value.
 */
using Fentevo.DomainMapper;
using System;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("fingertemplateactivity")]
    [DBTable(Table = "FingerTemplateActivities")]
    public class FingerTemplateActivity : FentevoObject
    {
        [Property]
        public int UserId { get; set; }

        [Property]
        public int PlaceId { get; set; }

        [Property]
        public int FingerTemplateId { get; set; }

        [Property]
        public FingerTemplateAction Action { get; set; }

        public FingerTemplateActivity()
        {
        }
    }
}
