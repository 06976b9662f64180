/*
 * Lists setting parameter kinds; values count implicitly from zero, so inserting a member
 * renumbers later ones.
 */
namespace Fentevo.Domain
{
    public enum SettingParamTypes
    {
        input,
        ipinput,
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
	}
}
