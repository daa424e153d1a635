/*
 * Wraps the system's performance counter categories in a lazily built, name-sorted tree of
 * CustomCategory, CustomInstance and CustomCounter objects, and resolves a saved WatchCounterInfo
 * back to a live counter. The static CustomCategories list is built once per process under a named
 * WaitMutex and is then kept. Each category builds its own instance list on first read under a
 * lock, and RefreshCustomInstances can drop that list. Any category that is not SingleInstance is
 * treated as multi-instance. A single-instance category gets one instance with an empty name,
 * which tells CustomInstance to fetch counters without an instance name.
 */
using lorrevia.com.Bridge.Common;
using System.Collections.Generic;
using System.Diagnostics;

namespace lorrevia.com.UCS.Customize
{
    /// <summary>
    /// パフォーマンスカウンターのカテゴリ
    /// </summary>
    public class CustomCategory
    {
        #region カテゴリ一覧

        /// <summary>
        /// カスタムカテゴリ一覧
        /// </summary>
        private static CustomCategory[] s_CustomCategories;

        /// <summary>
        /// カスタムカテゴリ一覧の取得
        /// </summary>
        public static CustomCategory[] CustomCategories
        {
            get
            {
                // The outer check skips the mutex on every read once the list exists. The check is
                // repeated inside the WaitMutex scope so that a caller that waited does not build
                // the list a second time.
                if (s_CustomCategories == null)
                {
                    using (new WaitMutex("lorrevia.com.UCS.Customize.PerformanceCategories", WaitMutex.MutexRangeCode._200_Native))
                    {
                        if (s_CustomCategories == null)
                        {
                            List<CustomCategory> tmpList = new List<CustomCategory>();

                            foreach (PerformanceCounterCategory tmpPCC in PerformanceCounterCategory.GetCategories())
                            {
                                // Categories whose type is Unknown are left out of this list,
                                // though the constructor would treat them as multi-instance.
                                if (tmpPCC.CategoryType != PerformanceCounterCategoryType.Unknown)
                                {
                                    tmpList.Add(new CustomCategory(tmpPCC));
                                }
                            }

                            // Sorted through Compare, so the array is in category-name order
                            // rather than the order GetCategories returned.
                            tmpList.Sort(Compare);
                            s_CustomCategories = tmpList.ToArray();
                        }
                    }

                }

                return s_CustomCategories;
            }
        }

        /// <summary>
        /// カスタムカウンタの取得
        /// </summary>
        /// <returns>カスタムカウンタ</returns>
        public static CustomCounter GetCustomCounter(WatchCounterInfo inWatchCounterInfo)
        {
            // Resolves category, then instance, then counter, and returns null at the first step
            // that finds no match. Name matches use ==, so they are exact and case-sensitive.
            if (!PerformanceCounterCategory.Exists(inWatchCounterInfo.CategoryName))
            {
                return null;   // 存在しない
            }

            // A new CustomCategory is built here instead of searching CustomCategories, so
            // instance and counter lists are read fresh from the system and Unknown-type
            // categories can still be found. For a single-instance category the only instance has
            // an empty name, so a WatchCounterInfo with InstanceName "_Total" finds nothing there,
            // while one with an empty InstanceName matches.
            CustomCategory tmpCustomCategory = new CustomCategory(new PerformanceCounterCategory(inWatchCounterInfo.CategoryName));
            CustomInstance tmpCustomInstance = doGetCustomInstance(inWatchCounterInfo, tmpCustomCategory);
            if (tmpCustomInstance == null)
            {
                return null;   // 存在しない
            }

            foreach (CustomCounter tmpCustomCounter in tmpCustomInstance.CustomCounters)
            {
                if (tmpCustomCounter.CounterName == inWatchCounterInfo.CounterName)
                {
                    return tmpCustomCounter;
                }
            }

            return null;   // 存在しない
        }

        #endregion

        #region パフォーマンスカウンターのカテゴリ

        /// <summary>
        /// Linear search of the category's instance list by exact name; reading CustomInstances
        /// here fills that list on first use.
        /// </summary>
        private static CustomInstance doGetCustomInstance(WatchCounterInfo inWatchCounterInfo, CustomCategory inCustomCategory)
        {
            foreach (CustomInstance tmpCI in inCustomCategory.CustomInstances)
            {
                if (tmpCI.InstanceName == inWatchCounterInfo.InstanceName)
                {
                    return tmpCI;
                }
            }

            return null;
        }

        /// <summary>
        /// パフォーマンスカウンターカテゴリ
        /// </summary>
        public PerformanceCounterCategory PerformanceCounterCategory { get; private set; }

        /// <summary>
        /// カテゴリ名
        /// </summary>
        public string CategoryName
        {
            get { return this.PerformanceCounterCategory.CategoryName; }
        }

        /// <summary>
        /// マルチインスタンスがあるかどうか
        /// </summary>
        public bool MultiInstance { get; private set; }

        /// <summary>
        /// カテゴリの説明
        /// </summary>
        public string CategoryHelp
        {
            get
            {
                // Reading CategoryHelp goes to the system and can throw, so any exception becomes
                // an empty string and the getter itself does not throw.
                try
                {
                    return this.PerformanceCounterCategory.CategoryHelp;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        #endregion

        #region カスタムインスタンスの取得

        /// <summary>
        /// カテゴリインスタンス一覧を再取得させる。
        /// </summary>
        public void RefreshCustomInstances()
        {
            // Setting the cache to null makes the next read of CustomInstances query the system
            // again. Instance objects already handed out keep their own cached counter lists.
            m_CustomInstances = null;
        }

        /// <summary>
        /// カスタムインスタンス一覧
        /// </summary>
        private CustomInstance[] m_CustomInstances;

        /// <summary>
        /// インスタンス一覧の再取得
        /// </summary>
        public CustomInstance[] CustomInstances
        {
            get
            {
                // Same double check as CustomCategories, but the lock is on this category's
                // PerformanceCounterCategory object, so different categories can fill their lists
                // at the same time.
                if (m_CustomInstances == null)
                {
                    lock (this.PerformanceCounterCategory)
                    {
                        if (m_CustomInstances == null)
                        {
                            if (this.MultiInstance)
                            {
                                List<CustomInstance> tmpList = new List<CustomInstance>();
                                foreach (string tmpInstanceName in this.PerformanceCounterCategory.GetInstanceNames())
                                {
                                    // Null or empty instance names are skipped, which keeps the
                                    // empty name for the single-instance form below.
                                    if (!string.IsNullOrEmpty(tmpInstanceName))
                                    {
                                        tmpList.Add(new CustomInstance(this, tmpInstanceName));
                                    }
                                }

                                tmpList.Sort(CustomInstance.Compare);

                                m_CustomInstances = tmpList.ToArray();
                            }
                            else
                            {
                                // A single-instance category gets one CustomInstance with an empty
                                // name; CustomInstance.CustomCounters then calls GetCounters
                                // without an instance name.
                                m_CustomInstances = new CustomInstance[] { new CustomInstance(this) };
                            }
                        }
                    }
                }

                return m_CustomInstances;
            }
        }

        /// <summary>
        /// カスタムインスタンスの取得
        /// </summary>
        /// <param name="inInstanceName">インスタンス名</param>
        /// <returns>カスタムインスタンス</returns>
        internal CustomInstance GetCustomInstance(string inInstanceName)
        {
            // Exact-name search over this category's own cached instance list, filling it first if
            // needed.
            foreach (CustomInstance tmpCustomInstance in this.CustomInstances)
            {
                if (tmpCustomInstance.InstanceName == inInstanceName)
                {
                    return tmpCustomInstance;
                }
            }

            return null;   // 存在しない
        }

        #endregion

        #region コンストラクター・比較

        internal CustomCategory(PerformanceCounterCategory inPerformanceCounterCategory)
        {
            this.PerformanceCounterCategory = inPerformanceCounterCategory;

            // Only SingleInstance maps to false; MultiInstance and Unknown both map to true.
            if (this.PerformanceCounterCategory.CategoryType == PerformanceCounterCategoryType.SingleInstance)
            {
                this.MultiInstance = false;
            }
            else
            {
                this.MultiInstance = true;
            }
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="inX">X</param>
        /// <param name="inY">Y</param>
        /// <returns>比較結果</returns>
        public static int Compare(CustomCategory inX, CustomCategory inY)
        {
            // Culture-sensitive, case-sensitive comparison of category names, used by List.Sort in
            // CustomCategories.
            return string.Compare(inX.CategoryName, inY.CategoryName);
        }

        #endregion
    }
}
