/*
 * Reads the performance monitor settings from a folder given on the command line and prints them,
 * then lists the custom categories. It then sorts the saved watch targets and resolves each one to
 * a custom counter, printing that counter's default stats type and the names of its category's
 * instances and its instance's counters. Targets that no longer resolve are reported as not found
 * and skipped.
 */
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Customize;
using System;
using System.Collections.Generic;

namespace lorrevia.com.UCS.Customize.Example
{
    /// <summary>
    /// 使用例: 設定の読み込み、カテゴリ一覧、保存された監視対象の解決
    /// </summary>
    public class Program
    {
        /// <summary>
        /// 開始
        /// </summary>
        /// <param name="inArgs">INIファイルのフォルダーパス</param>
        public static void Main(string[] inArgs)
        {
            // The first argument is required, and an empty argument list throws here. The folder
            // is set before the settings are first fetched, so they come from this folder rather
            // than the default INI folder beside the executable.
            INISystem.INIFileFolderPath = inArgs[0];
            INIPerformanceMonitorWatch tmpINI = INIPerformanceMonitorWatch.GetInstance();

            Console.WriteLine("WatchIntervalSeconds: " + tmpINI.WatchIntervalSeconds);
            Console.WriteLine("WriteMonitorIntervalSeconds: " + tmpINI.WriteMonitorIntervalSeconds);
            Console.WriteLine("WriteMonitorIntervalSeconds_Short: " + tmpINI.WriteMonitorIntervalSeconds_Short);
            Console.WriteLine("WriteMonitorShortIntervalOutputNumber: " + tmpINI.WriteMonitorShortIntervalOutputNumber);
            Console.WriteLine("MaximumWatchCounterInfo: " + tmpINI.MaximumWatchCounterInfo);
            Console.WriteLine("MaximumInstanceCountPerThread: " + tmpINI.MaximumInstanceCountPerThread);
            Console.WriteLine("MaximumThreadCount: " + tmpINI.MaximumThreadCount);
            Console.WriteLine("SkipPerformanceCounterTypes: " + string.Join(", ", tmpINI.SkipPerformanceCounterTypes));

            Console.WriteLine("CustomCategories: " + CustomCategory.CustomCategories.Length);
            foreach (CustomCategory tmpCategory in CustomCategory.CustomCategories)
            {
                Console.WriteLine("  " + tmpCategory.CategoryName + " MultiInstance=" + tmpCategory.MultiInstance);
            }

            // The targets go into a list so they can be sorted with the shared comparer, which
            // orders them by category, instance and counter, ignoring case.
            List<WatchCounterInfo> tmpList = new List<WatchCounterInfo>(tmpINI.WatchCounterInfos);
            tmpList.Sort(WatchCounterInfo.Comparer);
            foreach (WatchCounterInfo tmpInfo in tmpList)
            {
                CustomCounter tmpCounter = CustomCategory.GetCustomCounter(tmpInfo);
                Console.Write(tmpInfo.CategoryName + "/" + tmpInfo.InstanceName + "/" + tmpInfo.CounterName + ": ");
                // Null comes back when the category, the instance or the counter name is not
                // found; the counter name must match exactly, case included.
                if (tmpCounter == null)
                {
                    Console.WriteLine("not found");
                    continue;
                }

                Console.WriteLine("found, DefaultStatsType=" + tmpCounter.DefaultStatsType);
                // Lists every instance of the counter's category, not just the saved one.
                Console.WriteLine("  instances: " + string.Join(", ", Array.ConvertAll(tmpCounter.CustomCategory.CustomInstances, i => i.InstanceName)));
                Console.WriteLine("  counters: " + string.Join(", ", Array.ConvertAll(tmpCounter.CustomInstance.CustomCounters, c => c.CounterName)));
            }
        }
    }
}
