/*
 * Request body pairing an Id with a new PartyTime integer value.
 */
namespace Fentevo.Models.DTO;

public class EditPartyTimeRequest
{
	public int Id { get; set; }
	public int PartyTime { get; set; }
}
