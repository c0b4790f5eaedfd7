/*
 * Stands in for the MediaFoundation .NET interop library (not on NuGet), with only the members
 * MFDevice.cs and VideoGenerator.cs call: device enumeration through Windows Media Foundation
 * (mfplat.dll, mf.dll). On a machine without Media Foundation the calls return a failure HResult,
 * so no devices are enumerated.
 */
using System;
using System.Runtime.InteropServices;

namespace MediaFoundation
{
    /// <summary>
    /// Imitates the MediaFoundation interop library's device enumeration: MFExtern starts Media
    /// Foundation, creates an attribute store and lists device sources as IMFActivate objects,
    /// whose names are read through GetAllocatedString; HResult holds only two of the library's
    /// codes.
    /// </summary>
    public enum HResult : int
    {
        S_OK = 0,
        E_NOTIMPL = unchecked((int)0x80004001)
    }

    public enum MFStartup
    {
        Full = 0,
        Lite = 1
    }

    public static class MFAttributesClsid
    {
        public static readonly Guid MF_DEVSOURCE_ATTRIBUTE_FRIENDLY_NAME = new Guid("60d0e559-52f8-4fa2-bbce-acdb34a8ec01");
        public static readonly Guid MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE = new Guid("c60ac5fe-252a-478f-a0ef-bc8fa5f7cad3");
        public static readonly Guid MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_VIDCAP_SYMBOLIC_LINK = new Guid("58f0aad8-22bf-4f8a-bb3d-d2c4978c6e2f");
        public static readonly Guid MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_AUDCAP_GUID = new Guid("14dd9a1c-7cff-41be-b1b9-ba1ac6ecb571");
    }

    /// <summary>
    /// IMFAttributes; the _VtblGap methods keep the vtable slots of the methods not called.
    /// </summary>
    [ComImport, Guid("2cd2d921-c447-44a7-a13c-4adabfc247e3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFAttributes
    {
        void _VtblGap1_10();
        [PreserveSig]
        HResult GetAllocatedString([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidKey, [MarshalAs(UnmanagedType.LPWStr)] out string ppwszValue, out int pcchLength);
        void _VtblGap2_10();
        [PreserveSig]
        HResult SetGUID([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidKey, [In, MarshalAs(UnmanagedType.LPStruct)] Guid guidValue);
    }

    /// <summary>
    /// IMFActivate, which begins with the IMFAttributes methods.
    /// </summary>
    [ComImport, Guid("7FEE9E9A-4A89-47a6-899C-B6A53A70FB67"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFActivate
    {
        void _VtblGap1_10();
        [PreserveSig]
        HResult GetAllocatedString([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidKey, [MarshalAs(UnmanagedType.LPWStr)] out string ppwszValue, out int pcchLength);
    }

    public static class MFExtern
    {
        [DllImport("mfplat.dll", EntryPoint = "MFStartup")]
        private static extern HResult NativeMFStartup(int Version, MFStartup dwFlags);

        [DllImport("mfplat.dll", EntryPoint = "MFCreateAttributes")]
        private static extern HResult NativeMFCreateAttributes(out IMFAttributes ppMFAttributes, int cInitialSize);

        [DllImport("mf.dll", EntryPoint = "MFEnumDeviceSources")]
        private static extern HResult NativeMFEnumDeviceSources(IMFAttributes pAttributes, out IntPtr pppSourceActivate, out int pcSourceActivate);

        public static HResult MFStartup(int Version, MFStartup dwFlags)
        {
            try
            {
                return NativeMFStartup(Version, dwFlags);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Unlike the library, whose extern declarations throw DllNotFoundException or
                // EntryPointNotFoundException when mfplat.dll or mf.dll or the entry point is
                // missing, this stub returns E_NOTIMPL, as MFCreateAttributes and
                // MFEnumDeviceSources do too.
                return HResult.E_NOTIMPL;
            }
        }

        public static HResult MFCreateAttributes(out IMFAttributes ppMFAttributes, int cInitialSize)
        {
            try
            {
                return NativeMFCreateAttributes(out ppMFAttributes, cInitialSize);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                ppMFAttributes = null;
                return HResult.E_NOTIMPL;
            }
        }

        /// <summary>
        /// The native call returns a CoTaskMem array of IMFActivate pointers; it is turned into
        /// objects and freed here.
        /// </summary>
        public static HResult MFEnumDeviceSources(IMFAttributes pAttributes, out IMFActivate[] pppSourceActivate, out int pcSourceActivate)
        {
            pppSourceActivate = new IMFActivate[0];
            pcSourceActivate = 0;
            IntPtr array;
            int count;
            HResult hr;
            try
            {
                hr = NativeMFEnumDeviceSources(pAttributes, out array, out count);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return HResult.E_NOTIMPL;
            }
            if (hr >= 0)
            {
                pppSourceActivate = new IMFActivate[count];
                for (int i = 0; i < count; i++)
                {
                    IntPtr unk = Marshal.ReadIntPtr(array, i * IntPtr.Size);
                    pppSourceActivate[i] = (IMFActivate)Marshal.GetObjectForIUnknown(unk);
                    Marshal.Release(unk);
                }
                pcSourceActivate = count;
                Marshal.FreeCoTaskMem(array);
            }
            return hr;
        }
    }
}
