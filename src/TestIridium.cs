/*
 * Checks that MathNet's Fn.Gcd returns 5 for the inputs 15 and 5.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using MathNet.Numerics;

namespace Tests.Basics
{
     [TestClass]
    public class TestIridium
    {
         [TestMethod]
         public void TestCalculationWithIridiumSimple()
         {
             Assert.AreEqual(Fn.Gcd(15, 5), 5);
         }
    }
}
