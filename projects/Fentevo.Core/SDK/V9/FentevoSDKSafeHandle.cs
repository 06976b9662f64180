/*
 * Owns one native communication-line pointer and frees it through the native dispose call when the
 * handle is disposed or finalized.
 */
using Microsoft.Win32.SafeHandles;

namespace Fentevo.SDK.V9
{
    public class FentevoSDKSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public FentevoSDKSafeHandle()
            : base(true)
        {
        }

        public System.IntPtr Ptr
        {
            get { return handle; }
        }

        /// <summary>
        /// Reports success unconditionally; SafeHandle runs this at most once per handle.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            SDKCommLineImportWrapper.V9CommLine_DisposeSDKCommunicationLine(handle);
            return true;
        }
    }
}
