/*
 * Groups a timestamp, a system id, two flags, the settings map and collections of users,
 * intervals, automatic functions, holidays, templates, commands, reservations, macros, routines
 * and texts as plain settable properties, plus a keypad and text limits. Nothing is initialised
 * here, so unset collections are null and the ints are zero.
 */
using System;
using System.Collections.Generic;

using Fentevo.FentevoLib.Definitions;

namespace PelmeRia.Definitions
{
    public class ControllerSetDataOptions
    {
        public DateTime Now { get; set; }

        public Int32 SystemId { get; set; }

        public Boolean Reset { get; set; }

        public Boolean Silent { get; set; }

        public FentevoData Settings { get; set; }

        public List<PelmeRiaUser> Users { get; set; }
        
        /// <summary>
        /// Keys are five-int tuples, which compare by value, so two keys with the same five numbers
        /// reach the same entry.
        /// </summary>
        public Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> Intervals { get; set; }

        public List<PelmeRiaAutomaticFunction> AutomaticFunctions { get; set; }

        public List<PelmeRiaHoliday> Holidays { get; set; }

        public List<PelmeRiaFingerTemplate> FingerTemplates { get; set; }

        public List<PelmeRiaOfflineCommand> OfflineCommands { get; set; }

        public List<PelmeRiaPlaceReservation> PlaceReservations { get; set; }

        public List<PelmeRiaMacro> Macros { get; set; }

        public List<PelmeRiaEventMacro> EventMacros { get; set; }

        public List<PelmeRiaMacro2> SmartMacros2 { get; set; }

        public List<PelmeRiaSmartRoutines> SmartRoutines { get; set; }

        public List<string> Texts { get; set; }

        public PelmeRiaScrKeypad Keypad  { get; set; }

        public int MaxTexts { get; set; }

        public int MaxTextButtons { get; set; }

        public string DefualtButtonText { get; set; }        
    }
}
