/*
 * Defines three operations, each run against an IFentevoController through an overridden Do that
 * returns a short status string once every call has succeeded. FentevoOperationUpdateSettings
 * hands its settings straight to UpdateSettings. FentevoOperationSetData pushes a full
 * configuration in a fixed order: a bulk SetData, then holidays, master clearing, offline
 * commands, macros, event macros, texts, an optional screen keypad and key types, and it ends with
 * Commit while reporting rising percentages. FentevoOperationSaveFingerTemplates checks the
 * template count against the limit for the controller's template type before it saves. Do uses the
 * base class's Progress without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Controllers.ZK;
using System.Net.Http;
using PelmeRia.Definitions;

namespace PelmeRia.Manager
{
    public class FentevoOperationUpdateSettings : FentevoOperationBase
    {
        public FentevoOperationUpdateSettings(FentevoData settings, bool change3ProKeyOnCard)
            : base() 
        {
            this.Settings = settings;
            this.Change3ProKeyOnCard = change3ProKeyOnCard;
        }
        public FentevoData Settings;
        public bool Change3ProKeyOnCard;

        /// <summary>
        /// An exception from UpdateSettings propagates unchanged, so the status string is returned
        /// only after the controller has accepted the settings.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            controller.UpdateSettings(Settings);
            return "Updated settings";
        }
    }


    public class FentevoOperationSetData : FentevoOperationBase
    {
        /// <summary>
        /// Leaves Options null, Reset true and every list null, so Do builds its own SetData
        /// options from these fields.
        /// </summary>
        public FentevoOperationSetData()
            : base()
        {
        }

        /// <summary>
        /// The options carry everything the controller writes in one SetData call; the lists are
        /// also kept in the fields that reports read.
        /// </summary>
        public FentevoOperationSetData(ControllerSetDataOptions options)
            : base()
        {
            // The whole options object is kept so Do can pass it to SetData unchanged; it also
            // supplies the Settings that SetKeyTypes uses later.
            Options = options;
            SystemId = options.SystemId;
            // Overrides the field default of true with the caller's choice; SendKeypads is not set
            // here, so the keypad step is skipped.
            Reset = options.Reset;
            Users = options.Users;
            OfflineCommands = options.OfflineCommands;
            Intervals = options.Intervals;
            AutomaticFunctions = options.AutomaticFunctions;
            Holidays = options.Holidays;
            Macros = options.Macros;
            EventMacros = options.EventMacros;
            Texts = options.Texts;
        }

        /// <summary>
        /// When non-null, Do sends it to SetData as is; when null, Do builds options from the
        /// fields and SetKeyTypes receives null settings.
        /// </summary>
        public ControllerSetDataOptions Options;
            
        /// <summary>
        /// Leaves Options null, so Do builds the SetData options itself and Reset keeps its default
        /// of true; the color and stream arguments are used only when sendKeypads is true.
        /// </summary>
        public FentevoOperationSetData(
            Int32                                               systemId,
            List<PelmeRiaUser>                            users,
            List<PelmeRiaOfflineCommand>                  offlineCommands,
            Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> intervals,
            List<PelmeRiaAutomaticFunction>               automaticFunctions,
            List<PelmeRiaHoliday>                         holidays,
            List<PelmeRiaMacro>                           macros,
            List<PelmeRiaEventMacro>                      eventMacros,
            List<String>                                        texts,
            Boolean                                             sendKeypads = false,
            ScreenResoluton                                     keypadResolution = ScreenResoluton.Full,
            List<PelmeRiaScrKeypadButton>                 keypadButtons = null,
            List<byte[]>                                        imageFiles = null,
            List<byte[]>                                        soundFiles = null,
            List<string>                                        streamIPAddresses = null,
            Int32                                               streamPortNumber = 0,
            Int32                                               highlightColor = 8421472,
            Int32                                               statusColor = 65280,
            Int32                                               passiveColor = 10526880,
            Boolean                                             transparent = false)
            : base()
        {
            this.SystemId = systemId;
            this.Users = users;
            this.OfflineCommands = offlineCommands;
            this.Intervals = intervals;
            this.AutomaticFunctions = automaticFunctions;
            this.Holidays = holidays;
            this.Macros = macros;
            this.EventMacros = eventMacros;
            this.Texts = texts;
            this.SendKeypads = sendKeypads;
            this.KeypadResolution = keypadResolution;
            this.KeypadButtons = keypadButtons;
            this.ImageFiles = imageFiles;
            this.SoundFiles = soundFiles;
            this.StreamIPAddresses = streamIPAddresses;
            this.StreamPortNumber = streamPortNumber;
            this.HighlightColor = highlightColor;
            this.StatusColor = statusColor;
            this.PassiveColor = passiveColor;
            this.Transparent = transparent;
        }
        public Int32                                            SystemId;
        /// <summary>
        /// Passed both into the SetData options that Do builds and to the final Commit.
        /// </summary>
        public bool                                             Reset = true;
        public List<PelmeRiaUser>                         Users;
        public List<PelmeRiaOfflineCommand>               OfflineCommands;
        public Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> Intervals;
        public List<PelmeRiaAutomaticFunction>            AutomaticFunctions;
        public List<PelmeRiaHoliday>                      Holidays;
        public List<PelmeRiaMacro>                        Macros;
        public List<PelmeRiaEventMacro>                   EventMacros;
        public List<String>                                     Texts;
        /// <summary>
        /// Controls two things in Do: creating the child progress and calling SetScrKeypad.
        /// </summary>
        public Boolean                                          SendKeypads;
        public ScreenResoluton                                  KeypadResolution;
        public List<PelmeRiaScrKeypadButton>              KeypadButtons;
        public List<byte[]>                                     ImageFiles;
        public List<byte[]>                                     SoundFiles;
        public List<String>                                     StreamIPAddresses;
        public Int32                                            StreamPortNumber;
        public Int32                                            HighlightColor;
        public Int32                                            StatusColor;
        public Int32                                            PassiveColor;
        public Boolean                                          Transparent;

        public override object Do(IFentevoController controller)
        {
            // The child progress is attached only when keypads will be sent, so SetScrKeypad
            // always receives a non-null progress.
            TaskProgress   screensKeypadProgress = null;
            if (SendKeypads)
                screensKeypadProgress = this.Progress.AttachChildProgress(10);
            this.Progress.Report(0, "mm_users");
            // Options built here carry DateTime.Now at the time of the call and leave out
            // Holidays, Macros, EventMacros and Texts, which reach the controller through the
            // separate calls below.
            controller.SetData(Options ?? new ControllerSetDataOptions { Now = DateTime.Now, SystemId = SystemId, Users = Users, Intervals = Intervals, AutomaticFunctions = AutomaticFunctions, OfflineCommands = OfflineCommands, Reset = Reset });

            // Progress climbs in fixed steps (0, 50, 55, 60, 65, 70, 75, 85, 90); without keypads
            // the 80 step is skipped, so it jumps from 75 to 85.
            this.Progress.Report(50, "SetHolidays");
            controller.SetHolidays(Holidays);

            this.Progress.Report(55, "ClearMasters");
            controller.ClearMasters();

            // Reports 60 percent with no text label.
            this.Progress.Report(60, null);
            // Receives SystemId directly rather than through the options object.
            controller.SetOfflineCommands(SystemId, OfflineCommands);

            this.Progress.Report(65, "mm_macros");
            controller.SetMacros(Macros);

            this.Progress.Report(70, "csm_events_macros");
            controller.SetEventMacros(EventMacros);
            this.Progress.Report(75, "csm_writte_text_on_controller");
            controller.WriteTexts(Texts);
            if (SendKeypads)
            {
                this.Progress.Report(80, "mm_screen_keypads");
                // Builds the keypad entirely from this operation's fields; null button, image or
                // sound lists are passed through as they are.
                controller.SetScrKeypad(new PelmeRiaScrKeypad { Resolution = KeypadResolution, Buttons = KeypadButtons, ImageFiles = ImageFiles, SoundFiles = SoundFiles, StreamIPAddresses = StreamIPAddresses, StreamPortNumber = StreamPortNumber, HighlightColor = HighlightColor, StatusColor = StatusColor, PassiveColor = PassiveColor, Transparent = Transparent }, screensKeypadProgress);

            }

            this.Progress.Report(85, "SetKeyTypes");
            // Receives null when the operation was built from separate fields, because Options is
            // null then.
            controller.SetKeyTypes(Options?.Settings);

            this.Progress.Report(90, "csm_commit");
            // Runs last, so an exception in any earlier step ends Do before Commit is called, and
            // the status string is not returned.
            controller.Commit(Reset);

            return "Users sent!";
        }
    }

    /// <summary>
    /// Saves a given list of finger templates after checking that the controller's template type
    /// can hold that many.
    /// </summary>
    public class FentevoOperationSaveFingerTemplates : FentevoFingerOperations
    {
        /// <summary>
        /// The reference cannot be reassigned, but the list contents can still change before Do
        /// reads them.
        /// </summary>
        public readonly List<PelmeRiaFingerTemplate> Templates;

        public FentevoOperationSaveFingerTemplates(Int32 controllerId, List<PelmeRiaFingerTemplate> templates) : base(controllerId)
        {
            Templates = templates;
        }

        public override object Do(IFentevoController controller)
        {
            // Templates must not be null. With a limit of 100, for example, 100 templates pass and
            // 101 throw FentevoExceptionBadData before anything is sent to the controller.
            var templateType = controller.GetFingerTemplateType();
            if (FentevoDevices.GetMaxFingerTemplates(templateType) < Templates.Count)
                throw new FentevoExceptionBadData("Too many finger templates (" + Templates.Count + ") for " + templateType.ToString() + " on controller " + controller.Id + "!");

            controller.SaveFingerTemplates(Templates, Progress);

            // Progress is marked complete only after SaveFingerTemplates returns; if it throws,
            // Progress is left where the save stopped.
            this.Progress.Complete(null);
            return "Save finger templates";
        }
    }
}
