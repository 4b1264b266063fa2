/*
 * Holds an integer tuning parameter with bounds and a step, copyable through Clone, plus delegate
 * shapes for callbacks that update or score a DestrictiveModel.
 */
using System;
using paravili;

namespace Tests.Basics.Optimization
{
    public class Parameter : ICloneable
    {
        /// <summary>
        /// Setters store values unchanged; no relation between Value, the bounds and Step is
        /// enforced here.
        /// </summary>
        private int _value;

        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }
        private int _min;

        public int MinValue
        {
            get { return _min; }
            set { _min = value; }
        }
        private int _max;

        public int MaxValue
        {
            get { return _max; }
            set { _max = value; }
        }
        private int _step;

        public int Step
        {
            get { return _step; }
            set { _step = value; }
        }

        /// <summary>
        /// All four fields are ints, so the new instance shares no state with the original.
        /// </summary>
        public object Clone()
        {
            return new Parameter()
            {
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
                Step = this.Step,
                Value = this.Value
            };
        }
    }

    /// <summary>
    /// One callback acts on a model and returns nothing; the other returns a double score for it.
    /// </summary>
    public delegate void _calculateConcequence(DestrictiveModel model);
    public delegate double _calculateQuality(DestrictiveModel model);
}
