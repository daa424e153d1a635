/*
 * Represents one instance of a performance counter category, or the whole category when the
 * instance name is empty, and lazily builds its sorted list of usable counters. On the first read
 * of CustomCounters it fetches the category's counters and keeps only those that pass
 * doCheckCounter. It then caches the array for the life of the object. GetCustomCounter searches
 * that cached list by exact name.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace lorrevia.com.UCS.Customize
{
    /// <summary>
    /// カスタムインスタンス
    /// </summary>
    public class CustomInstance
    {
        #region プロパティ

        /// <summary>
        /// カスタムカテゴリ
        /// </summary>
        public CustomCategory CustomCategory { get; private set; }

        /// <summary>
        /// インスタンス名
        /// </summary>
        public string InstanceName { get; private set; }
        #endregion

        #region カスタムカウンタの取得

        /// <summary>
        /// カスタムカウンタ
        /// </summary>
        private CustomCounter[] m_CustomCounters;

        /// <summary>
        /// カスタムカウンタ一覧
        /// </summary>
        public CustomCounter[] CustomCounters
        {
            get
            {
                if (m_CustomCounters == null)
                {
                    // The list is built once under a lock on the InstanceName string, and the null
                    // test is repeated inside so a caller that waited reuses the finished array.
                    lock (InstanceName)
                    {
                        if (m_CustomCounters == null)
                        {
                            PerformanceCounter[] tmpPCs;

                            // An empty name is the single-instance form set up by CustomCategory,
                            // so counters are requested without an instance name.
                            if (string.IsNullOrEmpty(this.InstanceName))
                            {
                                tmpPCs = this.CustomCategory.PerformanceCounterCategory.GetCounters();
                            }
                            else
                            {
                                tmpPCs = this.CustomCategory.PerformanceCounterCategory.GetCounters(this.InstanceName);
                            }

                            List<CustomCounter> tmpList = new List<CustomCounter>();

                            foreach (PerformanceCounter tmpPC in tmpPCs)
                            {
                                // Counters that fail doCheckCounter are dropped, so the list can
                                // be shorter than what GetCounters returned, and empty if none
                                // pass.
                                if (doCheckCounter(tmpPC))
                                {
                                    tmpList.Add(new CustomCounter(this.CustomCategory, this, tmpPC));
                                }
                            }

                            tmpList.Sort(CustomCounter.Compare);
                            m_CustomCounters = tmpList.ToArray();
                        }
                    }
                }

                return m_CustomCounters;
            }
        }

        /// <summary>
        /// 監視対象なのかのチェック
        /// </summary>
        /// <param name="inPerformanceCounter">パフォーマンスカウンター</param>
        /// <returns>監視対象の場合は[true]、それ以外は[false]</returns>
        private bool doCheckCounter(PerformanceCounter inPerformanceCounter)
        {
            try
            {
                // Counter types listed in the SkipPerformanceCounterTypes setting are rejected
                // before any read. With the fallback setting, these are AverageBase,
                // CounterMultiBase, RawBase and SampleBase.
                if (INIPerformanceMonitorWatch.GetInstance().CheckSkipPerformanceCounterType(inPerformanceCounter.CounterType))
                {
                    return false;
                }

                // Taking one sample shows the counter can be read. An exception from the settings
                // lookup, the sample or Close is caught, and the counter is then treated as not
                // watchable. The counter is closed after the probe, before CustomInstance wraps it
                // in a CustomCounter.
                inPerformanceCounter.NextValue();
                inPerformanceCounter.Close();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// カスタムカウンタの取得
        /// </summary>
        /// <param name="inCounterName">カウンタ名</param>
        /// <returns>カスタムカウンタ</returns>
        public CustomCounter GetCustomCounter(string inCounterName)
        {
            foreach (CustomCounter tmpCustomCounter in this.CustomCounters)
            {
                if (tmpCustomCounter.CounterName == inCounterName)
                {
                    return tmpCustomCounter;
                }
            }

            return null;   // 存在しない
        }

        #endregion

        #region コンストラクター・比較

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="inCustomCategory">カスタムカテゴリ</param>
        internal CustomInstance(CustomCategory inCustomCategory)
        {
            this.CustomCategory = inCustomCategory;
            // The empty name marks the single-instance form that CustomCounters checks for.
            this.InstanceName = string.Empty;
            m_CustomCounters = null;
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="inCustomCategory">カスタムカテゴリ</param>
        /// <param name="inInstanceName">インスタンス名</param>
        internal CustomInstance(CustomCategory inCustomCategory, string inInstanceName)
        {
            this.CustomCategory = inCustomCategory;
            this.InstanceName = inInstanceName;
            m_CustomCounters = null;
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="inX">X</param>
        /// <param name="inY">Y</param>
        /// <returns>比較結果</returns>
        public static int Compare(CustomInstance inX, CustomInstance inY)
        {
            // Culture-sensitive, case-sensitive order by instance name, used when CustomCategory
            // sorts its instances.
            return string.Compare(inX.InstanceName, inY.InstanceName);
        }
        #endregion
    }
}
