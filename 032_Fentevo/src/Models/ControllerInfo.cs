namespace Fentevo.Models;

public class ControllerInfo
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public string Type { get; set; }
    public int NumRedInputs { get; set; }
    public int NumBlueInputs { get; set; }
    public int NumTemperatureInputs { get; set; }
    public int NumRedOutputs { get; set; }
    public int NumBlueOutputs { get; set; }
    public int NumTemperatureOutputs { get; set; }

    /// <summary>
    /// Both dictionaries are keyed by int and kept in ascending key order by SortedDictionary.
    /// </summary>
    public SortedDictionary<int, InputOutputInfo> ListInputInfo { get; set; }
    public SortedDictionary<int, InputOutputInfo> ListOutputInfo { get; set; }

    /// <summary>
    /// Strings start empty and the dictionaries empty, so an unfilled controller reports blanks
    /// rather than nulls.
    /// </summary>
    public ControllerInfo()
    {
        this.ListInputInfo = new SortedDictionary<int, InputOutputInfo>();
        this.ListOutputInfo = new SortedDictionary<int, InputOutputInfo>();
        this.Name = string.Empty;
        this.Address = string.Empty;
        this.Type = string.Empty;
    }
}
