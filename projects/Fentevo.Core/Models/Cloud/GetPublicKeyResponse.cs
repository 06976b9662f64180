/*
 * Empty response type with no members, visible only within its assembly.
 */
namespace Fentevo.Models.Cloud;

internal class GetPublicKeyResponse
{
}
