/*
 * Builds a fixed catalogue of controller hardware rows and commercial-name descriptors once, in
 * the static constructor, and then answers lookups against it. The constructor fills the hardware
 * list and indexes each commercial descriptor by its byte key. It then appends one clone of a
 * hardware row for every commercial descriptor that shares that row's controller model, and
 * derives the capability sets from the combined list. Lookups by type, model, name, key bytes or
 * device ident scan that list or dictionary and fall back to defaultDevice or null. The remaining
 * helpers choose keypad image and sound names by firmware number, check bus addresses per
 * controller kind and classify reader types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib.Definitions;

namespace PelmeRia
{
    /// <summary>
    /// All state lives in static readonly fields that only the static constructor assigns, so the
    /// catalogue is fixed for the life of the process. The one exception is what the descriptor Set
    /// calls in GetDescriptorByCommercialNameData change inside objects already stored.
    /// </summary>
    public static class FentevoDevices
    {
        public const int MaxReaders = 16;
        public const int MaxInputs = 16;
        public const int MaxOutputs = 16;
        /// <summary>
        /// Returned by GetMaxFingerTemplates for the one template type that does not get 989, so
        /// changing this constant changes that result directly.
        /// </summary>
        public const int MaxFingerTemplates = 9499;

        /// <summary>
        /// Each set holds every ControllerType for which at least one row passes that set's test,
        /// clones included. The static constructor fills them as its last step. IsAVController,
        /// IsScreenController and IsFingerController read the last three.
        /// </summary>
        public static readonly HashSet<ControllerType> V7to9Controllers;
        public static readonly HashSet<ControllerType> V9NetControllers;
        /// <summary>
        /// AVControllers and ScreenControllers come from each row's own IsAVController and
        /// IsScreenController properties. The static methods of the same names only test membership
        /// in these sets.
        /// </summary>
        public static readonly HashSet<ControllerType> AVControllers;
        public static readonly HashSet<ControllerType> ScreenControllers;
        public static readonly HashSet<ControllerType> FingerControllers;

        /// <summary>
        /// Fallback row of type UndefinedController. GetByControllerType and GetByControllerModel
        /// return it when nothing matches, and the one-argument model lookup passes it as the
        /// expected device. It is also stored in fentevoDevices, so it takes part in ordinary
        /// matching as well.
        /// </summary>
        private static readonly DeviceDescriptor defaultDevice;
        /// <summary>
        /// Row of type SearchController stored second in the list. It is reachable only through the
        /// generic lookups; for example GetByControllerType(ControllerType.SearchController) finds
        /// it as the first row of that type.
        /// </summary>
        private static readonly DeviceDescriptor searchDevice;
        /// <summary>
        /// Hand-written hardware rows in declaration order, followed by the commercial clones
        /// appended at the end of the static constructor. Every first-match lookup below walks it
        /// from the start, so row order decides which of several matching rows wins.
        /// </summary>
        private static readonly List<DeviceDescriptor> fentevoDevices;

        /// <summary>
        /// Keys are the descriptors' CommercialNameKey arrays. Arrays compare by reference by
        /// default, so the comparer passed at construction is what lets a freshly built key array
        /// in GetDescriptorByCommercialNameData reach a stored entry.
        /// </summary>
        private static readonly Dictionary<byte[], CommercialNameDescriptor> fentevoCommercialNames;
        /// <summary>
        /// Builds a new List from the dictionary values on every access. Callers may add to or
        /// remove from that list without touching the dictionary, but the descriptor objects in it
        /// are the stored ones. The clone loop in the static constructor reads this property once
        /// for each hardware row.
        /// </summary>
        public static List<CommercialNameDescriptor> CommercialNameDescriptors => fentevoCommercialNames.Values.ToList();

        /// <summary>
        /// Runs once, before the class is first used, and the order of its steps matters. Hardware
        /// rows come first, then the keyed dictionary, then clones built from both, and the
        /// capability sets come last because they must also see the clones.
        /// </summary>
        static FentevoDevices()
        {
            fentevoDevices = new List<DeviceDescriptor>();
            fentevoCommercialNames = new Dictionary<byte[], CommercialNameDescriptor>(new SequenceEqualComparer<byte>());

            // Shared values passed by many rows: None for sounds and 0 for the three byte slots
            // that follow the reader type. A row that passes them, such as every Spider row, gets
            // exactly those values; rows that need real counts pass literals in the same slots
            // instead.
            const ControllerSounds allSounds = ControllerSounds.None;
            const byte allReaders = 0;
            const byte allInputs = 0;
            const byte allOutputs = 0;

            // The two special rows are built before anything else because the lookups return
            // defaultDevice when nothing matches. Both use the wiegand reader type and no screen.
            defaultDevice = new DeviceDescriptor(ControllerType.UndefinedController, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.wiegand, allReaders, allInputs, allOutputs);
            searchDevice = new DeviceDescriptor(ControllerType.SearchController, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.wiegand, allReaders, allInputs, allOutputs);

            // Storing the special rows at the head of the list means a type lookup for
            // UndefinedController or SearchController returns these exact objects, since no later
            // row uses those types.
            fentevoDevices.Add(defaultDevice);
            fentevoDevices.Add(searchDevice);
            // The three byte arguments after the reader type occupy the slots that allReaders,
            // allInputs and allOutputs fill in other rows; for example the Populus4 row passes 4,
            // 8 and 4. When a type has several rows, GetByControllerType returns the earliest one,
            // so inserting a row above an existing row of the same type changes that result.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Focus, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.R1D, 2, 4, 2, fpName: "FOC1"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Focus7, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.R1D, 2, 4, 2, fpName: "FOC7", fpName2 : "FOC7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Focus_Kit, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.R1D, 2, 4, 2, fpName: "REXF"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Focus_Lunch, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.R1D, 1, 8, 4));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.IO_Module, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Mobilis, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Populus1, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.R1D, 1, 2, 1, fpName: "POP7", fpName2: "POP7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Populus2, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.R1D, 2, 4, 2, fpName: "POP7", fpName2: "POP7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Populus4, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.R1D, 4, 8, 4, fpName: "POP7", fpName2: "POP7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.KeyManager, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4, fpName: "POP7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusNec, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.wiegand, 4, 8, 4, fpName: "POP1"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Regis, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.R1D, 3, 4, 2, fpName: "POP1"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Regis_Lunch, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.R1D, 1, 8, 4));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Regis_NT, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.R1D, 3, 4, 2, fpName: "REG7", fpName2: "CDK7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Regis_NT_Lunch, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.R1D, 1, 8, 4));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Rex, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 1, 2, 1, fpName: "REX7", fpName2: "REX7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Simplex, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, fpName: "CDXN"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.StandaloneReader, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4));
            // The two Ares rows differ only in their fpName and fpName2 strings.
            // GetByControllerType(ControllerType.Ares) returns the first one, the "2H5" row.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Ares, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 10, 3, 2, true, true, fpName: "2H5", fpName2: "2Y5"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Ares, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 10, 3, 2, true, true, fpName: "2H6", fpName2: "2Y6"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.DXUSB, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, fpName: "2U3", fpName2: "2U3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.DXUSB, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, fpName: "2U4", fpName2: "2U4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.DXUSB, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, fpName: "9U0", fpName2: "9U0"));
            // Gumbi rows are among those that pass ControllerSounds.Default instead of allSounds.
            // GetDefaultKeypadSounds produces sound names only for Default, so any row that keeps
            // allSounds gets an empty sound list.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.GumbiG, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R320x240, ReaderType.Direct, 2, 2, 2, true, fpName: "3G4", fpName2: "3G4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.GumbiN, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R480x320, ReaderType.Direct, 2, 2, 2, true, fpName: "3N4", fpName2: "3Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.KeyManagerV9, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 10, allInputs, 10, true, fpName: "5M3", fpName2: "5X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.KeyManagerV9, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 10, allInputs, 10, true, fpName: "5M4", fpName2: "5Y4"));
            // KeyManagerV9PLC passes 30 in the first count slot and the shared zero placeholders
            // for the other two. It is one of the few rows with the wiegand reader type alongside
            // network flags.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.KeyManagerV9PLC, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.wiegand, 30, allInputs, allOutputs, true, true, fpName: "5P4", fpName2: "1Y4"));
            // ReaderType.Lockart is not listed in GetReaderType, so a Lockart row's reader type
            // maps to code 0 there.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Lockart, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Lockart, 1, allInputs, allOutputs, true));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusA, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, true, fpName: "1A3", fpName2: "1X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusA, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, true, fpName: "1A4", fpName2: "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusF, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.None, ReaderType.Finger, 1, 2, 2, true, true, fpName: "7E4", fpName2: "7Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusH, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 10, 10, 5, true, true, fpName: "1H4", fpName2: "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusK, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, fpName: "1K4", fpName2: "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusO, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, fpName: "1O4", fpName2: "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusX, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, fpName: "1X4", fpName2: "1Y4"));
            // Three PopulusV9 rows: the first two pass 10, 10 and 5 for the counts and the third
            // passes 8, 8 and 4. GetByControllerType(ControllerType.PopulusV9) returns the first,
            // the "1P6" row, so its counts are what type-only callers see.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 10, 10, 5, true, true, fpName: "1P6", fpName2: "1Y6"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 10, 10, 5, true, true, fpName: "1P4", fpName2: "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 8, 8, 4, true, true, fpName: "1P3", fpName2: "1X3"));
            // PopulusV9Relay rows use ReaderType.Relay, which GetReaderType does not list and
            // therefore maps to 0. Both rows pass 16 in the first and third count slots.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9Relay, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Relay, 16, allInputs, 16, true, true, fpName: "1E3", fpName2: "1X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9Relay, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Relay, 16, allInputs, 16, true, true, fpName: "1E4", fpName2: "1Y4"));
            // PopulusV9Slimline and Trigger rows use ReaderType.Protocol, which IsExternalReader
            // and IsProtocolReader accept and GetReaderType maps to 9.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9Slimline, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Protocol, 10, 10, 5, true, true, fpName: "1C4", fpName2: "1Y4"));
            // PowerH20 and the SpiderV9 rows are the only rows here built with
            // ControllerKind.Spider. GetDefaultAddress gives that kind 0xFE, and CheckAddress
            // limits it to 0xFA to 0xFE.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PowerH20, ControllerKind.Spider, allSounds, ScreenResoluton.None, ReaderType.Direct, allReaders, allInputs, allOutputs, true, fpName: "4H0", fpName2: "4P0"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.ProtocolReader, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 1, allInputs, allOutputs, true, fpName: "9Y0", fpName2: "9Y0"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.ProtocolReader, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 1, allInputs, allOutputs, true, fpName: "9Y1", fpName2: "9Y1"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.ProtocolReader, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 1, allInputs, allOutputs, true, fpName: "9Y2", fpName2: "9Y2"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisF, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R400x240, ReaderType.Finger, 1, 2, 2, true, true, fpName: "7F4", fpName2: "7Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisH, ControllerKind.Terminal, allSounds, ScreenResoluton.R480x272, ReaderType.Direct, 1, 2, 2, true, true, fpName: "3H3", fpName2: "3X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisH, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R480x272, ReaderType.Direct, 1, 2, 2, true, true, fpName: "3H4", fpName2: "3Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisM, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R800x480, ReaderType.Direct, 2, 4, 2, true, true, fpName: "3M3", fpName2: "3X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisR, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 1, 2, 2, true, fpName: "3R3", fpName2: "3R3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisR, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 1, 2, 2, true, fpName: "3R4", fpName2: "3R4"));
            // RegisT rows carry two resolutions: R800x480 on the first and R1024x600 on the other
            // three. The keypad image helpers switch on screenResoluton, so the RegisT row a
            // caller holds decides which image list it gets. The last RegisT row is the only one
            // with ReaderType.Direct_Hid, which GetReaderType maps to 18.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisT, ControllerKind.Terminal, allSounds, ScreenResoluton.R800x480, ReaderType.Direct, 2, 4, 2, true, true, fpName: "3T3", fpName2: "3X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisT, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R1024x600, ReaderType.Direct, 2, 4, 2, true, true, fpName: "3T4", fpName2: "3Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisT, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R1024x600, ReaderType.Direct, 2, 4, 2, true, true, fpName: "3T6", fpName2: "3Y6"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisT, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R1024x600, ReaderType.Direct_Hid, 2, 4, 2, true, true, fpName: "3T6+", fpName2: "3Y6"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisS, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R400x240, ReaderType.Direct, 1, 2, 2, true, true, fpName: "7S4", fpName2: "7Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisZ, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R400x240, ReaderType.Direct, 1, 2, 2, true, true, fpName: "7Z4", fpName2: "7Z4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexF, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Finger, 1, 2, 2, true, fpName: "2F3", fpName2: "2X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexF, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Finger, 1, 2, 2, true, fpName: "2F4", fpName2: "2Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 2, 2, 2, true, fpName: "2A4", fpName2: "2Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 2, 2, 2, true, fpName: "2K4", fpName2: "2Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 2, 2, 2, true, true, fpName: "2M4", fpName2: "2Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 2, 2, 2, true, true, fpName: "2N5", fpName2: "2Y5"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 2, 2, 2, true, fpName: "2O4", fpName2: "2Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 2, 2, 2, true, fpName: "2R3", fpName2: "2R3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 2, 2, 2, true, fpName: "2X3", fpName2: "2X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 2, 2, 2, true, true, fpName: "2Y4", fpName2: "2Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Direct, 2, 2, 2, true, true, fpName: "2Y5", fpName2: "2Y5"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Sensor, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, fpName: "7X3", fpName2: "7X3"));
            // SmartHouse rows pass 0 in the first count slot. This main row is the only row in the
            // list that sets the v10Kind named argument.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SmartHouseMain, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 0, 8, 10, true, v10Kind:true, fpName: "M1", fpName2: "M1"));
            // There are two SmartHouseExtender rows. GetByControllerType returns the first, whose
            // second and third count slots hold 10 and 12.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SmartHouseExtender, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 0, 10, 12, true, fpName: "A1", fpName2: "M1"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SmartHouseExtender, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 0, 12, 5, true, fpName: "D1", fpName2: "M1"));
            // SpiderV9 has eight rows, all with zero placeholders for the counts. The first,
            // "4H4", is the one type-only lookups return, and the "4P0" row is the only one among
            // them passing a single trailing true.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, allSounds, ScreenResoluton.None, ReaderType.Direct, allReaders, allInputs, allOutputs, true, true, fpName: "4H4", fpName2: "4Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, allSounds, ScreenResoluton.None, ReaderType.Direct, allReaders, allInputs, allOutputs, true, true, fpName: "4H5", fpName2: "4Y5"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, allSounds, ScreenResoluton.None, ReaderType.Direct, allReaders, allInputs, allOutputs, true, true, fpName: "4N4", fpName2: "4Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, allSounds, ScreenResoluton.None, ReaderType.Direct, allReaders, allInputs, allOutputs, true, true, fpName: "4N5", fpName2: "4Y5"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, allSounds, ScreenResoluton.None, ReaderType.Direct, allReaders, allInputs, allOutputs, true, true, fpName: "4N6", fpName2: "4Y6"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, allSounds, ScreenResoluton.None, ReaderType.Direct, allReaders, allInputs, allOutputs, true, fpName: "4P0", fpName2: "4P0"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, allSounds, ScreenResoluton.None, ReaderType.Direct, allReaders, allInputs, allOutputs, true, true, fpName: "4P4", fpName2: "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, allSounds, ScreenResoluton.None, ReaderType.Direct, allReaders, allInputs, allOutputs, true, true, fpName: "4X3", fpName2: "4X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Trigger, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Protocol, 4, 4, 2, true, true, fpName: "1C3", fpName2: "1X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.ThirdPartyVirtual, ControllerKind.Terminal, allSounds, ScreenResoluton.None, ReaderType.Direct, 1, 1, 1));
            // This is the only Finger_Zk row. Together with the Finger rows it makes up
            // FingerControllers, because IsInternalFingerReader accepts both reader types.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.ZK_TF1700_BW, ControllerKind.Terminal, allSounds, ScreenResoluton.FixedLCD, ReaderType.Finger_Zk, 1, 1, 1, fpName: "ZEM760", fpName2: "ZEM760"));

            // Each descriptor pairs a commercial identity with a ControllerType, a controller
            // model string and a Version. The model string is what the clone loop compares with
            // each hardware row's controllerModel, so a descriptor whose model matches no row is
            // indexed but gets no DeviceDescriptor clone. Calls chained on some rows, such as
            // SetMaxReaders and AllowOnMobileApps, run before their result is put into the list.
            // The SmartHouse rows use the Cn2DeviceIdent constructor instead of CnCommercialName.
            List<CommercialNameDescriptor> fentevoCommercialNameDescriptors = new List<CommercialNameDescriptor>
            {
                #region READER
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.A,
                "", "READER O-3-A (2019)", ControllerType.ProtocolReader, "9Y1", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.A,
                "", "READER O-3-A (2019)", ControllerType.ProtocolReader, "9Y1", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.A,
                "", "READER K-3-A (2019)", ControllerType.ProtocolReader, "9Y1", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.A,
                "", "READER K-3-A (2019)", ControllerType.ProtocolReader, "9Y1", new Version(10, 2, 2, 12060)),

                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.A,
                "A", "READER O-3-A", ControllerType.ProtocolReader, "9Y2", new Version(10, 2101, 4, 14909)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.A,
                "A", "READER O-3-A", ControllerType.ProtocolReader, "9Y2", new Version(10, 2101, 4, 14909)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.A,
                "A", "READER K-3-A", ControllerType.ProtocolReader, "9Y2", new Version(10, 2101, 4, 14909)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.A,
                "A", "READER K-3-A", ControllerType.ProtocolReader, "9Y2", new Version(10, 2101, 4, 14909)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.X, 0, CnCommercialFamilies.A,
                "A", "READER X-3-A", ControllerType.ProtocolReader, "9Y2", new Version(10, 2101, 4, 14909)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.X, 0, CnCommercialFamilies.A,
                "A", "READER X-3-A", ControllerType.ProtocolReader, "9Y2", new Version(10, 2101, 4, 14909)),

                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.O, 0, CnCommercialFamilies.B,
                "", "READER O-1-B", ControllerType.ProtocolReader, "9Y0", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.B,
                "", "READER O-3-B", ControllerType.ProtocolReader, "9Y0", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.K, 0, CnCommercialFamilies.B,
                "", "READER K-1-B", ControllerType.ProtocolReader, "9Y0", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.B,
                "", "READER K-3-B", ControllerType.ProtocolReader, "9Y0", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.A, 0, CnCommercialFamilies.B,
                "", "READER A-1-B", ControllerType.ProtocolReader, "9Y0", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.A, 0, CnCommercialFamilies.B,
                "", "READER A-3-B", ControllerType.ProtocolReader, "9Y0", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.O, 0, CnCommercialFamilies.S,
                "", "READER O-1-S", ControllerType.ProtocolReader, "9Y0", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.S,
                "", "READER O-3-S", ControllerType.ProtocolReader, "9Y0", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.K, 0, CnCommercialFamilies.S,
                "", "READER K-1-S", ControllerType.ProtocolReader, "9Y0", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.S,
                "", "READER K-3-S", ControllerType.ProtocolReader, "9Y0", new Version(10, 4, 17, 14142)),

                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.H,
                "", "READER O-3-H (2019)", ControllerType.ProtocolReader, "9Y1", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.H,
                "", "READER O-3-H (2019)", ControllerType.ProtocolReader, "9Y1", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.H,
                "", "READER K-3-H-4xxx (2019)", ControllerType.ProtocolReader, "9Y1", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.H,
                "", "READER K-3-H-4Bxx (2019)", ControllerType.ProtocolReader, "9Y1", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.H,
                "A", "READER O-3-H", ControllerType.ProtocolReader, "9Y2", new Version(10, 2101, 4, 14909)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.H,
                "A", "READER O-3-H", ControllerType.ProtocolReader, "9Y2", new Version(10, 2101, 4, 14909)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.H,
                "A", "READER K-3-H-4xxx", ControllerType.ProtocolReader, "9Y2", new Version(10, 2101, 4, 14909)),
                new CommercialNameDescriptor(CnCommercialName.RDR, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.H,
                "A", "READER K-3-H-4Bxx", ControllerType.ProtocolReader, "9Y2", new Version(10, 2101, 4, 14909)),
                #endregion

                #region POPULUS
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.A,
                "", "POPULUS K-3-A", ControllerType.PopulusK, "1K4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.K, 2, CnCommercialFamilies.A,
                "", "POPULUS K-1-A", ControllerType.PopulusK, "1K4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.A,
                "", "POPULUS O-3-A", ControllerType.PopulusX, "1O4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.O, 2, CnCommercialFamilies.A,
                "", "POPULUS O-1-A", ControllerType.PopulusX, "1O4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.A,
                "", "POPULUS X-3-A", ControllerType.PopulusX, "1X4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.X, 2, CnCommercialFamilies.A,
                "", "POPULUS X-1-A", ControllerType.PopulusX, "1X4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.A, 2, CnCommercialFamilies.B,
                "", "POPULUS A-3-B", ControllerType.PopulusA, "1A4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.A, 2, CnCommercialFamilies.B,
                "", "POPULUS A-1-B", ControllerType.PopulusA, "1A4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.P, 3, CnCommercialFamilies.B,
                "", "POPULUS P-2-B", ControllerType.PopulusV9, "1P4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.P, 5, CnCommercialFamilies.B,
                "", "POPULUS P-4-B", ControllerType.PopulusV9, "1P4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.P, 3, CnCommercialFamilies.S,
                "", "POPULUS P-2-S", ControllerType.PopulusV9Slimline, "1C4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.P, 5, CnCommercialFamilies.S,
                "", "POPULUS P-4-S", ControllerType.PopulusV9Slimline, "1C4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.P, 16, CnCommercialFamilies.B,
                "", "POPULUS P-16-B", ControllerType.PopulusV9Relay, "1E4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.E, 2, CnCommercialFamilies.B,
                "", "POPULUS F-3-B", ControllerType.PopulusF, "7E4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.E, 2, CnCommercialFamilies.B,
                "", "POPULUS F-1-B", ControllerType.PopulusF, "7E4", new Version(10, 2, 2, 12060)),

                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.H, 3, CnCommercialFamilies.A,
                "", "POPULUS H-2", ControllerType.PopulusH, "1H4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.H, 5, CnCommercialFamilies.A,
                "", "POPULUS H-4", ControllerType.PopulusH, "1H4", new Version(10, 2, 2, 12060)),
                #endregion

                #region REX
                // REX (ver. 2019)
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.A,
                "", "REX O-3-A (2019)", ControllerType.RexV9, "2Y4", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.A,
                "", "REX K-3-A (2019)", ControllerType.RexV9, "2Y4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.A,
                "", "REX X-3-A (2019)", ControllerType.RexV9, "2Y4", new Version(10, 2, 2, 12060)).SetMaxReaders(2),
                // REX (ver. 2101)
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBTWiFi, CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.A,
                "A", "REX O-3-A", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).AllowOnMobileApps(),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBTWiFi, CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.A,
                "A", "REX K-3-A", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).AllowOnMobileApps(),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBTWiFi, CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.A,
                "A", "REX X-3-A", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).SetMaxReaders(2).AllowOnMobileApps(),
                // REX (ver. 2101 Old)
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBT, CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.A,
                "A", "REX O-3-A", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).AllowOnMobileApps(),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBT, CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.A,
                "A", "REX K-3-A", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).AllowOnMobileApps(),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBT, CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.A,
                "A", "REX X-3-A", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).SetMaxReaders(2).AllowOnMobileApps(),
                // ARES (ver. 2101)
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.H, 2, CnCommercialFamilies.A,
                "A", "ARES H-2-A", ControllerType.Ares, "2H5", new Version(10, 2110, 4, 16009)).AllowOnMobileApps(),
                // REX (ver. B)
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.B,
                "", "REX K-3-B", ControllerType.RexV9, "2Y4", new Version(10, 0, 18, 11661)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.K, 2, CnCommercialFamilies.B,
                "", "REX K-1-B", ControllerType.RexV9, "2Y4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.B,
                "", "REX O-3-B", ControllerType.RexV9, "2Y4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.O, 2, CnCommercialFamilies.B,
                "", "REX O-1-B", ControllerType.RexV9, "2Y4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.A, 2, CnCommercialFamilies.B,
                "", "REX A-3-B", ControllerType.RexV9, "2X3", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.A, 2, CnCommercialFamilies.B,
                "", "REX A-1-B", ControllerType.RexV9, "2X3", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.F, 2, CnCommercialFamilies.B,
                "", "REX F-3-B", ControllerType.RexF, "2F4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.F, 2, CnCommercialFamilies.B,
                "", "REX F-1-B", ControllerType.RexF, "2F4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Remo, CnCaseType.A, 2, CnCommercialFamilies.B,
                "", "REX A-4-B", ControllerType.RexV9, "2Y4", new Version(10, 4, 17, 14142)),
                // REX (ver. C)
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.C,
                "", "REX O-3-C", ControllerType.RexV9, "2Y4", new Version(10, 0, 18, 11661)).AllowOnMobileApps(),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.O, 2, CnCommercialFamilies.C,
                "", "REX O-1-C", ControllerType.RexV9, "2Y4", new Version(10, 0, 18, 11661)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.C,
                "", "REX K-3-C", ControllerType.RexV9, "2Y4", new Version(10, 0, 18, 11661)).AllowOnMobileApps(),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.K, 2, CnCommercialFamilies.C,
                "", "REX K-1-C", ControllerType.RexV9, "2Y4", new Version(10, 0, 18, 11661)),
                // REX (ver. 2019) H
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBTWiFi, CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.H,
                "", "REX O-3-H (2019)", ControllerType.RexV9, "2Y4", new Version(10, 4, 17, 14142)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBTWiFi, CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.H,
                "", "REX K-3-H-4BNW (2019)", ControllerType.RexV9, "2Y4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBT, CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.H,
                "", "REX K-3-H-4BNx (2019)", ControllerType.RexV9, "2Y4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.H,
                "", "REX X-3-H-4xNx (2019)", ControllerType.RexV9, "2Y4", new Version(10, 2, 2, 12060)).SetMaxReaders(2),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETWIFI, CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.H,
                "", "REX X-3-H-4xNW (2019)", ControllerType.RexV9, "2Y4", new Version(10, 2, 2, 12060)).SetMaxReaders(2),
                // REX (ver. 2101) H
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBTWiFi, CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.H,
                "A", "REX O-3-H", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).AllowOnMobileApps(),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBTWiFi, CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.H,
                "A", "REX K-3-H-4BNW", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).AllowOnMobileApps(),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETBT, CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.H,
                "A", "REX K-3-H-4BNx", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).AllowOnMobileApps(),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.H,
                "A", "REX X-3-H-4xNx", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).SetMaxReaders(2).AllowOnMobileApps(),
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NETWIFI, CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.H,
                "A", "REX X-3-H-4xNW", ControllerType.RexV9, "2Y5", new Version(10, 2101, 4, 14909)).SetMaxReaders(2).AllowOnMobileApps(),
                // ARES (ver. 2101) H
                new CommercialNameDescriptor(CnCommercialName.REX, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.H, 2, CnCommercialFamilies.H,
                "A", "ARES H-2-H", ControllerType.Ares, "2H5", new Version(10, 2110, 4, 16009)).AllowOnMobileApps(),
                #endregion

                #region REGIS
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Mifare, CnCaseType.R, 2, CnCommercialFamilies.B,
                "", "REGIS R-3-B", ControllerType.RegisR, "3R4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Old, CnCaseType.R, 2, CnCommercialFamilies.B,
                "", "REGIS R-1-B", ControllerType.RegisR, "3R4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.H, 2, CnCommercialFamilies.B,
                "", "REGIS H-3-B", ControllerType.RegisH, "3H4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.H, 2, CnCommercialFamilies.B,
                "", "REGIS H-1-B", ControllerType.RegisH, "3H4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.S, 2, CnCommercialFamilies.B,
                "", "REGIS S-3-B", ControllerType.RegisS, "7S4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.S, 2, CnCommercialFamilies.B,
                "", "REGIS S-1-B", ControllerType.RegisS, "7S4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.F, 2, CnCommercialFamilies.B,
                "", "REGIS F-3-B", ControllerType.RegisF, "7F4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.F, 2, CnCommercialFamilies.B,
                "", "REGIS F-1-B", ControllerType.RegisF, "7F4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.T, 2, CnCommercialFamilies.B,
                "", "REGIS T-3-B", ControllerType.RegisT, "3T4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.T, 2, CnCommercialFamilies.B,
                "", "REGIS T-1-B", ControllerType.RegisT, "3T4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.STM32H7, CnCommunicationType.RS485NETBTWiFi, CnCardTypes.Mifare, CnCaseType.T, 2, CnCommercialFamilies.B,
                "", "REGIS T-3-B-WBT", ControllerType.RegisT, "3T6", new Version(10, 2306, 7, 18843)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.STM32H7, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.T, 2, CnCommercialFamilies.B,
                "", "REGIS T-3-B", ControllerType.RegisT, "3T6", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.STM32H7, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.T, 2, CnCommercialFamilies.B,
                "", "REGIS T-1-B", ControllerType.RegisT, "3T6", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.STM32H7, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.T, 2, CnCommercialFamilies.B,
                "", "REGIS T-2-B", ControllerType.RegisT, "3T6+", new Version(10, 2507, 1, 25791)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.WiFiUSB, CnCardTypes.Mifare, CnCaseType.Z, 0, CnCommercialFamilies.B,
                "", "REGIS Z-3-B", ControllerType.RegisZ, "7Z4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.WiFiUSB, CnCardTypes.Old, CnCaseType.Z, 0, CnCommercialFamilies.B,
                "", "REGIS Z-1-B", ControllerType.RegisZ, "7Z4", new Version(10, 2, 2, 12060)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.H, 2, CnCommercialFamilies.O,
                "", "REGIS H-3-B", ControllerType.RegisH, "3H3", new Version(10, 2101, 0, 14800)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.H, 2, CnCommercialFamilies.O,
                "", "REGIS H-1-B", ControllerType.RegisH, "3H3", new Version(10, 2101, 0, 14800)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Mifare, CnCaseType.T, 2, CnCommercialFamilies.O,
                "", "REGIS T-3-B", ControllerType.RegisT, "3T3", new Version(10, 2101, 0, 14800)),
                new CommercialNameDescriptor(CnCommercialName.REG, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Old, CnCaseType.T, 2, CnCommercialFamilies.O,
                "", "REGIS T-1-B", ControllerType.RegisT, "3T3", new Version(10, 2101, 0, 14800)),
                #endregion

                #region GUMBI
                new CommercialNameDescriptor(CnCommercialName.GUM, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.G, 2, CnCommercialFamilies.A,
                "", "GUMBI G-2-A", ControllerType.GumbiG, "3G4", new Version(10, 2101, 5, 14962)),
                new CommercialNameDescriptor(CnCommercialName.GUM, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.G, 2, CnCommercialFamilies.H,
                "", "GUMBI G-3-H", ControllerType.GumbiG, "3G4", new Version(10, 2101, 5, 14962)),
                new CommercialNameDescriptor(CnCommercialName.GUM, CnProcessorType.LPC40xx, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.N, 2, CnCommercialFamilies.H,
                "", "GUMBI N-3-H", ControllerType.GumbiN, "3N4", new Version(10, 2101, 5, 14962)),
                #endregion

                #region NEO
                new CommercialNameDescriptor(CnCommercialName.NEO, CnProcessorType.LPC40xx, CnCommunicationType.RS485, CnCardTypes.Unknown, CnCaseType.K, 0, CnCommercialFamilies.B,
                "", "NEO-K", ControllerType.KeyManagerV9, "5M4", new Version(10, 4, 17, 14142)),
                #endregion

                #region POP5
                new CommercialNameDescriptor(CnCommercialName.POP, CnProcessorType.LPC40xx, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.P, 5, CnCommercialFamilies.K,
                "", "POPULUS P-PLC", ControllerType.KeyManagerV9PLC, "5P4", new Version(10, 2501, 13, 24589)),
                #endregion

                #region SMARTHOUSE
                new CommercialNameDescriptor(Cn2DeviceIdent.M1_2025, CnProcessorType.STM32H7, CnCommunicationType.RS485NET, CnCardTypes.Unknown, CnCaseType.H, 10, CnCommercialFamilies.P,
                "", "SH Master M1", ControllerType.SmartHouseMain, "M1", new Version(10, 2507, 0, 26343)),
                new CommercialNameDescriptor(Cn2DeviceIdent.A1_2025, CnProcessorType.STM32H7, CnCommunicationType.RS485, CnCardTypes.Unknown, CnCaseType.H, 12, CnCommercialFamilies.P,
                "", "SH Extender A1", ControllerType.SmartHouseExtender, "A1", new Version(10, 2507, 0, 26343)),
                new CommercialNameDescriptor(Cn2DeviceIdent.D1_2025, CnProcessorType.STM32H7, CnCommunicationType.RS485, CnCardTypes.Unknown, CnCaseType.H, 4, CnCommercialFamilies.P,
                "", "SH Extender D1", ControllerType.SmartHouseExtender, "D1", new Version(10, 2507, 0, 26343)),
                new CommercialNameDescriptor(Cn2DeviceIdent.K1_2025, CnProcessorType.STM32H7, CnCommunicationType.RS485, CnCardTypes.Unknown, CnCaseType.D, 6, CnCommercialFamilies.P,
                "", "SH Keypad 2x3 K1", ControllerType.SmartHouseExtender, "K1", new Version(10, 2507, 0, 26343)),
                new CommercialNameDescriptor(Cn2DeviceIdent.K2_2025, CnProcessorType.STM32H7, CnCommunicationType.RS485, CnCardTypes.Unknown, CnCaseType.D, 12, CnCommercialFamilies.P,
                "", "SH Keypad 3x4 K2", ControllerType.SmartHouseExtender, "", new Version(10, 2507, 0, 26343)),
                new CommercialNameDescriptor(Cn2DeviceIdent.L1_2025, CnProcessorType.STM32H7, CnCommunicationType.RS485, CnCardTypes.Unknown, CnCaseType.D, 1, CnCommercialFamilies.P,
                "", "SH Light L1", ControllerType.SmartHouseExtender, "", new Version(10, 2507, 0, 26343)),
                new CommercialNameDescriptor(Cn2DeviceIdent.V1_2025, CnProcessorType.STM32H7, CnCommunicationType.RS485, CnCardTypes.Unknown, CnCaseType.D, 6, CnCommercialFamilies.P,
                "", "SH Ventilation", ControllerType.SmartHouseExtender, "", new Version(10, 2507, 0, 26343)),
                #endregion
            };

            // Indexes every descriptor by its CommercialNameKey in list order. From here on the
            // dictionary is the only store of descriptors; CommercialNameDescriptors and the
            // lookups by name, key bytes or device ident all read from it.
            foreach (var cn in fentevoCommercialNameDescriptors)
            {
                // Prints one line per descriptor to standard output while the type initialises,
                // using the descriptor's Name and DeviceIdentificator.
                Console.WriteLine("Adding device:" + cn.Name.ToString() + ", cn2 id:" + cn.DeviceIdentificator.ToString());
                // Dictionary.Add throws ArgumentException when two descriptors give byte-equal
                // keys. Because this runs inside the static constructor, one such duplicate makes
                // the whole class fail to initialise with a TypeInitializationException, and every
                // later use of FentevoDevices fails too. Each new catalogue entry therefore needs
                // a key no other entry has.
                fentevoCommercialNames.Add(cn.CommercialNameKey, cn);
            }

            List<DeviceDescriptor> commercialDevices = new List<DeviceDescriptor>();

            // Every hardware entry gets one clone for each commercial name whose ControllerModel
            // equals the entry's controllerModel. The clones are collected in a separate list and
            // appended afterwards, because adding to fentevoDevices while enumerating it would
            // throw InvalidOperationException.
            foreach (DeviceDescriptor fentevoDevice in fentevoDevices)
            {
                // A descriptor is cloned once for every hardware row whose controllerModel equals
                // its ControllerModel. A model shared by two rows therefore yields two clones for
                // the same descriptor; GetAllForControllerType later collapses clones that share a
                // commercialName. The defaultDevice and searchDevice rows take part in this
                // matching like any other row.
                foreach (var cndList in CommercialNameDescriptors.Where(cnd => cnd.ControllerModel == fentevoDevice.controllerModel))
                {
                    var clone = fentevoDevice.Clone();
                    // Stores a reference to the descriptor object held in the dictionary, not a
                    // copy. GetByCommercialName can then find this clone through that descriptor's
                    // CommercialNameKey, and later Set calls on the descriptor are visible through
                    // the clone.
                    clone.commercialName = cndList;
                    commercialDevices.Add(clone);
                }
            }            

            // Clones go after every hand-written row. First-match lookups by type therefore reach
            // a hardware row before any clone of it, while GetByCommercialName, which needs a
            // commercialName set, finds rows such as these clones.
            fentevoDevices.AddRange(commercialDevices);

            // Each set is computed from the final list, clones included. A type joins a set when
            // any one of its rows qualifies, even if its other rows do not. RexV9, for example,
            // has rows passing one trailing true and rows passing two, yet it appears at most once
            // in each set.
            V7to9Controllers = new HashSet<ControllerType>(fentevoDevices.Where(d => d.v7Legacy).Select(d => d.controllerType));
            V9NetControllers = new HashSet<ControllerType>(fentevoDevices.Where(d => d.v9Network).Select(d => d.controllerType));
            AVControllers = new HashSet<ControllerType>(fentevoDevices.Where(d => d.IsAVController).Select(d => d.controllerType));
            ScreenControllers = new HashSet<ControllerType>(fentevoDevices.Where(d => d.IsScreenController).Select(d => d.controllerType));
            // Among the hand-written rows, this test admits PopulusF, RegisF and RexF, whose rows
            // use ReaderType.Finger, and ZK_TF1700_BW, whose row uses Finger_Zk.
            FingerControllers = new HashSet<ControllerType>(fentevoDevices.Where(d => IsInternalFingerReader(d.readerType)).Select(d => d.controllerType));
        }

        /// <summary>
        /// Linear scan over the dictionary values that compares each FullCommercialName with the
        /// argument through Equals; for strings that comparison is ordinal and case-sensitive, so a
        /// differently cased name does not match. It returns null when nothing matches, and when
        /// several descriptors share the name it returns the first one the dictionary enumerates.
        /// </summary>
        public static CommercialNameDescriptor GetDescriptorByCommercialName(string commercialName)
        {
            CommercialNameDescriptor fentevoCommercialNameDescriptor = fentevoCommercialNames.Values.FirstOrDefault(jcn => jcn.FullCommercialName.Equals(commercialName));
            return fentevoCommercialNameDescriptor;
        }

        /// <summary>
        /// Turns raw commercial-name bytes read from a device into a dictionary key and returns the
        /// stored descriptor, or null when the input is null, empty or has no match. The first 16
        /// bytes are copied, so a non-empty array shorter than 16 bytes makes Buffer.BlockCopy
        /// throw ArgumentException; bytes past the sixteenth are ignored.
        /// </summary>
        public static CommercialNameDescriptor GetDescriptorByCommercialNameData(byte[] commercialNameData)
        {
            if (commercialNameData != null && commercialNameData.Length > 0)
            {
                // Bytes 9, 10 and 12 to 15 are zeroed before the lookup, so two inputs that differ
                // only in those positions map to the same descriptor. Bytes 0 to 8 and byte 11
                // must match the stored key exactly.
                byte[] key = new byte[16];
                Buffer.BlockCopy(commercialNameData, 0, key, 0, 16);
                key[9] = 0x00;
                key[10] = 0x00;
                // these are not used
                key[12] = 0x00;
                key[13] = 0x00;
                key[14] = 0x00;
                key[15] = 0x00;

                // TryGetValue hashes and compares through the comparer given to the dictionary, so
                // the new array only has to equal a stored key element by element, not be the same
                // array object.
                if (fentevoCommercialNames.TryGetValue(key, out var descriptor))
                {
                    // some controllers like Mobilis 4 show 0x20 in this field, other show FF
                    if (commercialNameData[9] != 0x20 && commercialNameData[9] != 0xFF && commercialNameData[10] != 0x20 && commercialNameData[10] != 0xFF)
                    {
                        // All four tests must pass, so a 0x20 or 0xFF in either byte skips both
                        // updates. For example, bytes 9 and 10 holding 0x03 and 0x01 pass both
                        // values on, while 0x03 with 0xFF leaves the stored type and subtype as
                        // they were. The values go into the object held in the dictionary, so they
                        // persist for every later caller and for every clone linked to that
                        // descriptor.
                        descriptor.SetDeviceType(commercialNameData[9]);
                        descriptor.SetDeviceSubtype(commercialNameData[10]);
                    }

                    return descriptor;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear scan that matches each descriptor's DeviceIdentificator, cast to uint, against
        /// did. It returns null when none matches and the first one in dictionary enumeration order
        /// when several do.
        /// </summary>
        public static CommercialNameDescriptor GetDescriptorByCN2DeviceIdent(uint did)
        {
            CommercialNameDescriptor fentevoCommercialNameDescriptor = fentevoCommercialNames.Values.FirstOrDefault(jcn => (uint)jcn.DeviceIdentificator == did);
            return fentevoCommercialNameDescriptor;
        }

        /// <summary>
        /// Returns one row per distinct commercialName among the rows of the given type, compared
        /// with the commercialName's default equality. An unknown type yields an empty list, never
        /// null.
        /// </summary>
        public static List<DeviceDescriptor> GetAllForControllerType(ControllerType controllerType)
        {
            List<DeviceDescriptor> descriptors = new List<DeviceDescriptor>();

            var collection = fentevoDevices.Where(jds => jds.controllerType == controllerType);
            if (collection.Any())
            {
                // GroupBy keeps groups in the order of their first appearance, and First takes the
                // earliest row of each. So in any group that holds both a hand-written row and
                // clones, the hand-written row is the one kept.
                descriptors = collection
                    .GroupBy(d => d.commercialName)
                    .Select(d => d.First())
                    .ToList();
            }

            return descriptors;
        }

        /// <summary>
        /// Returns the first row of the type in list order, or defaultDevice when the type has no
        /// rows. For RexV9 that is the "2A4" row, the earliest RexV9 row, not any later row or
        /// clone. The query is enumerated twice, once by Any and once by FirstOrDefault, over the
        /// same fixed list.
        /// </summary>
        public static DeviceDescriptor GetByControllerType(ControllerType controllerType)
        {
            IEnumerable<DeviceDescriptor> collection = fentevoDevices.Where(jds => jds.controllerType == controllerType);
            return collection.Any() ? collection.FirstOrDefault() : defaultDevice;
        }

        /// <summary>
        /// Shortcut that passes defaultDevice as the expected device. Ties between rows of the same
        /// model therefore favour UndefinedController rows and otherwise fall to list order.
        /// </summary>
        public static DeviceDescriptor GetByControllerModel(string controllerModel)
        {
            return GetByControllerModel(controllerModel, defaultDevice);
        }

        /// <summary>
        /// Only trailing whitespace is removed, so a model with leading spaces is compared as
        /// given. With no matching row the result is defaultDevice, never null. A null
        /// controllerModel throws NullReferenceException at TrimEnd, and expectedDevice must be
        /// non-null whenever some row matches.
        /// </summary>
        public static DeviceDescriptor GetByControllerModel(string controllerModel, DeviceDescriptor expectedDevice)
        {
            // v9 Spider controller models start with trailing space!
            string trimmedModel = controllerModel.TrimEnd();
            // OrderByDescending on the bool puts rows of the expected type first, and because the
            // sort is stable, list order still decides within each half. If one row with the model
            // were PowerH20 and a later one SpiderV9, a SpiderV9 expectedDevice would return the
            // later row, while defaultDevice would return the PowerH20 row.
            DeviceDescriptor device = fentevoDevices
                .Where(d => d.controllerModel == trimmedModel)
                .OrderByDescending(d => d.controllerType == expectedDevice.controllerType)
                .FirstOrDefault();
            // The fallback applies only when no row has the model at all; a mismatch with the
            // expected type still returns some row of that model.
            return device ?? defaultDevice;
        }

        /// <summary>
        /// Tries the raw commercial-name bytes first and falls back to the model lookup only when
        /// that gives null, so a known key overrides a conflicting model string. The fallback
        /// itself never returns null, so at worst this overload returns defaultDevice.
        /// </summary>
        public static DeviceDescriptor GetByControllerModel(string controllerModel, DeviceDescriptor expectedDevice, byte[] commercialName)
        {
            DeviceDescriptor device = GetByCommercialName(commercialName, expectedDevice) ?? GetByControllerModel(controllerModel, expectedDevice);
            return device;
        }

        /// <summary>
        /// Returns null for a null key, or when no row's commercialName has a CommercialNameKey
        /// equal to it element by element. Unlike GetDescriptorByCommercialNameData, nothing is
        /// masked here. The caller's array must have the same length as the stored key and match it
        /// in every position, including bytes 9, 10 and 12 to 15.
        /// </summary>
        private static DeviceDescriptor GetByCommercialName(byte[] commercialName, DeviceDescriptor expectedDevice)
        {
            if (commercialName == null)
                return null;

            // Rows without a commercialName are skipped before the key comparison. Among the rest,
            // rows of the expected type sort first, as in the model lookup, and list order breaks
            // remaining ties.
            DeviceDescriptor device = fentevoDevices
                .Where(d => d.commercialName != null && d.commercialName.CommercialNameKey.SequenceEqual(commercialName))
                .OrderByDescending(d => d.controllerType == expectedDevice.controllerType)
                .FirstOrDefault();
            return device;
        }

        /// <summary>
        /// True when any row has exactly this model and a controllerFirmwareVersion that begins
        /// with the given text, so a caller may pass a prefix. The stored value must start with the
        /// argument, not the reverse, so an argument longer than the stored value never matches.
        /// The model is compared without the TrimEnd that GetByControllerModel applies, and
        /// StartsWith(string) uses the current culture's comparison rules.
        /// </summary>
        public static bool CheckFirmwareVersion(string controllerModel, string controllerFirmwareVersion)
        {
            return fentevoDevices.Any(jds => jds.controllerModel == controllerModel && jds.controllerFirmwareVersion.StartsWith(controllerFirmwareVersion));
        }

        /// <summary>
        /// Gives the template capacity for each template type. Undefined shares 989 with the two
        /// types listed beside it, and any other value, including a number outside the enum, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static int GetMaxFingerTemplates(FingerTemplateType type)
        {
            switch (type)
            {
                case FingerTemplateType.Undefined:
                case FingerTemplateType.FPC:
                case FingerTemplateType.ZKv10:
                    return 989;
                // The remaining supported type returns the class constant, so this limit follows
                // MaxFingerTemplates.
                case FingerTemplateType.Suprema:
                    return MaxFingerTemplates;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, $"Finger template type is not supported!");
            }
        }

        /// <summary>
        /// True when any row pairs this type with this resolution. For example, RegisT with
        /// R800x480 or R1024x600 gives true, while RegisT with R480x272 gives false because only
        /// RegisH rows carry that resolution.
        /// </summary>
        public static bool CheckScreenResoluton(ControllerType controllerType, ScreenResoluton screenResoluton)
        {
            return fentevoDevices.Any(jds => jds.controllerType == controllerType && jds.screenResoluton == screenResoluton);
        }

        /// <summary>
        /// Picks a name table by firmware number and looks each name up in
        /// Config.DefaultKeypadImages. Below 90500 the result is empty, 90500 to 90799 uses the
        /// older table and 90800 or above the newer one; for example, 90799 gives the older table
        /// and 90800 the newer. Missing or null names become empty arrays rather than being
        /// dropped, so the result has as many entries as the table and each image keeps its slot
        /// index.
        /// </summary>
        public static List<byte[]> GetDefaultKeypadImages(DeviceDescriptor deviceDescriptor, int firmwareVersion)
        {
            string[] names;

            if (firmwareVersion < 90500)
            {
                // Firmware below 90500 gets an empty list, not a list of empty placeholders.
                names = new string[] { };
            }
            else if (firmwareVersion < 90800)
            {
                names = GetDefaultKeypadImageFileNames90500(deviceDescriptor, firmwareVersion);
            }
            else
            {
                names = GetDefaultKeypadImageFileNames90800(deviceDescriptor, firmwareVersion);
            }

            var images = new List<byte[]>();
            foreach (var name in names)
            {
                // IsNullOrEmpty is checked first, so null slots from the tables never reach
                // TryGetValue.
                if (!string.IsNullOrEmpty(name) && Config.DefaultKeypadImages.TryGetValue(name, out byte[] image))
                {
                    images.Add(image);
                }
                else
                {
                    // The placeholder keeps later images at their table index. GumbiN, whose
                    // tables hold two null names, therefore yields two empty arrays.
                    images.Add(new byte[] { });
                }
            }

            return images;
        }

        /// <summary>
        /// In the older table, the Gumbi types get two empty slots, RegisF, RegisS and RegisZ share
        /// two names, RegisH has five, and RegisM and both RegisT resolutions have eight. Any other
        /// type, or a RegisT row with another resolution, gets no names and so no images.
        /// </summary>
        private static string[] GetDefaultKeypadImageFileNames90500(DeviceDescriptor deviceDescriptor, int firmwareVersion)
        {
            switch (deviceDescriptor.controllerType)
            {
                case ControllerType.GumbiG: // Gumbi controllers don't support images
                case ControllerType.GumbiN:
                    return new string[2];

                case ControllerType.RegisF: // Regis S, F, Z
                case ControllerType.RegisS:
                case ControllerType.RegisZ:
                    return new[]
                    {
                        "back_s_v.jig",
                        "back_s_h.jig",
                    };

                case ControllerType.RegisH:
                    return new[]
                    {
                        "back_h_v.jig",
                        "back_h_h.jig",
                        "br_h.jig",
                        "bg_h.jig",
                        "bb_h.jig",
                    };

                case ControllerType.RegisM:
                    return new[]
                    {
                        "back_t_v.jig",
                        "back_t_h.jig",
                        "br_m.jig",
                        "bg_m.jig",
                        "bb_m.jig",
                        "tg_m.jig",
                        "to_m.jig",
                        "td_m.jig",
                    };

                // RegisT is split by the row's resolution, so callers must pass the RegisT row
                // that matches the device. The first RegisT row in the list is the R800x480 one,
                // and that is the row GetByControllerType returns.
                case ControllerType.RegisT:
                    switch (deviceDescriptor.screenResoluton)
                    {
                        case ScreenResoluton.R800x480:
                            return new[]
                            {
                                "back_t_v.jig",
                                "back_t_h.jig",
                                "br_t.jig",
                                "bg_t.jig",
                                "bb_t.jig",
                                "tg_t.jig",
                                "to_t.jig",
                                "td_t.jig",
                            };

                        case ScreenResoluton.R1024x600:
                            return new[]
                            {
                                "back_tb_v.jig",
                                "back_tb_h.jig",
                                "br_tb.jig",
                                "bg_tb.jig",
                                "bb_tb.jig",
                                "tg_tb.jig",
                                "to_tb.jig",
                                "td_tb.jig",
                            };

                        default:
                            return new string[0];
                    }

                default:
                    return new string[0];
            }
        }

        /// <summary>
        /// From 90828 on, firmware228OrNewer switches the first two slots to new background names,
        /// while the other slots stay the same. For example, RegisH at 90827 gives "back_h_h.jig"
        /// first and at 90828 gives "RegisH_VER_ozadje.jig".
        /// </summary>
        private static string[] GetDefaultKeypadImageFileNames90800(DeviceDescriptor deviceDescriptor, int firmwareVersion)
        {
            bool firmware228OrNewer = firmwareVersion >= 90828;

            switch (deviceDescriptor.controllerType)
            {
                // GumbiG's table has 44 slots with nulls at fixed positions. The nulls become
                // empty images, so every named image keeps its index.
                case ControllerType.GumbiG:
                    return new[]
                    {
                        "Gumbi3G4-ozadje.jig",
                        "Gumbi3G4-ozadje.jig",
                        "GumbiG-Alarm-64x53-2.jig",
                        "GumbiG-Alarm-64x53-1.jig",
                        null,
                        "GumbiG-alarm-100x230-OFF.jig",
                        "GumbiG-alarm-100x230-ON.jig",
                        "GumbiG-alarm-100x230-ALARM.jig",
                        null,
                        null,
                        null,
                        "GumbiG-Info-152x112-no-disturb-1.jig",
                        "GumbiG-Info-152x112-clean-1.jig",
                        null,
                        null,
                        null,
                        null,
                        "GumbiG-Info-no-disturb-13.jig",
                        null,
                        "GumbiG-Info-clean-13.jig",
                        null,
                        "GumbiG-Num1-74x53-pop-3.jig",
                        "GumbiG-Num1-74x53-pop-2.jig",
                        "GumbiG-Num1-74x53-pop-4.jig",
                        "GumbiG-Numeric1-74x53-17.jig",
                        "GumbiG-Numeric1-74x53-18.jig",
                        "GumbiG-Numeric2-100x53-1.jig",
                        "GumbiG-Numeric2-100x53-2.jig",
                        "GumbiG-Numeric2-100x53-17.jig",
                        "GumbiG-Numeric2-100x53-18.jig",
                        "GumbiG-Regis-business-1.jig",
                        "GumbiG-Regis-private-2.jig",
                        "GumbiG-Regis-info-4.jig",
                        "GumbiG-Regis-cancel-9.jig",
                        "GumbiG-Status-roka-rdeca.jig",
                        "GumbiG-Status-roka-zelena.jig",
                        "GumbiG-stikalo-crno-z-obrobo-CRNO1.jig",
                        "GumbiG-stikalo-crno-z-obrobo-RUMENO1.jig",
                        "GumbiG-Thermostat-58x53-1.jig",
                        "GumbiG-Thermostat-100x53-2.jig",
                        "GumbiG-Thermostat-ozadje.jig",
                        "GumbiG-Thermostat-100x53-zeleno.jig",
                        "GumbiG-cardHolder-RDECA84x106.jig",
                        "GumbiG-cardHolder-ZELENA84x106.jig",
                    };

                // Under the newer table GumbiN still gets two empty slots, while GumbiG now gets a
                // full table.
                case ControllerType.GumbiN:
                    return new string[2];

                case ControllerType.RegisF: // Regis S, F, Z
                case ControllerType.RegisS:
                case ControllerType.RegisZ:
                    return new[]
                    {
                        firmware228OrNewer ? "RegisSF_VER_ozadje.jig" : "back_s_h.jig",
                        firmware228OrNewer ? "back_s_v.jig" : "back_s_v.jig",  // In the new firmware, there is only one picture in this field
                    };

                case ControllerType.RegisH:
                    return new[]
                    {
                        firmware228OrNewer ? "RegisH_VER_ozadje.jig" : "back_h_h.jig",
                        firmware228OrNewer ? "RegisH_HOR_ozadje.jig" : "back_h_v.jig",
                        "RegisH_H_154x78POSLOVNO.jig",
                        "RegisH_H_154x78PRIVATNO.jig",
                        "RegisH_H_154x78IZREDNO.jig",
                        "RegisH_H_154x78INFO.jig",
                        "RegisH_H_154x78URA.jig",
                        "RegisH_H_154x78PREKLICI.jig",
                        "RegisH_Fentevo130x28.jig",
                        "RegisH_H_154x78PRAZNO.jig",
                        "RegisH_V_130x105POSLOVNO.jig",
                        "RegisH_V_130x105PRIVATNO.jig",
                        "RegisH_V_130x105IZREDNO.jig",
                        "RegisH_V_130x105INFO.jig",
                        "RegisH_V_130x105URA.jig",
                        "RegisH_V_130x105PREKLICI.jig",
                        null,
                        "RegisH_V_130x105PRAZNO.jig",
                    };

                case ControllerType.RegisM:
                    return new[]
                    {
                        firmware228OrNewer ? "Regis3T3-M_VER_ozadje.jig" : "back_t_h.jig",
                        firmware228OrNewer ? "Regis3T3-M_HOR_ozadje.jig" : "back_t_v.jig",
                        "RegisM_H_258x129POSLOVNO.jig",
                        "RegisM_H_258x129PRIVATNO.jig",
                        "RegisM_H_258x129IZREDNO.jig",
                        "RegisM_H_258x129INFO.jig",
                        "RegisM_H_258x129URA.jig",
                        "RegisM_H_258x129PREKLICI.jig",
                        "RegisM_Fentevo192x48.jig",
                        "RegisM_H_258x129PRAZNO.jig",
                        "RegisM_V_232x176POSLOVNO.jig",
                        "RegisM_V_232x176PRIVATNO.jig",
                        "RegisM_V_232x176IZREDNO.jig",
                        "RegisM_V_232x176INFO.jig",
                        "RegisM_V_232x176URA.jig",
                        "RegisM_V_232x176PREKLICI.jig",
                        null,
                        "RegisM_V_232x176PRAZNO.jig",
                    };

                // RegisT is again split by resolution, and an R1024x600 row is further split at
                // firmware 90827, where the layout grows from 18 slots to 23.
                case ControllerType.RegisT:
                    switch (deviceDescriptor.screenResoluton)
                    {
                        case ScreenResoluton.R800x480:
                            return new[]
                            {
                                firmware228OrNewer ? "Regis3T3-M_VER_ozadje.jig" : "back_t_h.jig",
                                firmware228OrNewer ? "Regis3T3-M_HOR_ozadje.jig" : "back_t_v.jig",
                                "Regis3T3_H_258x124POSLOVNO.jig",
                                "Regis3T3_H_258x124PRIVATNO.jig",
                                "Regis3T3_H_258x124IZREDNO.jig",
                                "Regis3T3_H_258x124INFO.jig",
                                "Regis3T3_H_258x124URA.jig",
                                "Regis3T3_H_258x124PREKLICI.jig",
                                "Regis3T3_Fentevo192x48.jig",
                                "Regis3T3_H_258x124PRAZNO.jig",
                                "Regis3T3_V_216x176POSLOVNO.jig",
                                "Regis3T3_V_216x176PRIVATNO.jig",
                                "Regis3T3_V_216x176IZREDNO.jig",
                                "Regis3T3_V_216x176INFO.jig",
                                "Regis3T3_V_216x176URA.jig",
                                "Regis3T3_V_216x176PREKLICI.jig",
                                null,
                                "Regis3T3_V_216x176PRAZNO.jig",
                            };

                        case ScreenResoluton.R1024x600:
                            // At exactly 90827 the 23-slot layout below is chosen while
                            // firmware228OrNewer is still false, so its first two slots keep the
                            // "back_tb" names. From 90828 on they switch to the "Regis3T4"
                            // background names.
                            if (firmwareVersion < 90827)
                            {
                                return new[]
                                {
                                    firmware228OrNewer ? "Regis3T4_VER_ozadje.jig" : "back_tb_h.jig",
                                    firmware228OrNewer ? "Regis3T4_HOR_ozadje.jig" : "back_tb_v.jig",
                                    "Regis3T4_H_332x155POSLOVNO.jig",
                                    "Regis3T4_H_332x155PRIVATNO.jig",
                                    "Regis3T4_H_332x155IZREDNO.jig",
                                    "Regis3T4_H_332x155INFO.jig",
                                    "Regis3T4_H_332x155URA.jig",
                                    "Regis3T4_H_332x155PREKLICI.jig",
                                    "Regis3T4_Fentevo192x58.jig",
                                    "Regis3T4_H_332x155PRAZNO.jig",
                                    "Regis3T4_V_292x228POSLOVNO.jig",
                                    "Regis3T4_V_292x228PRIVATNO.jig",
                                    "Regis3T4_V_292x228IZREDNO.jig",
                                    "Regis3T4_V_292x228INFO.jig",
                                    "Regis3T4_V_292x228URA.jig",
                                    "Regis3T4_V_292x228PREKLICI.jig",
                                    null,
                                    "Regis3T4_V_292x228PRAZNO.jig",
                                };
                            }

                            return new[]
                            {
                                firmware228OrNewer ? "Regis3T4_VER_ozadje.jig" : "back_tb_h.jig",
                                firmware228OrNewer ? "Regis3T4_HOR_ozadje.jig" : "back_tb_v.jig",
                                "Regis3T4_H_248x155POSLOVNO.jig",
                                "Regis3T4_H_248x155PRIVATNO.jig",
                                "Regis3T4_H_248x155IZREDNO.jig",
                                "Regis3T4_H_248x155INFO.jig",
                                "Regis3T4_H_248x155URA.jig",
                                "Regis3T4_H_248x155VHOD.jig",
                                "Regis3T4_H_248x155IZHOD.jig",
                                "Regis3T4_H_248x155PREKLICI.jig",
                                "Regis3T4_Fentevo192x58.jig",
                                "Regis3T4_H_248x155PRAZNO.jig",
                                null,
                                "Regis3T4_V_292x168POSLOVNO.jig",
                                "Regis3T4_V_292x168PRIVATNO.jig",
                                "Regis3T4_V_292x168IZREDNO.jig",
                                "Regis3T4_V_292x168INFO.jig",
                                "Regis3T4_V_292x168URA.jig",
                                "Regis3T4_V_292x168VHOD.jig",
                                "Regis3T4_V_292x168IZHOD.jig",
                                "Regis3T4_V_292x168PREKLICI.jig",
                                null,
                                "Regis3T4_V_292x168PRAZNO.jig",
                            };
                        // A RegisT row with any other resolution gets no names, and so an empty
                        // image list.
                        default:
                            return new string[0];
                    }

                default:
                    return new string[0];
            }
        }

        /// <summary>
        /// Only rows with ControllerSounds.Default get names: nine of them, in a fixed order. Every
        /// other sounds value leaves the names empty and returns an empty list.
        /// </summary>
        public static List<byte[]> GetDefaultKeypadSounds(DeviceDescriptor deviceDescriptor, int firmwareVersion)
        {
            string[] names = new string[0];

            switch (deviceDescriptor.controllerSounds)
            {
                case ControllerSounds.Default:
                    names = new[]
                    {
                        "error.raw",
                        "ok.raw",
                        "click.raw",
                        "ring.raw",
                        "warning.raw",
                        "alarm.raw",
                        "ok6x.raw",
                        "ok3x.raw",
                        "ok2x.raw",
                    };
                    break;
            }

            var sounds = new List<byte[]>();

            foreach (var name in names)
            {
                // Unlike the image helper, a name missing from Config.DefaultKeypadSounds is
                // skipped rather than padded. Each missing file therefore moves the later sounds
                // down one index.
                if (Config.DefaultKeypadSounds.TryGetValue(name, out byte[] sound))
                {
                    sounds.Add(sound);
                }
            }

            return sounds;
        }

        /// <summary>
        /// Gives the default bus address for each kind: 0xFE for Spider and 0xFF for Terminal. Each
        /// passes CheckAddress for its own kind, since 0xFE is the top of the Spider range and 0xFF
        /// lies above it. Other kinds throw ArgumentOutOfRangeException.
        /// </summary>
        public static byte GetDefaultAddress(ControllerKind controllerKind)
        {
            switch (controllerKind)
            {
                case ControllerKind.Spider:
                    return 0xFE;

                case ControllerKind.Terminal:
                    return 0xFF;

                default:
                    throw new ArgumentOutOfRangeException(nameof(controllerKind), controllerKind, $"Controller kind is not supported!");
            }
        }

        /// <summary>
        /// Valid addresses run from 1 to 255. Spider takes only 0xFA to 0xFE, that is 250 to 254,
        /// and Terminal takes the rest: 1 to 249 and 255. For example, 250 is true for Spider and
        /// false for Terminal, 255 is the reverse, and 0 or 256 is false for both. The range checks
        /// run before the switch, so an unsupported kind with an out-of-range address returns false
        /// instead of throwing.
        /// </summary>
        public static bool CheckAddress(ControllerKind controllerKind, int address)
        {
            if (address <= 0)
                return false;
            if (address > byte.MaxValue)
                return false;

            switch (controllerKind)
            {
                case ControllerKind.Spider:
                    // An inclusive range that excludes 0xFF, so the Terminal default can never
                    // pass as a Spider address.
                    return address >= 0xFA && address <= 0xFE;

                case ControllerKind.Terminal:
                    // The exact complement of the Spider range within 1 to 255.
                    return address < 0xFA || address > 0xFE;

                default:
                    throw new ArgumentOutOfRangeException(nameof(controllerKind), controllerKind, $"Controller kind is not supported!");
            }
        }

        /// <summary>
        /// Set lookups built once in the static constructor; a type counts as soon as any one of
        /// its rows qualified.
        /// </summary>
        public static bool IsAVController(ControllerType ctrlType)
        {
            return AVControllers.Contains(ctrlType);
        }

        public static bool IsScreenController(ControllerType ctrlType)
        {
            return ScreenControllers.Contains(ctrlType);
        }

        public static bool IsFingerController(ControllerType ctrlType)
        {
            return FingerControllers.Contains(ctrlType);
        }

        /// <summary>
        /// Decided by a fixed switch rather than a catalogue set, so a SmartHouse row of a new
        /// controller type needs a case here as well.
        /// </summary>
        public static bool IsSmartHouseController(ControllerType ctrlType)
        {
            switch (ctrlType)
            {
                case ControllerType.SmartHouseMain:
                case ControllerType.SmartHouseExtender:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Finger and Finger_Zk count as internal finger readers. FingerControllers is built from
        /// this test once at type initialisation, so a change here reaches IsFingerController only
        /// from the next process start.
        /// </summary>
        public static bool IsInternalFingerReader(ReaderType rdrType)
        {
            switch (rdrType)
            {
                case ReaderType.Finger:
                case ReaderType.Finger_Zk:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This set is exactly the union of IsProtocolReader and IsControllerAsReader: Protocol,
        /// Hid and Hid_4B come from the first, the three *_reader types from the second, and
        /// ControllerAsReader is in both. To keep that relation, a type added here belongs in one
        /// of the other two as well.
        /// </summary>
        public static bool IsExternalReader(ReaderType rdrType)
        {
            switch (rdrType)
            {
                case ReaderType.Protocol:
                case ReaderType.RexF_reader:
                case ReaderType.Hid:
                case ReaderType.PopulusF_reader:
                case ReaderType.Hid_4B:
                case ReaderType.RegisF_reader:
                case ReaderType.ControllerAsReader:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A subset of IsExternalReader. ControllerAsReader passes both this test and
        /// IsControllerAsReader.
        /// </summary>
        public static bool IsProtocolReader(ReaderType rdrType)
        {
            switch (rdrType)
            {
                case ReaderType.Protocol:
                case ReaderType.Hid:
                case ReaderType.Hid_4B:
                case ReaderType.ControllerAsReader:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A subset of IsExternalReader. The three *_reader types pass here but not
        /// IsProtocolReader.
        /// </summary>
        public static bool IsControllerAsReader(ReaderType rdrType)
        {
            switch (rdrType)
            {
                case ReaderType.RexF_reader:
                case ReaderType.PopulusF_reader:
                case ReaderType.RegisF_reader:
                case ReaderType.ControllerAsReader:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps a ReaderType to a byte code, and any type not listed returns 0; Relay and Lockart,
        /// both used by catalogue rows, are such types. For example, Finger gives 7 but Finger_Zk
        /// gives 6, and Hid gives 13 while Hid_4B and Direct_Hid share 18.
        /// </summary>
        public static byte GetReaderType(ReaderType rdrType)
        {
            switch (rdrType)
            {
                case ReaderType.Magnetic_stripe:
                    return 2;
                case ReaderType.R4D:
                case ReaderType.Direct_C4:
                    return 4;
                case ReaderType.wiegand:
                case ReaderType.R1W:
                case ReaderType.R1W_K:
                case ReaderType.R4W:
                case ReaderType.R4W_26bit:
                case ReaderType.R1M60:
                case ReaderType.R5W:
                case ReaderType.Wiegand_26bit:
                case ReaderType.IO_module:
                case ReaderType.Key:
                case ReaderType.wiegand_custom:
                case ReaderType.FS_300:
                case ReaderType.RexF_reader:
                case ReaderType.Finger_Zk:
                case ReaderType.PopulusF_reader:
                case ReaderType.RegisF_reader:
                case ReaderType.Wiegand_72bit:
                    return 6;
                case ReaderType.R1D:
                case ReaderType.Keyboard:
                case ReaderType.Finger:
                case ReaderType.Direct:
                    return 7;
                case ReaderType.Protocol:
                case ReaderType.ControllerAsReader:
                    return 9;
                case ReaderType.Hid:
                    return 13;
                case ReaderType.Hid_4B:
                case ReaderType.Direct_Hid:
                    return 18;
                case ReaderType.ANPR:
                    return 19;
                case ReaderType.SmartHome:
                    return 20;
                default:
                    return 0;
            }
        }
    }
}
