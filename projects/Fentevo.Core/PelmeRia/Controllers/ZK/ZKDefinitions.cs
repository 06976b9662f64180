/*
 * Declares a plain user record plus constants and enums that give names to fixed integer codes
 * used with ZK devices. UserInfo's constructor derives its text fields from its arguments. The
 * enums pin each member to an explicit number, so changing a value changes the integer that name
 * stands for.
 */
namespace PelmeRia.Controllers.ZK
{
    internal class UserInfo
    {
        public int Id;
        public string Name;
        public int Card;
        public string CardID;
        public string PIN;
        /// <summary>
        /// CardID is the decimal text of pcard, so card 1234 gives "1234" and -5 gives "-5". PIN
        /// starts empty rather than null.
        /// </summary>
        public UserInfo(int pid, string pname, int pcard) {
            Id = pid;
            Name = pname;
            Card = pcard;
            CardID = pcard.ToString();
            PIN = "";
        }
    }

    internal class ZKProSDKDefinitions
    {
        internal const int MAX_FUNCTION_RETRIES = 1;
        internal const int INVALID_USER = -1;

        internal enum AttendanceStatus
        {
            CheckIn = 0,
            ChechOut = 1,
            BreakOut = 2,
            BreakIn = 3,
            OT_In = 4,
            OT_Out = 5
        };

        /// <summary>
        /// The digit keys 48 to 57 are the ASCII codes of '0' to '9', so (char)Buttons.Btn5 is '5'
        /// and subtracting 48 gives the digit.
        /// </summary>
        internal enum Buttons
        {
            Menu = 10,
            Ok = 11,
            Esc = 12,
            Up = 13,
            Down = 14,
            Btn0 = 48,
            Btn1 = 49,
            Btn2 = 50,
            Btn3 = 51,
            Btn4 = 52,
            Btn5 = 53,
            Btn6 = 54,
            Btn7 = 55,
            Btn8 = 56,
            Btn9 = 57
        };

        /// <summary>
        /// UserInfo's 5 equals AttendanceData plus OperationRecords (1 + 4), unlike the single-bit
        /// values 1, 2 and 4.
        /// </summary>
        internal enum ClearDataFlags
        {
            AttendanceData = 1,
            FingerPrintTemplates = 2,
            OperationRecords = 4,
            UserInfo = 5
        }

        /// <summary>
        /// The threshold codes 0x17 to 0x19 are 23 to 25 in decimal, well above the small codes 1
        /// to 4.
        /// </summary>
        internal enum DeviceInfoType
        {
            MaxAdmins = 1,
            DaviceNum = 2,
            Language = 3,
            Idelduration = 4,
            Threshold_1_N = 0x17,
            Threshold_Registration = 0x18,
            Threshold_1_1 = 0x19
        };

        internal enum DoorStatus
        {
            Closed = 0,
            Open = 1
        }


        /// <summary>
        /// Casting any integer other than 0 or -100 to this enum yields an unnamed value, not an
        /// exception.
        /// </summary>
        internal enum ErrorCodes
        {
            ConnectedSuccessfully = 0,
            NotSupportedOrNoData = -100,
        }


        internal enum UserPrivileges
        {
            CommonUser = 0,
            Enroller = 1,
            Admin = 2,
            SuperAdmin = 3
        };

        /// <summary>
        /// The members run from 0 to 14 without gaps. An unset field of this type reads as
        /// FP_OR_PW_OR_RF.
        /// </summary>
        internal enum UserVerifyStyle
        {
            FP_OR_PW_OR_RF = 0,
            FP = 1,
            PIN = 2,
            PW = 3,
            RF = 4,
            FP_OR_PW = 5,
            FP_OR_RF = 6,
            PW_OR_RF = 7,
            PIN_AND_FP = 8,
            FP_AND_PW = 9,
            FP_AND_RF = 10,
            PW_AND_RF = 11,
            FP_AND_PW_AND_RF = 12,
            PIN_AND_FP_AND_PW = 13,
            FP_AND_RF_OR_PIN = 14
        }
    }
}
