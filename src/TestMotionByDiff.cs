/*
 * Opens AlgorithmViewer on MotionByDiffColors.xaml as a modal window, so the test blocks until the
 * window is closed and asserts nothing. The DeploymentItem attributes first copy the OpenCV
 * libraries, the Algorithm folder and the motion images into the test run.
 */
using paravili.Steps;
using Emgu.CV;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Resources;
using paravili.UI;
using Tests.Basics.UI;
using Emgu.CV.Structure;
using Emgu.CV.UI;
using Sebarf.Diagnostics.Interfaces;
using System.Windows;
using System.Windows.Controls;
using paravili.Services;
using paravili.Algorithms;

namespace Tests.Basics
{
    [TestClass]
    public class TestMotionByDiff
    {
        [TestMethod]
        [DeploymentItem ("../Libraries/OpenCV")]
        [DeploymentItem("Algorithm")]
        [DeploymentItem("Images/TestMotion", "")]
        public void RunTestMotionByDiff()
        {
            var newlyCreatedWindow = new AlgorithmViewer("MotionByDiffColors.xaml", "MotionByDiffColors");
            newlyCreatedWindow.ShowDialog();
        }

    }
}
