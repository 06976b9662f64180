/*
 * Reads and rewrites electronic-purse data on a card through a hardware controller. Both public
 * methods follow the same path: a product license check, then a per-controller admin right check
 * (READ for reading, UPDATE for writing), then hardware operations run through HardwareManager,
 * and finally a trace entry for the controller. Hardware failures are caught and folded into the
 * response object as a Status code, a Message and a Translated flag. Writing depends on a fresh
 * read first, because the card's current data is the base that the request's fields are copied
 * onto.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Fentevo.Application.Exports;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using PelmeRia.Manager;

namespace Fentevo.Rest.Services.Apps.EPurseSetCard
{
	public class AppEPurseSetCardService : ServiceBase, IAppEPurseSetCardService
    {
        public const int StatusSuccess = 0;

        public const int StatusPurseCardNotPresent = 0;
        /// <summary>
        /// Error codes assigned to Status by the methods below; a failed rights check uses the
        /// response type's own InsufficientRights value instead.
        /// </summary>
        public const int StatusMissingLicense = 1;
        public const int StatusFailedToReadPurseCardData = 2;
        public const int StatusFailedToWritePurseCardData = 3;
        public const int StatusWrongPurseCard = 4;
        public const int StatusWrongPurseCardDataChecksum = 5;


        public async Task<AppEPurseSetCardServiceResponse> ReadPurseCard(AppEPurseSetCardServiceRequest request)
        {
            AppEPurseSetCardServiceResponse r = new AppEPurseSetCardServiceResponse();

            // Without the license, both methods skip the rights check and the hardware entirely
            // but still reach the trace call at the end.
            if (CodeksConfigManager.haveLicense(8, 3) == true)
            {
                var requiredRights = new System.Collections.Generic.List<AdminRight>();
                requiredRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.READ, request.ControllerId.ToString()));
                // A missing right returns at once, so no trace entry is saved for refused calls.
                if (!checkAdminAnyRights(requiredRights))
                {
                    InsufficientEPurseRights(ref r, AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.READ, request.ControllerId.ToString());
                    return r;
                }

                try
                {
                    FentevoOperationGetProtocolCardData operationGetData = new FentevoOperationGetProtocolCardData();
                    // Runs the read operation on the controller named by request.ControllerId; on
                    // return the operation object holds the card status and the card data.
                    await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.ControllerId, operationGetData, 10000);

                    PelmeRiaProtocolCardStatus cardStatus = operationGetData.Settings;
                    PelmeRiaProtocolCardData cardData = operationGetData.CardData;

                    // Success needs both a finished operation and a zero error code in the card
                    // status. If either fails, a read failure is reported with a message key and
                    // CardStatus and CardData stay unset.
                    if (operationGetData.IsCompleted == true && cardStatus.ErrorCode == 0)
                    {
                        r.CardStatus = cardStatus;
                        r.CardData = cardData;

                        r.Status = StatusSuccess;
                        r.Message = "Success";
                        // Translated is true only beside plain-text messages; the underscore-style
                        // message keys in the other branches go out with Translated false.
                        r.Translated = true;
                    }
                    else
                    {
                        r.Status = StatusFailedToReadPurseCardData;
                        r.Message = "epursesetcard_failed_to_read_purse_card_data";
                        r.Translated = false;
                    }
                }
                catch
                {
                    // Any exception from the hardware call, or from reading its results, ends here
                    // and is reported as a read failure with the no-data message key.
                    r.Status = StatusFailedToReadPurseCardData;
                    r.Message = "epursesetcard_no_epurse_data_set_on_card";
                    r.Translated = false;
                }
            }
            else
            {
                r.Status = StatusMissingLicense;
                r.Message = "csm_you_do_not_have_license_for_this_product";
                r.Translated = false;
            }

            // trace
            SaveTraceMessage(TraceAction.READ, typeof(Fentevo.Domain.Controller), request.ControllerId, "epursesetcard_read_purse_card");

            // The trace above has already run for success, read failure and missing license alike.
            return r;
        }

        public async Task<AppEPurseSetCardServiceResponse> WritePurseCard(AppEPurseSetCardServiceRequest request)
        {
            AppEPurseSetCardServiceResponse r = new AppEPurseSetCardServiceResponse();

            if (CodeksConfigManager.haveLicense(8, 3) == true)
            {
                var requiredRights = new System.Collections.Generic.List<AdminRight>();
                requiredRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.UPDATE, request.ControllerId.ToString()));
                if (!checkAdminAnyRights(requiredRights))
                {
                    InsufficientEPurseRights(ref r, AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.UPDATE, request.ControllerId.ToString());
                    return r;
                }

                try
                {
                    // The card is read first so that the write starts from its current contents.
                    FentevoOperationGetProtocolCardData operationGetData = new FentevoOperationGetProtocolCardData();
                    await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.ControllerId, operationGetData, 10000);

                    PelmeRiaProtocolCardStatus cardStatus = operationGetData.Settings;
                    PelmeRiaProtocolCardData cardData = operationGetData.CardData;

                    if (operationGetData.IsCompleted == true && cardStatus.ErrorCode == 0)
                    {
                        // Code ties the request to the physical card. If the request's Code
                        // differs from the one read, for example 1001 against 1002, nothing is
                        // written and StatusWrongPurseCard is returned.
                        if (cardData.Code == request.CardData.Code)
                        {
                            // Only these seven fields come from the request; Code and any other
                            // fields of the read data keep the values taken from the card.
                            cardData.Name = request.CardData.Name;
                            cardData.CounterMode = request.CardData.CounterMode;
                            cardData.ValueMode = request.CardData.ValueMode;
                            cardData.Count = request.CardData.Count;
                            cardData.Value = request.CardData.Value;
                            cardData.ValidFrom = request.CardData.ValidFrom;
                            cardData.ValidTo = request.CardData.ValidTo;

                            FentevoOperationSetProtocolCardData operationSetCardData = new FentevoOperationSetProtocolCardData(cardData);
                            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.ControllerId, operationSetCardData, 10000);

                            // The response echoes the set operation's status and the merged data
                            // that was sent, not a second read of the card.
                            if (operationSetCardData.IsCompleted == true && operationSetCardData.Settings.ErrorCode == 0)
                            {
                                r.CardStatus = operationSetCardData.Settings;
                                r.CardData = cardData;

                                r.Status = StatusSuccess;
                                r.Message = "Success";
                                r.Translated = true;
                            }
                            else
                            {
                                r.Status = StatusFailedToWritePurseCardData;
                                r.Message = "epursesetcard_failed_to_write_purse_card_data";
                                r.Translated = false;
                            }
                        }
                        else
                        {
                            r.Status = StatusWrongPurseCard;
                            r.Message = "epursesetcard_wrong_purse_card";
                            r.Translated = false;
                        }
                    }
                    else
                    {
                        r.Status = StatusFailedToReadPurseCardData;
                        r.Message = "epursesetcard_failed_to_read_purse_card_data";
                        r.Translated = false;
                    }
                }
                catch
                {
                    // Exceptions from the write operation also land here, so they are reported
                    // with the read-failure status and the no-data key.
                    r.Status = StatusFailedToReadPurseCardData;
                    r.Message = "epursesetcard_no_epurse_data_set_on_card";
                    r.Translated = false;
                }
            }
            else
            {
                r.Status = StatusMissingLicense;
                r.Message = "csm_you_do_not_have_license_for_this_product";
                r.Translated = false;
            }

            // trace
            SaveTraceMessage(TraceAction.UPDATE, typeof(Fentevo.Domain.Controller), request.ControllerId, "epursesetcard_write_purse_card");

            return r;
        }

        /// <summary>
        /// Fills r for a refused rights check. For example, READ on Controller with id "5" gives
        /// "User does not have required right READ on object Controller [5]", which is plain text,
        /// so Translated is true.
        /// </summary>
        public void InsufficientEPurseRights(ref AppEPurseSetCardServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = AppEPurseSetCardServiceResponse.InsufficientRights;
            string message = "User does not have required right " + action.ToString()
                + " on object " + type.ToString() + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }
    }
}
