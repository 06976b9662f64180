/*
 * Reports the machine name captured at construction and the current local time on each read.
 */
namespace Fentevo.Models.Cloud;
public class ServiceStatusInfo
{
    public DateTime Timestamp { get => DateTime.Now; }
    public String Hustname { get => _hostname; }

    private readonly string _hostname = System.Environment.MachineName;

}
