/*
 * Tests loading, defaults, saving and change detection for the monitor settings file. Each test
 * sends the shared settings instance to a new temporary folder through doLoad, then reloads it.
 * Later steps check that Save and Refresh use the file's write time to decide whether to read the
 * file again.
 */
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Customize;
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// 設定はプロセス内のシングルトンなので、テストを並列に走らせない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lorrevia.com.UCS.Customize.Tests
{
    /// <summary>
    /// 監視設定INIファイルの読み込み・保存のテスト
    /// </summary>
    public class INIPerformanceMonitorWatchTests
    {
        /// <summary>
        /// 一時フォルダーのINIファイル(nullのときはファイルなし)で設定を読み直す
        /// </summary>
        internal static INIPerformanceMonitorWatch doLoad(string inText)
        {
            // A new GUID-named folder on each call keeps one test from reading another's file.
            INISystem.INIFileFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // With null, no folder or file is created, which simulates a missing settings file.
            if (inText != null)
            {
                Directory.CreateDirectory(INISystem.INIFileFolderPath);
                File.WriteAllText(Path.Combine(INISystem.INIFileFolderPath, INIPerformanceMonitorWatch.c_FileName), inText);
            }

            INIPerformanceMonitorWatch tmpINI = INIPerformanceMonitorWatch.GetInstance();
            // GetInstance returns the same instance every time, so Reload is what makes it read
            // from the new folder.
            tmpINI.Reload();
            return tmpINI;
        }

        [Fact]
        public void Load_MissingFileGivesDefaults()
        {
            INIPerformanceMonitorWatch tmpINI = doLoad(null);

            Assert.Empty(tmpINI.WatchCounterInfos);
            // The expected defaults, in order: 300, 60, 900, 300, 5, 5 and 50.
            Assert.Equal(new[] { 300, 60, 900, 300, 5, 5, 50 }, new[] { tmpINI.MaximumWatchCounterInfo, tmpINI.WatchIntervalSeconds, tmpINI.WriteMonitorIntervalSeconds, tmpINI.WriteMonitorIntervalSeconds_Short, tmpINI.WriteMonitorShortIntervalOutputNumber, tmpINI.MaximumInstanceCountPerThread, tmpINI.MaximumThreadCount });
            Assert.Equal(new[] { PerformanceCounterType.AverageBase, PerformanceCounterType.CounterMultiBase, PerformanceCounterType.RawBase, PerformanceCounterType.SampleBase }, tmpINI.SkipPerformanceCounterTypes);
        }

        [Fact]
        public void Load_FileGivesValuesWatchLinesAndSkipTypes()
        {
            // The skip types are given with odd spacing and case and an unknown name, and the
            // watch lines are separated by a blank line, which the INI reader skips.
            INIPerformanceMonitorWatch tmpINI = doLoad(
                "; comment\n[MaximumWatchCounterInfo]\n10\n[WatchIntervalSeconds]\n20\n[WriteMonitorIntervalSeconds]\n30\n[WriteMonitorIntervalSeconds_Short]\n40\n" +
                "[WriteMonitorShortIntervalOutputNumber]\n2\n[MaximumInstanceCountPerThread]\n3\n[MaximumThreadCount]\n4\n" +
                "[SkipPerformanceCounterTypes]\n timer100ns , NoSuchType,RawFraction\n" +
                "[WatchCounterInfos]\nProcessor,True,_Total,% Processor Time,True,a,b,c,200,,,\n\nProcessor,True,0,% User Time,False,a,b,c,100,,,W\n");

            Assert.Equal(new[] { 10, 20, 30, 40, 2, 3, 4 }, new[] { tmpINI.MaximumWatchCounterInfo, tmpINI.WatchIntervalSeconds, tmpINI.WriteMonitorIntervalSeconds, tmpINI.WriteMonitorIntervalSeconds_Short, tmpINI.WriteMonitorShortIntervalOutputNumber, tmpINI.MaximumInstanceCountPerThread, tmpINI.MaximumThreadCount });
            // Timer100Ns matched despite its case and spacing; NoSuchType was dropped without
            // error.
            Assert.Equal(new[] { PerformanceCounterType.Timer100Ns, PerformanceCounterType.RawFraction }, tmpINI.SkipPerformanceCounterTypes);
            Assert.Equal(2, tmpINI.WatchCounterInfos.Length);
            Assert.Equal("0", tmpINI.WatchCounterInfos[1].InstanceName);
            // The twelfth field carries the custom watch code.
            Assert.Equal("W", tmpINI.WatchCounterInfos[1].CustomWatchCD);
        }

        [Fact]
        public void SaveAndRefresh()
        {
            INIPerformanceMonitorWatch tmpINI = doLoad(null);
            string tmpLine = "Processor,True,_Total,% Processor Time,True,a,b,c,200,,,";

            tmpINI.WatchIntervalSeconds = 30;
            tmpINI.WatchCounterInfos = new[] { new WatchCounterInfo(tmpLine) };
            tmpINI.Save();
            tmpINI.Reload();

            Assert.Equal(30, tmpINI.WatchIntervalSeconds);
            // A value never set keeps its default of 900 through the save and reload.
            Assert.Equal(900, tmpINI.WriteMonitorIntervalSeconds);
            Assert.Equal(tmpLine, tmpINI.WatchCounterInfos[0].EncodeString);

            // ファイルが変わっていなければ読み直さない
            tmpINI.WatchIntervalSeconds = 45;
            // Save recorded the new write time, so Refresh sees no change and keeps the in-memory
            // 45.
            tmpINI.Refresh();
            Assert.Equal(45, tmpINI.WatchIntervalSeconds);

            string tmpPath = Path.Combine(INISystem.INIFileFolderPath, INIPerformanceMonitorWatch.c_FileName);
            File.WriteAllText(tmpPath, "[WatchIntervalSeconds]\n10\n");
            // Setting the time a minute ahead makes sure it differs from the recorded one, even if
            // the write happens within the same clock tick.
            File.SetLastWriteTimeUtc(tmpPath, DateTime.UtcNow.AddMinutes(1));
            tmpINI.Refresh();
            Assert.Equal(10, tmpINI.WatchIntervalSeconds);
            // The rewritten file has no WatchCounterInfos section, so the reload leaves no
            // targets.
            Assert.Empty(tmpINI.WatchCounterInfos);
        }
    }
}
