/*
 * Interactive Emgu CV checks that open windows and block until someone closes them. One test
 * inverts a deployed photo. The others pull webcam frames, or numbered JPEG frames from disk, on
 * every Windows Forms idle pass and draw text, face rectangles or motion markers on them. Camera
 * tests return early and pass when no capture device can be opened. The motion tests feed each
 * frame into one shared MotionHistory, stretch its mask and keep only motion components that are
 * both large and busy enough. DrawMotion then marks each of those with a circle and a direction
 * line, and any exception that reaches an outer catch is logged and turned into a test failure.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Emgu.CV;
using Emgu.CV.UI;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sebarf.Diagnostics.Interfaces;

namespace Tests.Basics
{
    /// <summary>
    ///Dies ist eine Testklasse für TestOpenCV.
    ///Alle TestOpenCV-Komponententests
    ///</summary>
    [TestClass()]
    public class TestOpenCV
    {
        /// <summary>
        /// DeploymentItem copies the photo into an Images folder and the contents of the OpenCV
        /// library folder next to the test binaries; without them the image load or the Emgu calls
        /// fail.
        /// </summary>
        [TestMethod()]
        [DeploymentItem("Images/ManyPeople.JPG", "Images")]
        [DeploymentItem("../Libraries/OpenCV")]
        public void TestLoadImageAndInvertImage()
        {
            try
            {
                Image<Bgr, byte> image = new Image<Bgr, byte>("Images\\ManyPeople.JPG");

                // Not flips every bit of each channel, so a pixel value of 200 becomes 55 and the
                // photo appears as its negative.
                image = image.Not();
                
                ImageBox ib = new ImageBox();

                // Sizing the box to the image shows it at full resolution; the form itself keeps
                // its default size.
                ib.Width = image.Width;
                ib.Height = image.Height;
                ib.Image = image;

                Form form = new Form() { Controls = { ib } };
                // ShowDialog blocks the test until the window is closed, so the test needs someone
                // to close it.
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                // Logging first and then failing keeps the message in the log as well as in the
                // test result.
                Logger.WriteError(ex.Message);
                Assert.Fail(ex.Message);
            }
        }

        [TestMethod()]
        [DeploymentItem("../Libraries/OpenCV")]
        [DeploymentItem("Images/ManyPeople.JPG", "Images")]
        public void TestCaptureImages()
        {
            try
            {
                ImageViewer viewer = new ImageViewer();
                Capture capture = null;

                try
                {
                    // Opening the default camera throws when none is present; the test then logs
                    // and returns, which counts as a pass.
                    capture = new Capture();
                }
                catch (System.Exception)
                {
                    Logger.WriteInformation("No camera found");
                    return;
                }

                MCvFont font = new MCvFont(FONT.CV_FONT_HERSHEY_COMPLEX, 1.0, 1.0); 
                // The handler runs each time the viewer's modal message loop goes idle, so frames
                // are grabbed continuously while the dialog is open; font is captured by the
                // lambda and passed by ref to Draw.
                EventHandler showFrame = (e, i) =>
                {
                    Image<Bgr, byte> frame = capture.QueryFrame();
                    // Bgr(255, 0, 0) is full blue because channels are ordered blue, green, red;
                    // the text starts at x 10, y 50.
                    frame.Draw("Hallo Hausi", ref font, new Point(10, 50), new Bgr(255, 0, 0));
                    viewer.Image = frame;
                };
                Application.Idle += showFrame;
                // run the viewer
                viewer.ShowDialog();
                Application.Idle -= showFrame;
                capture.Dispose();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex.Message);
                Assert.Fail(ex.Message);
            }
        }

        [TestMethod()]
        [DeploymentItem("HaarCascade", "HaarCascade")]
        [DeploymentItem("../Libraries/OpenCV")]
        public void TestCaptureFaceDetection()
        {
            try
            {
                ImageViewer viewer = new ImageViewer();
                Capture capture = null;

                try
                {
                    capture = new Capture();
                }
                catch (System.Exception)
                {
                    Logger.WriteInformation("No camera found");
                    return;
                }

                MCvFont font = new MCvFont(FONT.CV_FONT_HERSHEY_COMPLEX, 1.0, 1.0); 
                EventHandler showFaces = (e, i) =>
                {
                    // Capture image and convert to GRAY
                    Image<Bgr, byte> image = capture.QueryFrame();
                    Image<Gray, byte> gray = image.Convert<Gray, byte>();

                    // Load the xml face data files
                    HaarCascade faceDetector = new HaarCascade("HaarCascade\\haarcascade_frontalface_alt_tree.xml");
                    HaarCascade eyesDetector = new HaarCascade("HaarCascade\\haarcascade_eye.xml");

                    // detect faces and mark with a blue rectangle
                    MCvAvgComp[][] facesDetected = gray.DetectHaarCascade(faceDetector, 1.1, 1, HAAR_DETECTION_TYPE.CV_HAAR_DO_CANNY_PRUNING, new Size(20, 20));
                    // Detection uses scale step 1.1, one neighbour, Canny pruning and a 20 by 20
                    // minimum window; DetectHaarCascade returns one array per channel, and gray
                    // has a single channel, so [0] holds every face found.
                    foreach (MCvAvgComp face in facesDetected[0])
                    {
                        gray.ROI = face.rect;
                        gray.ROI = Rectangle.Empty;
                        // Rectangles are drawn on the color frame, not the gray copy, so the
                        // viewer shows the marks on the original picture.
                        image.Draw(face.rect, new Bgr(Color.Blue), 2);
                    }

                    viewer.Image = image;
                };
                Application.Idle += showFaces;
                // run the viewer
                viewer.ShowDialog();
                Application.Idle -= showFaces;
                capture.Dispose();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex.Message);
                Assert.Fail(ex.Message);
            }
        }

        [TestMethod()]
        [DeploymentItem("../Libraries/OpenCV")]
        [DeploymentItem("Images/ManyPeople.JPG", "Images")]
        public void TestMotionDetectionFromCameraUI()
        {
            // There is no try/catch here, so any exception from the form reaches the test runner
            // directly; ShowDialog blocks until the form closes.
            UI.MotionDetectionFromCamera motionDetectionFromCamera = new UI.MotionDetectionFromCamera();
            motionDetectionFromCamera.ShowDialog();
        }

        [TestMethod()]
        [DeploymentItem("Images/ManyPeople.JPG", "Images")]
        [DeploymentItem("../Libraries/OpenCV")]
        public void TestMotionDetectionFromCamera()
        {
            try
            {
                ImageViewer capturedImageBox = new ImageViewer(); //box for the captured image
                ImageViewer motionImageBox = new ImageViewer(); //box for the processed image (where motion areas are colored)
                Capture capture = null;
                try
                {
                    capture = new Capture();
                }
                catch (System.Exception)
                {
                    Logger.WriteInformation("No camera found");
                    return;
                }

                // MotionHistory keeps state across Update calls, which is why it is created once
                // outside the idle handler rather than per frame.
                MotionHistory motionHistory = new MotionHistory(
                    6,
                    20,
                   1.0, //DURATION - motion tracking duration (in second) in the result image
                   0.05, //MAX_GRADIENT - maximal optical flow gradient that will be considered when updating motion history
                    0.5); //MIN_GRADIENT - minimal optical flow gradient that will be considered when updating motion history 

                // Show and ShowDialog below share the UI thread, so this one handler keeps both
                // windows updated.
                EventHandler showMotion = (sender, e) =>
                {
                    using (MemStorage storage = new MemStorage()) //resuable memory storage
                    {
                        //Get the current frame from the capture device (webcam)
                        Image<Bgr, Byte> currentImage = capture.QueryFrame().PyrUp();
                        // PyrUp doubled width and height; Canny then turns the frame into an edge
                        // map with thresholds 140 and 200 on each channel, so the motion history
                        // follows moving edges rather than raw brightness.
                        currentImage = currentImage.Canny(new Bgr(140, 140, 140), new Bgr(200, 200, 200));
                        //Display the captured image to screen
                        capturedImageBox.Image = currentImage;

                        //Update the motion history
                        motionHistory.Update(currentImage.Convert<Gray, Byte>());

                        //get a copy of the motion mask and enhance its color
                        Image<Gray, Byte> motionMask = motionHistory.Mask;
                        double[] minValues, maxValues;
                        Point[] minLocations, maxLocations;
                        motionMask.MinMax(out minValues, out maxValues, out minLocations, out maxLocations);
                        // Scaling by 255 over the largest mask value makes the strongest motion
                        // white: a maximum of 60 gives a factor of 4.25, so 60 becomes 255.
                        motionMask._Mul(255.0 / maxValues[0]);

                        //Create an image to hold the combination of the motion mask, and the original image
                        Image<Bgr, Byte> res = new Image<Bgr, Byte>(motionMask.Size);
                        // Channel 0 of a Bgr image is blue, so the mask shows in blue while green
                        // and red stay free for the markers.
                        res[0] = motionMask;

                        //Calculate the regions of motion based on the motion mask
                        double minArea = 100.0;
                        storage.Clear(); //clear the storage
                        // The storage is disposed at the end of this pass, so the returned
                        // sequence is only used inside it.
                        Seq<MCvConnectedComp> motionComponents = motionHistory.GetMotionComponents(storage);
                        foreach (MCvConnectedComp comp in motionComponents)
                        {
                            if (comp.area < minArea) //reject the components that have small area;
                                continue;

                            double angle, motionPixelCount;
                            motionHistory.MotionInfo(comp.rect, out angle, out motionPixelCount);
                            // A component also needs motion pixels on at least 5 percent of its
                            // area: with area 400 it needs 20 or more, otherwise it is skipped.
                            if (motionPixelCount < (comp.area * 0.05))
                                continue;

                            DrawMotion(res, comp.rect, angle, new Bgr(Color.Red));
                        }

                        //Find and draw the overall motion angle
                        {
                            double overallAngle, overallMotionPixelCount;
                            // With no ROI set, the mask's ROI is the whole image, so this measures
                            // the overall motion direction and marks it in green across the full
                            // frame.
                            motionHistory.MotionInfo(motionMask.ROI, out overallAngle, out overallMotionPixelCount);
                            DrawMotion(res, motionMask.ROI, overallAngle, new Bgr(Color.Green));
                        }

                        //Display the image of the motion
                        motionImageBox.Image = res;
                    }
                };
                Application.Idle += showMotion;
                capturedImageBox.Width = 700;
                capturedImageBox.Height = 700;
                motionImageBox.Width = 700;
                motionImageBox.Height = 700;
                // Show returns at once and ShowDialog then blocks, so both windows are open while
                // one modal loop drives the idle handler; in the reverse order the second window
                // would appear only after the first closed.
                capturedImageBox.Show();
                motionImageBox.ShowDialog();
                Application.Idle -= showMotion;
                capture.Dispose();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex.Message);
                Assert.Fail(ex.Message);
            }
        }

        [TestMethod()]
        [DeploymentItem("Images/ManyPeople.JPG", "Images")]
        [DeploymentItem("../Libraries/OpenCV")]
        public void TestMotionDetectionFromVideoMiddle()
        {
            try
            {
                ImageViewer capturedImageBox = new ImageViewer(); //box for the captured image
                ImageViewer motionImageBox = new ImageViewer(); //box for the processed image (where motion areas are colored)

                int index = 0;
                // Frames are read from a materials folder six levels above the working directory
                // and are named Sample_ followed by a five-digit index.
                string path = System.IO.Directory.GetCurrentDirectory() + "/../../../../../../099_Materials/Middle/";
                // If the first frame is missing, the grabber test runs first to produce the frames
                // before playback.
                if (!System.IO.File.Exists(path + "Sample_00000.jpg"))
                {
                    Logger.WriteDebug("Generate video images");
                    TestVideoGraber grab = new TestVideoGraber();
                    grab.TestGrabVideoMaterialsMiddle();
                }
                String prefix = path + "Sample_";
                // Frames from disk carry no capture time, so this fixed start serves as the base
                // for synthetic timestamps.
                DateTime current = DateTime.Now;
                

                MotionHistory motionHistory = new MotionHistory(
                    6,
                    20,
                   1.0, //DURATION - motion tracking duration (in second) in the result image
                   0.05, //MAX_GRADIENT - maximal optical flow gradient that will be considered when updating motion history
                    0.5); //MIN_GRADIENT - minimal optical flow gradient that will be considered when updating motion history 

                EventHandler showNextFrame = (sender, e) =>
                {
                    // Playback stops at the last frame on disk.
                    if (!System.IO.File.Exists(prefix + index.ToString("00000") + ".jpg"))
                        return;
                    // index++ yields 0 for Sample_00000.jpg and leaves index at 1, so Update
                    // stamps that frame at current plus 100 ms; each later frame is 100 ms later,
                    // as if recorded at 10 frames per second. PyrDown halves the frame size.
                    using (MemStorage storage = new MemStorage()) //resuable memory storage
                    {
                        //Get the current frame
                        Image<Bgr, Byte> currentImage = new Image<Bgr, Byte>(prefix + (index++).ToString("00000") + ".jpg").PyrDown();
                        //Display the captured image to screen
                        capturedImageBox.Image = currentImage;

                        //Update the motion history
                        motionHistory.Update(currentImage.Convert<Gray, Byte>(), current.AddMilliseconds(100 * index));

                        //get a copy of the motion mask and enhance its color
                        Image<Gray, Byte> motionMask = motionHistory.Mask;
                        double[] minValues, maxValues;
                        Point[] minLocations, maxLocations;
                        motionMask.MinMax(out minValues, out maxValues, out minLocations, out maxLocations);
                        motionMask._Mul(255.0 / maxValues[0]);

                        //Create an image to hold the combination of the motion mask, and the original image
                        Image<Bgr, Byte> res = new Image<Bgr, Byte>(motionMask.Size);
                        res[0] = motionMask;

                        //Calculate the regions of motion based on the motion mask
                        double minArea = 100.0;
                        storage.Clear(); //clear the storage
                        Seq<MCvConnectedComp> motionComponents = motionHistory.GetMotionComponents(storage);
                        foreach (MCvConnectedComp comp in motionComponents)
                        {
                            if (comp.area < minArea) //reject the components that have small area;
                                continue;

                            double angle, motionPixelCount;
                            motionHistory.MotionInfo(comp.rect, out angle, out motionPixelCount);
                            // Same 5 percent rule as in the camera test: a component of area 200
                            // needs at least 10 motion pixels.
                            if (motionPixelCount < (comp.area * 0.05))
                                continue;

                            DrawMotion(res, comp.rect, angle, new Bgr(Color.Red));
                        }

                        //Find and draw the overall motion angle
                        {
                            double overallAngle, overallMotionPixelCount;
                            motionHistory.MotionInfo(motionMask.ROI, out overallAngle, out overallMotionPixelCount);
                            DrawMotion(res, motionMask.ROI, overallAngle, new Bgr(Color.Green));
                        }

                        //Display the image of the motion
                        motionImageBox.Image = res;
                    }
                };
                Application.Idle += showNextFrame;
                capturedImageBox.Width = 700;
                capturedImageBox.Height = 700;
                motionImageBox.Width = 700;
                motionImageBox.Height = 700;
                capturedImageBox.Show();
                motionImageBox.ShowDialog();
                Application.Idle -= showNextFrame;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex.Message);
                Assert.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Draws a circle for a motion region and a line from its centre point along the motion
        /// angle.
        /// </summary>
        private static void DrawMotion(Image<Bgr, Byte> image, Rectangle motionRegion, double angle, Bgr color)
        {
            // The radius is a quarter of width plus height: a 40 by 20 region gives 60 >> 2 = 15.
            float circleRadius = (motionRegion.Width + motionRegion.Height) >> 2;
            Point center = new Point(motionRegion.X + (motionRegion.Width >> 1), motionRegion.Y + (motionRegion.Height >> 1));

            CircleF circle = new CircleF(center, circleRadius);
            // angle arrives in degrees and is converted to radians; the y offset is subtracted
            // below because image rows grow downward, so 90 degrees with radius 15 gives a point
            // 15 pixels straight up.
            int xDirection = (int)(Math.Cos(angle * (Math.PI / 180.0)) * circleRadius);
            int yDirection = (int)(Math.Sin(angle * (Math.PI / 180.0)) * circleRadius);
            Point pointOnCircle = new Point(center.X + xDirection, center.Y - yDirection);

            LineSegment2D line = new LineSegment2D(center, pointOnCircle);

            image.Draw(circle, color, 1);
            image.Draw(line, color, 2);
        }
    }
}
