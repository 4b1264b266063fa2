using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.UI;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sebarf.Diagnostics.Interfaces;
namespace Tests.Basics.UI
{
	public class MotionDetectionFromCamera : System.Windows.Forms.Form
	{
		private static void DrawMotion(Emgu.CV.Image<Bgr, Byte> image, Rectangle motionRegion, Double angle, Bgr color)
		{
			float circleRadius = ((motionRegion.Width + motionRegion.Height) >> 2);
			System.Drawing.Point center = new System.Drawing.Point( motionRegion.X + (motionRegion.Width >> 1), motionRegion.Y + (motionRegion.Height >> 1));

			CircleF circle = new CircleF(center, circleRadius);
			int xDirection = (int)(Math.Cos(angle * (Math.PI / 180.0)) * circleRadius);
			int yDirection = (int)(Math.Sin(angle * (Math.PI / 180.0)) * circleRadius);
			System.Drawing.Point pointOnCircle = new Point(center.X + xDirection, center.Y - yDirection);
			LineSegment2D line = new LineSegment2D(center, pointOnCircle);

			image.Draw(circle, color, 1);
			image.Draw(line, color, 2);
		}

		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(624, 40);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(400, 400);
			this.panel1.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.Location = new System.Drawing.Point(14, 40);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(400, 400);
			this.panel2.TabIndex = 1;
			// 
			// MotionDetectionFromCamera
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1048, 533);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "MotionDetectionFromCamera";
			this.Text = "MotionDetectionFromCamera";
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.ComponentModel.IContainer components = null;

		public MotionDetectionFromCamera()
		{
			InitializeComponent();

			try
			{
				//initialize the image boxes
				ImageBox capturedImageBox = new ImageBox();
				capturedImageBox.Height = this.panel2.Height;
				capturedImageBox.Width = this.panel2.Width;
				
				ImageBox motionImageBox = new ImageBox();
				motionImageBox.Dock = DockStyle.Fill;

				this.panel2.Controls.Add(capturedImageBox);
				this.panel1.Controls.Add(motionImageBox);

				//Open the camera
				Capture capture = null;
				try
				{
					capture = new Emgu.CV.Capture();
				}
				catch (Exception)
				{
					Logger.WriteInformation("No camera found");
					return;
				}
				
				MotionHistory motionHistory = new MotionHistory(
					6, // The duration of the motion history you wants to keep
					20, // Threshold depending on your environment
					1.0,
					0.05, // min area of motion
					0.5); // max area of motion

				//Update the motion history and display the motion region (green) and motion details (red).
				EventHandler showMotion = new EventHandler(delegate(object sender, EventArgs e)
				{  
					using (MemStorage storage = new MemStorage()) //create storage for motion components
					{
						//Captures a frame
						Image<Bgr, Byte> image = capture.QueryFrame();       
						capturedImageBox.Image = image;
						//Updates the motion history buffer (MHI buffer) with the given image
						motionHistory.Update(image.Convert<Gray, Byte>());

						//Gets the motion mask
						Image<Gray, Byte> motionMask = motionHistory.Mask;
						double[] minValues, maxValues; 
						Point[] minLocations, maxLocations;
						motionMask.MinMax(out minValues, out maxValues, out minLocations, out maxLocations); 
						motionMask._Mul(255.0 / maxValues[0]);
						
						//Convert the mask to color so that we can display move as a color component
						Image<Bgr, Byte> maskedImage = new Image<Bgr, byte>(motionMask.Size);
						maskedImage[0] = motionMask;

						double minArea = 100;

						//Clear the storage
						storage.Clear();

						//Get a sequence of motion components from the motion history MHI
						Seq<Emgu.CV.Structure.MCvConnectedComp> motionComponents = motionHistory.GetMotionComponents(storage);

						//Loop through motion components
						foreach (MCvConnectedComp component in motionComponents)
						{
							//if less than a certain area, then it's a 'ignoring area'
							if(component.area < minArea) 
								continue;

							double angle, motionArea;
							//Get the angle of the motion area
							motionHistory.MotionInfo(component.rect, out angle, out motionArea);

							//if less than a certain small motion area, then ignore it, as it's nothing of interest
							if (motionArea < (component.area * 0.05)) /* This ignores super small movement */
								continue; //exclude: not enough motion to be wanted
							DrawMotion(maskedImage, component.rect, angle, new Bgr(Color.Red));
						} 
						
						//Computes angle and area of movement
						double overallAngle, overallMotionArea;
						motionHistory.MotionInfo(motionMask.ROI, out overallAngle, out overallMotionArea);
						//Draw the overall motion in green
						DrawMotion(maskedImage, motionMask.ROI, overallAngle, new Bgr(Color.Green));
						
						motionImageBox.Image = maskedImage;
					}
				} );
				Application.Idle += showMotion;
				this.FormClosed += delegate { Application.Idle -= showMotion; capture.Dispose(); };
			}
			catch (Exception e)
			{
				Logger.WriteError(e.Message);
				Assert.Fail(e.Message);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
