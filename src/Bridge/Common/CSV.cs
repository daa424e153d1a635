/*
 * Holds the items of one CSV line as strings. A line is parsed into them by a quote-aware scan,
 * and the Plain property joins them back, quoting only where needed. The other constructor makes a
 * fixed number of empty items, to be filled in through the indexer.
 */
using System.Collections.Generic;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// CSVの1行
    /// </summary>
    public class CSV
    {
        /// <summary>
        /// 文字列の解析方法
        /// </summary>
        public enum StringStyle
        {
            /// <summary>
            /// 各項目の前後の空白を取り除く
            /// </summary>
            TrimStartEnd
        }

        /// <summary>
        /// 項目一覧
        /// </summary>
        private List<string> m_Items = new List<string>();

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="inCount">空の項目数</param>
        public CSV(int inCount)
        {
            // A count of zero or less leaves the line with no items.
            for (int i = 0; i < inCount; i++)
            {
                m_Items.Add(string.Empty);
            }
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="inLine">CSVの1行</param>
        /// <param name="inStringStyle">文字列の解析方法</param>
        public CSV(string inLine, StringStyle inStringStyle)
        {
            // The scan has two states. Inside quotes, commas are kept as text and a doubled quote
            // becomes one quote; outside quotes, a comma ends the item.
            StringBuilder tmpItem = new StringBuilder();
            bool tmpQuoted = false;

            for (int i = 0; i < inLine.Length; i++)
            {
                char tmpChar = inLine[i];

                if (tmpQuoted)
                {
                    if (tmpChar != '"')
                    {
                        tmpItem.Append(tmpChar);
                    }
                    else if (i + 1 < inLine.Length && inLine[i + 1] == '"')
                    {
                        tmpItem.Append('"');
                        i++;
                    }
                    else
                    {
                        // A lone quote only leaves quoted mode. Text that follows is added to the
                        // same item, so "a"b parses to ab.
                        tmpQuoted = false;
                    }
                }
                else if (tmpChar == '"')
                {
                    // A quote opens quoted mode anywhere in an item, not only at its start. The
                    // quote characters themselves are never stored.
                    tmpQuoted = true;
                }
                else if (tmpChar == ',')
                {
                    doAddItem(tmpItem, inStringStyle);
                }
                else
                {
                    tmpItem.Append(tmpChar);
                }
            }

            // The last item is always added, so an empty line gives one empty item and "a," gives
            // two.
            doAddItem(tmpItem, inStringStyle);
        }

        /// <summary>
        /// 解析した項目の追加
        /// </summary>
        private void doAddItem(StringBuilder inItem, StringStyle inStringStyle)
        {
            string tmpItem = inItem.ToString();
            // Clearing the builder here lets the same builder collect the next item.
            inItem.Clear();

            if (inStringStyle == StringStyle.TrimStartEnd)
            {
                // Trimming happens after unquoting, so spaces inside quotes at an item's edges are
                // removed as well.
                tmpItem = tmpItem.Trim();
            }

            m_Items.Add(tmpItem);
        }

        /// <summary>
        /// 項目
        /// </summary>
        /// <param name="inIndex">列番号</param>
        public string this[int inIndex]
        {
            get { return m_Items[inIndex]; }
            set { m_Items[inIndex] = value; }
        }

        /// <summary>
        /// 項目一覧
        /// </summary>
        public string[] Items
        {
            get { return m_Items.ToArray(); }
        }

        /// <summary>
        /// エンコードしたCSVの1行
        /// </summary>
        public string Plain
        {
            get
            {
                List<string> tmpList = new List<string>();

                foreach (string tmpItem in m_Items)
                {
                    // カンマ・ダブルクォート・改行を含む項目は、ダブルクォートを重ねて囲む
                    if (tmpItem.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
                    {
                        // For example, a,b becomes "a,b" and say "x" becomes "say ""x""".
                        tmpList.Add("\"" + tmpItem.Replace("\"", "\"\"") + "\"");
                    }
                    else
                    {
                        tmpList.Add(tmpItem);
                    }
                }

                return string.Join(",", tmpList);
            }
        }
    }
}
