/*
 * A window that lets the user pick .jpg files and shows them as a list of numbered thumbnails.
 * LoadImages runs when the window is constructed and again on each button click. It sorts the
 * chosen paths, wraps each one in a DataStructure with a frame label and a BitmapImage, and binds
 * the list to m_items. Cancelling the dialog closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Forms;
using Point = System.Windows.Point;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;

namespace Tests.Basics.UI
{
    /// <summary>
    /// Interaction logic for ThumbnailsViewer.xaml
    /// </summary>
    public partial class ThumbnailsViewer : Window
    {
        public ThumbnailsViewer()
        {
            InitializeComponent();
            LoadImages();
        }

        private void LoadImages()
        {
            var openFile = new OpenFileDialog();
            openFile.Multiselect = true;
            openFile.FileName = "files to display"; // Default file name
            openFile.DefaultExt = ".jpg"; // Default file extension
            openFile.Filter = "Images (.jpg)|*.jpg";

            // Show open file dialog box
            // Process open file dialog box results
            if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Open document
                var data = new List<DataStructure>();
                var counter = 0;

                // Sorting by path puts zero-padded frame files in playback order before they are
                // numbered.
                foreach (var fileName in openFile.FileNames.OrderBy(x => x).ToArray())
                {
                    counter++;

                    var dataStructure = new DataStructure
                    {
                        Frame = counter.ToString("Frame 000"),
                        Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(fileName, UriKind.Absolute))
                    };

                    data.Add(dataStructure);
                }

                // Replacing ItemsSource discards any images shown before.
                m_items.ItemsSource = data;
            }
            else
            {
                // The close is queued on the dispatcher so it runs after the current call returns,
                // including when that call is the constructor.
                Dispatcher.BeginInvoke(new Action(Close));
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LoadImages();
        }
    }

    /// <summary>
    /// Row item bound by the list: a frame label and its loaded image.
    /// </summary>
    public class DataStructure
    {
        public System.Windows.Media.ImageSource Image { get; set; }
        public String Frame { get; set; }
    }
}
