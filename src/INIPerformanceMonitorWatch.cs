/*
 * Holds the performance monitor watch settings kept in UCSPerformanceMonitorWatch.ini under
 * INISystem.INIFileFolderPath: the watch list, intervals, thread limits and counter types to skip.
 * One shared instance is created on the first GetInstance call and loads every value in its
 * constructor. Each editable setting has a field, a section-name constant and an updated flag.
 * Setters raise the flag, and Save writes only flagged sections before clearing all flags. Reload
 * and Refresh re-read the file and also clear the flags, dropping unsaved changes. CustomInstance
 * consults SkipPerformanceCounterTypes when it filters counters.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using System.Collections.Generic;
using System.Diagnostics;

namespace lorrevia.com.UCS.Customize
{
    /// <summary>
    /// パフォーマンスモニター監視設定のINIファイル
    /// </summary>
    public class INIPerformanceMonitorWatch
    {
        #region シングルトン

        /// <summary>
        /// パフォーマンスモニター監視設定のINIファイル
        /// </summary>
        private static INIPerformanceMonitorWatch s_INIPerformanceMonitorWatch;

        /// <summary>
        /// パフォーマンスモニター監視設定を取得する
        /// </summary>
        /// <returns>パフォーマンスモニター監視設定</returns>
        public static INIPerformanceMonitorWatch GetInstance()
        {
            // Checked once without the mutex and again inside the named WaitMutex scope, so a
            // caller that waited reuses the object built by the one before it.
            if (s_INIPerformanceMonitorWatch == null)
            {
                using (new WaitMutex("lorrevia.com.UCS.Customize.INIPerformanceMonitor", WaitMutex.MutexRangeCode._200_Native))
                {
                    if (s_INIPerformanceMonitorWatch == null)
                    {
                        s_INIPerformanceMonitorWatch = new INIPerformanceMonitorWatch();
                    }
                }
            }

            return s_INIPerformanceMonitorWatch;
        }
        #endregion

        /// <summary>
        /// INIファイルのファイル名
        /// </summary>
        public const string c_FileName = "UCSPerformanceMonitorWatch.ini";

        /// <summary>
        /// INIファイル
        /// </summary>
        private INIFile m_INIFile;

        /// <summary>
        /// INIファイル
        /// </summary>
        public INIFile INIFile
        {
            // Reload replaces this object with a new INIFile, so a reference kept from before a
            // Reload is no longer the one Save writes through.
            get { return m_INIFile; }
        }

        #region 監視対象情報リスト

        /// <summary>
        /// 監視対象情報リスト情報を示すセクション
        /// </summary>
        private const string c_WatchCounterInfos = "WatchCounterInfos";

        /// <summary>
        /// 監視対象
        /// </summary>
        private WatchCounterInfo[] m_WatchCounterInfos;

        /// <summary>
        /// 更新したかのチェック
        /// </summary>
        private bool m_UpdatedWatchCounterInfos;

        /// <summary>
        /// 監視対象
        /// </summary>
        public WatchCounterInfo[] WatchCounterInfos
        {
            get { return m_WatchCounterInfos; }
            // Assigning always raises the flag, even with the same array, so the next Save
            // rewrites the whole WatchCounterInfos section. Changing items inside the array
            // without assigning it does not raise the flag.
            set { m_WatchCounterInfos = value; m_UpdatedWatchCounterInfos = true; }
        }

        #endregion

        #region 監視対象情報保存最大個数

        /// <summary>
        /// 監視対象情報保存最大個数を示すセクション
        /// </summary>
        private const string c_MaximumWatchCounterInfo = "MaximumWatchCounterInfo";

        /// <summary>
        /// 監視対象情報保存最大個数
        /// </summary>
        private int m_MaximumWatchCounterInfo;

        /// <summary>
        /// 更新したかのチェック
        /// </summary>
        private bool m_UpdatedMaximumWatchCounterInfo;

        /// <summary>
        /// 監視対象情報保存最大個数
        /// </summary>
        public int MaximumWatchCounterInfo
        {
            get { return m_MaximumWatchCounterInfo; }
            set
            {
                // Assigning the current value returns early, so an unchanged setting is not marked
                // for writing.
                if (m_MaximumWatchCounterInfo == value) { return; }
                m_MaximumWatchCounterInfo = value;
                m_UpdatedMaximumWatchCounterInfo = true;
            }
        }
        #endregion

        #region 監視対象情報の取得間隔

        /// <summary>
        /// 監視対象情報の取得間隔を示すセクション
        /// </summary>
        private const string c_WatchIntervalSeconds = "WatchIntervalSeconds";

        /// <summary>
        /// 監視対象情報の取得間隔
        /// </summary>
        private int m_WatchIntervalSeconds;

        /// <summary>
        /// 更新したかのチェック
        /// </summary>
        private bool m_UpdatedWatchIntervalSeconds;

        /// <summary>
        /// 監視対象情報の取得間隔
        /// </summary>
        public int WatchIntervalSeconds
        {
            get { return m_WatchIntervalSeconds; }
            set
            {
                // This setter and the integer setters below follow the same rule: only a different
                // value raises the flag that Save checks.
                if (m_WatchIntervalSeconds != value)
                {
                    m_WatchIntervalSeconds = value;
                    m_UpdatedWatchIntervalSeconds = true;
                }
            }
        }

        #endregion

        #region 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映する間隔

        /// <summary>
        /// 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映する間隔を示すセクション
        /// </summary>
        private const string c_WriteMonitorIntervalSeconds = "WriteMonitorIntervalSeconds";

        /// <summary>
        /// 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映する間隔
        /// </summary>
        private int m_WriteMonitorIntervalSeconds;

        /// <summary>
        /// 更新したかのチェック
        /// </summary>
        private bool m_UpdatedWriteMonitorIntervalSeconds;

        /// <summary>
        /// 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映する間隔
        /// </summary>
        public int WriteMonitorIntervalSeconds
        {
            get { return m_WriteMonitorIntervalSeconds; }
            set
            {
                if (m_WriteMonitorIntervalSeconds != value)
                {
                    m_WriteMonitorIntervalSeconds = value;
                    m_UpdatedWriteMonitorIntervalSeconds = true;
                }
            }
        }

        #endregion

        #region 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映する間隔(Short)

        /// <summary>
        /// 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映する間隔(Short)を示すセクション
        /// </summary>
        private const string c_WriteMonitorIntervalSeconds_Short = "WriteMonitorIntervalSeconds_Short";

        /// <summary>
        /// 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映する間隔(Short)
        /// </summary>
        private int m_WriteMonitorIntervalSeconds_Short;

        /// <summary>
        /// 更新したかのチェック
        /// </summary>
        private bool m_UpdatedWriteMonitorIntervalSeconds_Short;

        /// <summary>
        /// 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映する間隔(Short)
        /// </summary>
        public int WriteMonitorIntervalSeconds_Short
        {
            get { return m_WriteMonitorIntervalSeconds_Short; }
            set
            {
                if (m_WriteMonitorIntervalSeconds_Short != value)
                {
                    m_WriteMonitorIntervalSeconds_Short = value;
                    m_UpdatedWriteMonitorIntervalSeconds_Short = true;
                }
            }
        }

        #endregion

        #region 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映するショート番号

        /// <summary>
        /// 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映するショート番号を示すセクション
        /// </summary>
        private const string c_WriteMonitorShortIntervalOutputNumber = "WriteMonitorShortIntervalOutputNumber";

        /// <summary>
        /// 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映するショート番号
        /// </summary>
        private int m_WriteMonitorShortIntervalOutputNumber;

        /// <summary>
        /// 更新したかのチェック
        /// </summary>
        private bool m_UpdatedWriteMonitorShortIntervalOutputNumber;

        /// <summary>
        /// 取得した監視対象情報をコレクションサーバー履歴モニター可変カウンタに反映するショート番号
        /// </summary>
        public int WriteMonitorShortIntervalOutputNumber
        {
            get { return m_WriteMonitorShortIntervalOutputNumber; }
            set
            {
                if (m_WriteMonitorShortIntervalOutputNumber != value)
                {
                    m_WriteMonitorShortIntervalOutputNumber = value;
                    m_UpdatedWriteMonitorShortIntervalOutputNumber = true;
                }
            }
        }
        #endregion

        #region 監視対象外のパフォーマンスカウンターの種類

        /// <summary>
        /// 監視対象外のパフォーマンスカウンターの種類を示すセクション
        /// </summary>
        private const string c_SkipPerformanceCounterTypes = "SkipPerformanceCounterTypes";

        /// <summary>
        /// 監視対象外のパフォーマンスカウンターの種類
        /// </summary>
        public PerformanceCounterType[] SkipPerformanceCounterTypes { get; private set; }

        /// <summary>
        /// 監視対象外のパフォーマンスカウンターの種類かのチェック
        /// </summary>
        /// <param name="inPerformanceCounterType">チェックするパフォーマンスカウンターの種類</param>
        /// <returns>監視対象外の場合は[true]、それ以外は[false]</returns>
        public bool CheckSkipPerformanceCounterType(PerformanceCounterType inPerformanceCounterType)
        {
            // Linear search of the list built by doGetSkipPerformanceCounterTypes; an empty list
            // means no type is skipped. CustomInstance calls this once per counter while it builds
            // its list.
            foreach (PerformanceCounterType tmpSkipPCT in this.SkipPerformanceCounterTypes)
            {
                if (tmpSkipPCT == inPerformanceCounterType) { return true; }
            }

            return false;
        }
        #endregion

        #region 1スレッド起動あたりの最大取得対象インスタンス数

        /// <summary>
        /// 1スレッド起動あたりの最大取得対象インスタンス数を示すセクション
        /// </summary>
        private const string c_MaximumInstanceCountPerThread = "MaximumInstanceCountPerThread";

        /// <summary>
        /// 1スレッド起動あたりの最大取得対象インスタンス数
        /// </summary>
        private int m_MaximumInstanceCountPerThread;

        /// <summary>
        /// 更新したかのチェック
        /// </summary>
        private bool m_UpdatedMaximumInstanceCountPerThread;

        /// <summary>
        /// 1スレッド起動あたりの最大取得対象インスタンス数
        /// </summary>
        public int MaximumInstanceCountPerThread
        {
            get { return m_MaximumInstanceCountPerThread; }
            set
            {
                if (m_MaximumInstanceCountPerThread != value)
                {
                    m_MaximumInstanceCountPerThread = value;
                    m_UpdatedMaximumInstanceCountPerThread = true;
                }
            }
        }
        #endregion

        #region 最大スレッド起動数

        /// <summary>
        /// 最大スレッド起動数を示すセクション
        /// </summary>
        private const string c_MaximumThreadCount = "MaximumThreadCount";

        /// <summary>
        /// 最大スレッド起動数
        /// </summary>
        private int m_MaximumThreadCount;

        /// <summary>
        /// 更新したかのチェック
        /// </summary>
        private bool m_UpdatedMaximumThreadCount;

        /// <summary>
        /// 最大スレッド起動数
        /// </summary>
        public int MaximumThreadCount
        {
            get { return m_MaximumThreadCount; }
            set
            {
                if (m_MaximumThreadCount != value)
                {
                    m_MaximumThreadCount = value;
                    m_UpdatedMaximumThreadCount = true;
                }
            }
        }
        #endregion

        #region INIファイルの読み込み

        /// <summary>
        /// コンストラクター
        /// </summary>
        public INIPerformanceMonitorWatch()
        {
            // Values are loaded here, so GetInstance hands out an object that already holds every
            // setting.
            this.Reload();
        }

        /// <summary>
        /// 再読み込み
        /// </summary>
        public void Reload()
        {
            // Reload always builds a fresh INIFile and reads every setting again. Refresh, by
            // contrast, reloads only when INIFile.Refresh reports true.
            m_INIFile = new INIFile(INISystem.INIFileFolderPath, INIPerformanceMonitorWatch.c_FileName, false, false);

            doLoad();
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        private void doLoad()
        {
            List<WatchCounterInfo> tmpWCIList = new List<WatchCounterInfo>();
            // Each parameter line of the section becomes one WatchCounterInfo through its string
            // constructor. A line that constructor cannot parse throws out of doLoad, and then no
            // later setting is read.
            foreach (string tmpParam in m_INIFile[c_WatchCounterInfos].Params)
            {
                tmpWCIList.Add(new WatchCounterInfo(tmpParam));
            }
            m_WatchCounterInfos = tmpWCIList.ToArray();
            // The argument is the fallback given to GetIntSingleValue: 300 watch entries, a
            // 60-second watch interval, 900 and 300 seconds for the two write intervals, and 5 for
            // the short output number.
            m_MaximumWatchCounterInfo = m_INIFile[c_MaximumWatchCounterInfo].GetIntSingleValue(300);
            m_WatchIntervalSeconds = m_INIFile[c_WatchIntervalSeconds].GetIntSingleValue(60);
            m_WriteMonitorIntervalSeconds = m_INIFile[c_WriteMonitorIntervalSeconds].GetIntSingleValue(900);
            m_WriteMonitorIntervalSeconds_Short = m_INIFile[c_WriteMonitorIntervalSeconds_Short].GetIntSingleValue(300);
            m_WriteMonitorShortIntervalOutputNumber = m_INIFile[c_WriteMonitorShortIntervalOutputNumber].GetIntSingleValue(5);

            // The skip types are set through the property and have no updated flag, so Save never
            // writes them back.
            this.SkipPerformanceCounterTypes = doGetSkipPerformanceCounterTypes();

            // Fallbacks of 5 instances per thread and 50 threads.
            m_MaximumInstanceCountPerThread = m_INIFile[c_MaximumInstanceCountPerThread].GetIntSingleValue(5);
            m_MaximumThreadCount = m_INIFile[c_MaximumThreadCount].GetIntSingleValue(50);

            // Clearing the flags last means values just read from the file are not treated as
            // pending changes, and any unsaved setter changes are discarded.
            doClearUpdate();
        }

        /// <summary>
        /// 監視対象外のパフォーマンスカウンターの種類の取得
        /// </summary>
        /// <returns>監視対象外のパフォーマンスカウンターの種類</returns>
        private PerformanceCounterType[] doGetSkipPerformanceCounterTypes()
        {
            List<PerformanceCounterType> tmpSkipTypeList = new List<PerformanceCounterType>();

            // The section's single value, or the four base type names when it falls back, is split
            // by CSV with each item trimmed at both ends. For example, "RawBase, sampleBase" gives
            // RawBase and SampleBase, because TryParse is told to ignore case.
            foreach (string tmpSkipValue in new CSV(m_INIFile[c_SkipPerformanceCounterTypes].GetStringSingleValue("AverageBase,CounterMultiBase,RawBase,SampleBase"), CSV.StringStyle.TrimStartEnd).Items)
            {
                PerformanceCounterType tmpSkipPCT;

                // Items that do not parse are skipped without error, so a misspelled name leaves
                // that counter type watched.
                if (System.Enum.TryParse(tmpSkipValue, true, out tmpSkipPCT))
                {
                    tmpSkipTypeList.Add(tmpSkipPCT);
                }
            }

            return tmpSkipTypeList.ToArray();
        }

        /// <summary>
        /// 更新チェックのクリア
        /// </summary>
        private void doClearUpdate()
        {
            // Every updated flag is cleared here. A new setting with its own flag must be added to
            // this list, or its flag would survive loads and saves.
            m_UpdatedWatchCounterInfos = false;
            m_UpdatedMaximumWatchCounterInfo = false;
            m_UpdatedWatchIntervalSeconds = false;
            m_UpdatedWriteMonitorIntervalSeconds = false;
            m_UpdatedWriteMonitorIntervalSeconds_Short = false;
            m_UpdatedWriteMonitorShortIntervalOutputNumber = false;
            m_UpdatedMaximumInstanceCountPerThread = false;
            m_UpdatedMaximumThreadCount = false;
        }
        #endregion

        #region INIファイルの更新

        /// <summary>
        /// 最新の監視対象の状態に更新
        /// </summary>
        public void Refresh()
        {
            // doLoad runs only when INIFile.Refresh returns true. It then overwrites every field
            // and clears the flags, so setter changes not yet saved are lost.
            if (m_INIFile.Refresh()) { doLoad(); }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            if (m_UpdatedWatchCounterInfos)
            {
                // The section's parameters are emptied and rewritten from the array in order, one
                // EncodeString line per entry.
                m_INIFile[c_WatchCounterInfos].ParamList.Clear();
                foreach (WatchCounterInfo tmpWatchCounterInfo in m_WatchCounterInfos)
                {
                    m_INIFile[c_WatchCounterInfos].ParamList.Add(tmpWatchCounterInfo.EncodeString);
                }
            }

            if (m_UpdatedMaximumWatchCounterInfo)
            {
                m_INIFile[c_MaximumWatchCounterInfo].SetIntSingleValue(m_MaximumWatchCounterInfo);
            }

            if (m_UpdatedWatchIntervalSeconds)
            {
                m_INIFile[c_WatchIntervalSeconds].SetIntSingleValue(m_WatchIntervalSeconds);
            }

            if (m_UpdatedWriteMonitorIntervalSeconds)
            {
                m_INIFile[c_WriteMonitorIntervalSeconds].SetIntSingleValue(m_WriteMonitorIntervalSeconds);
            }

            if (m_UpdatedWriteMonitorIntervalSeconds_Short)
            {
                m_INIFile[c_WriteMonitorIntervalSeconds_Short].SetIntSingleValue(m_WriteMonitorIntervalSeconds_Short);
            }

            if (m_UpdatedWriteMonitorShortIntervalOutputNumber)
            {
                m_INIFile[c_WriteMonitorShortIntervalOutputNumber].SetIntSingleValue(m_WriteMonitorShortIntervalOutputNumber);
            }

            if (m_UpdatedMaximumInstanceCountPerThread)
            {
                m_INIFile[c_MaximumInstanceCountPerThread].SetIntSingleValue(m_MaximumInstanceCountPerThread);
            }

            if (m_UpdatedMaximumThreadCount)
            {
                m_INIFile[c_MaximumThreadCount].SetIntSingleValue(m_MaximumThreadCount);
            }

            // Flagged sections are changed in memory first, then one INIFile.Save call writes
            // them, passing UCSEnvironments.SystemCD.
            m_INIFile.Save(UCSEnvironments.SystemCD);

            // Flags are cleared only after Save returns. If Save throws they stay set, so a later
            // Save writes those sections again.
            doClearUpdate();
        }
        #endregion
    }
}
