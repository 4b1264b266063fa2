// Stand-in for Emgu CV (not served here): Windows Forms controls that show an image.
using System.Drawing;
using System.Windows.Forms;

namespace Emgu.CV.UI
{
    /// <summary>A picture box that shows the image it is given, at its own size.</summary>
    public class ImageBox : PictureBox
    {
        private IImage m_image;

        public new IImage Image
        {
            get { return m_image; }
            set
            {
                m_image = value;
                var old = base.Image;
                base.Image = value == null ? null : value.ToBitmap();
                if (old != null) old.Dispose();
                // Paint now: callers set images from Application.Idle, which keeps the queue busy.
                Refresh();
            }
        }
    }

    /// <summary>A form that shows the image it is given.</summary>
    public class ImageViewer : Form
    {
        private readonly ImageBox m_box = new ImageBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };

        public ImageViewer()
        {
            Controls.Add(m_box);
            ClientSize = new Size(640, 480);
        }

        public IImage Image
        {
            get { return m_box.Image; }
            set { m_box.Image = value; }
        }
    }
}
