/*
 * Adds a layout view from a JSON Smart Hub request. An optional Base64 image is decoded and
 * uploaded to Layouts under the request's file name, then a view is saved, and every view object
 * in the request is re-parented to that view and saved. The work runs under the write lock in one
 * transaction, and any exception rolls it back and reports ERROR. The hardware change date is
 * published only after a successful commit.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddLayout : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddLayout));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.enDEBUG9001, LibResourceString.IN, "", "ProcessCommandAsync");
            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Add layout operation started");

            // Deserialization sits outside the try block, so malformed JSON propagates to the
            // caller instead of producing an ERROR progress.
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;

            AddLayoutRequest layoutRequest = JsonSerializer.Deserialize<AddLayoutRequest>(stream);

            if (layoutRequest == null)
            {
                PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: No layout in request to add");
                return;
            }

            PublishProgress(TaskProgressStatus.IN_PROGRESS, 50, "Smart Hub: Adding layout");

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // A null image skips the upload; invalid Base64 makes FromBase64String
                        // throw, which lands in the catch and rolls back before any view is saved.
                        if (layoutRequest.LayoutImage != null)
                        {
                            byte[] imageBytes = Convert.FromBase64String(layoutRequest.LayoutImage);

                            MemoryStream memoryStream = new MemoryStream(imageBytes);

                            memoryStream.Position = 0;

                            // The image is stored under layoutRequest.File, the same name that is
                            // written to the view's File field below.
                            ImageUpload.HttpUploadImage("Layouts", layoutRequest.File, 0, 0, memoryStream);
                        }

                        Domain.View view = new Domain.View
                        {
                            Name = layoutRequest.Name,
                            X = layoutRequest.X,
                            Y = layoutRequest.Y,
                            Zoom = layoutRequest.Zoom,
                            Rotation = layoutRequest.Rotation,
                            File = layoutRequest.File,
                            ViewType = layoutRequest.ViewType,
                            OriginalViewId = layoutRequest.OriginalViewId
                        };

                        // SaveView has to come before the view-object loop, because each object's
                        // Parent is set from view.Id, which is read after this call.
                        ViewsRepository.SaveView(view);

                        // ViewObjects must not be null: reading Count on null throws, and the
                        // whole layout is then rolled back.
                        if (layoutRequest.ViewObjects.Count > 0)
                        {
                            foreach (var vo in layoutRequest.ViewObjects)
                            {
                                vo.Parent = view.Id;
                                FentevoObjectCollection<Domain.ViewObject>.Save(vo);
                            }
                        }

                        // Runs inside the transaction, so a failure here rolls back the view and
                        // its objects together.
                        CodeksConfigManager.UpdateLastDbChangeForHardware();

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.enDEBUG9001, "Failed to add layout: " + ex.Message);
                        PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: unable to add layout");
                        transaction.Rollback();

                        return;
                    }
                }
            }

            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: Add layout completed");
        }
    }
}
