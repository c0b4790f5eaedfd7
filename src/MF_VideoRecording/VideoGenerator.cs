/*
 * The recorder's encoder. It hands the frames to the ffmpeg program on its standard input
 * (ffmpeg.exe beside the program on Windows, else ffmpeg on the PATH), which writes the .mp4 or
 * .wmv file, or streams to the RTMP address (H.264, AAC) when isLive. WriteFrame queues a copy of
 * each frame with the time it came, the thread that InitializeSinkWriter_thread starts writes them
 * to ffmpeg at the frame rate, and close_recording drains the queue and waits until ffmpeg has
 * finished the file. A failure while recording is reported through cb_errorOccurs on a pool thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using MediaFoundation;

namespace MF_VideoRecording
{
    public partial class VideoGenerator
    {
        public delegate void errorOccurs(string errStr);
        public enum image2videoSourceType
        {
            SCREEN
        }

        /// <summary>
        /// MFStartup already done (MFDevice starts Media Foundation once)
        /// </summary>
        public static bool initMF { get; set; }

        public errorOccurs cb_errorOccurs;
        public Dictionary<image2videoSourceType, int> recordMsgDictionary { get; set; }
        public bool isLive { get; set; }
        public int videoWidth;
        public int videoHeight;

        private int m_fps;
        private int m_bitrate;
        private string m_rtmpUrl = "";
        private string m_audioSource = "-1";
        private Process m_ffmpeg;
        private Thread m_writerThread;
        private BlockingCollection<KeyValuePair<long, byte[]>> m_frames;
        private Stopwatch m_clock;
        private long m_length;
        private string m_lastError = "";

        /// <param name="bitrate">kbps</param>
        public VideoGenerator(int width, int height, int fps, int bitrate)
        {
            videoWidth = width;
            videoHeight = height;
            m_fps = fps;
            m_bitrate = bitrate;
        }

        /// <summary>
        /// The audio capture devices; the ID of each is its index, the value setAudioSource takes.
        /// </summary>
        public static List<AudioDevice> GetUpdatedAudioList()
        {
            List<AudioDevice> list = new List<AudioDevice>();
            MFDevice[] devices = MFDevice.GetDevicesOfCat(MFAttributesClsid.MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_AUDCAP_GUID);
            if (devices != null)
            {
                for (int i = 0; i < devices.Length; i++)
                {
                    list.Add(new AudioDevice(devices[i].Name, i.ToString()));
                    devices[i].Dispose();
                }
            }
            return list;
        }

        public void setRTMP(string url)
        {
            m_rtmpUrl = url;
        }

        public void setAudioSource(string audioDeviceID)
        {
            m_audioSource = audioDeviceID;
        }

        public void InitializeSinkWriter_thread(string outputFile)
        {
            string args = "-y -loglevel error -f rawvideo -pix_fmt bgra -video_size " + videoWidth + "x" + videoHeight +
                " -framerate " + m_fps + " -i -";
            int audioIndex;
            List<AudioDevice> audioList = int.TryParse(m_audioSource, out audioIndex) && audioIndex >= 0 ? GetUpdatedAudioList() : null;
            if (audioList != null && audioIndex < audioList.Count)
            {
                args += " -f dshow -i audio=\"" + audioList[audioIndex].AudioName + "\" -shortest";
            }
            // Frames come bottom-up; the H.264 and WMV encoders need an even width and height.
            args += " -vf vflip,pad=ceil(iw/2)*2:ceil(ih/2)*2 -pix_fmt yuv420p -b:v " + m_bitrate + "k";
            args += isLive ? " -c:v libx264 -c:a aac -f flv \"" + m_rtmpUrl + "\"" : " \"" + outputFile + "\"";

            string ffmpegExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
            ProcessStartInfo psi = new ProcessStartInfo(File.Exists(ffmpegExe) ? ffmpegExe : "ffmpeg", args);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardError = true;
            try
            {
                m_ffmpeg = Process.Start(psi);
                m_ffmpeg.ErrorDataReceived += (sender, e) => { if (!string.IsNullOrEmpty(e.Data)) m_lastError = e.Data; };
                m_ffmpeg.BeginErrorReadLine();
            }
            catch (Exception e)
            {
                m_ffmpeg = null;
                raiseError(e.Message);
                return;
            }

            BlockingCollection<KeyValuePair<long, byte[]>> frames = new BlockingCollection<KeyValuePair<long, byte[]>>(Math.Max(m_fps, 1));
            m_clock = Stopwatch.StartNew();
            m_frames = frames;
            m_writerThread = new Thread(() => writeFrames(frames));
            m_writerThread.IsBackground = true;
            m_writerThread.Start();
        }

        /// <summary>
        /// A 32bpp BGRA frame of videoWidth x videoHeight, bottom-up
        /// </summary>
        public void WriteFrame(IntPtr frame)
        {
            BlockingCollection<KeyValuePair<long, byte[]>> frames = m_frames;
            if (frames == null || frames.IsAddingCompleted)
            {
                return;
            }
            long time = m_clock.ElapsedMilliseconds;
            byte[] data = new byte[videoWidth * videoHeight * 4];
            Marshal.Copy(frame, data, 0, data.Length);
            try
            {
                frames.Add(new KeyValuePair<long, byte[]>(time, data));
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void close_recording()
        {
            BlockingCollection<KeyValuePair<long, byte[]>> frames = m_frames;
            m_frames = null;
            if (frames == null)
            {
                return;
            }
            m_length = m_clock.ElapsedMilliseconds;
            frames.CompleteAdding();
            m_writerThread.Join();
            m_ffmpeg.WaitForExit();
            m_ffmpeg.Dispose();
            m_ffmpeg = null;
        }

        /// <summary>
        /// ffmpeg reads m_fps frames a second: each frame fills the slots from the time it came
        /// until the next one came (the first also those before it; one that came within a slot
        /// already written is shown from the next), and the last one those until close_recording,
        /// so the video lasts as long as the recording.
        /// </summary>
        private void writeFrames(BlockingCollection<KeyValuePair<long, byte[]>> frames)
        {
            try
            {
                Stream input = m_ffmpeg.StandardInput.BaseStream;
                byte[] last = null;
                long written = 0;
                foreach (KeyValuePair<long, byte[]> frame in frames.GetConsumingEnumerable())
                {
                    long slot = frame.Key * m_fps / 1000;
                    for (; written < slot; written++)
                    {
                        input.Write(last ?? frame.Value, 0, frame.Value.Length);
                    }
                    last = frame.Value;
                    if (written == slot)
                    {
                        input.Write(last, 0, last.Length);
                        written++;
                    }
                }
                for (long end = m_length * m_fps / 1000; last != null && written < end; written++)
                {
                    input.Write(last, 0, last.Length);
                }
                input.Close();
            }
            catch (Exception e)
            {
                frames.CompleteAdding();
                m_ffmpeg.WaitForExit(1000);
                raiseError(m_lastError != "" ? m_lastError : e.Message);
            }
        }

        /// <summary>
        /// The handler may close this recording, which waits for the writer thread, so it is not
        /// called on that thread.
        /// </summary>
        private void raiseError(string errStr)
        {
            errorOccurs cb = cb_errorOccurs;
            if (cb != null)
            {
                ThreadPool.QueueUserWorkItem(state => cb(errStr));
            }
        }
    }
}
