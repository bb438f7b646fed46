using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TalviNia
{
    /// <summary>
    /// Answers display text by id in the selected language. The text comes from the game data's
    /// locEntry records, from the extra localisation file (AppendLocWithText: tab-separated, a
    /// header row "id", then language codes such as EN, FR; "\n" in a cell is a line break) and
    /// from labels that register their English text. A text missing in the selected language
    /// falls back to English, and a missing id answers the id itself. The language starts as the
    /// saved "languageCode" preference (English when there is none); SelectLanguage changes it and
    /// tells the registered labels to update.
    /// </summary>
    public class LocManager : Singleton<LocManager>
    {
        public string LOCALIZATION_DATA_PATH = "Localization/";

        private static Action s_onUpdate;

        private Dictionary<LanguageCode, Dictionary<string, string>> m_tables = new Dictionary<LanguageCode, Dictionary<string, string>>();
        private LanguageCode m_language = LanguageCode.None;
        private int m_recordsRead;

        private LanguageCode Language
        {
            get
            {
                if (m_language == LanguageCode.None)
                {
                    m_language = (LanguageCode)PlayerPrefs.GetInt("languageCode", (int)LanguageCode.EN);
                }
                return m_language;
            }
        }

        public static void RegisterOnUpdateDelegate(Action onUpdate)
        {
            s_onUpdate += onUpdate;
        }

        public static void DeregisterOnUpdateDelegate(Action onUpdate)
        {
            s_onUpdate -= onUpdate;
        }

        /// <summary>
        /// The labels registered with this manager go with it, so a later manager starts with none
        /// (a label destroyed after the manager could not deregister).
        /// </summary>
        private void OnDestroy()
        {
            s_onUpdate = null;
        }

        public void SelectLanguage(LanguageCode language)
        {
            m_language = language;
            NotifyUpdate();
        }

        public string GetLocString(string id)
        {
            string text;
            if (TryGetText(Language, id, out text) || TryGetText(LanguageCode.EN, id, out text))
            {
                return text;
            }
            return id;
        }

        public string GetEnglishString(string id)
        {
            string text;
            return TryGetText(LanguageCode.EN, id, out text) ? text : id;
        }

        /// <summary>
        /// The text of id with each of keys replaced by the value at the same index; with
        /// localizeValues the values are ids whose text goes in.
        /// </summary>
        public string GetSubstitutedLocString(string id, string[] keys, object[] values, bool localizeValues = false)
        {
            string text = GetLocString(id);
            for (int i = 0; i < keys.Length && i < values.Length; i++)
            {
                string value = values[i] == null ? string.Empty : values[i].ToString();
                if (localizeValues)
                {
                    value = GetLocString(value);
                }
                text = text.Replace(keys[i], value);
            }
            return text;
        }

        public bool IsRegistered(string id)
        {
            return Table(LanguageCode.EN).ContainsKey(id);
        }

        public void RegisterEnglish(string id, string text)
        {
            Table(LanguageCode.EN)[id] = text;
        }

        public void AppendLocWithText(TextReader reader)
        {
            string[] header = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string[] cells = line.Split('\t');
                if (header == null)
                {
                    header = cells;
                    continue;
                }
                for (int i = 1; i < cells.Length && i < header.Length; i++)
                {
                    LanguageCode language;
                    if (cells[i].Length > 0 && Enum.TryParse(header[i].Trim(), out language))
                    {
                        Table(language)[cells[0]] = cells[i].Replace("\\n", "\n");
                    }
                }
            }
            NotifyUpdate();
        }

        private Dictionary<string, string> Table(LanguageCode language)
        {
            Dictionary<string, string> table;
            if (!m_tables.TryGetValue(language, out table))
            {
                table = new Dictionary<string, string>();
                m_tables[language] = table;
            }
            return table;
        }

        /// <summary>
        /// Looks the id up, first reading any locEntry records the game data gained since the last
        /// miss.
        /// </summary>
        private bool TryGetText(LanguageCode language, string id, out string text)
        {
            if (id == null)
            {
                text = null;
                return false;
            }
            if (Table(language).TryGetValue(id, out text))
            {
                return true;
            }
            return ReadGameDataRecords() && Table(language).TryGetValue(id, out text);
        }

        private bool ReadGameDataRecords()
        {
            if (Rules.RulesManager.instance == null)
            {
                return false;
            }
            List<LocString> records = Rules.RulesManager.instance.GetAllOfType<LocString>();
            if (records.Count < m_recordsRead)
            {
                m_recordsRead = 0;
            }
            if (records.Count == m_recordsRead)
            {
                return false;
            }
            for (int i = m_recordsRead; i < records.Count; i++)
            {
                LocString record = records[i];
                if (record.id != null && record.text != null)
                {
                    Table(record.language == LanguageCode.None ? LanguageCode.EN : record.language)[record.id] = record.text;
                }
            }
            m_recordsRead = records.Count;
            return true;
        }

        private static void NotifyUpdate()
        {
            if (s_onUpdate != null)
            {
                s_onUpdate();
            }
        }
    }
}
