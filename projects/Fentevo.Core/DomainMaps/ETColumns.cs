namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Ordinals of the EventType columns in EventTypeMap's select list: the primary key, then the
    /// inherited Deleted, then EventType's own properties in the order Mapper lists them.
    /// </summary>
    public enum ETColumns
    {
        Id = 0,
        Deleted = 1,
        Name = 2,
        Code = 3,
        IsSelected = 4,
        ShowOnMap = 5,
        ShowNotification = 6,
        MacroId = 7,
        RecordLevel = 8,
        Sound = 9,
        TranslationKeyword = 10,
        Append = 11,
        FuncGroupId = 12,
        EmailRecipients = 13,
        IsTaEvent = 14,
        ShowInMonitor = 15,
    }
}
