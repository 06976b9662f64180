/*
 * Edits a hub user from an MQTT request. Personal fields, the card list and rights are replaced in
 * one call to UsersRepository.Update, inside the global write lock and a single transaction. Cards
 * are compared by card number against those stored for the user to work out which stored cards to
 * delete and which request cards to add. Any exception rolls the whole edit back and reports
 * Failed; on success the last hardware change date is published over MQTT.
 */
using System.Text.Json;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.Cloud.SmartHouse;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Domain;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
	public class SmartHubEditUser:SmartHubCommandProcessorBase, ISmartHubCommandProcessor
	{
		private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditUser), "");

		public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
		{
			Init(handlerParams, usersPublicKey);
			log.LogMessage(Message.DETAILED_LOG, "IN", "", "ProcessCommandAsync");

			PublishProgress(TaskProgressStatus.Started, 10, @"Smart Hub: Edit user operation started");

			var editUserRequest = JsonSerializer.Deserialize<EditHubUserRequest>(handlerParams.Request.Payload);

			if (editUserRequest == null)
			{
				log.LogMessage(Message.UNEXPECTED_ERROR, "Unexpected error: editUserRequest is null", "", "ProcessCommandAsync");  
				PublishProgress(TaskProgressStatus.Failed, 100, "Unexpected error: editUserRequest is null");
				return;
			}

			PublishProgress(TaskProgressStatus.Starting, 20, @"Smart Hub: Editing user");

			using (LockManager.Locker.WriteLock())
			{
				using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
				{
					try
					{
						List<UserCard> existingCards = UserCardsRepository.GetByUserId(editUserRequest.Id);
						List<string> newCards = editUserRequest.Cards.Select(ucds => ucds.Card).ToList();
						List<string> existingCardNumbers = existingCards.Select(ucds => ucds.Card).ToList();
						List<int> userGroups = new List<int>(); // Create the new list
						List<int> deletedCardIds = new List<int>();
						List<UserCard> addUserCards = new List<UserCard>();

						// Cards are matched by number with List.Contains, so the comparison is
						// exact and case-sensitive; for stored A,B and requested B,C, the id of A
						// is deleted, C is added and B is left untouched.
						if (existingCards != null && existingCards.Count > 0)
						{
							// Get the deleted cards from the database
							foreach (var existing in existingCards)
							{
								if (!newCards.Contains(existing.Card))
								{
									deletedCardIds.Add(existing.Id);
								}
							}
						}

						// Get the new cards that are not in the database
						foreach (var card in editUserRequest.Cards)
						{
							if (!existingCardNumbers.Contains(card.Card))
							{
								// Only the added cards get the user's id assigned here.
								card.UserId = editUserRequest.Id;
								addUserCards.Add(card);
							}
						}
						
						var user = UsersRepository.GetUser(editUserRequest.Id);
						user.Firstname = editUserRequest.Firstname;
						user.Lastname = editUserRequest.Lastname;
						user.Email = editUserRequest.Email;
						// Comment from the request maps to Memo and, below, ValidTo maps to
						// ValidTill.
						user.Memo = editUserRequest.Comment;
						user.ValidFrom = editUserRequest.ValidFrom;
						user.ValidTill = editUserRequest.ValidTo;
						// The rights list always starts with one right for the requested UserRole
						// with Action All, followed by every layout right from the request.
						var rights = new List<UserRight>(1);
						rights.Add(new UserRight()
						{
							ObjectType = editUserRequest.UserRole,
							Action = AdminRight.ActionsEnum.All
						});
						rights.AddRange(editUserRequest.LayoutUserRights);
						
						// userGroups is passed empty; nothing in this method fills it.
						UsersRepository.Update(user, userGroups, deletedCardIds, addUserCards, rights);
						transaction.Commit();
					}
					catch (System.Exception ex)
					{
						log.LogMessage(Message.DETAILED_LOG, "Failed to edit user: " + ex.Message, "", "ProcessCommandAsync", null, 1);
						PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to edit user");
						transaction.Rollback();
						return;
					}
				}
			}

			await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
			PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit user completed");
		}
	}
}
