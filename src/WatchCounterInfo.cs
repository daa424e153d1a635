/*
 * Describes one counter to watch and converts it to and from a 12-field CSV line, the form kept in
 * the WatchCounterInfos section of the settings INI file. An entry is either built from a
 * CustomCounter with default output patterns or parsed from a saved line, and its property setters
 * allow changes afterwards. Comparer orders entries by category, instance and counter name,
 * ignoring case.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Customize
{
    /// <summary>
    /// 監視対象情報
    /// </summary>
    public class WatchCounterInfo
    {
        #region 種類

        /// <summary>
        /// 統計情報の種類コード
        /// </summary>
        public enum StatsTypeCode
        {
            /// <summary>
            /// 計算を行わず測定結果をそのまま値に反映
            /// </summary>
            Plain = 100,
            /// <summary>
            /// リソースごとに値を計算。統計タブのリソース単位値になる。
            /// </summary>
            Rate = 200,
            /// <summary>
            /// 設定しない。統計タブのリソース単位値に設定せず、ルール以外の統計タブの計算のみに関与する
            /// </summary>
            None = 999
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// カテゴリ名
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// マルチインスタンスが必要なのかのチェック
        /// </summary>
        public bool MultiInstance { get; set; }

        /// <summary>
        /// インスタンス名
        /// </summary>
        public string InstanceName { get; set; }

        /// <summary>
        /// カウンタ名
        /// </summary>
        public string CounterName { get; set; }

        /// <summary>
        /// 取得するかのフラグ
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 出力するときのオーダー名形成Pattern
        /// </summary>
        public string CustomOrderNamePattern { get; set; }

        /// <summary>
        /// 出力するときのキー文字列形成Pattern
        /// </summary>
        public string CustomKeyStringPattern { get; set; }

        /// <summary>
        /// 出力するときの値文字列形成Pattern
        /// </summary>
        public string CustomValueStringPattern { get; set; }

        /// <summary>
        /// 統計情報の種類コード
        /// </summary>
        public StatsTypeCode StatsType { get; set; }

        /// <summary>
        /// カスタム監視コード
        /// </summary>
        public string CustomWatchCD { get; set; }
        #endregion

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="inCustomCounter">カスタムカウンタ</param>
        public WatchCounterInfo(CustomCounter inCustomCounter)
        {
            this.CategoryName = inCustomCounter.CustomCategory.CategoryName;
            this.MultiInstance = inCustomCounter.CustomCategory.MultiInstance;
            // For a single-instance category this is empty, which is the name
            // CustomCategory.GetCustomCounter needs to resolve the entry again later.
            this.InstanceName = inCustomCounter.CustomInstance.InstanceName;
            this.CounterName = inCustomCounter.CounterName;
            this.IsEnable = true;
            // New entries start enabled, with default patterns built from the percent-delimited
            // tokens, stored as plain text. StatsType comes from the counter's DefaultStatsType,
            // and CustomWatchCD starts empty.
            this.CustomOrderNamePattern = "%CategoryName%/%CounterName%";
            this.CustomKeyStringPattern = "%InstanceName%";
            this.CustomValueStringPattern = "%Number_Average%";
            this.StatsType = inCustomCounter.DefaultStatsType;
            this.CustomWatchCD = string.Empty;
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="inEncodeString">エンコード文字列</param>
        public WatchCounterInfo(string inEncodeString)
        {
            // Every property is filled by the private EncodeString setter, so a line it cannot
            // parse throws from this constructor.
            this.EncodeString = inEncodeString;
        }

        #region エンコードデコード

        /// <summary>
        /// エンコード文字列
        /// </summary>
        public string EncodeString
        {
            get
            {
                // Field order is fixed: 0 category, 1 multi-instance flag, 2 instance, 3 counter,
                // 4 enabled flag, 5 to 7 the three patterns, 8 the stats code as a number, 9 and
                // 10 empty, 11 the watch code. For example, StatsType Rate is written as "200" and
                // a flag as "True" or "False".
                CSV tmpCSV = new CSV(12);

                tmpCSV[0] = this.CategoryName;
                tmpCSV[1] = this.MultiInstance.ToString();
                tmpCSV[2] = this.InstanceName;
                tmpCSV[3] = this.CounterName;
                tmpCSV[4] = this.IsEnable.ToString();
                tmpCSV[5] = this.CustomOrderNamePattern;
                tmpCSV[6] = this.CustomKeyStringPattern;
                tmpCSV[7] = this.CustomValueStringPattern;
                tmpCSV[8] = ((int)this.StatsType).ToString();
                tmpCSV[9] = string.Empty; // 0詰め文字列に対応しないので、以前が破たんしなくするように残す。
                tmpCSV[10] = string.Empty; // 0詰め文字列に対応しないので、以前が破たんしなくするように残す。
                tmpCSV[11] = this.CustomWatchCD;

                return tmpCSV.Plain;
            }
            private set
            {
                // Fields are trimmed when split, and positions 9 and 10 are not read back.
                // bool.Parse accepts True or False in any case and throws on other text, and
                // int.Parse throws on non-numeric text.
                CSV tmpCSV = new CSV(value, CSV.StringStyle.TrimStartEnd);
                this.CategoryName = tmpCSV[0];
                this.MultiInstance = bool.Parse(tmpCSV[1]);
                this.InstanceName = tmpCSV[2];
                this.CounterName = tmpCSV[3];
                this.IsEnable = bool.Parse(tmpCSV[4]);
                this.CustomOrderNamePattern = tmpCSV[5];
                this.CustomKeyStringPattern = tmpCSV[6];
                this.CustomValueStringPattern = tmpCSV[7];
                // The cast does not check the number, so a stored 300 becomes a StatsTypeCode that
                // is none of Plain, Rate or None.
                this.StatsType = (StatsTypeCode)int.Parse(tmpCSV[8]);
                this.CustomWatchCD = tmpCSV[11];
            }
        }

        #endregion

        #region 比較
        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="inX">X</param>
        /// <param name="inY">Y</param>
        /// <returns>比較結果</returns>
        public static int Comparer(WatchCounterInfo inX, WatchCounterInfo inY)
        {
            int tmpResult;

            // Each comparison ignores case, so "Processor" and "processor" compare equal here and
            // the instance names decide the order. The Compare methods on the Custom classes are
            // case-sensitive.
            tmpResult = string.Compare(inX.CategoryName, inY.CategoryName, true);
            if (tmpResult != 0) { return tmpResult; }

            tmpResult = string.Compare(inX.InstanceName, inY.InstanceName, true);
            if (tmpResult != 0) { return tmpResult; }

            return string.Compare(inX.CounterName, inY.CounterName, true);
        }
        #endregion
    }
}
