/*
 * Shows a ThumbnailsViewer as a modal dialog; the test blocks until the window is closed and makes
 * no assertions.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using paravili.Steps;
using Tests.Basics.UI;
using paravili.Services;
using paravili.Algorithms;
using Sebarf.Diagnostics.Interfaces;

namespace Tests.Basics
{
    [TestClass]
    public class TestThumbnailsViewer
    {
        [TestMethod]
        public void TestCaseOne()
        {
            var window = new ThumbnailsViewer();
            window.ShowDialog();            
        }
    }
}
