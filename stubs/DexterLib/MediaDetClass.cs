// Stand-in for Windows' DirectShow media detector (DexterLib.MediaDetClass, qedit.dll).
// This is a stand-in: it hands the work to Debian's ffprobe/ffmpeg via System.Diagnostics.Process.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace DexterLib
{
    public class MediaDetClass
    {
        private string _file;
        public string Filename { get { return _file; } set { _file = value == null ? null : value.Replace('\\', '/'); } }
        public int CurrentStream { get; set; }

        /// <summary>Length of the media in seconds (ffprobe's format duration).</summary>
        public double StreamLength
        {
            get
            {
                var o = Run("ffprobe", "-v error -show_entries format=duration -of default=noprint_wrappers=1:nokey=1 " + Q(_file)).Trim();
                double d;
                if (!double.TryParse(o, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    throw new InvalidOperationException("ffprobe gave no duration for '" + _file + "': " + o);
                return d;
            }
        }

        /// <summary>Writes the frame at streamTime, scaled to width x height, as a BMP file at fileName.</summary>
        public void WriteBitmapBits(double streamTime, int width, int height, string fileName)
        {
            var path = fileName.Replace('\\', '/');
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            if (File.Exists(path)) File.Delete(path);
            var tail = string.Format(CultureInfo.InvariantCulture, " -map 0:v:{0} -vf scale={1}:{2} -c:v bmp -pix_fmt bgr24 -f image2 -update 1 {3}", CurrentStream, width, height, Q(path));
            Run("ffmpeg", string.Format(CultureInfo.InvariantCulture, "-v error -y -ss {0:0.######} -i {1} -frames:v 1", streamTime, Q(_file)) + tail);
            // A time past the last frame gives nothing; then, like the media detector, hand back the last frame.
            if (!File.Exists(path)) Run("ffmpeg", "-v error -y -sseof -1 -i " + Q(_file) + tail);
            if (!File.Exists(path)) throw new InvalidOperationException("ffmpeg wrote no frame at " + streamTime + "s of '" + _file + "' to '" + path + "'");
        }

        private static string Q(string s) { return "\"" + (s ?? "").Replace("\"", "\\\"") + "\""; }

        private static string Run(string exe, string args)
        {
            var psi = new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true };
            Process p;
            try { p = Process.Start(psi); }
            catch (Exception e) { throw new InvalidOperationException("Cannot start " + exe + " (is ffmpeg installed?): " + e.Message, e); }
            using (p)
            {
                var err = p.StandardError.ReadToEndAsync();
                var o = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException(exe + " " + args + " failed (exit " + p.ExitCode + "): " + err.Result.Trim());
                return o;
            }
        }
    }
}
