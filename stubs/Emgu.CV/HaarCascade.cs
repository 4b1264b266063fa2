// Stand-in for Emgu CV (not served here): a Haar cascade read from OpenCV's cascade XML, and detection with it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>
    /// A boosted cascade of Haar-feature classifiers in OpenCV's newer XML format
    /// (opencv_storage/cascade with stageType BOOST and featureType HAAR). Each stage sums the
    /// leaf values of its weak classifiers (stumps or small trees) and passes a window when the
    /// sum reaches the stage threshold. Stages are evaluated in file order.
    /// </summary>
    public class HaarCascade
    {
        private struct Node
        {
            public int Left, Right, Feature;  // Left and Right: a node index if positive, else minus a leaf index.
            public double Threshold;
        }

        private class Stage
        {
            public double Threshold;
            public Node[][] Trees;
            public double[][] Leaves;
        }

        /// <summary>A feature at one scale: four integral-image offsets per rectangle, and a weight per rectangle.</summary>
        private class ScaledFeature
        {
            public int[] Corners;
            public double[] Weights;
        }

        private readonly Size m_window;
        private readonly Stage[] m_stages;
        private readonly Tuple<Rectangle, double>[][] m_features;

        public HaarCascade(string fileName)
        {
            var cascade = XDocument.Load(fileName.Replace('\\', '/')).Root.Element("cascade");
            if (cascade == null || (string)cascade.Element("stageType") != "BOOST" || (string)cascade.Element("featureType") != "HAAR")
                throw new NotSupportedException("Only OpenCV's BOOST/HAAR cascade XML format is supported: " + fileName);
            m_window = new Size((int)cascade.Element("width"), (int)cascade.Element("height"));
            m_stages = cascade.Element("stages").Elements("_").Select(stage =>
            {
                var weak = stage.Element("weakClassifiers").Elements("_").ToArray();
                return new Stage
                {
                    Threshold = Numbers(stage.Element("stageThreshold"))[0],
                    Trees = weak.Select(w => Numbers(w.Element("internalNodes"))).Select(n => Enumerable.Range(0, n.Length / 4)
                        .Select(i => new Node { Left = (int)n[4 * i], Right = (int)n[4 * i + 1], Feature = (int)n[4 * i + 2], Threshold = n[4 * i + 3] })
                        .ToArray()).ToArray(),
                    Leaves = weak.Select(w => Numbers(w.Element("leafValues"))).ToArray(),
                };
            }).ToArray();
            m_features = cascade.Element("features").Elements("_").Select(feature =>
            {
                if ((string)feature.Element("tilted") == "1") throw new NotSupportedException("Tilted Haar features are not supported: " + fileName);
                return feature.Element("rects").Elements("_").Select(Numbers)
                    .Select(v => Tuple.Create(new Rectangle((int)v[0], (int)v[1], (int)v[2], (int)v[3]), v[4])).ToArray();
            }).ToArray();
        }

        private static double[] Numbers(XElement element)
        {
            return element.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>Raw hits in one channel: every window, at every scale, that passes all stages.</summary>
        internal List<Rectangle> Detect(byte[,,] data, int channel, double scaleFactor, Size minSize, bool cannyPruning)
        {
            if (scaleFactor <= 1) throw new ArgumentException("scaleFactor must be greater than 1");
            int h = data.GetLength(0), w = data.GetLength(1), stride = w + 1;
            // Integral images (a row and a column of zeros in front) of the values, their squares, and of edge
            // pixels (a step of more than 24 to the right and down together), which Canny pruning counts.
            var sum = new double[(h + 1) * stride];
            var squares = new double[(h + 1) * stride];
            var edges = new double[(h + 1) * stride];
            for (var y = 0; y < h; y++)
            {
                double rowSum = 0, rowSquares = 0, rowEdges = 0;
                for (var x = 0; x < w; x++)
                {
                    int v = data[y, x, channel], at = (y + 1) * stride + x + 1;
                    rowSum += v;
                    rowSquares += v * v;
                    rowEdges += Math.Abs(data[y, Math.Min(x + 1, w - 1), channel] - v) + Math.Abs(data[Math.Min(y + 1, h - 1), x, channel] - v) > 24 ? 1 : 0;
                    sum[at] = sum[at - stride] + rowSum;
                    squares[at] = squares[at - stride] + rowSquares;
                    edges[at] = edges[at - stride] + rowEdges;
                }
            }
            var hits = new List<Rectangle>();
            for (var scale = Math.Max(1.0, Math.Max((double)minSize.Width / m_window.Width, (double)minSize.Height / m_window.Height)); ; scale *= scaleFactor)
            {
                int winW = (int)Math.Round(m_window.Width * scale), winH = (int)Math.Round(m_window.Height * scale);
                if (winW > w || winH > h) break;
                var features = new ScaledFeature[m_features.Length];  // each scaled when first needed
                // The window is normalised by the deviation inside it, less a one-pixel (scaled) border.
                var innerRect = Scale(new Rectangle(1, 1, m_window.Width - 2, m_window.Height - 2), scale);
                int[] inner = Corners(innerRect, stride), whole = Corners(new Rectangle(0, 0, winW, winH), stride);
                var step = Math.Max(2, (int)Math.Round(scale));
                for (var y = 0; y + winH <= h; y += step)
                    for (var x = 0; x + winW <= w; x += step)
                    {
                        var offset = y * stride + x;
                        if (cannyPruning && RectSum(edges, whole, 0, offset) < winW * winH / 50) continue;
                        var mean = RectSum(sum, inner, 0, offset) / Area(innerRect);
                        var variance = RectSum(squares, inner, 0, offset) / Area(innerRect) - mean * mean;
                        if (Passes(features, scale, stride, sum, offset, variance > 1 ? Math.Sqrt(variance) : 1))
                            hits.Add(new Rectangle(x, y, winW, winH));
                    }
            }
            return hits;
        }

        private bool Passes(ScaledFeature[] features, double scale, int stride, double[] sum, int offset, double deviation)
        {
            foreach (var stage in m_stages)
            {
                double total = 0;
                for (var t = 0; t < stage.Trees.Length; t++)
                {
                    var nodes = stage.Trees[t];
                    for (var n = 0; ;)
                    {
                        var node = nodes[n];
                        var feature = features[node.Feature] ?? (features[node.Feature] = ScaleFeature(m_features[node.Feature], scale, stride));
                        double value = 0;
                        for (var r = 0; r < feature.Weights.Length; r++)
                            value += feature.Weights[r] * RectSum(sum, feature.Corners, 4 * r, offset);
                        var next = value < node.Threshold * deviation ? node.Left : node.Right;
                        if (next > 0) { n = next; continue; }
                        total += stage.Leaves[t][-next];
                        break;
                    }
                }
                if (total < stage.Threshold) return false;
            }
            return true;
        }

        private ScaledFeature ScaleFeature(Tuple<Rectangle, double>[] rects, double scale, int stride)
        {
            return new ScaledFeature
            {
                Corners = rects.SelectMany(r => Corners(Scale(r.Item1, scale), stride)).ToArray(),
                // Each rectangle's sum is rescaled to its unscaled area, and the whole to the window's area.
                Weights = rects.Select(r => r.Item2 * Area(r.Item1) / Area(Scale(r.Item1, scale)) / Area(new Rectangle(Point.Empty, m_window))).ToArray(),
            };
        }

        private static Rectangle Scale(Rectangle r, double scale)
        {
            // Corners are scaled (not the size), so a rectangle never sticks out of the scaled window.
            Func<int, int> at = v => (int)Math.Round(v * scale);
            return Rectangle.FromLTRB(at(r.Left), at(r.Top), at(r.Right), at(r.Bottom));
        }

        private static int Area(Rectangle r)
        {
            return r.Width * r.Height;
        }

        private static int[] Corners(Rectangle r, int stride)
        {
            return new[] { r.Y * stride + r.X, r.Y * stride + r.Right, r.Bottom * stride + r.X, r.Bottom * stride + r.Right };
        }

        private static double RectSum(double[] integral, int[] corners, int at, int offset)
        {
            return integral[offset + corners[at + 3]] - integral[offset + corners[at + 2]] - integral[offset + corners[at + 1]] + integral[offset + corners[at]];
        }

        /// <summary>
        /// Clusters hits whose sides all lie within 20% of the smaller size of each other, and keeps
        /// the averaged rectangle of each cluster of more than minNeighbors hits (all raw hits if 0).
        /// </summary>
        internal static MCvAvgComp[] Group(List<Rectangle> hits, int minNeighbors)
        {
            if (minNeighbors <= 0) return hits.Select(r => new MCvAvgComp { rect = r, neighbors = 1 }).ToArray();
            var parent = Enumerable.Range(0, hits.Count).ToArray();
            Func<int, int> root = null;
            root = i => parent[i] == i ? i : (parent[i] = root(parent[i]));
            for (var i = 0; i < hits.Count; i++)
                for (var j = i + 1; j < hits.Count; j++)
                {
                    Rectangle a = hits[i], b = hits[j];
                    var delta = 0.2 * (Math.Min(a.Width, b.Width) + Math.Min(a.Height, b.Height)) / 2;
                    if (Math.Abs(a.X - b.X) <= delta && Math.Abs(a.Y - b.Y) <= delta && Math.Abs(a.Right - b.Right) <= delta && Math.Abs(a.Bottom - b.Bottom) <= delta)
                        parent[root(i)] = root(j);
                }
            Func<IEnumerable<Rectangle>, Func<Rectangle, int>, int> average = (rects, side) => (int)Math.Round(rects.Average(side));
            return hits.Select((r, i) => new { r, i }).GroupBy(p => root(p.i), p => p.r).Where(g => g.Count() > minNeighbors).Select(g => new MCvAvgComp
            {
                rect = new Rectangle(average(g, r => r.X), average(g, r => r.Y), average(g, r => r.Width), average(g, r => r.Height)),
                neighbors = g.Count(),
            }).ToArray();
        }
    }

    public partial class Image<TColor, TDepth>
        where TColor : struct, IColor
        where TDepth : struct
    {
        /// <summary>Detects the cascade's objects in each channel; result[c] holds channel c's grouped detections.</summary>
        public MCvAvgComp[][] DetectHaarCascade(HaarCascade haarObj, double scaleFactor, int minNeighbors, HAAR_DETECTION_TYPE flag, Size minSize)
        {
            var canny = (flag & HAAR_DETECTION_TYPE.CV_HAAR_DO_CANNY_PRUNING) != 0;
            return Enumerable.Range(0, NumberOfChannels)
                .Select(c => HaarCascade.Group(haarObj.Detect(Data, c, scaleFactor, minSize, canny), minNeighbors)).ToArray();
        }
    }
}
