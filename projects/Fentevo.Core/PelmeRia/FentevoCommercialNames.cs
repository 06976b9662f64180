using Fentevo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRia
{
    public static class FentevoCommercialNames
    {

        /// <summary>
        /// Keyed by content through SequenceEqualComparer, so a freshly built 16-byte masked array
        /// finds its entry; default reference equality never would.
        /// </summary>
        public static Dictionary<byte[], CommercialNameDescriptor> fentevoCommercialNames = new Dictionary<byte[], CommercialNameDescriptor>(new SequenceEqualComparer<byte>());

        public static List<CommercialNameDescriptor> commercialNameDescriptors { get { return (fentevoCommercialNames.Values.ToList()); } }


        public static CommercialNameDescriptor GetDescriptorByCommercialNameData(byte[] commercialNameData)
        {

            if ((commercialNameData != null) && (commercialNameData.Length != 0))
            {
                // Input must hold at least 16 bytes, or BlockCopy throws; bytes past 16 play no
                // part in the match.
                byte[] idByteArrayKey = new byte[16];

                Buffer.BlockCopy(commercialNameData, 0, idByteArrayKey, 0, 16);                   //we make a copy since we need to mask bytes before looking up the table
                idByteArrayKey[9] = 0;                                                            //erase device id since this may vary depending on the firmware release
                idByteArrayKey[10] = 0;                                                           //ditto for the device subtype                                                

                idByteArrayKey[12] = 0;                                                           //date codes may vary but these are not needed since we already have the date code information
                idByteArrayKey[13] = 0;
                idByteArrayKey[14] = 0;
                idByteArrayKey[15] = 0;

                if (fentevoCommercialNames.TryGetValue(idByteArrayKey, out CommercialNameDescriptor commercialNameDescriptor))
                {
                    // Type and subtype are applied only when neither byte is 0x20 or 0xFF, so a
                    // descriptor keeps its earlier values when the device reports either marker.
                    if ((commercialNameData[9] != 0x20) && (commercialNameData[9] != 0xFF) && (commercialNameData[10] != 0x20) && (commercialNameData[10] != 0xFF))
                    {
                        // This changes the shared descriptor held in the table, so every later
                        // caller sees these values.
                        commercialNameDescriptor.SetDeviceType(commercialNameData[9]);
                        commercialNameDescriptor.SetDeviceSubtype(commercialNameData[10]);
                    }
                }
                // Null when no entry matches the masked key.
                return (commercialNameDescriptor);
            }
            else
            {
                return (null);
            }
        }

    }

}
