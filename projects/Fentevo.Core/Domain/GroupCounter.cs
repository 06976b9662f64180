using System;
using System.Xml.Serialization;
using Castle.ActiveRecord;
using FentevoObject = Fentevo.DomainMapper.FentevoObject;

namespace Fentevo.Domain
{
    /// <summary>
    /// Persisted by ActiveRecord; each mapped property becomes a column, and the identity comes
    /// from FentevoObject.
    /// </summary>
    [ActiveRecord]
    public class GroupCounter : FentevoObject
    {
        #region Properties

        [Property]
        public GroupCounterTypes ObjectType { get; set; }

        /// <summary>
        /// Interpreted according to ObjectType.
        /// </summary>
        [Property]
        public int ObjectId { get; set; }

        [Property]
        public Int32 PlaceId { get; set; }

        [Property]
        public Int32 ConditionId { get; set; }

        #endregion
    }
}
