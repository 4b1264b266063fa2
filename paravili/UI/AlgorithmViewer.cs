/*
 * Loads the named algorithm once and collects the current directory's image files; each timer tick
 * then shows the next file beside the algorithm's output, and after the last file it wraps to the
 * first.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.UI;
using paravili.Algorithms;

namespace paravili.UI
{
    /// <summary>
    /// Plays the image files of the working folder, in name order, through an algorithm loaded
    /// from XAML and shows each frame beside the algorithm's result.
    /// </summary>
    public class AlgorithmViewer : Form
    {
        private readonly Algorithm m_algorithm;
        private readonly String[] m_files;
        private readonly ImageBox m_frameBox = new ImageBox { Dock = DockStyle.Left, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly ImageBox m_resultBox = new ImageBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
        /// <summary>
        /// 200 ms between ticks gives about five frames a second, and WinForms runs each tick on
        /// the UI thread.
        /// </summary>
        private readonly Timer m_timer = new Timer { Interval = 200 };
        private int m_next;

        public AlgorithmViewer(String algorithmFile, String algorithmName)
        {
            m_algorithm = Algorithm.Load(algorithmFile, algorithmName);
            var extensions = new[] { ".jpg", ".jpeg", ".png", ".bmp" };
            // Ordinal order puts "frame10.png" before "frame2.png", and the extension check
            // ignores case.
            m_files = Directory.GetFiles(Environment.CurrentDirectory)
                .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();

            Text = algorithmName;
            ClientSize = new Size(800, 300);
            m_frameBox.Width = 400;
            // The fill box is added before the left-docked box because WinForms docks the
            // last-added control first; in the other order the result box would cover the frame
            // box.
            Controls.Add(m_resultBox);
            Controls.Add(m_frameBox);
            m_timer.Tick += (sender, e) => ShowNextFrame();
            m_timer.Start();
        }

        private void ShowNextFrame()
        {
            // With no image files, each tick does nothing.
            if (m_files.Length == 0)
                return;
            var frame = new Image<Bgr, byte>(m_files[m_next]);
            m_next = (m_next + 1) % m_files.Length;
            m_frameBox.Image = frame;
            // The algorithm must return an image, or this cast throws inside the tick handler.
            m_resultBox.Image = (IImage)m_algorithm.Process(frame);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
