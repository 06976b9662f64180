/*
 * Carries a camera image as a string together with the time it was downloaded.
 */
namespace Fentevo.Models.DTO;

public class DownloadedCameraImageRequest
{
    public string CameraImage { get; set; }
    public DateTime Downloaded { get; set; }
}
