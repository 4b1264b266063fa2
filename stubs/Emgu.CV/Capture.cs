// Stand-in for Emgu CV's camera capture (a device these machines lack): it plays the image files
// of the folder that the environment variable CAMERA_FRAMES names, in name order and looping.
using System;
using System.IO;
using System.Linq;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public class Capture : IDisposable
    {
        private readonly String[] m_files;
        private int m_next;

        public Capture()
        {
            var folder = Environment.GetEnvironmentVariable("CAMERA_FRAMES");
            if (String.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                throw new InvalidOperationException("No camera: set CAMERA_FRAMES to a folder of image files");
            var extensions = new[] { ".jpg", ".jpeg", ".png", ".bmp" };
            m_files = Directory.GetFiles(folder).Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            if (m_files.Length == 0)
                throw new InvalidOperationException("No camera: " + folder + " holds no image files");
        }

        public Image<Bgr, byte> QueryFrame()
        {
            var file = m_files[m_next];
            m_next = (m_next + 1) % m_files.Length;
            return new Image<Bgr, byte>(file);
        }

        /// <summary>Releases the camera; the stand-in holds no device.</summary>
        public void Dispose()
        {
        }
    }
}
