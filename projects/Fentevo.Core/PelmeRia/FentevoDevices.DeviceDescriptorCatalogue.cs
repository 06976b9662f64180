/*
 * Looks up device descriptors in a shared catalogue list by controller type, model string or
 * commercial-name bytes, falling back to the CTOUCHG_D1 descriptor when nothing matches. The
 * static fields are set in declaration order when the type initializes: the catalogue reference
 * first, then the default descriptor, then sets of controller types derived from catalogue flags,
 * which later answer the IsFingerController and IsScreenController checks. Validation helpers test
 * whether a model and firmware pair or a type and resolution pair exists in the catalogue, and
 * whether a finger template count fits its type's limit. Keypad asset helpers turn a descriptor
 * and an integer firmware version into ordered file-name lists and load their bytes from the
 * Config image and sound dictionaries.
 */
using Fentevo;
using Fentevo.Devices;
using Fentevo.Definitions;
using Fentevo.FentevoLib;
using Fentevo.Utils;
using PelmeRia.DevicesTable;
using System.Collections.Generic;
using System.Linq;
using System;
using Fentevo.Extensions;

namespace PelmeRia
{
    public static class FentevoDevices
    {
        /// <summary>
        /// Equals the largest count that CheckMaxFingerTemplates accepts for FINGER_TEMPLATE_NONE,
        /// where the bound is count &lt; 9500.
        /// </summary>
        public const int RexF_MaxFingerTemplates = 9499;

        /// <summary>
        /// Read by IsFingerReader while FingerControllers is being initialized, so it must stay
        /// declared above that field; if it were still null at that point, Contains would throw and
        /// type initialization would fail.
        /// </summary>
        public static ReaderType[] FingerReaders = new ReaderType[]
        {
            ReaderType.RDR_FINGER,
            ReaderType.RDR_FINGERV10,
            ReaderType.RDR_FINGERV11K2560,
            ReaderType.RDR_FINGERV11K5120,
            ReaderType.RDR_FINGER_PRINT,
        };

        public static ReaderType[] ProtocolReaders = new ReaderType[]
        {
            ReaderType.RDR_NONENET,
            ReaderType.RDR_NONENETV10,
            ReaderType.RDR_NONENETV11
        };

        /// <summary>
        /// Holds the same List object as FentevoDeviceDescriptor.fentevoDevices, not a copy, so the
        /// Where-based lookups below see later changes to that list, while the HashSet fields built
        /// at initialization do not.
        /// </summary>
        private static List<DeviceDescriptor> fentevoDevices = FentevoDeviceDescriptor.fentevoDevices;
        /// <summary>
        /// This line must stay after the line above, because GetByControllerType reads
        /// fentevoDevices. While this initializer runs, defaultDevice is still null, so if the
        /// catalogue has no CTOUCHG_D1 entry, defaultDevice stays null.
        /// </summary>
        private static DeviceDescriptor defaultDevice = GetByControllerType(ControllerType.CTOUCHG_D1);
        /// <summary>
        /// Each set holds the distinct controller types whose descriptors have the given flag,
        /// computed once at type initialization. A type is included if any one of its descriptors
        /// qualifies.
        /// </summary>
        public static readonly HashSet<ControllerType> V7to9Controllers = new HashSet<ControllerType>(fentevoDevices.Where(d => d.v7Legacy).Select(d => d.controllerType));
        public static readonly HashSet<ControllerType> V9NetControllers = new HashSet<ControllerType>(fentevoDevices.Where(d => d.v9Network).Select(d => d.controllerType));
        /// <summary>
        /// FingerControllers is built by calling IsFingerReader, so it depends on FingerReaders
        /// being initialized first.
        /// </summary>
        public static readonly HashSet<ControllerType> FingerControllers = new HashSet<ControllerType>(fentevoDevices.Where(d => IsFingerReader(d.readerType)).Select(d => d.controllerType));
        public static readonly HashSet<ControllerType> ScreenControllers = new HashSet<ControllerType>(fentevoDevices.Where(d => d.screenResoluton != ScreenResoluton.SCREEN_NONE).Select(d => d.controllerType));

        /// <summary>
        /// Returns the first matching descriptor in catalogue order. If no descriptor matches, it
        /// returns defaultDevice, which is null when no CTOUCHG_D1 entry exists.
        /// </summary>
        public static DeviceDescriptor GetByControllerType(ControllerType controllerType)
        {
            var inner = fentevoDevices.Where(jds => jds.controllerType == controllerType);

            if (inner.Any())
            {
                return inner.FirstOrDefault();
            }

            return defaultDevice;
        }

        /// <summary>
        /// Returns one descriptor for each distinct commercialName among the entries of this
        /// controller type, keeping the first one of each in catalogue order. GroupBy uses the
        /// commercialName type's own equality and puts null names into one group. When nothing
        /// matches, the result is an empty list, never null.
        /// </summary>
        public static List<DeviceDescriptor> GetAllForControllerType(ControllerType controllerType)
        {
            List<DeviceDescriptor> inner = new List<DeviceDescriptor>();

            var devices = fentevoDevices.Where(jds => jds.controllerType == controllerType);

            if (devices.Any()) 
            {
                inner = devices.GroupBy(d => d.commercialName).Select(d => d.First()).ToList();
            }

            return inner;
        }

        /// <summary>
        /// Uses defaultDevice as the preferred descriptor, so controllerType CTOUCHG_D1 wins when
        /// several catalogue entries share the model string.
        /// </summary>
        public static DeviceDescriptor GetByControllerModel(string controllerModel)
        {
            return GetByControllerModel(controllerModel, defaultDevice);
        }

        /// <summary>
        /// controllerModel must not be null, and expectedDevice must not be null whenever at least
        /// one entry matches the model, because the ordering reads expectedDevice.controllerType.
        /// </summary>
        public static DeviceDescriptor GetByControllerModel(string controllerModel, DeviceDescriptor expectedDevice)
        {
            // Remove trailing whitespace
            string trimmedModel = controllerModel.TrimEnd(null);
            // Ordering by a bool in descending order puts true first, and the sort is stable, so
            // catalogue order is kept inside each group. Example: entries A and B both have model
            // "X", and the expected type is B's type, so B is returned even though A comes first.
            DeviceDescriptor inner =
                fentevoDevices
                    .Where(d => d.controllerModel == trimmedModel)
                    .OrderByDescending(d => d.controllerType == expectedDevice.controllerType)
                    .FirstOrDefault();
            // Falls back to defaultDevice rather than null when no model matches, so callers get
            // null only if the catalogue lacks CTOUCHG_D1.
            return inner ?? defaultDevice;
        }

        /// <summary>
        /// The commercial-name bytes take priority. The model string is consulted only when
        /// commercialName is null or matches no entry, and then the defaultDevice fallback of the
        /// two-argument overload applies.
        /// </summary>
        public static DeviceDescriptor GetByControllerModel(string controllerModel, DeviceDescriptor expectedDevice, byte[] commercialName)
        {
            DeviceDescriptor inner = GetByCommercialName(commercialName, expectedDevice) ?? GetByControllerModel(controllerModel, expectedDevice);
            return inner;
        }

        /// <summary>
        /// Returns null instead of defaultDevice when nothing matches, so the ?? in the
        /// three-argument overload can fall through to the model lookup.
        /// </summary>
        private static DeviceDescriptor GetByCommercialName(byte[] commercialName, DeviceDescriptor expectedDevice)
        {
            if (commercialName == null) return null;

            // SequenceEqual is true only for equal length and equal bytes in the same order.
            // Entries without a commercial name are skipped, and ties are broken toward
            // expectedDevice's controller type, as in the model lookup.
            var inner =
                fentevoDevices
                    .Where(d => d.commercialName != null && d.commercialName.CommercialNameKey.SequenceEqual(commercialName))
                    .OrderByDescending(d => d.controllerType == expectedDevice.controllerType)
                    .FirstOrDefault();
            return inner;
        }

        /// <summary>
        /// The model must match exactly, with no trimming here. The firmware test is a prefix match
        /// against the catalogue value: a catalogue version "9.08.28" matches an argument of "9.08"
        /// but not "9.08.280".
        /// </summary>
        public static bool CheckFirmwareVersion(string controllerModel, string controllerFirmwareVersion)
        {
            var inner =
                fentevoDevices.Where(jds => jds.controllerModel == controllerModel && jds.controllerFirmwareVersion.StartsWith(controllerFirmwareVersion));

            return inner.Any();

        }

        /// <summary>
        /// FINGER_TEMPLATE_NONE allows up to 9499 templates, the three named template types allow
        /// up to 989, and any other enum value throws ArgumentOutOfRangeException instead of
        /// returning false.
        /// </summary>
        public static bool CheckMaxFingerTemplates(FingerTemplateType type, int count)
        {
            switch (type)
            {
                case FingerTemplateType.FINGER_TEMPLATE_BIOKEY:
                case FingerTemplateType.FINGER_TEMPLATE_V10:
                case FingerTemplateType.FINGER_TEMPLATE_V11:
                    return (count < 990);
                case FingerTemplateType.FINGER_TEMPLATE_NONE:
                    return (count < 9500);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, "Finger template type is not supported!");
            }
        }

        /// <summary>
        /// True only if some single catalogue entry has both this controller type and this
        /// resolution.
        /// </summary>
        public static bool CheckScreenResoluton(ControllerType controllerType, ScreenResoluton screenResoluton)
        {
            var inner =
                fentevoDevices.Where(jds => jds.controllerType == controllerType && jds.screenResoluton == screenResoluton);

            return inner.Any();
        }

        /// <summary>
        /// firmwareVersion is an integer threshold: below 90500 no images, from 90500 to 90799 the
        /// older name table, and 90800 or higher the newer one.
        /// </summary>
        public static  List<byte[]> GetDefaultKeypadImages(DeviceDescriptor deviceDescriptor, int firmwareVersion)
        {

            string[] fileNames;
            if (firmwareVersion < 90500)
            {
                fileNames = new string[0];
            }
            else if(firmwareVersion < 90800) {
                fileNames = GetDefaultKeypadImageFileNames90500(deviceDescriptor, firmwareVersion);
            }
            else {
                fileNames = GetDefaultKeypadImageFileNames90800(deviceDescriptor, firmwareVersion);
            }

            // The output list has one entry per file name in the same order. A null name or a file
            // missing from Config.DefaultKeypadImages becomes an empty byte array, so image slot
            // positions stay aligned. For example, ETHG_K1 yields two empty arrays from new
            // string[2].
            List<byte[]> inner = new List<byte[]>();
            foreach (string filename in fileNames) {
                if (!String.IsNullOrEmpty(filename) && Config.DefaultKeypadImages.TryGetValue(filename, out var data)) {
                    inner.Add(data);
                }
                else {
                    inner.Add(new byte[0]);
                }
            }

            return inner;
        }

        /// <summary>
        /// The firmwareVersion parameter is not read here. An SMG_T1 with a resolution other than
        /// the two listed breaks out of the switch, and it and any unlisted controller type get an
        /// empty array.
        /// </summary>
        private static string[] GetDefaultKeypadImageFileNames90500(DeviceDescriptor deviceDescriptor,
            int firmwareVersion)
        {
            switch (deviceDescriptor.controllerType)
            {
                case ControllerType.ETHG_D1:
                case ControllerType.ETHG_K1:
                    return new string[2];
                case ControllerType.ETHG_V8:
                case ControllerType.ETHG_V9:
                case ControllerType.GSMG:
                    return new []
                    {
                        "back_s_v.jig",
                        "back_s_h.jig"
                    };
                case ControllerType.SEG_M1:
                    return new[]
                    {
                        "back_h_v.jig", "back_h_h.jig", "br_h.jig", "bg_h.jig", "bb_h.jig"
                    };
                case ControllerType.SMG_M2:
                    return new[]
                    {
                        "back_t_v.jig", "back_t_h.jig", "br_m.jig", "bg_m.jig", "bb_m.jig", "tg_m.jig", "to_m.jig", "td_m.jig"
                    };
                case ControllerType.SMG_T1:
                    switch (deviceDescriptor.screenResoluton)
                    {
                        case ScreenResoluton.SCREEN_UNISTAR:
                            return new[]
                            {
                                "back_t_v.jig", "back_t_h.jig", "br_t.jig", "bg_t.jig", "bb_t.jig", "tg_t.jig", "to_t.jig", "td_t.jig"
                            };
                        case ScreenResoluton.SCREEN_320_160:
                            return new[]
                            {
                                "back_tb_v.jig", "back_tb_h.jig", "br_tb.jig", "bg_tb.jig", "bb_tb.jig", "tg_tb.jig", "to_tb.jig", "td_tb.jig"
                            };
                    }
                    break;
            }

            return new string[0];
        }

        /// <summary>
        /// The first two slots are the background images: names change at firmware 90828 through
        /// useNewFiles, while the other slots are fixed per type. Null entries mark slots that
        /// become empty byte arrays in GetDefaultKeypadImages.
        /// </summary>
        private static string[] GetDefaultKeypadImageFileNames90800(DeviceDescriptor deviceDescriptor,
            int firmwareVersion)
        {
            // Example: firmware 90827 gives false and keeps the back_* backgrounds, while 90828
            // gives true and uses the *_ozadje files.
            bool useNewFiles = firmwareVersion >= 90828;
            switch (deviceDescriptor.controllerType)
            {
                case ControllerType.ETHG_D1:
                    return new[]
                    {
                        "Gumbi3G4-ozadje.jig", "Gumbi3G4-ozadje.jig", "GumbiG-Alarm-64x53-2.jig", "GumbiG-Alarm-64x53-1.jig", null, 
                        "GumbiG-alarm-100x230-OFF.jig", "GumbiG-alarm-100x230-ON.jig", "GumbiG-alarm-100x230-ALARM.jig", null,
                        "GumbiG-Info-152x112-service-1.jig", "GumbiG-Info-152x112-phone-1.jig", "GumbiG-Info-152x112-no-disturb-1.jig", "GumbiG-Info-152x112-clean-1.jig",
                        "GumbiG-Info-service-13.jig", "GumbiG-Info-service-11.jig", "GumbiG-Info-phone-13.jig", "GumbiG-Info-phone-11.jig",
                        "GumbiG-Info-no-disturb-13.jig", "GumbiG-Info-no-disturb-11.jig", "GumbiG-Info-clean-13.jig", "GumbiG-Info-clean-11.jig",
                        "GumbiG-Num1-74x53-pop-3.jig", "GumbiG-Num1-74x53-pop-2.jig", "GumbiG-Num1-74x53-pop-4.jig", 
                        "GumbiG-Numeric1-74x53-17.jig", "GumbiG-Numeric1-74x53-18.jig", 
                        "GumbiG-Numeric2-100x53-1.jig", "GumbiG-Numeric2-100x53-2.jig", "GumbiG-Numeric2-100x53-17.jig", "GumbiG-Numeric2-100x53-18.jig", 
                        "GumbiG-Regis-business-1.jig", "GumbiG-Regis-private-2.jig", "GumbiG-Regis-info-4.jig", "GumbiG-Regis-cancel-9.jig",
                        "GumbiG-Status-roka-rdeca.jig", "GumbiG-Status-roka-zelena.jig",
                        "GumbiG-stikalo-crno-z-obrobo-CRNO1.jig", "GumbiG-stikalo-crno-z-obrobo-RUMENO1.jig",
                        "GumbiG-Thermostat-58x53-1.jig", "GumbiG-Thermostat-100x53-2.jig", "GumbiG-Thermostat-ozadje.jig", "GumbiG-Thermostat-100x53-zeleno.jig",
                        "GumbiG-cardHolder-RDECA84x106.jig", "GumbiG-cardHolder-ZELENA84x106.jig"
                    };
                case ControllerType.ETHG_K1:
                    // Returns two null slots, which GetDefaultKeypadImages turns into two empty
                    // byte arrays.
                    return new string[2];
                case ControllerType.ETHG_V8:
                case ControllerType.ETHG_V9:
                case ControllerType.GSMG:
                    return new[]
                    {
                        useNewFiles ? "RegisSF_VER_ozadje.jig" : "back_s_h.jig",
                        useNewFiles ? "back_s_v.jig" : "back_s_v.jig",
                    };
                case ControllerType.SEG_M1:
                    return new[]
                    {
                        useNewFiles ? "RegisH_VER_ozadje.jig" : "back_h_h.jig",
                        useNewFiles ? "RegisH_HOR_ozadje.jig" : "back_h_v.jig",
                        "RegisH_H_154x78POSLOVNO.jig", "RegisH_H_154x78PRIVATNO.jig", "RegisH_H_154x78IZREDNO.jig", "RegisH_H_154x78INFO.jig", 
                        "RegisH_H_154x78URA.jig", "RegisH_H_154x78PREKLICI.jig", "RegisH_Fentevo130x28.jig", "RegisH_H_154x78PRAZNO.jig", 
                        "RegisH_V_130x105POSLOVNO.jig", "RegisH_V_130x105PRIVATNO.jig", "RegisH_V_130x105IZREDNO.jig", "RegisH_V_130x105INFO.jig", 
                        "RegisH_V_130x105URA.jig", "RegisH_V_130x105PREKLICI.jig", null, "RegisH_V_130x105PRAZNO.jig"
                    };
                case ControllerType.SMG_M2:
                    return new[]
                    {
                        useNewFiles ? "Regis3T3-M_VER_ozadje.jig" : "back_t_h.jig",
                        useNewFiles ? "Regis3T3-M_HOR_ozadje.jig" : "back_t_v.jig",
                        "RegisM_H_258x129POSLOVNO.jig", "RegisM_H_258x129PRIVATNO.jig", "RegisM_H_258x129IZREDNO.jig", "RegisM_H_258x129INFO.jig", 
                        "RegisM_H_258x129URA.jig", "RegisM_H_258x129PREKLICI.jig", "RegisM_Fentevo192x48.jig", "RegisM_H_258x129PRAZNO.jig", 
                        "RegisM_V_232x176POSLOVNO.jig", "RegisM_V_232x176PRIVATNO.jig", "RegisM_V_232x176IZREDNO.jig", "RegisM_V_232x176INFO.jig", 
                        "RegisM_V_232x176URA.jig", "RegisM_V_232x176PREKLICI.jig", null, "RegisM_V_232x176PRAZNO.jig"
                    };
                case ControllerType.SMG_T1:
                    switch (deviceDescriptor.screenResoluton)
                    {
                        case ScreenResoluton.SCREEN_UNISTAR:
                            return new[]
                            {
                                useNewFiles ? "Regis3T3-M_VER_ozadje.jig" : "back_t_h.jig",
                                useNewFiles ? "Regis3T3-M_HOR_ozadje.jig" : "back_t_v.jig",
                                "Regis3T3_H_258x124POSLOVNO.jig", "Regis3T3_H_258x124PRIVATNO.jig", "Regis3T3_H_258x124IZREDNO.jig", "Regis3T3_H_258x124INFO.jig", 
                                "Regis3T3_H_258x124URA.jig", "Regis3T3_H_258x124PREKLICI.jig", "Regis3T3_Fentevo192x48.jig", "Regis3T3_H_258x124PRAZNO.jig", 
                                "Regis3T3_V_216x176POSLOVNO.jig", "Regis3T3_V_216x176PRIVATNO.jig", "Regis3T3_V_216x176IZREDNO.jig", "Regis3T3_V_216x176INFO.jig", 
                                "Regis3T3_V_216x176URA.jig", "Regis3T3_V_216x176PREKLICI.jig", null, "Regis3T3_V_216x176PRAZNO.jig"
                            };
                        case ScreenResoluton.SCREEN_320_160:
                            // Below 90827 the older 18-slot table is used. Since useNewFiles needs
                            // 90828 or higher, its ternaries always choose the back_tb_* names in
                            // this branch.
                            if (firmwareVersion < 90827)
                            {
                                return new[]
                                {
                                    useNewFiles ? "Regis3T4_VER_ozadje.jig" : "back_tb_h.jig",
                                    useNewFiles ? "Regis3T4_HOR_ozadje.jig" : "back_tb_v.jig",
                                    "Regis3T4_H_332x155POSLOVNO.jig", "Regis3T4_H_332x155PRIVATNO.jig", "Regis3T4_H_332x155IZREDNO.jig", "Regis3T4_H_332x155INFO.jig",
                                    "Regis3T4_H_332x155URA.jig", "Regis3T4_H_332x155PREKLICI.jig", "Regis3T4_Fentevo192x58.jig", "Regis3T4_H_332x155PRAZNO.jig",
                                    "Regis3T4_V_292x228POSLOVNO.jig", "Regis3T4_V_292x228PRIVATNO.jig", "Regis3T4_V_292x228IZREDNO.jig", "Regis3T4_V_292x228INFO.jig",
                                    "Regis3T4_V_292x228URA.jig", "Regis3T4_V_292x228PREKLICI.jig", null, "Regis3T4_V_292x228PRAZNO.jig"
                                };
                            }
                            // From 90827 on, a 23-slot table with extra VHOD and IZHOD entries is
                            // used. At exactly 90827 it still takes the old backgrounds, and from
                            // 90828 on it takes the Regis3T4_*_ozadje ones.
                            return new[]
                            {
                                useNewFiles ? "Regis3T4_VER_ozadje.jig" : "back_tb_h.jig",
                                useNewFiles ? "Regis3T4_HOR_ozadje.jig" : "back_tb_v.jig",
                                "Regis3T4_H_248x155POSLOVNO.jig", "Regis3T4_H_248x155PRIVATNO.jig", "Regis3T4_H_248x155IZREDNO.jig", "Regis3T4_H_248x155INFO.jig", 
                                "Regis3T4_H_248x155URA.jig", "Regis3T4_H_248x155VHOD.jig", "Regis3T4_H_248x155IZHOD.jig", "Regis3T4_H_248x155PREKLICI.jig", 
                                "Regis3T4_Fentevo192x58.jig", "Regis3T4_H_248x155PRAZNO.jig", null,
                                "Regis3T4_V_292x168POSLOVNO.jig", "Regis3T4_V_292x168PRIVATNO.jig", "Regis3T4_V_292x168IZREDNO.jig", "Regis3T4_V_292x168INFO.jig", 
                                "Regis3T4_V_292x168URA.jig", "Regis3T4_V_292x168VHOD.jig", "Regis3T4_V_292x168IZHOD.jig", "Regis3T4_V_292x168PREKLICI.jig", null, "Regis3T4_V_292x168PRAZNO.jig"
                            };
                    }

                    // Any other SMG_T1 resolution falls through to the empty array below.
                    break;
            }

            return new string[0];
        }

        /// <summary>
        /// Only SOUNDS_STANDARD maps to file names, so any other controllerSounds value gives an
        /// empty list.
        /// </summary>
        public static List<byte[]> GetDefaultKeypadSounds(DeviceDescriptor deviceDescriptor, int firmwareVersion)
        {
            string[] fileNames = new string[0];


            switch (deviceDescriptor.controllerSounds)
            {
                case ControllerSounds.SOUNDS_STANDARD:
                    fileNames = new []
                    {
                        "error.raw", "ok.raw", "click.raw", "ring.raw", "warning.raw", "alarm.raw", "ok6x.raw", "ok3x.raw", "ok2x.raw"
                    };
                    break;
            }

            // Unlike the image loader, a sound file missing from Config.DefaultKeypadSounds is
            // skipped rather than replaced by an empty array. The returned list can therefore be
            // shorter than the name list, with later sounds shifted forward.
            List<byte[]> inner = new List<byte[]>();
            foreach (string filename in fileNames) {
                if (Config.DefaultKeypadSounds.TryGetValue(filename,out var data)) {
                    inner.Add(data);
                }
            }

            return inner;
        }

        /// <summary>
        /// RS485 controllers get address 254, and every other ControllerKind gets 255.
        /// </summary>
        public static byte GetDefaultAddress(ControllerKind controllerKind)
        {
            switch(controllerKind)
            {
                case ControllerKind.RS485:
                    return 254;
            }
            return 255;
        }
        /// <summary>
        /// Reads the set built at type initialization, so catalogue entries added later are not
        /// seen, unlike GetByControllerType.
        /// </summary>
        public static bool IsFingerController(ControllerType ctrlType)
        {
            return FingerControllers.Contains(ctrlType);
        }

        /// <summary>
        /// Linear search of the FingerReaders array.
        /// </summary>
        public static bool IsFingerReader(ReaderType rdrType)
        {
            return FingerReaders.Contains(rdrType);
        }

        /// <summary>
        /// True for any controller type that has at least one catalogue entry with a resolution
        /// other than SCREEN_NONE.
        /// </summary>
        public static bool IsScreenController(ControllerType ctrlType)
        {
            return ScreenControllers.Contains(ctrlType);
        }

        /// <summary>
        /// Has an empty body and runs no code of its own.
        /// </summary>
        public static void Init()
        {

        }
    }
}
