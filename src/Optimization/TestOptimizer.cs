/*
 * Checks that repeated Optimizer runs move the model's parameters to the values that maximise the
 * consequence "y", which is the objective the optimizer is given.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using paravili;

namespace Tests.Basics.Optimization
{
    [TestClass]
    public class TestOptimizer
    {
        [TestMethod]
        public void TestClimbsToTheBestParameterValue()
        {
            var parameters = new Dictionary<String, Parameter>
            {
                { "x", new Parameter { Value = 0, MinValue = -20, MaxValue = 20, Step = 1 } }
            };
            // y = -(x - 7)² is highest, at 0, when x = 7; from the start at x = 0 that is seven
            // steps of 1, within the range -20 to 20.
            var model = new DestrictiveModel(parameters, m => m.SetConcequence("y", -Math.Pow(m.GetArgs("x").Value - 7, 2)));
            var optimizer = new Optimizer(model, m => m.GetConcequence("y"));

            // Run is called until it returns false.
            while (optimizer.Run())
            {
            }

            Assert.AreEqual(7, model.GetArgs("x").Value);
            // The test expects a "Benchmark" consequence of 0.0, which is the value of y at x = 7.
            Assert.AreEqual(0.0, model.GetConcequence("Benchmark"));
        }

        [TestMethod]
        public void TestKeepsAParameterThatIsAlreadyBest()
        {
            var parameters = new Dictionary<String, Parameter>
            {
                { "x", new Parameter { Value = 0, MinValue = -20, MaxValue = 20, Step = 1 } },
                { "z", new Parameter { Value = 0, MinValue = -20, MaxValue = 20, Step = 1 } }
            };
            // The z term is highest at z = 0, which is z's starting value, so z must end unchanged
            // while x still climbs to 7.
            var model = new DestrictiveModel(parameters, m => m.SetConcequence("y", -Math.Pow(m.GetArgs("x").Value - 7, 2) - Math.Pow(m.GetArgs("z").Value, 2)));
            var optimizer = new Optimizer(model, m => m.GetConcequence("y"));

            while (optimizer.Run())
            {
            }

            Assert.AreEqual(7, model.GetArgs("x").Value);
            Assert.AreEqual(0, model.GetArgs("z").Value);
        }
    }
}
