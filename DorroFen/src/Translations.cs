/*
 * Keeps translatable strings in a DataTable whose first three columns are index, path and text,
 * followed by one column per selected language named by its two-letter ISO code. Nodes register
 * each string together with the path where it appears. A refresh blanks every path, asks the main
 * node to register its strings again, and then deletes rows that no node claimed. Init must set up
 * the three base columns before strings or languages are handled. Lookups go through
 * ConfigurationTranslator, and methods that change the table report it with Host.PropertyChanged.
 */
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Interfaces;
using MelviLix.Plugin;
using DorroFen.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace DorroFen
{
    [Serializable]
    [NodeInfo(
       DisplayName = "Translations",
       Info = "Node containing translation data.",
       SystemNode = true,
       ConfigPanel = "DorroFen.Config.TranslationsPanel, DorroFen",
       Icon = "DorroFen.Icons.Translations.svg")]
    public class Translations : NodeBase, IConfigurationTranslator
    {
        #region Constructor
        public Translations()
        {
            // The table starts with no columns; Init adds them.
            TranslationData = new System.Data.DataTable();
        }
        #endregion

        #region Properties
        [SettingInfo(Hidden = true)]
        public System.Data.DataTable TranslationData { get; set; }
        #endregion

        #region Functions
        [FunctionInfo(Hidden = true)]
        public void RegisterTranslationString(string path, string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return;
            }

            // Looks for a row with exactly this text, doubling single quotes so the filter literal
            // stays valid: it's becomes 'it''s'.
            DataRow[] translations = TranslationData.Select("text = '" + text.Replace("'", "''") + "'");

            if (translations.Length == 0)
            {
                DataRow row = TranslationData.Rows.Add();
                // Paths are kept as one string with "; " after each entry, so registering A/B on a
                // new text stores "A/B; ".
                row["path"] = path + "; ";
                row["text"] = text;
            }
            else
            {
                DataRow row = translations[0];
                // The check matches substrings, so a path already inside the list is not added
                // again; adding A/C to "A/B; " gives "A/B; A/C; ".
                if (!((String)row["path"]).Contains(path))
                {
                    String currentText = (String)row["path"] + path + "; ";
                    row["path"] = currentText;
                }
            }

            // Commits the row changes so they are no longer pending edits.
            TranslationData.AcceptChanges();
            Host.PropertyChanged("TranslationData", TranslationData);
        }

        [FunctionInfo(Hidden = true)]
        public String GetTranslation(String key, System.Globalization.CultureInfo currentCulture)
        {
            return ConfigurationTranslator.GetTranslation(TranslationData, key, currentCulture);
        }

        [FunctionInfo(Hidden = true)]
        public DataTable RefreshTranslations()
        {
            //Clear all current paths
            foreach (DataRow row in TranslationData.Rows)
            {
                // Blanking every path first means only paths registered again during the refresh
                // are kept.
                row["path"] = "";
            }
            TranslationData.AcceptChanges();

            //Have the configuration refresh all translation strings in all nodes
            Host.MainNode.RegisterTranslations();

            //Clear all rows without a path
            foreach (DataRow row in TranslationData.Select("path = ''"))
            {
                // Select returns an array, so deleting rows inside this loop does not change the
                // collection being looped over. The AcceptChanges call below then removes the
                // deleted rows.
                row.Delete();
            }
            TranslationData.AcceptChanges();

            Host.PropertyChanged("TranslationData", TranslationData);
            return TranslationData;
        }

        [FunctionInfo(Hidden = true)]
        public DataTable SelectLanguages(System.Globalization.CultureInfo[] selected)
        {
            //Get all columns after the first 3
            DataColumnCollection columns = TranslationData.Columns;
            // Assumes the three base columns from Init exist. The language columns are copied
            // before any are added, so the removal loop only checks columns that were already
            // there.
            DataColumn[] columnArr = new DataColumn[columns.Count - 3];
            for (int i = 3; i < columns.Count; i++)
            {
                columnArr[i - 3] = columns[i];
            }

            //Add all the missing columns
            foreach (CultureInfo c in selected)
            {
                Boolean exists = false;
                foreach (DataColumn column in columnArr)
                {
                    if (c.TwoLetterISOLanguageName == column.ColumnName)
                    {
                        exists = true;
                    }
                }

                if (!exists)
                {
                    TranslationData.Columns.Add(c.TwoLetterISOLanguageName);
                }
            }

            //Remove all the extra columns
            
            foreach (DataColumn column in columnArr)
            {
                Boolean exists = false;
                foreach (CultureInfo c in selected)
                {
                    if (c.TwoLetterISOLanguageName == column.ColumnName)
                    {
                        exists = true;
                    }
                }

                if (!exists)
                {
                    // Removing a column also drops the translations stored in it for every row.
                    TranslationData.Columns.Remove(column.ColumnName);
                }
            }

            TranslationData.AcceptChanges();
            Host.PropertyChanged("TranslationData", TranslationData);

            return TranslationData;
        }

        [FunctionInfo(Hidden = true)]
        public CultureInfo GetDefaultLanguage()
        {
            return ConfigurationTranslator.GetDefaultLanguage(TranslationData);
        }
        #endregion

        #region Overrides
        //Called when the node is started.
        public override void Init()
        {
            base.Init();
            
            //Make sure that the translation DataTable exists
            if (TranslationData == null) 
            {
                TranslationData = new System.Data.DataTable();
                Host.PropertyChanged("TranslationData", TranslationData);
            }

            //Make sure the DataTable has the first three columns
            if (TranslationData.Columns.Count == 0)
            {
                // A table with no columns is rebuilt. The index column is switched to Int32 while
                // the table is still empty, then made an auto-increment primary key.
                TranslationData = new System.Data.DataTable();
                DataColumn column = TranslationData.Columns.Add("index", typeof(System.String));
                column.DataType = System.Type.GetType("System.Int32");
                column.AutoIncrement = true;
                TranslationData.PrimaryKey = new DataColumn[] { column };
                TranslationData.Columns.Add("path", typeof(System.String));
                TranslationData.Columns.Add("text", typeof(System.String));
                Host.PropertyChanged("TranslationData", TranslationData);
            }
            else if (TranslationData.Columns.Count > 2 && TranslationData.Columns[2].ColumnName == "en")
            {
                // A third column named en is renamed to text, the name Register and Select use.
                TranslationData.Columns[2].ColumnName = "text";
                Host.PropertyChanged("TranslationData", TranslationData);
            }
        }
        #endregion
    }
}
