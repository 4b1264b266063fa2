/*
 * Defines three minimal processing steps. Two override OnProcess of ProcessStepWithMeasurement and
 * keep the item type, and one overrides Convert of ProcessStepConverterWithMeasurement to turn one
 * type into another.
 */
using System;
using paravili.Steps;
using Emgu.CV;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Resources;
using paravili.UI;
using Tests.Basics.UI;
using Emgu.CV.Structure;
using Emgu.CV.UI;
using Sebarf.Diagnostics.Interfaces;
using System.Windows;
using System.Windows.Controls;
using paravili.Services;
using paravili.Algorithms;

namespace Tests.Basics
{
    public class StepCalculateSquare : ProcessStepWithMeasurement<double>
    {
        protected override double OnProcess(double toProcess)
        {
            // Squares the input, so 3.0 becomes 9.0.
            return toProcess * toProcess;
        }
    }

    public class StepIntToChar : ProcessStepConverterWithMeasurement<byte, char>
    {
        protected override char Convert(byte toProcess)
        {
            // Casts the byte to the UTF-16 character with the same code, so 65 becomes 'A'.
            return (char)toProcess;
        }
    }

    public class StepIndependent : ProcessStepWithMeasurement<object>
    {
        protected override object OnProcess(object toProcess)
        {
            // Logs a fixed message and passes the input through unchanged.
            Logger.WriteInformation("Hello world");
            return toProcess;
        }
    }
}
