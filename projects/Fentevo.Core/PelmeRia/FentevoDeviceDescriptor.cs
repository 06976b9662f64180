/*
 * Builds a fixed catalogue of device descriptors inside a static constructor, which the runtime
 * runs once, before the list field is first touched. It first fills the list with hand-written
 * base rows, each giving hardware limits, two flags and a controller model string. Next it
 * registers a set of commercial-name descriptors in the shared FentevoCommercialNames collection.
 * For each distinct controller model among those names, it copies the first base row with that
 * model once per matching name, with the name attached. The copies go after every base row, and
 * two more rows follow them.
 */
using System;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Definitions.Utils;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRia {

	/// <summary>
	/// Has no instance state: three constants and one shared list. All of the building work happens
	/// in the static constructor below, so the list is complete before any caller can read it.
	/// </summary>
	public static class FentevoDeviceDescriptor {

		/// <summary>
		/// These ceilings are compile-time constants. A read of them is inlined at the call site
		/// and does not start the static constructor, unlike a first access to the list field.
		/// </summary>
		public const Int32 MaxReaders = 16;
		public const Int32 MaxInputs = 16;
		public const Int32 MaxOutputs = 16;

		/// <summary>
		/// The shared device table. It is public and not readonly, and only the static constructor
		/// assigns it. Rows are told apart by their controllerModel string rather than by
		/// ControllerType: the three DXUSB rows, for example, share a type and differ only in
		/// model. When two rows share a model, the FirstOrDefault lookup below returns the earlier
		/// one.
		/// </summary>
		public static List<DeviceDescriptor> fentevoDevices;
		/// <summary>
		/// Runs once per type initialization. An exception thrown anywhere in here, such as a
		/// Version string that fails to parse, surfaces as a TypeInitializationException, and the
		/// type then stays unusable. This constructor also fills
		/// FentevoCommercialNames.fentevoCommercialNames, so that collection gets these entries
		/// only once this class has been initialized.
		/// </summary>
		static FentevoDeviceDescriptor () {
			// Base rows come first. Each positional argument lines up with the field read back in
			// the copy loop below: controller type, kind, sounds, screen resolution, reader type,
			// max readers, max inputs, max outputs, v7Legacy, v9Network, controller model, then
			// controllerFirmwareVersion.
			fentevoDevices = new List<DeviceDescriptor> ();
			// The undefined and search controller rows allow no readers, inputs or outputs, and
			// both flags are false.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.UndefinedController, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 0, 0, 0, false, false, "", ""));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SearchController, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 0, 0, 0, false, false, "", ""));
			// To read one row: Focus allows 2 readers, 4 inputs and 2 outputs, both flags are
			// false, and its model is FOC1. The copy loop matches on the model argument. The last
			// string is carried along but never compared.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Focus, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 2, 4, 2, false, false, "FOC1", ""));
			// Focus7 has the same counts as Focus but a different model, so a lookup by model
			// keeps the two apart even though their limits are identical.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Focus7, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 2, 4, 2, false, false, "FOC7", "FOC7"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Focus_Kit, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 2, 4, 2, false, false, "REXF", ""));
			// Focus_Lunch, IO_Module, Mobilis, Regis_Lunch, Regis_NT_Lunch, Simplex and
			// StandaloneReader all use the same 1/8/4 reader, input and output counts, differing
			// in type and reader type.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Focus_Lunch, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, false, false, "", ""));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.IO_Module, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4, false, false, "", ""));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Mobilis, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, false, false, "", ""));
			// Populus1, Populus2, Populus4 and KeyManager all use model POP7, with counts 1/2/1,
			// 2/4/2, 4/8/4 and 1/8/4. A first-match lookup by model alone would return the
			// Populus1 row for all four.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Populus1, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 2, 1, false, false, "POP7", "POP7"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Populus2, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 2, 4, 2, false, false, "POP7", "POP7"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Populus4, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 4, 8, 4, false, false, "POP7", "POP7"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.KeyManager, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4, false, false, "POP7", ""));
			// PopulusNec and Regis share model POP1, so a first-match lookup by that model returns
			// PopulusNec, with 4 readers, instead of Regis, with 3.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusNec, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 4, 8, 4, false, false, "POP1", ""));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Regis, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 3, 4, 2, false, false, "POP1", ""));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Regis_Lunch, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, false, false, "", ""));
			// Regis_NT is one of the rows whose last string differs from its model (REG7 against
			// CDK7). Only the model takes part in matching.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Regis_NT, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 3, 4, 2, false, false, "REG7", "CDK7"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Regis_NT_Lunch, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, false, false, "", ""));
			// Rex is the only row in this leading block that uses the Direct reader type. Every
			// row from the undefined controller down to StandaloneReader passes false for both
			// v7Legacy and v9Network.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Rex, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 1, false, false, "REX7", "REX7"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Simplex, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, false, false, "", ""));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.StandaloneReader, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4, false, false, "", ""));
			// The three DXUSB rows each allow one reader and no inputs or outputs, and differ only
			// in model. From this row to the last base row, every entry passes true for v7Legacy.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.DXUSB, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, false, "2U3", "2U3"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.DXUSB, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, false, "2U4", "2U4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.DXUSB, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, false, "9U0", "9U0"));
			// GumbiG and GumbiN, models 3G4 and 3N4, are the bases for the GUMBI G-3-H and N-3-H
			// descriptors. Both use Default sounds and their own screen resolutions, which the
			// copied rows inherit.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.GumbiG, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R320x240, ReaderType.Direct, 2, 2, 2, true, false, "3G4", "3G4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.GumbiN, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R480x320, ReaderType.Direct, 2, 2, 2, true, false, "3N4", "3Y4"));
			// Two KeyManagerV9 rows, models 5M3 and 5M4, each with 10 readers, no inputs and 10
			// outputs, using the wiegand_custom reader type. The NEO-K descriptor names 5M4, so
			// its copy is taken from the second row.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.KeyManagerV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand_custom, 10, 0, 10, true, false, "5M3", "5X3"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.KeyManagerV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand_custom, 10, 0, 10, true, false, "5M4", "5Y4"));
			// Several rows end with the string 1Y4, but the copy loop compares only the model
			// argument. This row is therefore reached only through model 5P4, and no commercial
			// descriptor in this constructor names that model.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.KeyManagerV9PLC, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 30, 0, 0, true, true, "5P4", "1Y4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Lockart, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Lockart, 1, 0, 0, true, false, "", ""));
			// PopulusA has two rows, models 1A3 and 1A4. The POPULUS A-3-B and A-1-B descriptors
			// name 1A4, so both copies come from the second row, with 1 reader, 2 inputs and 2
			// outputs.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusA, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, true, "1A3", "1X3"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusA, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, true, "1A4", "1Y4"));
			// PopulusF, model 7E4, is the base for POPULUS F-3-B and F-1-B. Those descriptors are
			// declared under the REG commercial name but still join here, because matching uses
			// only the model.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusF, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.None, ReaderType.Finger, 1, 2, 2, true, true, "7E4", "7Y4"));
			// PopulusH allows 10 readers, 10 inputs and 5 outputs, and both flags are true. The
			// POPULUS H-2 and H-4 descriptors name 1H4, so their copies take these counts.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusH, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 10, 10, 5, true, true, "1H4", "1Y4"));
			// PopulusK, model 1K4, is the base for the POPULUS K-3-A and K-1-A descriptors.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusK, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, "1K4", "1Y4"));
			// PopulusO, model 1O4. The POPULUS O-3-A and O-1-A descriptors declare
			// ControllerType.PopulusX but name model 1O4. The copy takes controllerType from this
			// base row, so their copied rows carry PopulusO.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusO, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, "1O4", "1Y4"));
			// PopulusX, model 1X4, is the base for POPULUS X-3-A and X-1-A, whose declared type
			// and base-row type agree.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusX, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, "1X4", "1Y4"));
			// There are three PopulusV9 rows. Models 1P6 and 1P4 allow 10 readers, 10 inputs and 5
			// outputs; 1P3 allows 8/8/4. The POPULUS P-2-B and P-4-B descriptors both name 1P4, so
			// both copies are built from the middle row.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 10, 10, 5, true, true, "1P6", "1Y6"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 10, 10, 5, true, true, "1P4", "1Y4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 8, 8, 4, true, true, "1P3", "1X3"));
			// PopulusV9Relay uses the Relay reader type with 16 readers, no inputs and 16 outputs.
			// POPULUS P-16-B names 1E4, so its copy comes from the second row.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusV9Relay, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Relay, 16, 0, 16, true, true, "1E3", "1X3"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusV9Relay, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Relay, 16, 0, 16, true, true, "1E4", "1Y4"));
			// PopulusV9Slimline, model 1C4, uses the Protocol reader type and is the base for
			// POPULUS P-2-S and P-4-S.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PopulusV9Slimline, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Protocol, 10, 10, 5, true, true, "1C4", "1Y4"));
			// PowerH20 is a Spider-kind row with zero readers, inputs and outputs. Its last
			// string, 4P0, equals the model of a SpiderV9 row further down, but a match by model
			// finds this row only under 4H0.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.PowerH20, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, false, "4H0", "4P0"));
			// ProtocolReader has three rows, models 9Y0, 9Y1 and 9Y2, each with one reader and no
			// inputs or outputs. Every READER descriptor below joins to one of them: counting the
			// list, 10 name 9Y0, 8 name 9Y1 and 10 name 9Y2.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.ProtocolReader, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, false, "9Y0", "9Y0"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.ProtocolReader, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, false, "9Y1", "9Y1"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.ProtocolReader, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, false, "9Y2", "9Y2"));
			// RegisF, model 7F4, uses the Finger reader type and a 400x240 screen. It is the base
			// for REGIS F-3-B and F-1-B.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisF, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R400x240, ReaderType.Finger, 1, 2, 2, true, true, "7F4", "7Y4"));
			// There are two RegisH rows: 3H3 with no sounds and 3H4 with Default sounds. The
			// family B REGIS H-3-B and H-1-B descriptors name 3H4, and the family O pair with the
			// same display text names 3H3. The same display names therefore end up with different
			// sound settings.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisH, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.R480x272, ReaderType.Direct, 1, 2, 2, true, true, "3H3", "3X3"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisH, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R480x272, ReaderType.Direct, 1, 2, 2, true, true, "3H4", "3Y4"));
			// RegisM, model 3M3: no commercial descriptor in this constructor names this model, so
			// it gets no copies.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisM, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R800x480, ReaderType.Direct, 2, 4, 2, true, true, "3M3", "3X3"));
			// The two RegisR rows differ only by model. REGIS R-3-9 and R-1-9 name 3R4, so they
			// copy the second row, which has v9Network false.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisR, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "3R3", "3R3"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisR, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "3R4", "3R4"));
			// There are three RegisT rows. 3T3 has an 800x480 screen and no sounds; 3T4 and 3T6
			// have 1024x600 with Default sounds. The family O REGIS T pair declares
			// ControllerType.RegisH but names 3T3, so its copies carry RegisT and this row's
			// settings. The LPC40xx family B pair names 3T4, and the STM32H7 pair names 3T6.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisT, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.R800x480, ReaderType.Direct, 2, 4, 2, true, true, "3T3", "3X3"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisT, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R1024x600, ReaderType.Direct, 2, 4, 2, true, true, "3T4", "3Y4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisT, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R1024x600, ReaderType.Direct, 2, 4, 2, true, true, "3T6", "3Y6"));
			// RegisS (7S4) and RegisZ (7Z4) are the bases for the REGIS S pair and the REGIS Z
			// pair. The Z descriptors use the WiFiUSB communication type but still inherit this
			// row's two flags set to true.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisS, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R400x240, ReaderType.Direct, 1, 2, 2, true, true, "7S4", "7Y4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RegisZ, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R400x240, ReaderType.Direct, 1, 2, 2, true, true, "7Z4", "7Z4"));
			// The two RexF rows use the Finger reader type. REX F-3-B and F-1-B name 2F4, so they
			// copy the second row, which has v9Network false.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexF, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Finger, 1, 2, 2, true, false, "2F3", "2X3"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexF, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Finger, 1, 2, 2, true, false, "2F4", "2Y4"));
			// RexV9 rows are spread through this block with models 2A4, 2K4, 2M4, 2N5, 2O4, 2R3,
			// 2X3, 2Y4 and 2Y5. All of them allow 2/2/2. v9Network is true for 2M4, 2N5, 2Y4 and
			// 2Y5, and false for the others.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, false, "2A4", "2Y4"));
			// Ares has two rows with 10 readers, 3 inputs and 2 outputs. The ARES H-2-A and H-2-H
			// descriptors name 2H5, so they copy the first row; they are listed under the REX
			// commercial name but join here by model.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Ares, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 10, 3, 2, true, true, "2H5", "2Y5"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Ares, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 10, 3, 2, true, true, "2H6", "2Y6"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, false, "2K4", "2Y4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, "2M4", "2Y4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, "2N5", "2Y5"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, false, "2O4", "2Y4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, false, "2R3", "2R3"));
			// Model 2X3 is the base for REX A-3-B and A-1-B. Their copies therefore get v9Network
			// false, unlike the copies built from 2Y4 and 2Y5.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, false, "2X3", "2X3"));
			// Model 2Y4 is the most used base row. Seventeen REX descriptors in the list below
			// name it, across families A, B, C and H. Each of those copies gets 2 readers, 2
			// inputs, 2 outputs and both flags true from this row, including the X-case ones that
			// also call SetMaxReaders(2).
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, "2Y4", "2Y4"));
			// Model 2Y5 is the base for the eleven REX descriptors whose eighth argument is A, in
			// families A and H. These include the RS485NETBT and RS485NETBTWiFi variants that
			// share display text.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, "2Y5", "2Y5"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Sensor, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "7X3", "7X3"));
			// There are eight SpiderV9 rows, all of Spider kind, with zero readers, inputs and
			// outputs; only 4P0 passes false for v9Network. No commercial descriptor in this
			// constructor names any of these models, so none of them is copied.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, true, "4H4", "4Y4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, true, "4H5", "4Y5"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, true, "4N4", "4Y4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, true, "4N5", "4Y5"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, true, "4N6", "4Y6"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, false, "4P0", "4P0"));
			// The 4P4 row's last string is 1Y4, the same as that of several Populus rows. Matching
			// ignores that string, so only the model 4P4 reaches this row.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, true, "4P4", "1Y4"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, true, "4X3", "4X3"));
			// Trigger shares the Protocol reader type with PopulusV9Slimline but has 4/4/2 counts
			// and model 1C3, which no descriptor names.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.Trigger, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Protocol, 4, 4, 2, true, true, "1C3", "1X3"));
			// The smart-house rows allow no readers; the main unit has 8 inputs and 10 outputs.
			// Their models M1, A1 and D1 are the ones named by the Master M1, Slave A1 and Slave
			// D1 descriptors, so each gets exactly one copy.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SmartHouseMain, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 8, 10, true, true, "M1", "SM1"));
			// The two SmartHouseExtender rows differ in model and in counts: A1 has 10 inputs and
			// 12 outputs, D1 has 12 inputs and 5 outputs. Only the first passes v9Network true.
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SmartHouseExtender, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 10, 12, true, false, "A1", "SA1"));
			fentevoDevices.Add (new DeviceDescriptor (ControllerType.SmartHouseExtender, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 12, 5, true, false, "D1", "SD1"));


			// Commercial-name descriptors, in positional order: commercial name, processor type,
			// communication type, card types, case type, an integer, family, a short tag, display
			// text, controller type, controller model and a Version. Chained calls such as
			// SetMaxReaders(2) and AllowOnMobileApps() must return a value assignable to
			// CommercialNameDescriptor for this initializer to compile. Many entries repeat the
			// same display text and differ only in communication or processor type. Version
			// parsing splits "10.2101.4.14909" into major 10, minor 2101, build 4 and revision
			// 14909. A string that does not parse throws, and that fails the whole static
			// constructor.
			List<CommercialNameDescriptor> commercialNameDescriptors = new List<CommercialNameDescriptor> {
				new CommercialNameDescriptor(
					CnCommercialName.RDR,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485,
					CnCardTypes.Mifare,
					CnCaseType.O,
					0,
					CnCommercialFamilies.A,
					"",
					"READER O-3-A (2019)",
					ControllerType.ProtocolReader,
					"9Y1",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.RDR,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485BT,
					CnCardTypes.Mifare,
					CnCaseType.O,
					0,
					CnCommercialFamilies.A,
					"",
					"READER O-3-A (2019)",
					ControllerType.ProtocolReader,
					"9Y1",
					new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.K,
						0,
						CnCommercialFamilies.A,
						"",
						"READER K-3-A (2019)",
						ControllerType.ProtocolReader,
						"9Y1",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485BT,
						CnCardTypes.Mifare,
						CnCaseType.K,
						0,
						CnCommercialFamilies.A,
						"",
						"READER K-3-A (2019)",
						ControllerType.ProtocolReader,
						"9Y1",
						new Version("10.2.2.12060")),
						new CommercialNameDescriptor(
					CnCommercialName.RDR,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485,
					CnCardTypes.Mifare,
					CnCaseType.O,
					0,
					CnCommercialFamilies.A,
					"A",
					"READER O-3-A",
					ControllerType.ProtocolReader,
					"9Y2",
					new Version("10.2101.4.14909")),

				new CommercialNameDescriptor(
					CnCommercialName.RDR,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485BT,
					CnCardTypes.Mifare,
					CnCaseType.O,
					0,
					CnCommercialFamilies.A,
					"A",
					"READER O-3-A",
					ControllerType.ProtocolReader,
					"9Y2",
					new Version("10.2101.4.14909")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.K,
						0,
						CnCommercialFamilies.A,
						"A",
						"READER K-3-A",
						ControllerType.ProtocolReader,
						"9Y2",
						new Version("10.2101.4.14909")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485BT,
						CnCardTypes.Mifare,
						CnCaseType.K,
						0,
						CnCommercialFamilies.A,
						"A",
						"READER K-3-A",
						ControllerType.ProtocolReader,
						"9Y2",
						new Version("10.2101.4.14909")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.X,
						0,
						CnCommercialFamilies.A,
						"A",
						"READER X-3-A",
						ControllerType.ProtocolReader,
						"9Y2",
						new Version("10.2101.4.14909")),
					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485BT,
						CnCardTypes.Mifare,
						CnCaseType.X,
						0,
						CnCommercialFamilies.A,
						"A",
						"READER X-3-A",
						ControllerType.ProtocolReader,
						"9Y2",
						new Version("10.2101.4.14909")),
					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Old,
						CnCaseType.O,
						0,
						CnCommercialFamilies.B,
						"",
						"READER O-1-B",
						ControllerType.ProtocolReader,
						"9Y0",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.O,
						0,
						CnCommercialFamilies.B,
						"",
						"READER O-3-B",
						ControllerType.ProtocolReader,
						"9Y0",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Old,
						CnCaseType.K,
						0,
						CnCommercialFamilies.B,
						"",
						"READER K-1-B",
						ControllerType.ProtocolReader,
						"9Y0",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.K,
						0,
						CnCommercialFamilies.B,
						"",
						"READER K-3-B",
						ControllerType.ProtocolReader,
						"9Y0",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Old,
						CnCaseType.A,
						0,
						CnCommercialFamilies.B,
						"",
						"READER A-1-B",
						ControllerType.ProtocolReader,
						"9Y0",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.A,
						0,
						CnCommercialFamilies.B,
						"",
						"READER A-3-B",
						ControllerType.ProtocolReader,
						"9Y0",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Old,
						CnCaseType.O,
						0,
						CnCommercialFamilies.S,
						"",
						"READER O-1-S",
						ControllerType.ProtocolReader,
						"9Y0",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.O,
						0,
						CnCommercialFamilies.S,
						"",
						"READER O-3-S",
						ControllerType.ProtocolReader,
						"9Y0",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Old,
						CnCaseType.K,
						0,
						CnCommercialFamilies.S,
						"",
						"READER K-1-S",
						ControllerType.ProtocolReader,
						"9Y0",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.K,
						0,
						CnCommercialFamilies.S,
						"",
						"READER K-3-S",
						ControllerType.ProtocolReader,
						"9Y0",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.O,
						0,
						CnCommercialFamilies.H,
						"",
						"READER O-3-H (2019)",
						ControllerType.ProtocolReader,
						"9Y1",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485BT,
						CnCardTypes.Mifare,
						CnCaseType.O,
						0,
						CnCommercialFamilies.H,
						"",
						"READER O-3-H (2019)",
						ControllerType.ProtocolReader,
						"9Y1",
						new Version("10.4.17.14142")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.K,
						0,
						CnCommercialFamilies.H,
						"",
						"READER K-3-H-4xxx (2019)",
						ControllerType.ProtocolReader,
						"9Y1",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485BT,
						CnCardTypes.Mifare,
						CnCaseType.K,
						0,
						CnCommercialFamilies.H,
						"",
						"READER K-3-H-4Bxx (2019)",
						ControllerType.ProtocolReader,
						"9Y1",
						new Version("10.2.2.12060")),


					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.O,
						0,
						CnCommercialFamilies.H,
						"A",
						"READER O-3-H",
						ControllerType.ProtocolReader,
						"9Y2",
						new Version("10.2101.4.14909")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485BT,
						CnCardTypes.Mifare,
						CnCaseType.O,
						0,
						CnCommercialFamilies.H,
						"A",
						"READER O-3-H",
						ControllerType.ProtocolReader,
						"9Y2",
						new Version("10.2101.4.14909")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.K,
						0,
						CnCommercialFamilies.H,
						"A",
						"READER K-3-H-4xxx",
						ControllerType.ProtocolReader,
						"9Y2",
						new Version("10.2101.4.14909")),

					new CommercialNameDescriptor(
						CnCommercialName.RDR,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485BT,
						CnCardTypes.Mifare,
						CnCaseType.K,
						0,
						CnCommercialFamilies.H,
						"A",
						"READER K-3-H-4Bxx",
						ControllerType.ProtocolReader,
						"9Y2",
						new Version("10.2101.4.14909")),
				// POPULUS
				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.K,
					2,
					CnCommercialFamilies.A,
					"",
					"POPULUS K-3-A",
					ControllerType.PopulusK,
					"1K4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Old,
					CnCaseType.K,
					2,
					CnCommercialFamilies.A,
					"",
					"POPULUS K-1-A",
					ControllerType.PopulusK,
					"1K4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.O,
					2,
					CnCommercialFamilies.A,
					"",
					"POPULUS O-3-A",
					ControllerType.PopulusX,
					"1O4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Old,
					CnCaseType.O,
					2,
					CnCommercialFamilies.A,
					"",
					"POPULUS O-1-A",
					ControllerType.PopulusX,
					"1O4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.X,
					2,
					CnCommercialFamilies.A,
					"",
					"POPULUS X-3-A",
					ControllerType.PopulusX,
					"1X4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Old,
					CnCaseType.X,
					2,
					CnCommercialFamilies.A,
					"",
					"POPULUS X-1-A",
					ControllerType.PopulusX,
					"1X4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.A,
					2,
					CnCommercialFamilies.B,
					"",
					"POPULUS A-3-B",
					ControllerType.PopulusA,
					"1A4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Old,
					CnCaseType.A,
					2,
					CnCommercialFamilies.B,
					"",
					"POPULUS A-1-B",
					ControllerType.PopulusA,
					"1A4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Unknown,
					CnCaseType.P,
					3,
					CnCommercialFamilies.B,
					"",
					"POPULUS P-2-B",
					ControllerType.PopulusV9,
					"1P4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Unknown,
					CnCaseType.P,
					5,
					CnCommercialFamilies.B,
					"",
					"POPULUS P-4-B",
					ControllerType.PopulusV9,
					"1P4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Unknown,
					CnCaseType.P,
					3,
					CnCommercialFamilies.S,
					"",
					"POPULUS P-2-S",
					ControllerType.PopulusV9Slimline,
					"1C4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Unknown,
					CnCaseType.P,
					5,
					CnCommercialFamilies.S,
					"",
					"POPULUS P-4-S",
					ControllerType.PopulusV9Slimline,
					"1C4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Unknown,
					CnCaseType.P,
					16,
					CnCommercialFamilies.B,
					"",
					"POPULUS P-16-B",
					ControllerType.PopulusV9Relay,
					"1E4",
					new Version("10.2.2.12060")),

				// REGIS
				new CommercialNameDescriptor(CnCommercialName.REG,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.E,
					2,
					CnCommercialFamilies.B,
					"",
					"POPULUS F-3-B",
					ControllerType.PopulusF,
					"7E4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.REG,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Old,
					CnCaseType.E,
					2,
					CnCommercialFamilies.B,
					"",
					"POPULUS F-1-B",
					ControllerType.PopulusF,
					"7E4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Unknown,
					CnCaseType.H,
					3,
					CnCommercialFamilies.A,
					"",
					"POPULUS H-2",
					ControllerType.PopulusH,
					"1H4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.POP,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Unknown,
					CnCaseType.H,
					5,
					CnCommercialFamilies.A,
					"",
					"POPULUS H-4",
					ControllerType.PopulusH,
					"1H4",
					new Version("10.2.2.12060")),

				// REX
				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.O,
					2,
					CnCommercialFamilies.A,
					"",
					"REX O-3-A (2019)",
					ControllerType.RexV9,
					"2Y4",
					new Version("10.4.17.14142")),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.K,
					2,
					CnCommercialFamilies.A,
					"",
					"REX K-3-A (2019)",
					ControllerType.RexV9,
					"2Y4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.X,
					2,
					CnCommercialFamilies.A,
					"",
					"REX X-3-A (2019)",
					ControllerType.RexV9,
					"2Y4",
					new Version("10.2.2.12060")).SetMaxReaders(2),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NETBTWiFi,
					CnCardTypes.Mifare,
					CnCaseType.O,
					2,
					CnCommercialFamilies.A,
					"A",
					"REX O-3-A",
					ControllerType.RexV9,
					"2Y5",
					new Version("10.2101.4.14909")).AllowOnMobileApps(),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NETBTWiFi,
					CnCardTypes.Mifare,
					CnCaseType.K,
					2,
					CnCommercialFamilies.A,
					"A",
					"REX K-3-A",
					ControllerType.RexV9,
					"2Y5",
					new Version("10.2101.4.14909")).AllowOnMobileApps(),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NETBTWiFi,
					CnCardTypes.Mifare,
					CnCaseType.X,
					2,
					CnCommercialFamilies.A,
					"A",
					"REX X-3-A",
					ControllerType.RexV9,
					"2Y5",
					new Version("10.2101.4.14909")).SetMaxReaders(2).AllowOnMobileApps(),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NETBT,
					CnCardTypes.Mifare,
					CnCaseType.O,
					2,
					CnCommercialFamilies.A,
					"A",
					"REX O-3-A",
					ControllerType.RexV9,
					"2Y5",
					new Version("10.2101.4.14909")).AllowOnMobileApps(),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NETBT,
					CnCardTypes.Mifare,
					CnCaseType.K,
					2,
					CnCommercialFamilies.A,
					"A",
					"REX K-3-A",
					ControllerType.RexV9,
					"2Y5",
					new Version("10.2101.4.14909")).AllowOnMobileApps(),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NETBT,
					CnCardTypes.Mifare,
					CnCaseType.X,
					2,
					CnCommercialFamilies.A,
					"A",
					"REX X-3-A",
					ControllerType.RexV9,
					"2Y5",
					new Version("10.2101.4.14909")).SetMaxReaders(2).AllowOnMobileApps(),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Unknown,
					CnCaseType.H,
					2,
					CnCommercialFamilies.A,
					"A",
					"ARES H-2-A",
					ControllerType.Ares,
					"2H5",
					new Version("10.2110.4.16009")).AllowOnMobileApps(),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485,
					CnCardTypes.Mifare,
					CnCaseType.K,
					2,
					CnCommercialFamilies.B,
					"",
					"REX K-3-B",
					ControllerType.RexV9,
					"2Y4",
					new Version("10.0.18.11661")),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485,
					CnCardTypes.Old,
					CnCaseType.K,
					2,
					CnCommercialFamilies.B,
					"",
					"REX K-1-B",
					ControllerType.RexV9,
					"2Y4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485,
					CnCardTypes.Mifare,
					CnCaseType.O,
					2,
					CnCommercialFamilies.B,
					"",
					"REX O-3-B",
					ControllerType.RexV9,
					"2Y4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485,
					CnCardTypes.Old,
					CnCaseType.O,
					2,
					CnCommercialFamilies.B,
					"",
					"REX O-1-B",
					ControllerType.RexV9,
					"2Y4",
					new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.A,
						2,
						CnCommercialFamilies.B,
						"",
						"REX A-3-B",
						ControllerType.RexV9,
						"2X3",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Old,
						CnCaseType.A,
						2,
						CnCommercialFamilies.B,
						"",
						"REX A-1-B",
						ControllerType.RexV9,
						"2X3",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.F,
						2,
						CnCommercialFamilies.B,
						"",
						"REX F-3-B",
						ControllerType.RexF,
						"2F4",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Old,
						CnCaseType.F,
						2,
						CnCommercialFamilies.B,
						"",
						"REX F-1-B",
						ControllerType.RexF,
						"2F4",
						new Version("10.2.2.12060")),
					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Remo,
						CnCaseType.A,
						2,
						CnCommercialFamilies.B,
						"",
						"REX A-4-B",
						ControllerType.RexV9,
						"2Y4",
						new Version("10.4.17.14142")),
					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.O,
						2,
						CnCommercialFamilies.C,
						"",
						"REX O-3-C",
						ControllerType.RexV9,
						"2Y4",
						new Version("10.0.18.11661")).AllowOnMobileApps(),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Old,
						CnCaseType.O,
						2,
						CnCommercialFamilies.C,
						"",
						"REX O-1-C",
						ControllerType.RexV9,
						"2Y4",
						new Version("10.0.18.11661")),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Mifare,
						CnCaseType.K,
						2,
						CnCommercialFamilies.C,
						"",
						"REX K-3-C",
						ControllerType.RexV9,
						"2Y4",
						new Version("10.0.18.11661")).AllowOnMobileApps(),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485,
						CnCardTypes.Old,
						CnCaseType.K,
						2,
						CnCommercialFamilies.C,
						"",
						"REX K-1-C",
						ControllerType.RexV9,
						"2Y4",
						new Version("10.0.18.11661")),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NETBTWiFi,
					CnCardTypes.Mifare,
					CnCaseType.O,
					2,
					CnCommercialFamilies.H,
					"",
					"REX O-3-H (2019)",
					ControllerType.RexV9,
					"2Y4",
					new Version("10.4.17.14142")),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NETBTWiFi,
					CnCardTypes.Mifare,
					CnCaseType.K,
					2,
					CnCommercialFamilies.H,
					"",
					"REX K-3-H-4BNW (2019)",
					ControllerType.RexV9,
					"2Y4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.REX,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NETBT,
					CnCardTypes.Mifare,
					CnCaseType.K,
					2,
					CnCommercialFamilies.H,
					"",
					"REX K-3-H-4BNx (2019)",
					ControllerType.RexV9,
					"2Y4",
					new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NET,
						CnCardTypes.Mifare,
						CnCaseType.X,
						2,
						CnCommercialFamilies.H,
						"",
						"REX X-3-H-4xNx (2019)",
						ControllerType.RexV9,
						"2Y4",
						new Version("10.2.2.12060")).SetMaxReaders(2),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NETWIFI,
						CnCardTypes.Mifare,
						CnCaseType.X,
						2,
						CnCommercialFamilies.H,
						"",
						"REX X-3-H-4xNW (2019)",
						ControllerType.RexV9,
						"2Y4",
						new Version("10.2.2.12060")).SetMaxReaders(2),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NETBTWiFi,
						CnCardTypes.Mifare,
						CnCaseType.O,
						2,
						CnCommercialFamilies.H,
						"A",
						"REX O-3-H",
						ControllerType.RexV9,
						"2Y5",
						new Version("10.2101.4.14909")).AllowOnMobileApps(),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NETBTWiFi,
						CnCardTypes.Mifare,
						CnCaseType.K,
						2,
						CnCommercialFamilies.H,
						"A",
						"REX K-3-H-4BNW",
						ControllerType.RexV9,
						"2Y5",
						new Version("10.2101.4.14909")).AllowOnMobileApps(),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NETBT,
						CnCardTypes.Mifare,
						CnCaseType.K,
						2,
						CnCommercialFamilies.H,
						"A",
						"REX K-3-H-4BNx",
						ControllerType.RexV9,
						"2Y5",
						new Version("10.2101.4.14909")).AllowOnMobileApps(),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NET,
						CnCardTypes.Mifare,
						CnCaseType.X,
						2,
						CnCommercialFamilies.H,
						"A",
						"REX X-3-H-4xNx",
						ControllerType.RexV9,
						"2Y5",
						new Version("10.2101.4.14909")).SetMaxReaders(2).AllowOnMobileApps(),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NETWIFI,
						CnCardTypes.Mifare,
						CnCaseType.X,
						2,
						CnCommercialFamilies.H,
						"A",
						"REX X-3-H-4xNW",
						ControllerType.RexV9,
						"2Y5",
						new Version("10.2101.4.14909")).SetMaxReaders(2).AllowOnMobileApps(),

					new CommercialNameDescriptor(
						CnCommercialName.REX,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NET,
						CnCardTypes.Unknown,
						CnCaseType.H,
						2,
						CnCommercialFamilies.H,
						"A",
						"ARES H-2-H",
						ControllerType.Ares,
						"2H5",
						new Version("10.2110.4.16009")).AllowOnMobileApps(),

				// REG
				new CommercialNameDescriptor(
					CnCommercialName.REG,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485,
					CnCardTypes.Mifare,
					CnCaseType.R,
					2,
					CnCommercialFamilies.B,
					"",
					"REGIS R-3-9",
					ControllerType.RegisR,
					"3R4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.REG,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485,
					CnCardTypes.Old,
					CnCaseType.R,
					2,
					CnCommercialFamilies.B,
					"",
					"REGIS R-1-9",
					ControllerType.RegisR,
					"3R4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.REG,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.H,
					2,
					CnCommercialFamilies.B,
					"",
					"REGIS H-3-B",
					ControllerType.RegisH,
					"3H4",
					new Version("10.2.2.12060")),

				new CommercialNameDescriptor(
					CnCommercialName.REG,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Old,
					CnCaseType.H,
					2,
					CnCommercialFamilies.B,
					"",
					"REGIS H-1-B",
					ControllerType.RegisH,
					"3H4",
					new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REG,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NET,
						CnCardTypes.Mifare,
						CnCaseType.S,
						2,
						CnCommercialFamilies.B,
						"",
						"REGIS S-3-B",
						ControllerType.RegisS,
						"7S4",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REG,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NET,
						CnCardTypes.Old,
						CnCaseType.S,
						2,
						CnCommercialFamilies.B,
						"",
						"REGIS S-1-B",
						ControllerType.RegisS,
						"7S4",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REG,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NET,
						CnCardTypes.Mifare,
						CnCaseType.F,
						2,
						CnCommercialFamilies.B,
						"",
						"REGIS F-3-B",
						ControllerType.RegisF,
						"7F4",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REG,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NET,
						CnCardTypes.Old,
						CnCaseType.F,
						2,
						CnCommercialFamilies.B,
						"",
						"REGIS F-1-B",
						ControllerType.RegisF,
						"7F4",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REG,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NET,
						CnCardTypes.Mifare,
						CnCaseType.T,
						2,
						CnCommercialFamilies.B,
						"",
						"REGIS T-3-B",
						ControllerType.RegisT,
						"3T4",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REG,
						CnProcessorType.LPC40xx,
						CnCommunicationType.RS485NET,
						CnCardTypes.Old,
						CnCaseType.T,
						2,
						CnCommercialFamilies.B,
						"",
						"REGIS T-1-B",
						ControllerType.RegisT,
						"3T4",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REG,
						CnProcessorType.STM32H7,
						CnCommunicationType.RS485NET,
						CnCardTypes.Mifare,
						CnCaseType.T,
						2,
						CnCommercialFamilies.B,
						"",
						"REGIS T-3-B",
						ControllerType.RegisT,
						"3T6",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REG,
						CnProcessorType.STM32H7,
						CnCommunicationType.RS485NET,
						CnCardTypes.Old,
						CnCaseType.T,
						2,
						CnCommercialFamilies.B,
						"",
						"REGIS T-1-B",
						ControllerType.RegisT,
						"3T6",
						new Version("10.2.2.12060")),
					new CommercialNameDescriptor(
						CnCommercialName.REG,
						CnProcessorType.LPC40xx,
						CnCommunicationType.WiFiUSB,
						CnCardTypes.Mifare,
						CnCaseType.Z,
						0,
						CnCommercialFamilies.B,
						"",
						"REGIS Z-3-B",
						ControllerType.RegisZ,
						"7Z4",
						new Version("10.2.2.12060")),

					new CommercialNameDescriptor(
						CnCommercialName.REG,
						CnProcessorType.LPC40xx,
						CnCommunicationType.WiFiUSB,
						CnCardTypes.Old,
						CnCaseType.Z,
						0,
						CnCommercialFamilies.B,
						"",
						"REGIS Z-1-B",
						ControllerType.RegisZ,
						"7Z4",
						new Version("10.2.2.12060")),
				new CommercialNameDescriptor(
					CnCommercialName.REG,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.H,
					2,
					CnCommercialFamilies.O,
					"",
					"REGIS H-3-B",
					ControllerType.RegisH,
					"3H3",
					new Version("10.2101.0.14800")),

				new CommercialNameDescriptor(
					CnCommercialName.REG,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Old,
					CnCaseType.H,
					2,
					CnCommercialFamilies.O,
					"",
					"REGIS H-1-B",
					ControllerType.RegisH,
					"3H3",
					new Version("10.2101.0.14800")),

				new CommercialNameDescriptor(
					CnCommercialName.REG,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Mifare,
					CnCaseType.T,
					2,
					CnCommercialFamilies.O,
					"",
					"REGIS T-3-B",
					ControllerType.RegisH,
					"3T3",
					new Version("10.2101.0.14800")),

				new CommercialNameDescriptor(
					CnCommercialName.REG,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485NET,
					CnCardTypes.Old,
					CnCaseType.T,
					2,
					CnCommercialFamilies.O,
					"",
					"REGIS T-1-B",
					ControllerType.RegisH,
					"3T3",
					new Version("10.2101.0.14800")),

				new CommercialNameDescriptor(
					CnCommercialName.GUM,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485BT,
					CnCardTypes.Mifare,
					CnCaseType.G,
					2,
					CnCommercialFamilies.H,
					"",
					"GUMBI G-3-H",
					ControllerType.GumbiG,
					"3G4",
					new Version("10.2101.5.14962")),

				new CommercialNameDescriptor(
					CnCommercialName.GUM,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485BT,
					CnCardTypes.Mifare,
					CnCaseType.N,
					2,
					CnCommercialFamilies.H,
					"",
					"GUMBI N-3-H",
					ControllerType.GumbiN,
					"3N4",
					new Version("10.2101.5.14962")),

				new CommercialNameDescriptor(
					CnCommercialName.NEO,
					CnProcessorType.LPC40xx,
					CnCommunicationType.RS485,
					CnCardTypes.Unknown,
					CnCaseType.K,
					0,
					CnCommercialFamilies.B,
					"",
					"NEO-K",
					ControllerType.KeyManagerV9,
					"5M4",
					new Version("10.4.17.14142")),
				new CommercialNameDescriptor(
					CnCommercialName.SM1,
					CnProcessorType.STM32H7,
					CnCommunicationType.RS485NET,
					CnCardTypes.Unknown,
					CnCaseType.H,
					10,
					CnCommercialFamilies.A,
					"",
					"Master M1",
					ControllerType.SmartHouseMain,
					"M1",
					new Version("10.2203.4.16816")),
				new CommercialNameDescriptor(
					CnCommercialName.SA1,
					CnProcessorType.STM32H7,
					CnCommunicationType.RS485,
					CnCardTypes.Unknown,
					CnCaseType.H,
					12,
					CnCommercialFamilies.A,
					"",
					"Slave A1",
					ControllerType.SmartHouseExtender,
					"A1",
					new Version("10.2203.4.16816")),
				new CommercialNameDescriptor(
					CnCommercialName.SD1,
					CnProcessorType.STM32H7,
					CnCommunicationType.RS485,
					CnCardTypes.Unknown,
					CnCaseType.H,
					4,
					CnCommercialFamilies.A,
					"",
					"Slave D1",
					ControllerType.SmartHouseExtender,
					"D1",
					new Version("10.2203.4.16816"))
			};

			// Adds every listed descriptor to the shared
			// FentevoCommercialNames.fentevoCommercialNames collection, keyed by its
			// CommercialNameKey. This is the only place in this file where the local list is read
			// after it is built.
			foreach (CommercialNameDescriptor commercialName in commercialNameDescriptors)
				FentevoCommercialNames.fentevoCommercialNames.Add(commercialName.CommercialNameKey, commercialName);

			// Copies are collected in a separate list and appended only after the loop. Each
			// FirstOrDefault lookup therefore searches the base rows alone, even though
			// fentevoDevices is the list that receives the copies.
			List<DeviceDescriptor> jcnDevices = new List<DeviceDescriptor>();
			// The outer loop reads the models from
			// FentevoCommercialNames.commercialNameDescriptors rather than from the local list,
			// and Distinct visits each model string once. For example, all seventeen descriptors
			// naming 2Y4 lead to a single pass for 2Y4, in which the inner loop adds all seventeen
			// copies.
			foreach (string ControllerModel in FentevoCommercialNames.commercialNameDescriptors.Select(dev => dev.ControllerModel).Distinct()) {
				// Picks the first base row whose controllerModel equals the model, using ordinal,
				// case-sensitive string equality. Every model a commercial descriptor names needs
				// a base row, because originalDevice's fields are read below with no null check.
				// For the descriptors listed in this constructor, each named model matches exactly
				// one base row.
				DeviceDescriptor originalDevice = (fentevoDevices.Where(jd => jd.controllerModel == ControllerModel).FirstOrDefault());
				// For each descriptor of this model, builds a new row whose hardware fields all
				// come from the base row and passes the descriptor as the extra last argument. The
				// descriptor's own ControllerType, its integer and any SetMaxReaders value are not
				// read here, so, for example, the 1O4 copies carry PopulusO.
				foreach (CommercialNameDescriptor commercialNameDescriptor in FentevoCommercialNames.commercialNameDescriptors.Where(jcn => jcn.ControllerModel == ControllerModel))
					jcnDevices.Add(new DeviceDescriptor(
						originalDevice.controllerType,
						originalDevice.controllerKind,
						originalDevice.controllerSounds,
						originalDevice.screenResoluton,
						originalDevice.readerType,
						originalDevice.maxReaders,
						originalDevice.maxInputs,
						originalDevice.maxOutputs,
						originalDevice.v7Legacy,
						originalDevice.v9Network,
						originalDevice.controllerModel,
						originalDevice.controllerFirmwareVersion,
						commercialNameDescriptor));
			}
			// Appends the copies after every base row. They are grouped by model in the order each
			// model first appears, and keep descriptor order within a group. A first-match search
			// by model still returns the base row. The two rows added after this are built without
			// a commercial descriptor argument.
			fentevoDevices.AddRange(jcnDevices);

			// Zkteco
			fentevoDevices.Add(new DeviceDescriptor(ControllerType.ZK_TF1700_BW, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Finger_Zk, 1, 1, 1, false, false, "ZEM760", "ZEM760"));

			// 3rd
			fentevoDevices.Add(new DeviceDescriptor(ControllerType.ThirdPartyVirtual, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 1, 1, false, false, "", ""));
		}
	}
}
