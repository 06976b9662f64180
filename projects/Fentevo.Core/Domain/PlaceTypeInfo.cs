using PelmeRia;
using System;
using System.Linq;

namespace Fentevo.Domain
{
    /// <summary>
    /// Class stores information about available places types
    /// </summary>
    public class PlaceTypeInfo
    {
        /// <summary>
        /// The two type arrays are stored as passed, so a null array makes IsAllowedParent or
        /// IsAllowedChild throw.
        /// </summary>
        PlaceTypes placeType;
        string nameEn;
        string nameKeyword;
        PlaceTypes[] allowedParents;
        PlaceTypes[] allowedChildren;
        /// <summary>
        /// Place Type id
        /// </summary>
        public PlaceTypes PlaceType { get { return placeType; } }

        /// <summary>
        /// Place type name in english
        /// </summary>
        public string NameEn { get { return nameEn; } }

        /// <summary>
        /// Keyword used to translate place type
        /// </summary>
        public string NameKeyword { get { return nameKeyword; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="typeId">Place type</param>
        /// <param name="nameEn">Name in English</param>
        /// <param name="keyword">Keyword for translation</param>
        /// <param name="allowedParents">Allowed parents</param>
        /// <param name="allowedChildren">Allowed children</param>
        public PlaceTypeInfo(PlaceTypes typeId, string nameEn, string keyword, PlaceTypes[] allowedParents, PlaceTypes[] allowedChildren) {
            this.placeType = typeId;
            this.nameEn = nameEn;
            this.nameKeyword = keyword;
            this.allowedParents = allowedParents;
            this.allowedChildren = allowedChildren;
        }

        /// <summary>
        /// Returns true, if the specified place is allowed parent for this place type
        /// </summary>
        /// <param name="placeType">Parent type to check</param>
        /// <returns></returns>
        public bool IsAllowedParent(PlaceTypes placeType) {
            // Linear search over the array given to the constructor. A null array throws
            // ArgumentNullException.
            return this.allowedParents.Contains(placeType);
        }

        /// <summary>
        /// Returns true, if the specified place is allowed child for this place type
        /// </summary>
        /// <param name="placeType">Child type to check</param>
        /// <returns></returns>
        public bool IsAllowedChild(PlaceTypes placeType) {
            return this.allowedChildren.Contains(placeType);
        }

        /// <summary>
        /// The parent array has one element left at the enum's default value, so only that value
        /// passes IsAllowedParent. Every PlaceTypes value, Organization included, is an allowed
        /// child.
        /// </summary>
        public static PlaceTypeInfo Organisation = new PlaceTypeInfo(
            PlaceTypes.Organization,
            "Organisation",
            "mm_organization",
            new PlaceTypes[1],
            (PlaceTypes[])Enum.GetValues(typeof(PlaceTypes))
        );
    }
}
