/*
 * Tests category, instance and counter listing against the performance counters present on the
 * machine, so results depend on its Processor and Network Interface categories. Each lookup goes
 * through a saved watch target built by one helper.
 */
using lorrevia.com.UCS.Customize;
using System.Diagnostics;
using System.Linq;
using Xunit;

namespace lorrevia.com.UCS.Customize.Tests
{
    /// <summary>
    /// パフォーマンスカウンターのカテゴリ・インスタンス・カウンタ一覧のテスト(Monoの実カウンタ)
    /// </summary>
    public class CustomCategoryTests
    {
        /// <summary>
        /// 保存された監視対象からカスタムカウンタを取得する
        /// </summary>
        private static CustomCounter doGetCounter(string inCategoryName, string inInstanceName, string inCounterName)
        {
            // Builds a twelve-field line: category, multi-instance flag, instance, counter,
            // enabled flag, three empty patterns, a stats-type field and three empty trailing
            // fields.
            return CustomCategory.GetCustomCounter(new WatchCounterInfo(inCategoryName + ",True," + inInstanceName + "," + inCounterName + ",True,,,,100,,,"));
        }

        [Fact]
        public void CustomCategories_LeavesOutUnknownCategories()
        {
            PerformanceCounterCategory[] tmpAll = PerformanceCounterCategory.GetCategories();

            // Precondition: Processor must be one of the machine's Unknown-type categories for
            // this test to hold.
            Assert.Contains(tmpAll, c => c.CategoryName == "Processor" && c.CategoryType == PerformanceCounterCategoryType.Unknown);
            Assert.DoesNotContain(CustomCategory.CustomCategories, c => c.PerformanceCounterCategory.CategoryType == PerformanceCounterCategoryType.Unknown);
            // Every non-Unknown category must appear, so the count must match exactly.
            Assert.Equal(tmpAll.Count(c => c.CategoryType != PerformanceCounterCategoryType.Unknown), CustomCategory.CustomCategories.Length);
        }

        [Fact]
        public void CustomInstances_ListsSortedInstances()
        {
            CustomInstance[] tmpInstances = doGetCounter("Processor", "_Total", "% Processor Time").CustomCategory.CustomInstances;

            Assert.Contains(tmpInstances, i => i.InstanceName == "_Total");
            Assert.Equal(new PerformanceCounterCategory("Processor").GetInstanceNames().Length, tmpInstances.Length);
            for (int i = 1; i < tmpInstances.Length; i++)
            {
                // string.Compare here is culture-sensitive, so the test checks ascending order in
                // that sense.
                Assert.True(string.Compare(tmpInstances[i - 1].InstanceName, tmpInstances[i].InstanceName) <= 0);
            }
        }

        [Fact]
        public void CustomCounters_LeavesOutSkipTypesWithDefaultStatsType()
        {
            // The loaded file names only Timer100Ns as a type to skip.
            INIPerformanceMonitorWatchTests.doLoad("[SkipPerformanceCounterTypes]\nTimer100Ns\n");

            CustomCounter tmpCounter = doGetCounter("Processor", "_Total", "% Processor Time");

            // The test expects the instance's counter list to hold only this counter, and the
            // counter's default stats type to be Rate.
            Assert.Equal(new[] { "% Processor Time" }, tmpCounter.CustomInstance.CustomCounters.Select(c => c.CounterName));
            Assert.Equal(WatchCounterInfo.StatsTypeCode.Rate, tmpCounter.DefaultStatsType);
            // lo is the loopback interface name on this platform, and its counter is expected to
            // default to Plain.
            Assert.Equal(WatchCounterInfo.StatsTypeCode.Plain, doGetCounter("Network Interface", "lo", "Bytes Received/sec").DefaultStatsType);
        }

        [Fact]
        public void GetCustomCounter_FindsSavedEntryOrNull()
        {
            CustomCounter tmpCounter = doGetCounter("Processor", "_Total", "% Processor Time");

            Assert.Equal("Processor", tmpCounter.CustomCategory.CategoryName);
            Assert.Equal("_Total", tmpCounter.CustomInstance.InstanceName);
            Assert.Equal("% Processor Time", tmpCounter.CounterName);
            Assert.Null(doGetCounter("No Such Category", "_Total", "% Processor Time"));
            Assert.Null(doGetCounter("Processor", "No Such Instance", "% Processor Time"));
            // Differs from a real counter only in letter case, and must still give null.
            Assert.Null(doGetCounter("Processor", "_Total", "% processor time"));
        }

        [Fact]
        public void WatchCounterInfo_MadeFromCounter()
        {
            WatchCounterInfo tmpInfo = new WatchCounterInfo(doGetCounter("Processor", "_Total", "% Processor Time"));

            // A counter turned into a target gets the default patterns and stats type 200, which
            // decodes as Rate in the encode and decode test.
            Assert.Equal("Processor,True,_Total,% Processor Time,True,%CategoryName%/%CounterName%,%InstanceName%,%Number_Average%,200,,,", tmpInfo.EncodeString);
        }
    }
}
