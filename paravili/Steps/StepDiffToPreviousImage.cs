using Emgu.CV;
using Emgu.CV.Structure;

namespace paravili.Steps
{
    /// <summary>
    /// Gives the colour difference of each image from the one before it; the first image is
    /// compared with itself.
    /// </summary>
    public class StepDiffToPreviousImage : ProcessStepWithMeasurement<Image<Bgr, byte>>
    {
        private Image<Bgr, byte> m_previous;

        protected override Image<Bgr, byte> OnProcess(Image<Bgr, byte> toProcess)
        {
            var result = toProcess.AbsDiff(m_previous ?? toProcess);
            m_previous = toProcess;
            return result;
        }
    }
}
