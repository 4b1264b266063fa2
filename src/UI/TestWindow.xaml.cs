/*
 * Code-behind for a WPF test window whose Caption property reads and writes the content of
 * m_title, which InitializeComponent creates.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tests.Basics.UI
{
    /// <summary>
    /// Interaktionslogik für TestWindow.xaml
    /// </summary>
    public partial class TestWindow : Window
    {
        public string Caption
        {
            get { return this.m_title.Content.ToString(); }
            set { this.m_title.Content = value; }
        }

        public TestWindow()
        {
            this.InitializeComponent();
        }
    }
}
