/*
 * Holds named parameters and a table of named consequences; Run calls each calculation with the
 * model itself, and a calculation reads parameters through GetArgs and stores results through
 * SetConcequence for callers to read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tests.Basics.Optimization;

namespace paravili
{
    /// <summary>
    /// A model of named parameters whose callbacks compute named consequences from them.
    /// </summary>
    public class DestrictiveModel
    {
        private readonly Dictionary<String, Parameter> m_parameters;
        private readonly _calculateConcequence[] m_calculations;
        private readonly Dictionary<String, Double> m_concequences = new Dictionary<String, Double>();

        public DestrictiveModel(IEnumerable<KeyValuePair<String, Parameter>> parameters, params _calculateConcequence[] calculations)
        {
            // Duplicate names throw here.
            m_parameters = parameters.ToDictionary(p => p.Key, p => p.Value);
            m_calculations = calculations;
        }

        public KeyValuePair<String, Parameter>[] GetArgs()
        {
            return m_parameters.ToArray();
        }

        public Parameter GetArgs(String name)
        {
            // An unknown name throws KeyNotFoundException, and so does GetConcequence for a
            // consequence that has not been set yet.
            return m_parameters[name];
        }

        public void SetConcequence(String name, Double value)
        {
            // A later value under the same name replaces the earlier one.
            m_concequences[name] = value;
        }

        public Double GetConcequence(String name)
        {
            return m_concequences[name];
        }

        public void Run()
        {
            // Calculations run in the order given, so one can read a consequence that an earlier
            // one set during the same run.
            foreach (var calculation in m_calculations)
            {
                calculation(this);
            }
        }
    }
}
