/*
 * Checks that Array.Copy walks a two-dimensional array in row-major order as one flat sequence.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests.Basics
{
    /// <summary>
    /// Summary description for TestArray
    /// </summary>
    [TestClass]
    public class TestArray
    {
        [TestMethod]
        public void CopyArray()
        {
            int[,] input = new int[3,3]{{1,2,3},{4,5,6},{7,8,9}};
            int[,] output = new int[2,2];

            // Flat index 5 is input[1,2], value 6, so output receives 6, 7, 8, 9 row by row.
            Array.Copy(input, 5, output, 0, 4);

            Assert.AreEqual<int>(output[0, 0], input[1, 2]);
        }
    }
}
