/*
 * Carries a scale trap's state and place as a data contract, and exposes the state's enum name
 * next to its value.
 */
using Fentevo.FentevoLib.Definitions;
using System.Runtime.Serialization;

namespace Fentevo.Application.EventProcessors;

[DataContract]
public class ScaleTrapInfo
{
    public ScaleTrapInfo(ScaleTrapStates trapState, int trapPlaceId, string trapPlaceName)
    {
        TrapState = trapState;
        TrapPlaceId = trapPlaceId;
        TrapPlaceName = trapPlaceName;
    }

    [DataMember]
    public ScaleTrapStates TrapState { get; set; }

    [DataMember]
    public string TrapStateName
    {
        get { return TrapState.ToString(); }
        // The setter discards any value written, such as during deserialization, so the name
        // always follows TrapState.
        set { }
    }

    [DataMember]
    public int TrapPlaceId { get; set; }

    [DataMember]
    public string TrapPlaceName { get; set; }


}
