/*
 * Two field-only classes each pair a frame with its sample time; the audio class also carries a
 * duration.
 */
using System;

namespace MF_VideoRecording
{
    public class Sample_data
    {
        public IntPtr frame;
        public long sample_time;
        public int status;
    }

    public class Sample_data_audio
    {
        public Object frame;
        public long sample_time;
        public long duration;
    }
}
