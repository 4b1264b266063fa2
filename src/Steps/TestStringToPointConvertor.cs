/*
 * Unit tests for StringToPointConvertor.ConvertFromString, which turns text made of
 * semicolon-separated "x,y" pairs into a Point array. They fix its contract: null or empty input
 * gives an empty array, empty segments between semicolons are skipped, leading spaces are
 * tolerated, and a non-numeric coordinate or a pair with more than two parts throws
 * FormatException rather than being skipped.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using paravili.Steps.ManuallyCropDeadRegions;
using System.Drawing;
using System;
namespace Tests.Basics.Steps
{
    [TestClass()]
	public class TestStringToPointConvertor
	{
        [TestMethod()]
        public void TestEmptyString()
        {
            var convertor = new StringToPointConvertor();
            Point[] points = convertor.ConvertFromString(string.Empty);
            Assert.IsTrue(points.Length == 0);
        }

        [TestMethod()]
        public void TestNull()
        {
            var convertor = new StringToPointConvertor();
            Point[] points = convertor.ConvertFromString(null);
            // Null is handled like an empty string and does not throw.
            Assert.IsTrue(points.Length == 0);
        }
        [TestMethod()]
        public void TestOnePoint()
        {
            var convertor = new StringToPointConvertor();
            Point[] points = convertor.ConvertFromString("12,20");
            Assert.IsTrue(points.Length == 1);

            Assert.IsTrue(points[0].X == 12 && points[0].Y == 20);
        }
        [TestMethod()]
        public void TestNoPointInformation()
        {
            var convertor = new StringToPointConvertor();
            Point[] points = convertor.ConvertFromString(";;;");
            // Segments with no content are dropped, so three separators yield no points.
            Assert.IsTrue(points.Length == 0);
        }
        [TestMethod()]
        public void TestPointNoPointInformation()
        {
            var convertor = new StringToPointConvertor();
            Point[] points = convertor.ConvertFromString("2,2;;;");
            // Trailing empty segments after a valid pair are ignored.
            Assert.IsTrue(points.Length == 1);
        }
        [TestMethod()]
        public void TestSpacesAtBeginning()
        {
            var convertor = new StringToPointConvertor();
            Point[] points = convertor.ConvertFromString(" 2,2;");
            Assert.IsTrue(points.Length == 1);
            // The leading space is accepted, and the empty segment after the trailing semicolon is
            // skipped.
            Assert.IsTrue(points[0].X == 2 && points[0].Y == 2);
        }
        [TestMethod()]
        public void TestPointXIsA()
        {
            var convertor = new StringToPointConvertor();
            try
            {
                // A letter in the X position must raise FormatException; reaching Assert.Fail
                // below means nothing was thrown.
                Point[] points = convertor.ConvertFromString("a,20;");
            }
            catch (FormatException)
            {
                Assert.IsTrue(true);
                return;
            }
            Assert.Fail();
        }
        [TestMethod()]
        public void TestTwoPoint()
        {
            var convertor = new StringToPointConvertor();
            Point[] points = convertor.ConvertFromString("12,20;4,2");

            Assert.IsTrue(points.Length == 2);

            Assert.IsTrue(points[0].X == 12 && points[0].Y == 20);
            // Points keep the order of their pairs in the string.
            Assert.IsTrue(points[1].X == 4 && points[1].Y == 2);
        }
        [TestMethod()]
        public void TestInvalidPointFormat()
        {
            var convertor = new StringToPointConvertor();
            try
            {
                // Three comma-separated numbers make a format error; the extra value is not
                // ignored.
                Point[] points = convertor.ConvertFromString("12,20,4;");
            }
            catch (FormatException)
            {
                Assert.IsTrue(true);
                return;
            }
            Assert.Fail();
        }
        [TestMethod()]
        public void TestInvalidPointsFormat()
        {
            var convertor = new StringToPointConvertor();
            try
            {
                // One bad segment among valid ones fails the whole call, so no partial array is
                // returned.
                Point[] points = convertor.ConvertFromString("12,20;12,12,3;123,2;");
            }
            catch (FormatException)
            {
                Assert.IsTrue(true);
                return;
            }
            Assert.Fail();
        }
	}
}
