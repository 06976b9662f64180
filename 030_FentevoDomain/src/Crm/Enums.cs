namespace Fentevo.Domain.Crm
{
    public enum WorkTaskCreator
    {
        /// <summary>
        /// Undefined is 0, so it is what an uninitialized value reads as.
        /// </summary>
        Undefined,
        CodeksUser,
        Email,
        External
    }

    public enum WorkTaskMessageType
    {
        Undefined,
        Comment,
        Email,
        External,
        Draft,
        AddEmail = 5,
        NapredekDelovneNaloge = 6,
        WithContent = 7,
        WorkTaskMessage = 8,
    }

    public enum WorkTaskParticipantType
    {
        Undefined,
        Assignee,
        Observer,
        Responsible
    }

    public enum WorkTaskStatus
    {
        Undefined,
        Open,
        Closed,
        Completed = 3,
        DONE = 4,
        Opened = 5,
        TODO = 6,
    }

    public enum RecordedTimeSource
    {
        Undefined,
        PhoneCall,
        RemoteConnection
    }
}
