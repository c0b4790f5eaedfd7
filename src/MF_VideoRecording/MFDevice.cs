/*
 * Wraps Media Foundation activation objects for capture devices and reads each device's friendly
 * name and symbolic link only when first asked, caching them in fields. GetDevicesOfCat starts
 * Media Foundation once, guarded by a shared static flag. It then builds a one-entry attribute
 * store holding the requested source type, enumerates the matching devices and wraps each result.
 * ToString returns Name, so showing a device as text triggers the first name read.
 */
using System;
using MediaFoundation;

namespace MF_VideoRecording
{
    class MFDevice : IDisposable
    {
        private IMFActivate m_Activator;
        private string m_FriendlyName;
        private string m_SymbolicName;

        /// <summary>
        /// Both names start null so that the Name and SymbolicName getters know they must still
        /// query the activator.
        /// </summary>
        public MFDevice(IMFActivate activator)
        {
            m_Activator = activator;
            m_FriendlyName = null;
            m_SymbolicName = null;
        }

        ~MFDevice()
        {
            if (m_Activator != null)
            {
                m_Activator = null;
                m_FriendlyName = null;
                m_SymbolicName = null;
            }
        }

        public IMFActivate Activator
        {
            get { return m_Activator; }
        }

        public string Name
        {
            get
            {
                // Null means the name has not been read yet; once the activator returns a string
                // it is reused on later calls.
                if (m_FriendlyName == null)
                {
                    int cch;

                    m_Activator.GetAllocatedString(MFAttributesClsid.MF_DEVSOURCE_ATTRIBUTE_FRIENDLY_NAME, out m_FriendlyName, out cch);
                }

                return m_FriendlyName;
            }
        }

        public string SymbolicName
        {
            get
            {
                if (m_SymbolicName == null)
                {
                    int cch;

                    m_Activator.GetAllocatedString(MFAttributesClsid.MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_VIDCAP_SYMBOLIC_LINK, out m_SymbolicName, out cch);
                }

                return m_SymbolicName;
            }
        }

        public static MFDevice[] GetDevicesOfCat(Guid FilterCategory)
        {
            // Startup runs only while the shared flag is false, then sets it so later enumerations
            // skip it.
            if (!VideoGenerator.initMF)
            {
                MFExtern.MFStartup(0x20070, MFStartup.Full);
                VideoGenerator.initMF = true;
            }

            MFDevice[] devices = null;
            IMFActivate[] ppDevices;

            HResult hr = HResult.S_OK;

            IMFAttributes pAttributes = null;

            // Init request attributes
            hr = MFExtern.MFCreateAttributes(out pAttributes, 1);

            // A negative HResult means failure; each step runs only if every earlier one
            // succeeded, so any failure returns null instead of throwing.
            if (hr >= 0)
            {
                hr = pAttributes.SetGUID(
                    MFAttributesClsid.MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE,
                    FilterCategory
                    );
            }

            int count = 0;

            if (hr >= 0)
            {
                // Enumerate
                hr = MFExtern.MFEnumDeviceSources(pAttributes, out ppDevices, out count);

                if (hr >= 0)
                {
                    // With two matching devices, count is 2 and the array holds two wrappers in
                    // enumeration order; with none, the result is an empty array, not null.
                    devices = new MFDevice[count];

                    for (int x = 0; x < count; x++)
                    {
                        devices[x] = new MFDevice(ppDevices[x]);
                    }
                }
            }

            // Release COM objects
            if (pAttributes != null)
            {
                // The attribute store is needed only for the enumeration call, so its COM
                // reference is released whether or not enumeration succeeded.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pAttributes);
            }

            return devices;
        }

        public override string ToString()
        {
            return Name;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the activator's COM reference and suppresses finalization only when a
        /// reference was still held.
        /// </summary>
        public void Dispose()
        {
            if (m_Activator != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_Activator);
                m_Activator = null;
                GC.SuppressFinalize(this);
            }

            m_FriendlyName = null;
        }

        #endregion
    }
}
