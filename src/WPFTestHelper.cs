/*
 * Runs a delegate inside a new application domain named "UI". The domain's base directory is the
 * current directory and it gets a copy of the current evidence. The domain is unloaded once the
 * call returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Security.Policy;

namespace Tests.Basics
{
    public class WPFTestHelper
    {
        public static void RunTest(CrossAppDomainDelegate toRun)
        {
            var codebaseTypes = new List<Type>();

            foreach (var type in codebaseTypes)
            {
                Console.Write(type.Name);
            }

            var setup = new AppDomainSetup { ApplicationBase = Environment.CurrentDirectory };
            var domain = AppDomain.CreateDomain("UI", new Evidence(AppDomain.CurrentDomain.Evidence), setup);
            domain.DoCallBack(toRun);
            AppDomain.Unload(domain);
        }
    }
}
