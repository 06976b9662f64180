/*
 * Places a user's finger template at a place, together with its number, and converts that link
 * into the PelmeRia template type.
 */
using PelmeRia.Definitions;
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("fingertemplatelocation")]
    [DBTable]
    public class FingerTemplateLocation : FentevoObject
    {
        [Property]
        public int UserId { get; set; }

        [Property]
        public int PlaceId { get; set; }

        [Property]
        public int FingerTemplateId { get; set; }

        [Property]
        public int FingerTemplateNumber { get; set; }


        /// <summary>
        /// Parameterless constructor, which XmlSerializer needs in order to build instances.
        /// </summary>
        public FingerTemplateLocation() { }

        public FingerTemplateLocation(int userId, int placeId, int fingerTemplateId, int fingerTemplateNumber)
        {
            UserId = userId;
            PlaceId = placeId;
            FingerTemplateId = fingerTemplateId;
            FingerTemplateNumber = fingerTemplateNumber;
        }

        /// <summary>
        /// FingerTemplateId becomes TemplateId and FingerTemplateNumber becomes TemplatePosition.
        /// The object is built anew on each call.
        /// </summary>
        public PelmeRiaFingerTemplate ToPelmeRiaFingerTemplate()
        {
            return new PelmeRiaFingerTemplate()
            {
                UserId = this.UserId,
                PlaceId = this.PlaceId,
                TemplateId = this.FingerTemplateId,
                TemplatePosition = this.FingerTemplateNumber
            };
        }
    }
}
