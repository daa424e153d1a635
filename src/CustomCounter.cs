/*
 * Wraps one PerformanceCounter together with the category and instance it was found under, and
 * derives a default statistics type from its counter type.
 */
using System.Diagnostics;

namespace lorrevia.com.UCS.Customize
{
    /// <summary>
    /// カスタムカウンタ
    /// </summary>
    public class CustomCounter
    {
        #region プロパティ

        /// <summary>
        /// カスタムカテゴリ
        /// </summary>
        public CustomCategory CustomCategory { get; private set; }

        /// <summary>
        /// カスタムインスタンス
        /// </summary>
        public CustomInstance CustomInstance { get; private set; }

        #endregion

        #region パフォーマンスカウンター

        /// <summary>
        /// パフォーマンスカウンター
        /// </summary>
        public PerformanceCounter PerformanceCounter { get; private set; }

        /// <summary>
        /// カウンタ名
        /// </summary>
        public string CounterName
        {
            get { return this.PerformanceCounter.CounterName; }
        }

        /// <summary>
        /// 初期値の統計情報の種類コード
        /// </summary>
        public WatchCounterInfo.StatsTypeCode DefaultStatsType
        {
            get
            {
                // Each of the four 100-nanosecond timer types yields Rate and every other type
                // yields Plain. For example, Timer100NsInverse gives Rate and NumberOfItems32
                // gives Plain. If reading CounterType throws, the catch also returns Plain, so the
                // WatchCounterInfo constructor always gets a value.
                try
                {
                    if (this.PerformanceCounter.CounterType == PerformanceCounterType.Timer100Ns)
                    {
                        return WatchCounterInfo.StatsTypeCode.Rate;
                    }
                    else if (this.PerformanceCounter.CounterType == PerformanceCounterType.Timer100NsInverse)
                    {
                        return WatchCounterInfo.StatsTypeCode.Rate;
                    }
                    else if (this.PerformanceCounter.CounterType == PerformanceCounterType.CounterMultiTimer100Ns)
                    {
                        return WatchCounterInfo.StatsTypeCode.Rate;
                    }
                    else if (this.PerformanceCounter.CounterType == PerformanceCounterType.CounterMultiTimer100NsInverse)
                    {
                        return WatchCounterInfo.StatsTypeCode.Rate;
                    }

                    return WatchCounterInfo.StatsTypeCode.Plain;
                }
                catch
                {
                    return WatchCounterInfo.StatsTypeCode.Plain;
                }
            }
        }

        /// <summary>
        /// カウンタの説明
        /// </summary>
        public string CounterHelp
        {
            get
            {
                // Reading CounterHelp can throw, so any failure turns into an empty string.
                try
                {
                    return this.PerformanceCounter.CounterHelp;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
        #endregion

        #region コンストラクター

        /// <summary>
        /// Stores the references as given; the counter passed in from CustomInstance has already
        /// been sampled and closed by doCheckCounter.
        /// </summary>
        internal CustomCounter(CustomCategory inCustomCategory, CustomInstance inCustomInstance, PerformanceCounter inPerformanceCounter)
        {
            this.CustomCategory = inCustomCategory;
            this.CustomInstance = inCustomInstance;
            this.PerformanceCounter = inPerformanceCounter;
        }

        #endregion

        #region 比較

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="inX">X</param>
        /// <param name="inY">Y</param>
        /// <returns>比較結果</returns>
        public static int Compare(CustomCounter inX, CustomCounter inY)
        {
            // Culture-sensitive, case-sensitive order by counter name, used when CustomInstance
            // sorts its counter list.
            return string.Compare(inX.CounterName, inY.CounterName);
        }
        #endregion
    }
}
