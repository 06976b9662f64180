/*
 * Pairs a confirmation id with its code; both default to empty strings.
 */
namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class ConfirmationRequest
{
    public string ConfirmationId { get; set; } = string.Empty;
    public string ConfirmationCode { get; set; } = string.Empty;
}
