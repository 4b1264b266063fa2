// Stand-in for Emgu CV (not served here): a motion history image built from a short buffer of gray frames.
using System;
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>
    /// Keeps a motion history image (MHI): per pixel, the time in seconds of the latest motion seen
    /// there, or 0 when there was none within the duration. Motion is where the newest frame differs
    /// from the oldest buffered frame by more than the difference threshold.
    /// </summary>
    public class MotionHistory
    {
        private readonly int m_bufferCount;
        private readonly double m_diffThreshold, m_duration, m_minDelta, m_maxDelta;
        private readonly Queue<byte[,,]> m_frames = new Queue<byte[,,]>();
        private double[,] m_mhi = new double[0, 0];
        private bool[,] m_silhouette = new bool[0, 0];
        private DateTime m_origin;
        private double m_now;

        public MotionHistory(int bufferCount, double diffThreshold, double mhiDuration, double maxTimeDelta, double minTimeDelta)
        {
            m_bufferCount = Math.Max(2, bufferCount);
            m_diffThreshold = diffThreshold;
            m_duration = mhiDuration;
            // Callers pass the limits as (0.05, 0.5) under "max" and "min"; take them in either order.
            m_minDelta = Math.Min(maxTimeDelta, minTimeDelta);
            m_maxDelta = Math.Max(maxTimeDelta, minTimeDelta);
        }

        public void Update(Image<Gray, byte> image)
        {
            Update(image, DateTime.Now);
        }

        public void Update(Image<Gray, byte> image, DateTime timestamp)
        {
            int h = image.Height, w = image.Width;
            if (m_mhi.GetLength(0) != h || m_mhi.GetLength(1) != w)
            {
                m_frames.Clear();
                m_mhi = new double[h, w];
                m_silhouette = new bool[h, w];
                m_origin = timestamp.AddSeconds(-1 - m_duration); // keeps every stamp well above 0
            }
            m_now = (timestamp - m_origin).TotalSeconds;
            byte[,,] frame = (byte[,,])image.Data.Clone();
            // Comparing with the oldest of the buffered frames (not just the previous one) lets slow
            // motion build up over the buffer before it crosses the threshold.
            byte[,,] oldest = m_frames.Count > 0 ? m_frames.Peek() : null;
            m_frames.Enqueue(frame);
            while (m_frames.Count > m_bufferCount) m_frames.Dequeue();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    bool on = oldest != null && Math.Abs(frame[y, x, 0] - oldest[y, x, 0]) > m_diffThreshold;
                    m_silhouette[y, x] = on;
                    if (on) m_mhi[y, x] = m_now;
                    else if (m_mhi[y, x] < m_now - m_duration) m_mhi[y, x] = 0;
                }
        }

        /// <summary>Recent motion as bytes: 255 for motion at the latest update, fading to 0 over the duration.</summary>
        public Image<Gray, byte> Mask
        {
            get
            {
                int h = m_mhi.GetLength(0), w = m_mhi.GetLength(1);
                var mask = new Image<Gray, byte>(w, h);
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        if (m_mhi[y, x] > 0)
                            mask.Data[y, x, 0] = (byte)Math.Round(Math.Max(0, Math.Min(255, Recency(m_mhi[y, x]) * 255)));
                return mask;
            }
        }

        /// <summary>The 8-connected regions of recent motion with their pixel counts and bounding rectangles.</summary>
        public Seq<MCvConnectedComp> GetMotionComponents(MemStorage storage)
        {
            int h = m_mhi.GetLength(0), w = m_mhi.GetLength(1);
            var seen = new bool[h, w];
            var comps = new List<MCvConnectedComp>();
            var stack = new Stack<Point>();
            for (int y0 = 0; y0 < h; y0++)
                for (int x0 = 0; x0 < w; x0++)
                {
                    if (seen[y0, x0] || m_mhi[y0, x0] == 0) continue;
                    int count = 0, left = x0, right = x0, top = y0, bottom = y0;
                    seen[y0, x0] = true;
                    stack.Push(new Point(x0, y0));
                    while (stack.Count > 0)
                    {
                        Point p = stack.Pop();
                        count++;
                        left = Math.Min(left, p.X); right = Math.Max(right, p.X);
                        top = Math.Min(top, p.Y); bottom = Math.Max(bottom, p.Y);
                        for (int y = Math.Max(0, p.Y - 1); y <= Math.Min(h - 1, p.Y + 1); y++)
                            for (int x = Math.Max(0, p.X - 1); x <= Math.Min(w - 1, p.X + 1); x++)
                                if (!seen[y, x] && m_mhi[y, x] != 0)
                                {
                                    seen[y, x] = true;
                                    stack.Push(new Point(x, y));
                                }
                    }
                    comps.Add(new MCvConnectedComp { area = count, rect = Rectangle.FromLTRB(left, top, right + 1, bottom + 1) });
                }
            return new Seq<MCvConnectedComp>(storage, comps);
        }

        /// <summary>
        /// The direction of motion in the rectangle in degrees (0 = right, 90 = up, counter-clockwise)
        /// and the number of its pixels on in the latest silhouette.
        /// </summary>
        public void MotionInfo(Rectangle rect, out double angle, out double motionPixelCount)
        {
            int h = m_mhi.GetLength(0), w = m_mhi.GetLength(1);
            rect.Intersect(new Rectangle(0, 0, w, h));
            double sumX = 0, sumY = 0;
            motionPixelCount = 0;
            for (int y = rect.Top; y < rect.Bottom; y++)
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    if (m_silhouette[y, x]) motionPixelCount++;
                    if (y == 0 || x == 0 || y == h - 1 || x == w - 1 || m_mhi[y, x] == 0) continue;
                    // Sobel gradient over the 3x3 neighbourhood, used only where all of it holds motion
                    // and its timestamp spread lies within the time delta limits.
                    double min = double.MaxValue, max = 0, gx = 0, gy = 0;
                    for (int dy = -1; dy <= 1; dy++)
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            double v = m_mhi[y + dy, x + dx];
                            min = Math.Min(min, v);
                            max = Math.Max(max, v);
                            gx += dx * (dy == 0 ? 2 : 1) * v;
                            gy += dy * (dx == 0 ? 2 : 1) * v;
                        }
                    if (min == 0 || max - min < m_minDelta || max - min > m_maxDelta || (gx == 0 && gy == 0)) continue;
                    // Each orientation counts as a unit vector, weighted by how recent the pixel is.
                    double weight = Recency(m_mhi[y, x]), length = Math.Sqrt(gx * gx + gy * gy);
                    sumX += weight * gx / length;
                    sumY -= weight * gy / length; // image rows grow downward, angles count upward
                }
            angle = sumX == 0 && sumY == 0 ? 0 : Math.Atan2(sumY, sumX) * 180 / Math.PI;
            if (angle < 0) angle += 360;
        }

        /// <summary>How recent a motion stamp is: 1 at the latest update, 0 one duration before it.</summary>
        private double Recency(double stamp)
        {
            return (stamp - (m_now - m_duration)) / m_duration;
        }
    }
}
