using System;
using System.Diagnostics;
using Sebarf.Diagnostics.Interfaces;

namespace paravili.Steps
{
    /// <summary>
    /// A step that converts its input into an output and reports how long each conversion took.
    /// </summary>
    public abstract class ProcessStepConverterWithMeasurement<TIn, TOut> : IProcessStep
    {
        public TOut Process(TIn toProcess)
        {
            var watch = Stopwatch.StartNew();
            var result = Convert(toProcess);
            Logger.WriteDebug(String.Format("{0} took {1:0.000} ms", GetType().Name, watch.Elapsed.TotalMilliseconds));
            return result;
        }

        object IProcessStep.Process(object toProcess)
        {
            return Process((TIn)toProcess);
        }

        protected abstract TOut Convert(TIn toProcess);
    }

    /// <summary>
    /// A measured step whose output is of the type of its input.
    /// </summary>
    public abstract class ProcessStepWithMeasurement<T> : ProcessStepConverterWithMeasurement<T, T>
    {
        protected sealed override T Convert(T toProcess)
        {
            return OnProcess(toProcess);
        }

        protected abstract T OnProcess(T toProcess);
    }
}
