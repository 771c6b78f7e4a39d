/*
 * Declares the COM interop pieces needed to create a licensed COM object: a P/Invoke to ole32's
 * CoGetClassObject, the IClassFactory2 interface and the CLSCTX activation-context flags. A caller
 * passes a class GUID, a CLSCTX value and the IClassFactory2 interface GUID to CoGetClassObject
 * and casts the returned object to IClassFactory2. It then asks that factory for a license key, or
 * creates an instance with a key. Because PreserveSig is false, a failing HRESULT from
 * CoGetClassObject is raised as an exception instead of being returned.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
namespace Ralbevel.Common
{
    /// Exposed method from COM object coclass
    public class ComObject
    {
        /// Native signature:
        /// Return Type: HRESULT->LONG->int
        ///rclsid: REFCLSID->GUID*
        ///dwClsContext: DWORD->unsigned int
        ///pServerInfo: LPVOID->void*
        ///riid: REFIID->GUID*
        ///ppv: LPVOID*
        [DllImport("ole32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, PreserveSig = false, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern System.Object CoGetClassObject([In, MarshalAs(UnmanagedType.LPStruct)] System.Guid rclsid, CLSCTX dwClsContext, System.IntPtr pServerInfo,
          [In, MarshalAs(UnmanagedType.LPStruct)] System.Guid riid);

        /// <summary>
        /// The methods are called by vtable slot, so their order must stay as declared: the two
        /// IClassFactory methods first, then the three licensing methods.
        /// </summary>
        [ComImport, Guid("B196B28F-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IClassFactory2
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstance(
            [In, MarshalAs(UnmanagedType.Interface)] object unused,
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid);
            /// <summary>
            /// Second IClassFactory slot; it must stay between CreateInstance and GetLicInfo to
            /// keep the later slots aligned.
            /// </summary>
            void LockServer(int fLock);
            IntPtr GetLicInfo();
            /// <summary>
            /// Returns the license key as a BSTR; the argument is reserved, and RegSys passes 0.
            /// </summary>
            [return: MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey([In, MarshalAs(UnmanagedType.U4)] int reserved);
            /// <summary>
            /// Null outer and reserved objects mean the instance is not aggregated; the key is
            /// passed as a BSTR.
            /// </summary>
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic(
            [In, MarshalAs(UnmanagedType.Interface)] object pUnkOuter,
            [In, MarshalAs(UnmanagedType.Interface)] object pUnkReserved,
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid,
            [In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
        }
        /// <summary>
        /// Flags are combined bitwise, for example CLSCTX_INPROC is 0x1 | 0x2 = 0x3.
        /// </summary>
        [Flags]
        public enum CLSCTX : uint
        {
            CLSCTX_INPROC_SERVER = 0x1,
            CLSCTX_INPROC_HANDLER = 0x2,
            CLSCTX_LOCAL_SERVER = 0x4,
            CLSCTX_INPROC_SERVER16 = 0x8,
            CLSCTX_REMOTE_SERVER = 0x10,
            CLSCTX_INPROC_HANDLER16 = 0x20,
            CLSCTX_RESERVED1 = 0x40,
            CLSCTX_RESERVED2 = 0x80,
            CLSCTX_RESERVED3 = 0x100,
            CLSCTX_RESERVED4 = 0x200,
            CLSCTX_NO_CODE_DOWNLOAD = 0x400,
            CLSCTX_RESERVED5 = 0x800,
            CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,
            CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,
            CLSCTX_NO_FAILURE_LOG = 0x4000,
            CLSCTX_DISABLE_AAA = 0x8000,
            CLSCTX_ENABLE_AAA = 0x10000,
            CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
            /// <summary>
            /// Evaluates to 0x1 | 0x4 | 0x10 | 0x2 = 0x17.
            /// </summary>
            CLSCTX_ALL = CLSCTX_SERVER | CLSCTX_INPROC_HANDLER
        }
    }
}
