/*
 * Loads algorithms from XAML and checks their outputs: one test reads a two-entry dictionary from
 * a temporary file, and the other feeds two frames to the deployed motion algorithm.
 */
using System.IO;
using Emgu.CV;
using Emgu.CV.Structure;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using paravili.Algorithms;

namespace Tests.Basics
{
    [TestClass]
    public class TestAlgorithm
    {
        [TestMethod]
        public void TestStepsLoadedFromXamlRunInTurn()
        {
            var file = Path.GetTempFileName();
            // The root is a dictionary of algorithms keyed by x:Key, and unprefixed step elements
            // resolve in the Tests.Basics namespace.
            File.WriteAllText(file,
                "<scg:Dictionary x:TypeArguments=\"x:String, a:Algorithm\" xmlns=\"clr-namespace:Tests.Basics;assembly=Tests.Basics\"" +
                " xmlns:a=\"clr-namespace:paravili.Algorithms;assembly=paravili\" xmlns:scg=\"clr-namespace:System.Collections.Generic;assembly=mscorlib\"" +
                " xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">" +
                "<a:Algorithm x:Key=\"Square\"><StepCalculateSquare /><StepIndependent /><StepCalculateSquare /></a:Algorithm>" +
                "<a:Algorithm x:Key=\"Char\"><StepIntToChar /></a:Algorithm></scg:Dictionary>");

            // 3 squared is 9 and 9 squared is 81, so this expectation needs the middle step to
            // pass its input on unchanged.
            Assert.AreEqual(81.0, Algorithm.Load(file, "Square").Process(3.0));
            Assert.AreEqual('A', Algorithm.Load(file, "Char").Process((byte)65));
            File.Delete(file);
        }

        [TestMethod]
        [DeploymentItem("Algorithm", "Algorithm")]
        public void TestShippedAlgorithmGivesTheDifferenceFromThePreviousFrame()
        {
            var algorithm = Algorithm.Load("Algorithm/MotionByDiffColors.xaml", "MotionByDiffColors");
            // Each image is two pixels wide and one high; Data is indexed by row, column and
            // channel, and in Bgr channel 2 is red and channel 1 is green.
            var first = new Image<Bgr, byte>(2, 1);
            var second = new Image<Bgr, byte>(2, 1);
            first.Data[0, 0, 2] = 200;
            second.Data[0, 0, 2] = 50;
            second.Data[0, 1, 1] = 30;

            var firstResult = (Image<Bgr, byte>)algorithm.Process(first);
            var secondResult = (Image<Bgr, byte>)algorithm.Process(second);

            // The first frame is expected to give zero; the second gives absolute differences of
            // 200 - 50 = 150 in red and 30 - 0 = 30 in green.
            Assert.AreEqual(0, firstResult.Data[0, 0, 2]);
            Assert.AreEqual(150, secondResult.Data[0, 0, 2]);
            Assert.AreEqual(30, secondResult.Data[0, 1, 1]);
        }
    }
}
