namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Only the first two values are explicit. The rest count on from one, so inserting a member
    /// shifts every later value.
    /// </summary>
    public enum SettingParamTypes
    {
        input = 0,
        ipinput = 1,
        numeric,
        select,
        checkbox,
        admin,
        password,
        mailinput,
        time,
        multiselect,
        button,
        multidropdown,
        timespan,
        textarea,
        timelist,
        Text = input,
        Number = numeric,
        SelectBox = select,
        CheckBox = checkbox,
        Password = password,
        Email = mailinput,
        Time = time,
        Function = button,
        TextContainer = textarea,
        TimeList = timelist,
        OrderedList = 15,
        Hours = 16,
        List = 17,
    }
}
