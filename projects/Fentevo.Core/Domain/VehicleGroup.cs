/*
 * Defines a vehicle group entity whose only added data is a name, marked for data-contract
 * serialization and domain-mapper attributes.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.DomainMapper;





namespace Fentevo.Domain   
{
	[DBTable()]
    [DataContract]
    public class VehicleGroup : FentevoObject
    {
        #region  ::::  constructors  ::::
        public VehicleGroup() : base(){}
        #endregion


        /// <summary>
        /// DataMember includes Name in data-contract serialization.
        /// </summary>
        [DataMember]
	    [Property()] 
	    public string Name {get; set;}

    }
}
