using System.Collections.Generic;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// INIファイルのセクション
    /// </summary>
    public class INISection
    {
        /// <summary>
        /// セクション名
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// パラメーター一覧(行の順)
        /// </summary>
        public List<string> ParamList { get; private set; }

        /// <summary>
        /// パラメーター一覧
        /// </summary>
        public string[] Params
        {
            get { return this.ParamList.ToArray(); }
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="inName">セクション名</param>
        internal INISection(string inName)
        {
            this.Name = inName;
            this.ParamList = new List<string>();
        }

        /// <summary>
        /// 先頭行の文字列の取得
        /// </summary>
        /// <param name="inDefault">行がないときの値</param>
        /// <returns>先頭行の文字列</returns>
        public string GetStringSingleValue(string inDefault)
        {
            if (this.ParamList.Count == 0) { return inDefault; }

            return this.ParamList[0];
        }

        /// <summary>
        /// 先頭行の数値の取得
        /// </summary>
        /// <param name="inDefault">行がないときの値</param>
        /// <returns>先頭行の数値</returns>
        public int GetIntSingleValue(int inDefault)
        {
            if (this.ParamList.Count == 0) { return inDefault; }

            return int.Parse(this.ParamList[0]);
        }

        /// <summary>
        /// 数値1行の設定
        /// </summary>
        /// <param name="inValue">数値</param>
        public void SetIntSingleValue(int inValue)
        {
            this.ParamList.Clear();
            this.ParamList.Add(inValue.ToString());
        }
    }
}
