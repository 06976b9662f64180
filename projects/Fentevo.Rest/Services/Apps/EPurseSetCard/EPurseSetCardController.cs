/*
 * Provides two POST endpoints that read, and then rewrite, the purse data on a card presented to a
 * given controller. Both endpoints first check the license for EPurse customer card generation and
 * then require the Update right on that controller. Reading runs a get-card-data operation through
 * the hardware manager. Writing repeats that read, confirms the card code matches the request,
 * copies the requested fields over the read data and runs a set operation. The result is a
 * response whose Status is one of the constants below, or -1 when rights are missing, and every
 * path except a failed rights check ends by saving a trace record.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services.Apps.EPurseSetCard;
using PelmeRia.Manager;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Rest.Shared.Responses;

using Fentevo.Application.Managers;
using Fentevo.Models;
using PelmeRia;
namespace Fentevo.Rest.Services.Apps.EPurseSetCard;

[ApiController]
[Route("apps/epursesetcard")]
public class EPurseSetCardController : FentevoWebApiControllerBase
{
    /// <summary>
    /// Values placed in the response Status by the two endpoints; the rights failure uses -1, which
    /// is set in InsufficientEPurseRights and is not among these constants.
    /// </summary>
    public const int StatusSuccess                          = 0;
    public const int StatusPurseCardNotPresent              = 0;
    public const int StatusMissingLicense                   = 1; // user does not have required license (one that permits epurse/epurse registration)
    public const int StatusFailedToReadPurseCardData        = 2;
    public const int StatusFailedToWritePurseCardData       = 3;

    /// <summary>
    /// Set only by WritePurseCard, when the Code on the card differs from the Code in the request.
    /// </summary>
    public const int StatusWrongPurseCard = 4;
    public const int StatusWrongPurseCardDataChecksum = 5;

    public EPurseSetCardController(IHttpContextAccessor httpContextAccessor)
        : base(typeof(EPurseSetCardController), httpContextAccessor)
    {
    }

    [HttpPost]
    [Route("readpursecard")]
    public async Task<AppEPurseSetCardServiceResponse> ReadPurseCard(AppEPurseSetCardServiceRequest request)
    {
        AppEPurseSetCardServiceResponse r = new AppEPurseSetCardServiceResponse();

        // License gate; when it fails, neither the rights check nor the hardware is reached, but
        // the trace below is still written.
        if (CodeksConfigManager.haveLicense(CodeksConfigManager.eCodeksProducts.EPurse, CodeksConfigManager.eCodeksModules.CustomerCardGeneration) == true)
        {
            var requiredRights = new List<AdminRight>();
            // The right is keyed by the controller id as a string, and the list holds only this
            // one right, so this exact right is needed.
            requiredRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Update, request.ControllerId.ToString()));
            if (!checkAdminAnyRights(requiredRights))
            {
                // Returning here skips the trace message at the end of the method.
                InsufficientEPurseRights(ref r, AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Update, request.ControllerId.ToString());
                return r;
            }

            try
            {
                // Read Protocol CardData
                FentevoOperationGetProtocolCardData operationGetData = new FentevoOperationGetProtocolCardData();

                // The operation object is filled in place, so its IsCompleted, Settings and
                // CardData are only read after the await.
                await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.ControllerId, operationGetData);

                // The "as" cast gives null if Settings has another type; reading ErrorCode on that
                // null then throws, and the catch block turns it into a read failure.
                PelmeRiaProtocolCardStatus cardStatus = operationGetData.Settings as PelmeRiaProtocolCardStatus;
                PelmeRiaProtocolCardData  cardData    = operationGetData.CardData;

                // A read counts as usable only when the operation completed and the reported
                // ErrorCode is NoError (0). Any error code gives the read-failure status.
                if (operationGetData.IsCompleted == true && cardStatus.ErrorCode == 0)
                {
                    r.CardStatus = cardStatus;
                    r.CardData = cardData;
                    r.Status = StatusSuccess;
                    r.Message = "Success";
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
                // Any exception, whether from the hardware call or from the checks above, gives
                // the read-failure status but with the no-epurse-data message key.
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

        // Written for both the licensed and the unlicensed path, whatever the outcome of the read.
        SaveTraceMessage(ServiceIds.epursesetcard_read_purse_card, TraceAction.Read, typeof(Fentevo.Domain.Controller), request.ControllerId, "epursesetcard_read_purse_card");

        return r;
    }

    [HttpPost]
    [Route("writepursecard")]
    public async Task<AppEPurseSetCardServiceResponse> WritePurseCard(AppEPurseSetCardServiceRequest request)
    {
        AppEPurseSetCardServiceResponse r = new AppEPurseSetCardServiceResponse();

        if (CodeksConfigManager.haveLicense(CodeksConfigManager.eCodeksProducts.EPurse, CodeksConfigManager.eCodeksModules.CustomerCardGeneration) == true)
        {
            var requiredRights = new List<AdminRight>();
            requiredRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Update, request.ControllerId.ToString()));
            if (!checkAdminAnyRights(requiredRights))
            {
                InsufficientEPurseRights(ref r, AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Update, request.ControllerId.ToString());
                return r;
            }

            try
            {
                // Read Protocol CardData
                FentevoOperationGetProtocolCardData operationGetData = new FentevoOperationGetProtocolCardData();

                // The card is read again first, so that fields the request does not set keep the
                // values stored on the card.
                await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.ControllerId, operationGetData);

                PelmeRiaProtocolCardStatus cardStatus = operationGetData.Settings as PelmeRiaProtocolCardStatus;
                PelmeRiaProtocolCardData  cardData    = operationGetData.CardData;

                if (operationGetData.IsCompleted == true && cardStatus.ErrorCode == 0)
                {
                    // Guards against a different card having been placed on the reader since the
                    // client's read; on a mismatch nothing is written and StatusWrongPurseCard is
                    // returned.
                    if (cardData.Code == request.CardData.Code)
                    {
                        // Set Protocol Card Data 
                        cardData.Name           = request.CardData.Name;
                        cardData.CounterMode    = request.CardData.CounterMode;
                        cardData.ValueMode      = request.CardData.ValueMode;
                        cardData.Count          = request.CardData.Count;
                        cardData.Value          = request.CardData.Value;
                        cardData.ValidFrom      = request.CardData.ValidFrom;
                        cardData.ValidTo        = request.CardData.ValidTo;

                        // Only Name, CounterMode, ValueMode, Count, Value, ValidFrom and ValidTo
                        // come from the request; Code and every other field stay as read from the
                        // card.
                        FentevoOperationSetProtocolCardData operationSetCardData = new FentevoOperationSetProtocolCardData(cardData);

                        await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.ControllerId, operationSetCardData);

                        // Success needs the set operation to complete and its own Settings to
                        // report ErrorCode 0; the response then returns the merged cardData that
                        // was sent.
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
                // An exception from either the read step or the write step is reported with the
                // read-failure status.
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


        // Logged as a Write action against the controller, even when the license check failed or
        // no write took place.
        SaveTraceMessage(ServiceIds.epursesetcard_write_purse_card, TraceAction.Write, typeof(Fentevo.Domain.Controller), request.ControllerId, "epursesetcard_write_purse_card");

        return r;
    }

    /// <summary>
    /// Fills the response for a failed rights check, e.g. "User does not have required right Update
    /// on object Controller [5]" with Status -1. Like the literal "Success", this message is marked
    /// Translated, whereas the message keys elsewhere are marked false.
    /// </summary>
    private void InsufficientEPurseRights(ref AppEPurseSetCardServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
    {
        r.Status = -1;
        string seeker = $"User does not have required right {action.ToString()} on object {type.ToString()} [{id}]";
        r.Message = seeker;
        r.Translated = true;
    }
}
