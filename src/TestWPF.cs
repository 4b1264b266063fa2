/*
 * Shows a TestWindow modally with a caption through WPFTestHelper.RunTest, checking only that a
 * simple WPF window can be displayed.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Windows;
using Tests.Basics.UI;

namespace Tests.Basics
{
    [TestClass()]
	public class TestWPF
	{
        [TestMethod()]
        public void TestShowSimpleWindow()
        {
			WPFTestHelper.RunTest(RunTestShowSimpleWindow);
        }

		public static void RunTestShowSimpleWindow()
		{
			new TestWindow()
			{
				Caption = "RunTestShowSimpleWindow"
			}.ShowDialog();
		}
    }
}
