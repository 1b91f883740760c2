// Stand-in for the shared Obravel.Logger library, which can't be had: only the members this
// project calls.
using System;

namespace Obravel.Logger
{
    /// <summary>
    /// A log that takes lines.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Writes an information line.
        /// </summary>
        void i(string message);
    }

    /// <summary>
    /// The process log.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Writes an information line to the console.
        /// </summary>
        public static void i(string message)
        {
            Console.WriteLine(message);
        }
    }
}
