// Stand-in for Emgu CV (not served here): colours, shapes and result structures.
using System.Drawing;
using Emgu.CV.CvEnum;

namespace Emgu.CV
{
    /// <summary>A colour type of an image; Dimension is its number of channels.</summary>
    public interface IColor
    {
        int Dimension { get; }
        double[] Values { get; }
    }
}

namespace Emgu.CV.CvEnum
{
    public enum FONT { CV_FONT_HERSHEY_SIMPLEX = 0, CV_FONT_HERSHEY_PLAIN = 1, CV_FONT_HERSHEY_DUPLEX = 2, CV_FONT_HERSHEY_COMPLEX = 3 }

    public enum HAAR_DETECTION_TYPE { DEFAULT = 0, CV_HAAR_DO_CANNY_PRUNING = 1, CV_HAAR_SCALE_IMAGE = 2, CV_HAAR_FIND_BIGGEST_OBJECT = 4, CV_HAAR_DO_ROUGH_SEARCH = 8 }
}

namespace Emgu.CV.Structure
{
    public struct Bgr : IColor
    {
        public double Blue, Green, Red;

        public Bgr(double blue, double green, double red)
        {
            Blue = blue;
            Green = green;
            Red = red;
        }

        public Bgr(Color color) : this(color.B, color.G, color.R) { }

        public int Dimension { get { return 3; } }
        public double[] Values { get { return new[] { Blue, Green, Red }; } }
    }

    public struct Gray : IColor
    {
        public double Intensity;

        public Gray(double intensity)
        {
            Intensity = intensity;
        }

        public int Dimension { get { return 1; } }
        public double[] Values { get { return new[] { Intensity }; } }
    }

    public struct MCvFont
    {
        public FONT Font;
        public double HScale, VScale;

        public MCvFont(FONT font, double hscale, double vscale)
        {
            Font = font;
            HScale = hscale;
            VScale = vscale;
        }
    }

    public struct CircleF
    {
        public PointF Center;
        public float Radius;

        public CircleF(PointF center, float radius)
        {
            Center = center;
            Radius = radius;
        }
    }

    public struct LineSegment2D
    {
        public Point P1, P2;

        public LineSegment2D(Point p1, Point p2)
        {
            P1 = p1;
            P2 = p2;
        }
    }

    /// <summary>A detected object: its rectangle and the number of neighbouring hits grouped into it.</summary>
    public struct MCvAvgComp
    {
        public Rectangle rect;
        public int neighbors;
    }

    /// <summary>A connected region: its pixel count and bounding rectangle.</summary>
    public struct MCvConnectedComp
    {
        public double area;
        public Rectangle rect;
    }
}
