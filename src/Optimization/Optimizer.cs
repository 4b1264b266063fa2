/*
 * Tries every combination of moving each model parameter one step up, one step down or leaving it,
 * and keeps the best-scoring set. Run first scores the model with its current arguments as a
 * baseline. It then builds 3^n test sets for n parameters, runs the model on each and scores it
 * with m_fct. The model is left on the winning set only if that set scores strictly higher than
 * the baseline, otherwise on the starting values. In both cases the model is run again and the
 * winning score is stored as the "Benchmark" consequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Structure;
using MathNet.Numerics.LinearAlgebra;
using Sebarf.Diagnostics.Interfaces;
using paravili;

namespace Tests.Basics.Optimization
{
    public class Optimizer
    {
        /// <summary>
        /// Scoring delegate called after each model run; a higher return value counts as better.
        /// </summary>
        private readonly _calculateQuality m_fct;
        private readonly DestrictiveModel m_model;
        /// <summary>
        /// Counts test-set evaluations and keeps adding up across Run calls, because nothing resets
        /// it.
        /// </summary>
        public Int32 CalculationDone { get; private set; }

        public Optimizer(DestrictiveModel model, _calculateQuality fct)
        {
            m_model = model;
            m_fct = fct;
        }

        public Boolean Run()
        {
            var old = m_model.GetArgs();
            // Cloned copy of the starting values, written back when no trial beats the baseline.
            var oldClone = old.Select(s => new KeyValuePair<String, Parameter>(s.Key, (Parameter) s.Value.Clone())).ToArray();

            // The count grows exponentially: 5 parameters give 243 trial runs, plus the baseline
            // run and the final run. With no parameters there is one empty set, so the results
            // list is never empty.
            var set = (int) Math.Pow(3, old.Length);

            m_model.Run();
            // Baseline score of the current arguments, which every trial must beat.
            var activeValue = m_fct(m_model);

            var testSets = new List<Dictionary<String, Parameter>>();

            for (Int32 i = 0; i < set; i++)
            {
                var testSet = new Dictionary<String, Parameter>();
                testSets.Add(testSet);

                foreach (var o in old)
                {
                    testSet.Add(o.Key, (Parameter)o.Value.Clone());
                }

                // Up, down or unchanged ?
                var argIndex = 0;
                foreach (var pair in testSet)
                {
                    // The direction is the base-3 digit of i at this parameter's position: 0 means
                    // down, 1 unchanged, 2 up. For example, with two parameters, i=5 gives 5%3=2
                    // (first goes up) and (5/3)%3=1 (second stays), while i=4 leaves both
                    // unchanged.
                    var direction = (i / (int) Math.Pow(3, argIndex)) % 3;
                    if (direction == 2)
                    {
                        // Step is clamped at the bound: Value 5, Step 2 and MaxValue 6 give 6.
                        pair.Value.Value = Math.Min(pair.Value.Value + pair.Value.Step, pair.Value.MaxValue);
                    }
                    else if (direction == 0)
                    {
                        pair.Value.Value = Math.Max(pair.Value.Value - pair.Value.Step, pair.Value.MinValue); 
                    }

                    argIndex++;
                }
            }

            foreach (var testSet in testSets)
            {
                var tx = String.Empty;

                foreach (var pair in testSet)
                {
                    tx += String.Format("\t{0}\t{1}", pair.Key, pair.Value.Value);
                }

                // Logs one tab-separated line of name/value pairs per test set.
                Logger.WriteDebug(tx);
            }

            var results = new List<Result>();

            foreach (var testSet in testSets)
            {
                foreach (var pair in testSet)
                {
                    // The model's own parameters are overwritten here, which is why the start
                    // values are restored below when nothing improves.
                    m_model.GetArgs(pair.Key).Value = pair.Value.Value;
                }

                m_model.Run();

                var r = new Result();
                r.Value = m_fct(m_model);
                r.Test = testSet;
                results.Add(r);

                CalculationDone++;
            }

            // OrderByDescending is stable, so on a tie the earliest generated set wins.
            var bestResult = results.OrderByDescending(p => p.Value).First();

            // Strict comparison, so a tie with the baseline keeps the original values.
            if (bestResult.Value > activeValue)
            {
                foreach (var pair in bestResult.Test)
                {
                    m_model.GetArgs(pair.Key).Value = pair.Value.Value;
                }

                // Rerun so the model's state matches the chosen arguments before the score is
                // recorded.
                m_model.Run();
                m_model.SetConcequence("Benchmark", bestResult.Value);
                return true;
            }
            
            foreach (var pair in oldClone)
            {
                m_model.GetArgs(pair.Key).Value = pair.Value.Value;
            }

            m_model.Run();
            m_model.SetConcequence("Benchmark", activeValue);
            return false;
        }
    }

    /// <summary>
    /// Pairs one trial's score with the parameter set that produced it.
    /// </summary>
    public struct Result
    {
        public Double Value { get; set; }
        public Dictionary<String, Parameter> Test { get; set; }
    }
}
