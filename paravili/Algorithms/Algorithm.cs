using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Markup;
using System.Xaml;
using paravili.Steps;

namespace paravili.Algorithms
{
    /// <summary>
    /// An ordered list of steps that passes its input through them in turn.
    /// </summary>
    [ContentProperty("Steps")]
    public class Algorithm
    {
        private readonly List<IProcessStep> m_steps = new List<IProcessStep>();

        public List<IProcessStep> Steps
        {
            get { return m_steps; }
        }

        public object Process(object toProcess)
        {
            foreach (var step in m_steps)
            {
                toProcess = step.Process(toProcess);
            }
            return toProcess;
        }

        /// <summary>
        /// Loads the algorithm stored under the given key in a XAML file whose root is a
        /// dictionary of algorithms.
        /// </summary>
        public static Algorithm Load(String fileName, String name)
        {
            var algorithms = (IDictionary)XamlServices.Load(fileName);
            return (Algorithm)algorithms[name];
        }
    }
}
