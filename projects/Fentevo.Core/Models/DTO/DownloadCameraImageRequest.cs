/*
 * Request body naming the smart device control whose camera image is wanted.
 */
namespace Fentevo.Models.DTO;

public class DownloadCameraImageRequest
{
    public int SmartDeviceControlId { get; set; }
}
