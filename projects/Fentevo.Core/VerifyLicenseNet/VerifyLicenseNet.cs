/*
 * Exposes a native license-checking library, loaded as VerifyLicense, to .NET code through three
 * layers: a SafeHandle subclass that carries the native object pointer, a static class of cdecl
 * P/Invoke declarations, and an instance class that creates one native object and forwards its
 * calls to it. Every native function other than CreateVerify takes that object as its first
 * argument, so CreateVerify must run first, and VerifyNet calls it in its constructor. String
 * inputs cross as zero-terminated ANSI char pointers. Char-pointer results come back as IntPtr and
 * are copied into managed strings with Marshal.PtrToStringAnsi.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Fentevo.VerifyLicenseNet
{
    /// <summary>
    /// Treats 0 and -1 as invalid through its base class, so a CreateVerify that returns either
    /// value gives a handle whose IsInvalid is true rather than throwing an exception.
    /// </summary>
    public class FentevoVerifySafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// The marshaller needs this parameterless constructor to build the handle that
        /// CreateVerify returns. Passing true marks the handle as owned, so ReleaseHandle runs when
        /// a valid handle is disposed or finalized.
        /// </summary>
        public FentevoVerifySafeHandle() : base(true)
        {
        }

        /// <summary>
        /// Gives the raw pointer without the reference counting that SafeHandle applies during
        /// P/Invoke calls, so the value means something only while this handle is still open.
        /// </summary>
        public IntPtr Ptr => handle;

        /// <summary>
        /// Makes no native call and reports success, so closing the handle only marks it closed on
        /// the managed side. After that the marshaller throws ObjectDisposedException instead of
        /// passing it to another import.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return true;
        }
    }

    public class VerifyLicenseImportWrapper
    {
        /// <summary>
        /// Given without an extension, so the runtime's native library probing resolves it to the
        /// platform's file name.
        /// </summary>
        private const string DllName = "VerifyLicense";

        /// <summary>
        /// Every import here uses cdecl, where the caller clears the arguments from the stack, and
        /// this has to match how the native exports are declared.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern FentevoVerifySafeHandle CreateVerify();

        /// <summary>
        /// The bool result uses default marshalling, a 4-byte Win32 BOOL in which any nonzero value
        /// reads as true.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool VerifySerial(FentevoVerifySafeHandle ptrVerify, [MarshalAs(UnmanagedType.LPStr)] string pSerialNumber);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool VerifyActivation(FentevoVerifySafeHandle ptrVerify, [MarshalAs(UnmanagedType.LPStr)] string data, [MarshalAs(UnmanagedType.LPStr)] string signiture);

        /// <summary>
        /// Returns a raw char pointer. VerifyNet turns this and the other IntPtr results into
        /// strings with PtrToStringAnsi, which yields null when the pointer is zero.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr MyKey(FentevoVerifySafeHandle ptrVerify);

        /// <summary>
        /// The decode flag is a bool parameter, so it crosses as a 4-byte BOOL: 1 for true and 0
        /// for false.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Convert(FentevoVerifySafeHandle ptrVerify, [MarshalAs(UnmanagedType.LPStr)] string myData, [MarshalAs(UnmanagedType.LPStr)] string myKey, bool decode);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetAppNum(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetLicenseNum(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetLicVersion(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDBNum(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetYear(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMonth(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDay(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetItemsLimit(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CanActivate(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetMyMessage(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetDeObfMessage(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetFirstActivatedDate(FentevoVerifySafeHandle ptrVerify);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr MP(FentevoVerifySafeHandle ptrVerify, [MarshalAs(UnmanagedType.LPStr)] string str);

        /// <summary>
        /// Takes the hardware identifiers, serial and date as separate ANSI strings, plus a BOOL
        /// deactivation flag. CombineChallengeAndData and GetMacFromChallenge accept a challenge
        /// string back as input.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr PrepareChallange(FentevoVerifySafeHandle ptrVerify, [MarshalAs(UnmanagedType.LPStr)] string mac, [MarshalAs(UnmanagedType.LPStr)] string processorId, [MarshalAs(UnmanagedType.LPStr)] string serial, [MarshalAs(UnmanagedType.LPStr)] string date, bool deactivation);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CombineChallengeAndData(FentevoVerifySafeHandle ptrVerify, [MarshalAs(UnmanagedType.LPStr)] string challenge, [MarshalAs(UnmanagedType.LPStr)] string data, [MarshalAs(UnmanagedType.LPStr)] string time, bool deactivation);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr MyDate(FentevoVerifySafeHandle ptrVerify, [MarshalAs(UnmanagedType.LPStr)] string binDate);

        /// <summary>
        /// A byte result is unsigned, so a native char above 127 arrives as a value from 128 to 255
        /// rather than as a negative number.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte ToMyChar(FentevoVerifySafeHandle ptrVerify, int i);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FromMyChar(FentevoVerifySafeHandle ptrVerify, int i);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ConvertBinToBase32(FentevoVerifySafeHandle ptrVerify, [MarshalAs(UnmanagedType.LPStr)] string binNumber);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ConvertBase32ToBin(FentevoVerifySafeHandle ptrVerify, [MarshalAs(UnmanagedType.LPStr)] string myNumber);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMacFromChallenge(FentevoVerifySafeHandle ptrVerify, [MarshalAs(UnmanagedType.LPStr)] string challenge, [MarshalAs(UnmanagedType.LPStr)] string serial, [MarshalAs(UnmanagedType.LPStr)] string date);
    }

    /// <summary>
    /// Holds one native object for its whole lifetime and passes it as the first argument of every
    /// import it calls. It has no Dispose, so the handle stays open until the SafeHandle itself is
    /// finalized.
    /// </summary>
    public class VerifyNet
    {
        /// <summary>
        /// Assigned only in the constructor and shared by every method. During each call the
        /// marshaller adds a reference to it, so it cannot be released partway through a native
        /// call.
        /// </summary>
        private FentevoVerifySafeHandle _fentevoVerifySafeHandle;

        public VerifyNet()
        {
            // The native object is created here, before any other member can run, which meets the
            // requirement that every other import receives it.
            _fentevoVerifySafeHandle = VerifyLicenseImportWrapper.CreateVerify();
        }

        public bool VerifySerial(string pSerialNumber)
        {
            return VerifyLicenseImportWrapper.VerifySerial(_fentevoVerifySafeHandle, pSerialNumber);
        }

        public bool VerifyActivation(string data, string signiture)
        {
            return VerifyLicenseImportWrapper.VerifyActivation(_fentevoVerifySafeHandle, data, signiture);
        }

        public string MyKey()
        {
            // PtrToStringAnsi copies bytes up to the first zero byte into a new managed string.
            // The native buffer is only read, and each later string-returning method follows the
            // same path.
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.MyKey(_fentevoVerifySafeHandle));
        }

        public string Convert(string myData, string myKey, bool decode)
        {
            // The same call encodes or decodes depending on decode. Both strings cross as ANSI, so
            // characters outside the system code page cannot make the round trip unchanged.
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.Convert(_fentevoVerifySafeHandle, myData, myKey, decode));
        }

        public int GetAppNum()
        {
            return VerifyLicenseImportWrapper.GetAppNum(_fentevoVerifySafeHandle);
        }

        public int GetLicenseNum()
        {
            return VerifyLicenseImportWrapper.GetLicenseNum(_fentevoVerifySafeHandle);
        }

        public int GetLicVersion()
        {
            return VerifyLicenseImportWrapper.GetLicVersion(_fentevoVerifySafeHandle);
        }

        public int GetDBNum()
        {
            return VerifyLicenseImportWrapper.GetDBNum(_fentevoVerifySafeHandle);
        }

        public int GetYear()
        {
            return VerifyLicenseImportWrapper.GetYear(_fentevoVerifySafeHandle);
        }

        public int GetMonth()
        {
            return VerifyLicenseImportWrapper.GetMonth(_fentevoVerifySafeHandle);
        }

        public int GetDay()
        {
            return VerifyLicenseImportWrapper.GetDay(_fentevoVerifySafeHandle);
        }

        public int GetItemsLimit()
        {
            return VerifyLicenseImportWrapper.GetItemsLimit(_fentevoVerifySafeHandle);
        }

        public bool CanActivate()
        {
            return VerifyLicenseImportWrapper.CanActivate(_fentevoVerifySafeHandle);
        }

        public string GetMyMessage()
        {
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.GetMyMessage(_fentevoVerifySafeHandle));
        }

        public string GetDeObfMessage()
        {
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.GetDeObfMessage(_fentevoVerifySafeHandle));
        }

        public string GetFirstActivatedDate()
        {
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.GetFirstActivatedDate(_fentevoVerifySafeHandle));
        }

        public string MP(string str)
        {
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.MP(_fentevoVerifySafeHandle, str));
        }

        public string PrepareChallange(string mac, string processorId, string serial, string date, bool deactivation)
        {
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.PrepareChallange(_fentevoVerifySafeHandle, mac, processorId, serial, date, deactivation));
        }

        public string CombineChallengeAndData(string challenge, string data, string time, bool deactivation)
        {
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.CombineChallengeAndData(_fentevoVerifySafeHandle, challenge, data, time, deactivation));
        }

        public string MyDate(string binDate)
        {
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.MyDate(_fentevoVerifySafeHandle, binDate));
        }

        /// <summary>
        /// Both this method and FromMyChar take an int, but this one returns a byte while
        /// FromMyChar returns an int.
        /// </summary>
        public byte ToMyChar(int i)
        {
            return VerifyLicenseImportWrapper.ToMyChar(_fentevoVerifySafeHandle, i);
        }

        public int FromMyChar(int i)
        {
            return VerifyLicenseImportWrapper.FromMyChar(_fentevoVerifySafeHandle, i);
        }

        /// <summary>
        /// ConvertBinToBase32 and ConvertBase32ToBin pass their values as ANSI strings in both
        /// directions rather than as numeric types, so a number wider than 64 bits can still cross.
        /// </summary>
        public string ConvertBinToBase32(string binNumber)
        {
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.ConvertBinToBase32(_fentevoVerifySafeHandle, binNumber));
        }

        public string ConvertBase32ToBin(string myNumber)
        {
            return Marshal.PtrToStringAnsi(VerifyLicenseImportWrapper.ConvertBase32ToBin(_fentevoVerifySafeHandle, myNumber));
        }

        /// <summary>
        /// Unlike the other methods that take a challenge, this one returns an int instead of a
        /// string pointer.
        /// </summary>
        public int GetMacFromChallenge(string challenge, string serial, string date)
        {
            return VerifyLicenseImportWrapper.GetMacFromChallenge(_fentevoVerifySafeHandle, challenge, serial, date);
        }
    }
}
