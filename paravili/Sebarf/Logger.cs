/*
 * Writes each message to standard output as the level, a colon and the message, so
 * WriteError("disk full") prints "Error: disk full"; each public method goes through Write, which
 * alone sets that format.
 */
using System;

namespace Sebarf.Diagnostics.Interfaces
{
    /// <summary>
    /// Writes each message with its level to the console.
    /// </summary>
    public static class Logger
    {
        public static void WriteInformation(String message)
        {
            Write("Information", message);
        }

        public static void WriteDebug(String message)
        {
            Write("Debug", message);
        }

        public static void WriteError(String message)
        {
            Write("Error", message);
        }

        private static void Write(String level, String message)
        {
            Console.WriteLine("{0}: {1}", level, message);
        }
    }
}
