using System;
using System.Threading;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// 名前付きミューテックスの待機(生成からDisposeまで保持する)
    /// </summary>
    public class WaitMutex : IDisposable
    {
        /// <summary>
        /// ミューテックスの範囲コード
        /// </summary>
        public enum MutexRangeCode
        {
            /// <summary>
            /// 名前をそのまま使う
            /// </summary>
            _200_Native
        }

        /// <summary>
        /// ミューテックス
        /// </summary>
        private Mutex m_Mutex;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="inName">ミューテックス名</param>
        /// <param name="inMutexRange">ミューテックスの範囲コード</param>
        public WaitMutex(string inName, MutexRangeCode inMutexRange)
        {
            m_Mutex = new Mutex(false, inName);
            m_Mutex.WaitOne();
        }

        /// <summary>
        /// 解放
        /// </summary>
        public void Dispose()
        {
            m_Mutex.ReleaseMutex();
            m_Mutex.Close();
        }
    }
}
