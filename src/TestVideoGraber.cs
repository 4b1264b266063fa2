/*
 * Test methods that use DexterLib's MediaDetClass to sample a video stream at a fixed rate and
 * write each sampled frame to disk as a .jpg bitmap. Each method opens a file, takes the stream
 * length, and steps a time position from zero by 1/rate, passing it to WriteBitmapBits along with
 * a target size and an output path. Most source videos are resolved six directories above the
 * working directory, under 099_Materials\Middle. GrabFrames handles the common case of a .wmv file
 * at 25 frames per second and 320x240. The other methods repeat that loop with their own file,
 * rate or size.
 */
using System;
using DexterLib;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests.Basics
{
    [TestClass]
    public class TestVideoGraber
    {
        [TestMethod]
        [DeploymentItem(@"Videos/Sample.wmv", @"Videos")]
        public void TestGrabVideoFrames()
        {
            var mg = new MediaDetClass { Filename = @"Videos\Sample.wmv", CurrentStream = 0 };

            // StreamLength is in seconds, and the cast truncates it, so any fractional last second
            // is not sampled.
            var length = (int)mg.StreamLength;
            // A fresh GUID prefix keeps each run from overwriting an earlier run's frames.
            var prefix = Guid.NewGuid() + "_";

            for (double i = 0; i < length; i += (1.0 / 24))
            {
                // Names the file after the time position itself rather than a counter, so names
                // contain the fractional seconds.
                mg.WriteBitmapBits(i, 208, 160, prefix + i + ".jpg");
            }
        }

        [TestMethod]
        public void TestGrabVideoMaterialsMiddle()
        {
            var mg = new MediaDetClass { Filename = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\Sample.wmv", CurrentStream = 0 };

            // At 10 samples per second, a 10-second stream yields about 100 frames.
            var rate = 10.0;
            var length = (int)mg.StreamLength;
            var prefix = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\Sample_";

            var counter = 0;
            for (double i = 0; i < length; i += (1.0 / rate))
            {
                // The counter is zero-padded to five digits (frame 7 becomes 00007), so sorting
                // the names by text matches frame order.
                mg.WriteBitmapBits(i, 720, 576, prefix + (counter++).ToString("00000") + ".jpg");
            }
        }

        [TestMethod]
        public void TestGrabVideoMaterialsBigCityBeatsSummerClub()
        {
            var mg = new MediaDetClass { Filename = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\Big City Beats Summer Club.wmv", CurrentStream = 0 };

            var rate = 10.0;
            var length = (int)mg.StreamLength;
            var prefix = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\Big City Beats Summer Club_";

            var counter = 0;
            for (double i = 0; i < length; i += (1.0 / rate))
            {
                // These outputs are 320x240, a smaller size than the 720x576 used for the Middle
                // sample.
                mg.WriteBitmapBits(i, 320, 240, prefix + (counter++).ToString("00000") + ".jpg");
            }
        }

        [TestMethod]
        public void TestGrabVideoMaterialsBigCityBeatsSummerClubNotHappyToHappy()
        {
            var mg = new MediaDetClass { Filename = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\BadToGoodEmotionBigCityBeatsSummerClub.wmv", CurrentStream = 0 };

            var rate = 25.0;
            var length = (int)mg.StreamLength;
            // Frames go into a NotHappyToHappy subfolder but keep the same name prefix as the
            // previous test.
            var prefix = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\NotHappyToHappy\Big City Beats Summer Club_";

            var counter = 0;
            for (double i = 0; i < length; i += (1.0 / rate))
            {
                mg.WriteBitmapBits(i, 320, 240, prefix + (counter++).ToString("00000") + ".jpg");
            }
        }

        [TestMethod]
        public void TestVideo1()
        {
            var mg = new MediaDetClass { Filename = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\Video1.wmv", CurrentStream = 0 };

            var rate = 30.0;
            var length = (int)mg.StreamLength;
            var prefix = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\Video1\Video1";

            var counter = 0;
            for (double i = 0; i < length; i += (1.0 / rate))
            {
                // Each file gets the video's name plus a counter; there is no separator between
                // them, so frame 0 becomes Video100000.jpg.
                mg.WriteBitmapBits(i, 320, 240, prefix + (counter++).ToString("00000") + ".jpg");
            }
        }

        [TestMethod]
        public void TestVideo2()
        {
            var mg = new MediaDetClass { Filename = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\Video2.wmv", CurrentStream = 0 };

            var rate = 30.0;
            var length = (int)mg.StreamLength;
            var prefix = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\Video2\Video2";

            var counter = 0;
            for (double i = 0; i < length; i += (1.0 / rate))
            {
                mg.WriteBitmapBits(i, 320, 240, prefix + (counter++).ToString("00000") + ".jpg");
            }
        }

        [TestMethod]
        public void TestVideo3()
        {
            GrabFrames("Video3");
        }

        [TestMethod]
        public void TestVideo4()
        {
            GrabFrames("Video4");
        }

        [TestMethod]
        public void TestVideo5()
        {
            GrabFrames("Video5");
        }

        [TestMethod]
        public void TestVideo6()
        {
            GrabFrames("Video6");
        }

        [TestMethod]
        public void TestVideo7()
        {
            GrabFrames("Video7");
        }

        [TestMethod]
        public void TestVideo10()
        {
            var videoFileName = "video10";

            // Same loop as GrabFrames, but with an .mp4 source and 424x240 output.
            var mg = new MediaDetClass
            {
                Filename = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\" + videoFileName + ".mp4",
                CurrentStream = 0
            };

            var rate = 25.0;
            var length = (int)mg.StreamLength;
            var prefix = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\" + videoFileName + @"\" + videoFileName;

            var counter = 0;
            for (double i = 0; i < length; i += (1.0 / rate))
            {
                mg.WriteBitmapBits(i, 424, 240, prefix + (counter++).ToString("00000") + ".jpg");
            }
        }

        /// <summary>
        /// Opens videoFileName.wmv and writes frames into a subfolder of the same name. At 25 per
        /// second, a 10-second stream produces about 250 files numbered from 00000.
        /// </summary>
        private void GrabFrames(String videoFileName)
        {
            var mg = new MediaDetClass { Filename = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\" + videoFileName + ".wmv", CurrentStream = 0 };

            var rate = 25.0;
            var length = (int)mg.StreamLength;
            var prefix = Environment.CurrentDirectory + @"\..\..\..\..\..\..\099_Materials\Middle\" + videoFileName + @"\" + videoFileName;

            var counter = 0;
            for (double i = 0; i < length; i += (1.0 / rate))
            {
                mg.WriteBitmapBits(i, 320, 240, prefix + (counter++).ToString("00000") + ".jpg");
            }
        }
    }
}
