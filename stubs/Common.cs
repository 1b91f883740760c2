// Stand-in for the shared Obravel.Common library, which can't be had: only the members this
// project calls.
using System;

namespace Obravel.Common
{
    /// <summary>
    /// Dates as whole seconds.
    /// </summary>
    public static class CustomDate
    {
        /// <summary>
        /// Now, in whole seconds since 1970-01-01 UTC.
        /// </summary>
        public static int Now
        {
            get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }
    }
}
