/*
 * Input kinds for settings parameters, followed by alias names that resolve to the same values.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum SettingParamTypes
    {
        input = 0,
        ipinput = 1,
        /// <summary>
        /// numeric through timelist take implicit values 2 to 14 in order, so inserting a member
        /// here shifts every later value and each alias that points at it.
        /// </summary>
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
        // the names the WCF login service (020) gives the settings parameters
        TEXT = input,
        PASSWORD = password,
        SELECT = select,
        CHECKBOX = checkbox,
        TRIGGER_PERIOD = timespan,
        FIXED_TIMES = timelist,
        /// <summary>
        /// A second set of mixed-case aliases, so several names share one value; for example Text,
        /// TEXT and input are all 0.
        /// </summary>
        CheckBox = checkbox,
        Email = mailinput,
        Function = button,
        Hours = timespan,
        List = multidropdown,
        Number = numeric,
        OrderedList = multiselect,
        Password = password,
        SelectBox = select,
        Text = input,
        TextContainer = textarea,
        Time = time,
        TimeList = timelist,
    }
}
