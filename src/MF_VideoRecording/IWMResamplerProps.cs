/*
 * Declares the COM resampler property interface; PreserveSig makes both methods return the raw
 * HRESULT instead of throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace MF_VideoRecording
{
    [ComImport, Guid("E7E9984F-F09F-4da4-903F-6E2E0EFE56B5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IWMResamplerProps
    {
        [PreserveSig]
        int SetHalfFilterLength(int outputQuality);
        [PreserveSig]
        int SetUserChannelMtx([In]float[] channelConversionMatrix);
    }
}
