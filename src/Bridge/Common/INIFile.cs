/*
 * Reads an INI file into ordered sections, each holding its trimmed parameter lines. The
 * constructor loads the file at once. Refresh reloads it only when the file's last write time
 * differs from the one recorded at the last load or save. Save rewrites the whole file from the
 * sections in memory and records the new write time, so that change is not seen as a new one.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// INIファイル(UTF-8)
    /// </summary>
    public class INIFile
    {
        /// <summary>
        /// フォルダーパス
        /// </summary>
        private string m_FolderPath;

        /// <summary>
        /// ファイルパス
        /// </summary>
        private string m_FilePath;

        /// <summary>
        /// 読み取り専用かのフラグ
        /// </summary>
        private bool m_ReadOnly;

        /// <summary>
        /// ファイルが必須かのフラグ
        /// </summary>
        private bool m_MustExist;

        /// <summary>
        /// 最後に読み込み・保存したときのファイルの更新日時
        /// </summary>
        private DateTime m_LastWriteTime;

        /// <summary>
        /// セクション一覧
        /// </summary>
        private List<INISection> m_Sections;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="inFolderPath">フォルダーパス</param>
        /// <param name="inFileName">ファイル名</param>
        /// <param name="inReadOnly">読み取り専用かのフラグ</param>
        /// <param name="inMustExist">ファイルが必須かのフラグ</param>
        public INIFile(string inFolderPath, string inFileName, bool inReadOnly, bool inMustExist)
        {
            m_FolderPath = inFolderPath;
            m_FilePath = Path.Combine(inFolderPath, inFileName);
            m_ReadOnly = inReadOnly;
            m_MustExist = inMustExist;

            // Loading in the constructor throws FileNotFoundException when the file is missing and
            // the must-exist flag is set.
            doLoad();
        }

        /// <summary>
        /// セクションの取得(ないときは空のセクションを作る)
        /// </summary>
        /// <param name="inName">セクション名</param>
        public INISection this[string inName]
        {
            get
            {
                foreach (INISection tmpSection in m_Sections)
                {
                    // Section names match case-sensitively, and the first match is returned.
                    if (tmpSection.Name == inName) { return tmpSection; }
                }

                // Looking up a missing section adds it, so a later Save writes its header even if
                // it stays empty.
                INISection tmpNewSection = new INISection(inName);
                m_Sections.Add(tmpNewSection);

                return tmpNewSection;
            }
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        private void doLoad()
        {
            m_Sections = new List<INISection>();
            // The time is taken even when the file is missing. GetLastWriteTimeUtc then returns a
            // fixed placeholder time instead of throwing, so Refresh reloads once the file
            // appears.
            m_LastWriteTime = File.GetLastWriteTimeUtc(m_FilePath);

            // ファイルがないときは空として読む(必須のときは例外)
            if (!File.Exists(m_FilePath))
            {
                if (m_MustExist) { throw new FileNotFoundException(m_FilePath); }
                return;
            }

            INISection tmpSection = null;
            foreach (string tmpRawLine in File.ReadAllLines(m_FilePath))
            {
                string tmpLine = tmpRawLine.Trim();

                // Comment lines are dropped, including the system-code line that Save writes, so
                // that line never becomes a parameter.
                if (tmpLine.Length == 0 || tmpLine.StartsWith(";")) { continue; }

                if (tmpLine.StartsWith("[") && tmpLine.EndsWith("]"))
                {
                    // A repeated header returns the existing section, so its lines are merged into
                    // the first one.
                    tmpSection = this[tmpLine.Substring(1, tmpLine.Length - 2)];
                }
                else if (tmpSection != null)
                {
                    tmpSection.ParamList.Add(tmpLine);
                }
            }
        }

        /// <summary>
        /// ファイルが更新されていたら再読み込み
        /// </summary>
        /// <returns>更新されていた場合は[true]、それ以外は[false]</returns>
        public bool Refresh()
        {
            // Any difference, earlier or later, counts as a change. A reload throws away unsaved
            // changes made in memory.
            if (File.GetLastWriteTimeUtc(m_FilePath) == m_LastWriteTime) { return false; }

            doLoad();

            return true;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="inSystemCD">保存したシステムコード</param>
        public void Save(string inSystemCD)
        {
            if (m_ReadOnly)
            {
                throw new InvalidOperationException("INIFile is read-only: " + m_FilePath);
            }

            List<string> tmpLines = new List<string>();
            // This first line starts with a semicolon, so loading treats it as a comment.
            tmpLines.Add("; " + inSystemCD);

            foreach (INISection tmpSection in m_Sections)
            {
                tmpLines.Add("[" + tmpSection.Name + "]");
                tmpLines.AddRange(tmpSection.ParamList);
            }

            // Creates the folder when it is missing, and does nothing when it already exists.
            Directory.CreateDirectory(m_FolderPath);
            File.WriteAllLines(m_FilePath, tmpLines);
            // Recording the time after the write keeps Refresh from reloading the file this method
            // just wrote.
            m_LastWriteTime = File.GetLastWriteTimeUtc(m_FilePath);
        }
    }
}
