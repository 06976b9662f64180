/*
 * Handles a Smart Hub command that deletes a user, with the user id as plain text in the payload.
 * Under the global write lock and one transaction, it finds the user, removes each card returned
 * for that user at the current time, then deletes the user row and commits. An unparsable id ends
 * as FAILED, and an exception is logged, reported and rolled back. Otherwise the hardware change
 * date is published and COMPLETED is reported.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Linq;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeleteUser: SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeleteUser));

        public SmartHubDeleteUser() : base() { }

        public async System.Threading.Tasks.Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SMART_HUB_COMMAND, "IN");

            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Deleting user operation started");

            if (int.TryParse(request?.Payload, out int userId))
            {
                PublishProgress(TaskProgressStatus.PROGRESS, 50, "Smart Hub: deleting user");
                using (LockManager.Locker.WriteLock())
                {
                    using (FentevoTransaction dBTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            var User = UsersRepository.GetUser(userId);
                            // An unknown user id deletes nothing, but the transaction is still
                            // committed and the command reports COMPLETED.
                            if (User != null)
                            {
                                // Cards are fetched with DateTime.Now and false as arguments and
                                // are removed one by one before the user, so the user row goes
                                // last.
                                var userCards = UsersRepository.GetCardsForUser(User, DateTime.Now, false);
                                // A null or empty card list skips card removal and goes straight
                                // to deleting the user.
                                if (userCards != null && userCards.Count() > 0)
                                {
                                    foreach (var card in userCards)
                                    {
                                            UsersRepository.RemoveUserCard(card);
                                    }
                                }
                                UsersRepository.Delete(userId);
                            }
                            dBTransaction.Commit();
                        }
                        catch (Exception exc)
                        {
                            log.LogMessage(Message.SMART_HUB_COMMAND, "Failed to delete user: " + exc.Message, "", nameof(ProcessCommandAsync), null, 1);
                            PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to delete user");
                            dBTransaction.Rollback();
                            return;
                        }
                    }
                }
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: delete user completed");
            }
            else
            {
                PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to parse user Id to delete");
            }
        }
    }
}
