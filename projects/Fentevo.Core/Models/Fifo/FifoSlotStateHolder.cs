/*
 * Tracks one slot's status, the user it was last issued to or returned by, and the time of the
 * last change. Each change is mirrored into the SlotData object the holder wraps. The constructor
 * copies status and time from SlotData and derives the user ids from LastUserId. IssueToUser and
 * ReturnKey choose the new status by comparing the pressed button with static button ids. These
 * ids keep their defaults of 3 to 6 until SetReturnButtons loads them from a dictionary.
 */
namespace Fentevo.Models.Fifo;

using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain.Shared.Fifo;

/// <summary>
/// Holds the current state of a fifo slot.
/// </summary>
public class FifoSlotStateHolder
{
	public string Name { get; set; } = string.Empty;
	public FifoSlotStatuses Status { get; set; } = FifoSlotStatuses.ConnectInProgress;
	public FifoSlotStateHolder(SlotData data)
	{
		SlotData = data;
		Status = data.Status;
		LastChange = data.LastChange;
		// Only ReturnedByUser and IssuedToUser set the user ids, and all other statuses leave both
		// null. Here the unused id is set to 0, whereas IssueToUser and ReturnKey set it to null.
		if (Status == FifoSlotStatuses.ReturnedByUser)
		{
			IssuedToUserId = 0;
			ReturnedByUserId = data.LastUserId;
		}
		else if (Status == FifoSlotStatuses.IssuedToUser)
		{
			IssuedToUserId = data.LastUserId;
			ReturnedByUserId = 0;
		}
	}

	/// <summary>
	/// All four keys must be present, and a missing key throws KeyNotFoundException after the
	/// earlier assignments have already taken effect. The new values apply to every instance
	/// because the fields are static.
	/// </summary>
	public static void SetReturnButtons(Dictionary<string, int> fifoKeys)
	{
		CleaningButton = fifoKeys["FifoCleaningButton"];
		MaintenanceButton = fifoKeys["FifoMaintenanceButton"];
		MaintenanceTakeButton = fifoKeys["FifoMaintenanceTakeButton"];
		CleaningTakeButton = fifoKeys["FifoCleaningTakeButton"];
	}

	public SlotData SlotData { get; private set; }
	public int PlaceId { get; set; }
	public int ParentUnitPlaceId { get; set; }
	public int SlotNumber { get; set; }
	public int ControllerId { get; set; }
	public int ControllerPosition { get; set; }
	public int? IssuedToUserId { get; set; }
	public int? ReturnedByUserId { get; set; }
	public DateTime LastChange { get; set; }
	public int BelongingKeyTagUserId { get; set; }

	/// <summary>
	/// Updates status of the slot as the key has been issued to the user with the userId.
	/// </summary>
	/// <param name="userId"></param>
	public void IssueToUser(int userId, int button)
	{
		IssuedToUserId = userId;
		ReturnedByUserId = null;

		// Uses local time, the same as ReturnKey.
		LastChange = DateTime.Now;
		// MaintenanceTakeButton is compared first, so it wins if both take buttons share an id.
		// Any unmatched button yields plain IssuedToUser.
		if (button == MaintenanceTakeButton)
		{
			Status = FifoSlotStatuses.MaintenanceIssuedToUser;
		}
		else if (button == CleaningTakeButton)
		{
			Status = FifoSlotStatuses.CleaningIssuedToUser;
		}
		else
		{
			Status = FifoSlotStatuses.IssuedToUser;
		}

		CopyToSlotData(userId);
	}

	/// <summary>
	/// Updates status of the slot as the key has been returned by the user with the userId.
	/// </summary>
	/// <param name="userId"></param>
	public void ReturnKey(int userId, int button)
	{
		IssuedToUserId = null;
		ReturnedByUserId = userId;
		// Return buttons give the returned statuses. The two take buttons give their issued
		// statuses here too, while the user stays recorded as ReturnedByUserId. Any other button
		// yields ReturnedByUser.
		if (button == CleaningButton)
		{
			Status = FifoSlotStatuses.CleaningReturnedByUser;
		}
		else if (button == MaintenanceButton)
		{
			Status = FifoSlotStatuses.MaintenanceReturnedByUser;
		}
		else if (button == MaintenanceTakeButton)
		{
			Status = FifoSlotStatuses.MaintenanceIssuedToUser;
		}
		else if (button == CleaningTakeButton)
		{
			Status = FifoSlotStatuses.CleaningIssuedToUser;
		}
		else
		{
			Status = FifoSlotStatuses.ReturnedByUser;
		}

		LastChange = DateTime.Now;
		CopyToSlotData(userId);
	}

	/// <summary>
	/// Writes the status, the time and the acting user into the wrapped SlotData, so the object
	/// passed to the constructor reflects every change.
	/// </summary>
	private void CopyToSlotData(int userId)
	{
		SlotData.Status = Status;
		SlotData.LastChange = LastChange;
		SlotData.LastUserId = userId;
	}


	/// <summary>
	/// Static defaults shared by all instances. SetReturnButtons overwrites the last four of them.
	/// </summary>
	private static int KeyIssueButton = 1;
	private static int ReturnKeyOkButton = 2;
	private static int CleaningButton = 3;
	private static int MaintenanceButton = 4;
	private static int MaintenanceTakeButton = 5;
	private static int CleaningTakeButton = 6;
}
