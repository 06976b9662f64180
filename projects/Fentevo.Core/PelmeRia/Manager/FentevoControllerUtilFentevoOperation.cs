/*
 * Each class wraps one call or short chain of calls on an IFentevoController behind the common Do
 * method, and returns a fixed status string. The constructor captures the call's parameters, so an
 * operation can be built first and run later against whichever controller is handed to Do. Query
 * operations put the controller's reply into a public Settings field, which callers read only
 * after Do has run. Some operations chain extra calls: reset waits for the controller and then
 * reads key manager status, and the MAC and firmware setting updates end with Commit(true).
 */
using System;
using System.Collections.Generic;

namespace PelmeRia.Manager
{
    public class FentevoOperationReset : FentevoOperationBase
    {
        public FentevoOperationReset() { }

        /// <summary>
        /// Order matters here: the controller is reset first, WaitForController blocks until it is
        /// reachable again, and only then is key manager status requested; the status result is
        /// discarded, and the caller only gets the fixed message.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            controller.Reset();
            controller.WaitForController();
            controller.GetKeyManagerStatus();
            return "Controller RESET";
        }
    }

    public class FentevoOperationIdentify : FentevoOperationBase
    {
        public FentevoOperationIdentify() : base() { }

        public override object Do(IFentevoController controller)
        {
            controller.Identify();
            return "Controller IDENTIFIED";
        }
    }

    public class FentevoOperationSetFactoryDefaults : FentevoOperationBase
    {
        public FentevoOperationSetFactoryDefaults() { }

        public override object Do(IFentevoController controller)
        {
            controller.SetFactoryDefaults();
            return "Controller set factory defaults";
        }
    }

    public class FentevoOperationSetOfflineCommands : FentevoOperationBase
    {
        public int SystemId;
        public List<Definitions.PelmeRiaOfflineCommand> OfflineCommands;

        /// <summary>
        /// Both values are stored as given and passed unchanged to SetOfflineCommands when Do runs.
        /// </summary>
        public FentevoOperationSetOfflineCommands(int systemId,List<Definitions.PelmeRiaOfflineCommand> offlineCommands)
        {
            this.SystemId = systemId;
            this.OfflineCommands = offlineCommands;
        }

        public override object Do(IFentevoController controller)
        {
            controller.SetOfflineCommands(SystemId,OfflineCommands);
            return "Offline commands set";
        }
    }

    public class FentevoOperationInitializeController : FentevoOperationBase
    {
        /// <summary>
        /// The constructor replaces this default instance, so the empty FentevoData only remains if
        /// that assignment is changed.
        /// </summary>
        FentevoData ControllerParameters = new FentevoData();

        public FentevoOperationInitializeController( FentevoData controllerParameters)
        {
            ControllerParameters = controllerParameters;
        }

        /// <summary>
        /// Reads the current settings first and writes only when a change is needed. For example,
        /// if the requested FlagsProtocolReaders value is "true" and the controller reports "0",
        /// the flag is sent and committed; if the controller already reports anything other than
        /// "0", nothing is written. The same message is returned in both cases.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            var settings = controller.GetSettings();

            // Postavi firmware postavku samo ako je razlicita od trenutne
            if (ControllerParameters.Get("FlagsProtocolReaders", true) == "true" && settings.Get("FlagsProtocolReaders", true) == "0")
            {
                controller.UpdateSystemSettings(new FentevoData()
                {
                    { "FlagsProtocolReaders",true }
                });
                // Without this commit the updated system setting is only sent, because
                // UpdateSystemSettings is not followed by a commit anywhere else in this
                // operation.
                controller.Commit(true);
            }

            return "Initialized controller";
        }
    }

    public class FentevoOperationGetSettings : FentevoOperationBase
    {
        /// <summary>
        /// Starts as an empty FentevoData, so reading it before Do gives no values instead of null.
        /// </summary>
        public FentevoData Settings = new FentevoData();

        public FentevoOperationGetSettings()
        {

        }

        public override object Do(IFentevoController controller)
        {
            Settings = controller.GetSettings();
            return "Got settings";
        }
    }

    public class FentevoOperationGetApplicationSettings : FentevoOperationBase
    {
        /// <summary>
        /// Same pattern as FentevoOperationGetSettings, but filled from GetApplicationSettings.
        /// </summary>
        public FentevoData Settings = new FentevoData();

        public FentevoOperationGetApplicationSettings()
        {

        }

        public override object Do(IFentevoController controller)
        {
            Settings = controller.GetApplicationSettings();
            return "Got settings";
        }
    }

    public class FentevoOperationUpdateSystemSettings : FentevoOperationBase
    {
        /// <summary>
        /// Sent as given, with no commit here, unlike the MAC settings and firmware flag updates in
        /// this file.
        /// </summary>
        public FentevoData Settings;
        public FentevoOperationUpdateSystemSettings(FentevoData settings)
        {
            Settings = settings;
        }

        public override object Do(IFentevoController controller)
        {
            controller.UpdateSystemSettings(Settings);
            return "Updated system settings";
        }
    }

    public class FentevoOperationGetMACSettings : FentevoOperationBase
    {
        /// <summary>
        /// Has no initializer, so it stays null until Do has run.
        /// </summary>
        public FentevoData Settings;

        public FentevoOperationGetMACSettings()
        {

        }

        public override object Do(IFentevoController controller)
        {
            Settings = controller.GetMACSettings();
            return "Got settings";
        }
    }

    public class FentevoOperationUpdateMACSettings : FentevoOperationBase
    {
        public FentevoData Settings;
        public FentevoOperationUpdateMACSettings(FentevoData settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// The MAC settings are updated and then committed in one step, so callers do not call
        /// Commit separately.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            controller.UpdateMACSettings(Settings);
            controller.Commit(true);
            return "Updated MAC settings";
        }
    }

    public class FentevoOperationChangeAddress : FentevoOperationBase
    {
        /// <summary>
        /// Holds the address passed to the constructor, which Do sends unchanged to
        /// ChangeControllerAddress.
        /// </summary>
        public int newAddress;
        public FentevoOperationChangeAddress(int Address)
        {
            newAddress = Address;
        }

        public override object Do(IFentevoController controller)
        {
            controller.ChangeControllerAddress(newAddress);
            return "Address changed";
        }
    }

    public class FentevoOperationDisplayText : FentevoOperationBase
    {
        FentevoDisplayText Data;

        public FentevoOperationDisplayText(FentevoDisplayText displayData)
        {
            this.Data = displayData;
        }

        public override object Do(IFentevoController controller)
        {
            controller.DisplayText(Data);
            return "Text written!";
        }
    }

    public class FentevoOperationExecuteFunction : FentevoOperationBase
    {
        private readonly int FunctionNumber;
        private readonly int FunctionAttributes;
        private readonly int ReaderNumber;
        private readonly byte[] Data;
        private readonly int AdminId;

        /// <summary>
        /// adminId defaults to 0 when it is left out. All five values are readonly and are passed
        /// in the same order to ExecuteFunction.
        /// </summary>
        public FentevoOperationExecuteFunction(int functionNumber, int functionAttributes, int readerNumber, byte[] data, int adminId = 0)
        {
            AdminId = adminId;
            FunctionNumber = functionNumber;
            FunctionAttributes = functionAttributes;
            ReaderNumber = readerNumber;
            Data = data;
        }

        public override object Do(IFentevoController controller)
        {
            controller.ExecuteFunction( FunctionNumber, FunctionAttributes, ReaderNumber, Data, AdminId);
            return "Function executed!";
        }
    }

    public class FentevoOperationSetHolidays : FentevoOperationBase
    {
        /// <summary>
        /// The list reference is kept as given, so later changes to that list by the caller are
        /// seen when Do runs.
        /// </summary>
        private List<Definitions.PelmeRiaHoliday> Holidays;

        public FentevoOperationSetHolidays(List<Definitions.PelmeRiaHoliday> holidays)
        {
            Holidays = holidays;
        }

        public override object Do(IFentevoController controller)
        {
            controller.SetHolidays(Holidays);
            return "Holidays sent!";
        }
    }

    public class FentevoOperationSetAntiPassbackStatus : FentevoOperationBase
    {
        /// <summary>
        /// The whole list and the status go to the controller in one SetAntiPassbackStatus call.
        /// </summary>
        public List<string> Cards;
        public AntiPassbackStatus APBStatus;
        public FentevoOperationSetAntiPassbackStatus(List<string> cards, AntiPassbackStatus status)
        {
            Cards = cards;
            APBStatus = status;
        }

        public override object Do(IFentevoController controller)
        {
            controller.SetAntiPassbackStatus(Cards, APBStatus);
            return "Direction set.";
        }
    }

    public class FentevoOperationSetAlternativeActionState : FentevoOperationBase
    {
        public List<string> Cards;
        public bool AlternativeFunctionState;

        /// <summary>
        /// The controller id is stored on the inherited ControllerId member, while Do sends only
        /// the cards and the state to the controller.
        /// </summary>
        public FentevoOperationSetAlternativeActionState(int controllerId, List<string> cards, bool alternativeFunctionState)
        {
            ControllerId = controllerId;

            Cards = cards;
            AlternativeFunctionState = alternativeFunctionState;
        }
        public override object Do(IFentevoController controller)
        {
            controller.SetAlternativeActionState( Cards, AlternativeFunctionState);
            return "Alternative action set.";
        }
    }

    public class FentevoOperationSetCardValidDate : FentevoOperationBase
    {
        public string Card;
        public DateTime Date;
        /// <summary>
        /// The date is passed on as given, with no conversion of its Kind or time zone here.
        /// </summary>
        public FentevoOperationSetCardValidDate(string card,DateTime d)
        {
            Date = d;
            Card = card;
        }
        public override object Do(IFentevoController controller)
        {
            controller.SetCardValidDate(Card,Date);
            return "Valid date s et.";
        }
    }

    public class FentevoOperationBlockUserCards : FentevoOperationBase
    {
        public List<string> Cards;
        public bool Block;
        public DateTime? ValidTill;
        /// <summary>
        /// ValidTill and IsMasterCard stay null when not given, and that null is passed on to
        /// BlockUserCards as is.
        /// </summary>
        public bool? IsMasterCard;
        public FentevoOperationBlockUserCards(List<string> cards, bool block, DateTime? validTill = null, bool? isMasterCard = null)
        {
            Cards = cards;
            Block = block;
            ValidTill = validTill;
            IsMasterCard = isMasterCard;
        }

        /// <summary>
        /// The cards are joined with commas in the result: for ["A1", "B2"] it returns "Blocked
        /// cards A1,B2". If Cards is null, string.Join throws ArgumentNullException while the
        /// message is built.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            controller.BlockUserCards( Cards, Block, ValidTill, IsMasterCard);
            return "Blocked cards " + string.Join(",", Cards);
        }

    }

    public class FentevoOperationSetTime : FentevoOperationBase
    {
        DateTime Now;
        bool CheckLastSetTime;

        /// <summary>
        /// The time value is captured when the operation is built, not when Do runs, so a queued
        /// operation sends the time it was given.
        /// </summary>
        public FentevoOperationSetTime(DateTime now, bool checkLastSetTime)
        {
            this.Now = now;
            this.CheckLastSetTime = checkLastSetTime;
        }
        public override object Do(IFentevoController controller)
        {
            controller.SetTime(Now, CheckLastSetTime);
            return "Time sent!";
        }
    }

    public class FentevoOperationSetPresentCounter : FentevoOperationBase
    {
        /// <summary>
        /// The initializer is overwritten by the constructor, so Count is always the value passed
        /// in.
        /// </summary>
        public int Count = 0;

        public FentevoOperationSetPresentCounter(int count)
        {
            Count = count;
        }

        public override object Do(IFentevoController controller)
        {
            controller.SetPresentCounter(Count);
            return "Counts et!";
        }
    }
}
