/*
 * Runs a calculation end to end through the native Maple engine via the MapleEngine interop
 * wrapper. The test registers callbacks, starts the engine, evaluates 25+25, checks inside the
 * text callback that the printed output is 50, and then stops the engine. If the native library or
 * its entry point cannot be found, the exception is printed and the test returns, so it passes
 * without checking anything.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Tests.Basics
{
    [TestClass]
    public class TestMaple
    {  

        /// <summary>
        /// Prints engine error messages; msg points to an ANSI string that is copied into a managed
        /// string.
        /// </summary>
        public static void cbError(IntPtr data, IntPtr offset, IntPtr msg)
        {
            string message = Marshal.PtrToStringAnsi(msg);
            Console.WriteLine(message);
        }

        public static void cbStatus(IntPtr data, IntPtr used, IntPtr alloc, double time)
        {
          // used and alloc arrive as pointer-sized integers and are printed as kB figures next to
          // the reported CPU time.
          Console.WriteLine("cputime=" + time + "; memory used=" + used.ToInt64() + "kB alloc=" + alloc.ToInt64() + "kB");
        }

        [TestMethod]
        public void TestSimpleCalculationViaMaple()
        {
            MapleEngine.MapleCallbacks callbacks;
            byte[] err_buf=new byte[2048];
            IntPtr kv;
            string[] argv = new string[] { "maple", "-A2" }; // readline test, throw in a -A and check output                

            // The assertion runs inside the callback, so any text the engine emits through it
            // during this test must equal 50.
            callbacks.textCallBack =
                                    new MapleEngine.TextCallBack((data, tag, output) =>
                                    {
                                        string message = Marshal.PtrToStringAnsi(output);
                                        Assert.AreEqual<string>( "50", message);
                                        Console.WriteLine(message);
                                    });

            callbacks.errorCallBack = new MapleEngine.ErrorCallBack(cbError);
            callbacks.statusCallBack = new MapleEngine.StatusCallBack(cbStatus);
            // The unused callbacks are set to null so that every field of the struct is assigned
            // before it is passed by ref.
            callbacks.readlineCallBack = null;
            callbacks.redirectCallBack = null;
            callbacks.streamCallBack = null;
            callbacks.queryInterrupt = null;
            callbacks.callbackCallBack = null;

            try
            {
                kv = MapleEngine.StartMaple(argv.Length, argv, ref callbacks, IntPtr.Zero, IntPtr.Zero, err_buf);
            }
            catch (System.DllNotFoundException e)
            {
                Console.WriteLine(e.ToString());
                return;
            }
            catch (System.EntryPointNotFoundException e)
            {
                Console.WriteLine(e.ToString());
                return;
            }
            // A zero handle means startup failed. err_buf then holds a message that ends at its
            // first zero byte, which IndexOf locates.
            if (kv.ToInt64() == 0)
            {
                Assert.Fail("Fatal Error, could not start Maple: {0}",
                    System.Text.Encoding.ASCII.GetString(err_buf, 0, System.Array.IndexOf<byte>(err_buf, 0)));
            }

            MapleEngine.EvalMapleStatement(kv, System.Text.Encoding.ASCII.GetBytes("plotsetup(maplet):"));  // no window handling so use maplet!!!
            MapleEngine.EvalMapleStatement(kv, System.Text.Encoding.ASCII.GetBytes("25+25;"));
            // Ends the session opened by StartMaple.
            MapleEngine.StopMaple(kv);           
        }
    }
}
