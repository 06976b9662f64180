using Fentevo.Domain;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// The passage events UsersRepository.GetPresentUsers places users by, as the event numbers of
    /// EventNumbers (named as the event processors name them, EventTypes): a granted entry or a
    /// pass through an opened lock puts the user in the place, a refused pass outside it; in the
    /// anti-passback mode the global anti-passback entry and exit do.
    /// </summary>
    public enum E_EventId
    {
        EVENT_PASS_GRANTED = EventNumbers.Entry,
        EVENT_PASS_OPENLOCK = EventNumbers.Pass,
        EVENT_PASS_DENIED = EventNumbers.Error,
        EVENT_PASS_APB_IN = EventNumbers.GlobalAPBEntry,
        EVENT_PASS_APB_OUT = EventNumbers.GlobalAPBExit,
    }
}
