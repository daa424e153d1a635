/*
 * Returns the machine name as the system code, read from Environment on every access.
 */
using System;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// UCSの環境情報
    /// </summary>
    public static class UCSEnvironments
    {
        /// <summary>
        /// システムコード(このマシンの名前)
        /// </summary>
        public static string SystemCD
        {
            get { return Environment.MachineName; }
        }
    }
}
