/*
 * Lists the states of a scale trap: an entry path and an exit path through a public door and a
 * secure door, with a weighing step, followed by error handling. A DataContract class pairs one
 * state with its place id and name.
 */
using System.Runtime.Serialization;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.EventProcessors
{
  public enum ScaleTrapStates : int
  {
    /// <summary>
    /// The states without explicit values take 0 to 20 in declaration order, starting here with
    /// Waiting.
    /// </summary>
    Waiting,
    WaitOpenPublicDoorForEntry,
    WaitClosePublicDoorForEntry,
    EnteredTrapForEntry,
    CheckPresentForEntry,
    WeightingForEntry,
    WaitOpenSecureDoorForEntry,
    WaitCloseSecureDoorForEntry,
    CheckingTrapEmptyAfterEntryToSecure,
    WaitOpenSecureDoorForExit,
    WaitCloseSecureDoorForExit,
    EnteredTrapForExit,
    CheckPresentForExit,
    WeightingForExit,
    WaitOpenPublicDoorForExit,
    WaitClosePublicDoorForExit,
    CheckingTrapEmptyAfterExitToPublic,
    Error,
    ErrorHandling,
    ErrorHandlingWaitOpenDoor,
    ErrorHandlingWaitCloseDoor,
    /// <summary>
    /// Each alias shares the numeric value of the state it names. Either name maps to the same
    /// state, and ToString may print either one.
    /// </summary>
    CheckingTrapEmptyAftertEntryToSecure = CheckingTrapEmptyAfterEntryToSecure,
    EnteredForEntry = EnteredTrapForEntry,
    EnteredForExit = EnteredTrapForExit,
    ErrorOccured = Error,
    WaitCloseDoorInErrorHandling = ErrorHandlingWaitCloseDoor,
    WaitErrorResolved = ErrorHandling,
    WaitOpenDoorInErrorHandling = ErrorHandlingWaitOpenDoor,
  }

  [DataContract]
  public class ScaleTrapInfo
  {
    public ScaleTrapInfo(ScaleTrapStates trapState, int trapPlaceId, string trapPlaceName)
    {
      TrapState = trapState;
      TrapPlaceId = trapPlaceId;
      TrapPlaceName= trapPlaceName;
    }

    [DataMember]
    public ScaleTrapStates TrapState { get; set; }

    /// <summary>
    /// The value comes from TrapState through DeclaredName. The empty setter lets a serializer
    /// assign the member, but any incoming value is dropped.
    /// </summary>
    [DataMember]
    public string TrapStateName { get { return TrapState.DeclaredName(); } set {} }

    [DataMember]
    public int TrapPlaceId { get; set; }

    [DataMember]
    public string TrapPlaceName { get; set; }
  }
}
