using System;
using System.IO;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// INIファイルのシステム設定
    /// </summary>
    public static class INISystem
    {
        /// <summary>
        /// INIファイルのフォルダーパス(既定は実行フォルダーのINI)
        /// </summary>
        public static string INIFileFolderPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "INI");
    }
}
