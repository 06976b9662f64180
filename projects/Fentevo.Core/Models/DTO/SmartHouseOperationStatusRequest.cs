/*
 * Request body pairing a smart device control id with an integer Status.
 */
namespace Fentevo.Models.DTO;


public class SmartHouseOperationStatusRequest
{
    public int SmartDeviceControlId { get; set; }
    public int Status { get; set; }
}
