using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using MF_VideoRecording;
using Xunit;

public class VideoGeneratorTests
{
    static byte[] Run(string exe, string args)
    {
        var psi = new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true };
        using (var p = Process.Start(psi))
        using (var output = new MemoryStream())
        {
            p.StandardOutput.BaseStream.CopyTo(output);
            p.WaitForExit();
            return output.ToArray();
        }
    }

    // A bottom-up BGRA frame, as the recorder hands it over: the rows first in memory are the
    // bottom of the picture (red), the others the top (blue).
    static IntPtr Frame(int width, int height)
    {
        IntPtr frame = Marshal.AllocHGlobal(width * height * 4);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                Marshal.WriteInt32(frame, (y * width + x) * 4, y < height / 2 ? unchecked((int)0xFFFF0000) : unchecked((int)0xFF0000FF));
        return frame;
    }

    // Frames come in pairs (the second within the first's slot) every 100 ms, slower than 30 a
    // second, and none in the last half second: the video still lasts as long as the recording.
    [Fact]
    public void FramesWrittenAreReadBackFromTheFileWithTheirSizeLengthAndOrientation()
    {
        string file = Path.Combine(Path.GetTempPath(), "vg_" + Guid.NewGuid().ToString("N") + ".mp4");
        var vg = new VideoGenerator(64, 48, 30, 1000);
        vg.isLive = false;
        vg.InitializeSinkWriter_thread(file);
        var recorded = Stopwatch.StartNew();
        IntPtr frame = Frame(64, 48);
        for (int i = 0; i < 24; i++) { vg.WriteFrame(frame); if (i % 2 == 1) Thread.Sleep(100); }
        Thread.Sleep(500); // the last frame lasts until the recording stops
        double seconds = recorded.Elapsed.TotalSeconds;
        vg.close_recording();
        Marshal.FreeHGlobal(frame);

        string[] probe = System.Text.Encoding.ASCII.GetString(Run("ffprobe", "-v error -select_streams v:0 -show_entries stream=width,height,duration -of csv=p=0 \"" + file + "\"")).Trim().Split(',');
        byte[] rgb = Run("ffmpeg", "-v error -i \"" + file + "\" -frames:v 1 -f rawvideo -pix_fmt rgb24 -");
        File.Delete(file);
        Assert.Equal("64,48", probe[0] + "," + probe[1]);
        Assert.InRange(double.Parse(probe[2], System.Globalization.CultureInfo.InvariantCulture), seconds - 0.1, seconds + 0.1);
        Assert.Equal(64 * 48 * 3, rgb.Length);
        Assert.True(rgb[2] > 200 && rgb[0] < 60, "top of the picture is blue");
        Assert.True(rgb[(47 * 64) * 3] > 200 && rgb[(47 * 64) * 3 + 2] < 60, "bottom of the picture is red");
    }

    [Fact]
    public void UnreachableLiveAddressIsReportedThroughTheErrorCallback()
    {
        var vg = new VideoGenerator(64, 48, 30, 1000);
        var reported = new ManualResetEventSlim();
        vg.cb_errorOccurs = new VideoGenerator.errorOccurs(err => reported.Set());
        vg.isLive = true;
        vg.setRTMP("rtmp://127.0.0.1:1/live/test");
        vg.InitializeSinkWriter_thread("");
        IntPtr frame = Frame(64, 48);
        for (int i = 0; i < 100 && !reported.IsSet; i++) { vg.WriteFrame(frame); Thread.Sleep(50); }
        vg.close_recording();
        Marshal.FreeHGlobal(frame);

        Assert.True(reported.IsSet);
    }
}
