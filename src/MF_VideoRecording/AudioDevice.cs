/*
 * Holds an audio device's display name and identifier as settable properties; ToString returns the
 * identifier, not the name.
 */
namespace MF_VideoRecording
{
    public class AudioDevice
    {
        /// <summary>
        /// These defaults last only until the constructor overwrites both fields.
        /// </summary>
        string m_AudioDeviceID = "-1";
        string m_AudioName = "";
        public AudioDevice(string audioName, string MF_AudioDeviceID)
        {
            m_AudioName = audioName;
            m_AudioDeviceID = MF_AudioDeviceID;
        }

        public string AudioDeviceID
        {
            get { return m_AudioDeviceID; }
            set { m_AudioDeviceID = value; }
        }

        public string AudioName
        {
            get { return m_AudioName; }
            set { m_AudioName = value; }
        }
        public override string ToString()
        {
            return m_AudioDeviceID;
        }
    }
}
