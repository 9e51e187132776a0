/*
 * Looks up translated UI text in a Translate table of a local SQL Server Compact database, keyed
 * by language code and original text. The language in use comes from three sources with fixed
 * precedence: an INI setting wins, then the employee's language, then the handheld's. Database
 * must be set first, because it supplies the command and creates the table when it is missing.
 * TranslateForm runs the global translator over a form's controls and keeps each control's source
 * text in its Tag. With Save on, every looked-up text is also collected in a text file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace SelbeNo
{
    public class clsTranslate
    {
        private gclsDatabase db;
        private SqlCeCommand cmd;

        private string hhLang = string.Empty;
        private string empLang = string.Empty;
        private string iniLang = string.Empty;
        private string Lang = string.Empty;
        /// <summary>
        /// Lines of TranslationList.txt. They are loaded on the first save and then kept in step
        /// with the file.
        /// </summary>
        private List<string> TextList;
        /// <summary>
        /// When true, Translate records each new text it is asked for.
        /// </summary>
        public bool Save;

        public string Language 
        {
            get { return Lang; }
            set { Lang = value; }
        }

        public string HandheldLanguage 
        {
            get { return hhLang; }
            set 
            {
                hhLang = value;
                // Fills Lang only when no language has been chosen yet, so it never overrides an
                // INI or employee language.
                if (Lang.Length == 0) Lang = hhLang;
            }
        }

        public string EmployeeLanguage 
        {
            get { return empLang; }
            set 
            {
                empLang = value;
                // Ignored once an INI language is set. Otherwise an empty employee language falls
                // back to the handheld one: handheld "DE" with employee "" gives "DE", and
                // employee "FR" gives "FR".
                if (iniLang.Length == 0)
                {
                    if (empLang.Length > 0)
                    {
                        Lang = empLang;
                    }
                    else
                    {
                        Lang = hhLang;
                    }
                }
            }
        }

        public string INILanguage 
        {
            get { return iniLang; }
            set 
            {
                iniLang = value;
                // Sets Lang directly. Because iniLang is then non-empty, later EmployeeLanguage
                // changes no longer alter Lang.
                Lang = value;
            }
        }

        private static string SqlText(string value)
        {
            // Doubles single quotes so the value stays inside its SQL string literal; null becomes
            // empty. For example, it's becomes it''s.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        public string Translate(string Original)
        {
            string iconText = string.Empty;
            char icon;

            #region Icons

            // Six fixed captions get an icon character in front. Every other text gets none.
            switch (Original)
            {
                case "Query":
                    icon = '⍰';
                    break;
                case "View":
                    icon = '▤';
                    break;
                case "Switch":
                    icon = '⇄';
                    break;
                case "Services":
                    icon = '⚙';
                    break;
                case "System":
                    icon = '⌯';
                    break;
                case "Actions":
                    icon = '⇨';
                    break;
                default:
                    icon = '\0';
                    break;
            }

            #endregion
            if (icon != '\0') iconText = icon.ToString();

            // With no language set, the text comes back unchanged apart from the icon.
            if (Lang.Length == 0) return iconText + Original;

            string sOriginal = Original.Trim();
            string sColon = string.Empty;
            // A trailing colon is removed before the lookup and added back to a translated result.
            // For example, "Qty :" is looked up as "Qty", and its translation is returned with ":"
            // appended.
            if (sOriginal.EndsWith(":"))
            {
                sColon = ":";
                sOriginal = sOriginal.Substring(0, sOriginal.Length - 1).Trim();
            }
            if (Save)
            {
                string sFilename = gmdlMain.SystemDir + "TranslationList.txt";
                // The file is read only once. After that, new texts are appended to both the file
                // and the list, so each text is written at most once.
                if (TextList == null)
                {
                    TextList = new List<string>();
                    if (File.Exists(sFilename))
                    {
                        using (StreamReader sr = new StreamReader(sFilename))
                        {
                            string s = sr.ReadLine();
                            while (s != null)
                            {
                                TextList.Add(s);
                                s = sr.ReadLine();
                            }
                        }
                    }
                }
                bool bFound = false;
                if (TextList.Contains(sOriginal)) bFound = true;
                if (!bFound)
                {
                    using (StreamWriter sw = new StreamWriter(sFilename, true))
                    {
                        sw.WriteLine(sOriginal);
                        sw.Close();
                    }
                    TextList.Add(sOriginal);
                }
            }

            try
            {
                // A program-specific entry is tried before the plain text. Its key is the program
                // name without its first character, a slash, and the text. Errors from either
                // query are ignored and fall through.
                object obj = gmdlUtility.ExecuteScalerLocked(cmd, "SELECT Translated FROM Translate WHERE Code='" + SqlText(Lang) + "' and Original='" + SqlText(GlobalInfo.gblProgram.ToString().Substring(1) + "/" + sOriginal) + "'");
                if (obj != null)
                {
                    return iconText + obj.ToString() + sColon;
                }
            }
            catch
            {
            }
            try
            {
                object obj = gmdlUtility.ExecuteScalerLocked(cmd, "SELECT Translated FROM Translate WHERE Code='" + SqlText(Lang) + "' and Original='" + SqlText(sOriginal) + "'");
                if (obj != null)
                {
                    return iconText + obj.ToString() + sColon;
                }
            }
            catch
            {
            }

            // Untranslated text is returned as it was given, untrimmed and with its colon.
            return iconText + Original;
        }

        public void TranslateForm(Form Form)
        {
            try
            {
                // Only the form's direct controls are visited, not controls inside containers.
                foreach (Control ctrl in Form.Controls)
                {
                    if (ctrl.Text != null)
                    {
                        if (ctrl.Tag == null)
                        {
                            // The first pass stores each control's source text in its Tag. Later
                            // passes after a language change then translate from that source
                            // rather than from an earlier translation.
                            ctrl.Tag = ctrl.Text;
                        }
                        // A control whose Tag already holds something else is translated from that
                        // Tag's text. Any exception ends the loop silently.
                        ctrl.Text = GlobalInfo.Translation.Translate(ctrl.Tag.ToString());
                    }
                }
            }
            catch
            {
            }
        }

        public void Clear()
        {
        }

        public bool Add(string Language, string Original, string Translated)
        {

            string sSQL = "INSERT INTO Translate (Code, Original, Translated) ";
            sSQL += "values ('" + SqlText(Language) + "', '" + SqlText(Original) + "', '" + SqlText(Translated) + "')";
            cmd.CommandText = sSQL;
            // Returns Convert.ToBoolean of the database call's result.
            return Convert.ToBoolean(db.ExecuteNonQuery(sSQL));
        }

        public bool CreateTable()
        {

            // Code holds up to 20 characters, and Original and Translated up to 30 each.
            string sSQL = "CREATE TABLE Translate (Code nvarchar (20), Original nvarchar(30), Translated nvarchar(30))";
            return Convert.ToBoolean(db.ExecuteNonQuery(sSQL));
        }

        public bool ClearTable()
        {
            return Convert.ToBoolean(db.ExecuteNonQuery("DELETE FROM Translate"));
        }

        public gclsDatabase Database
        {
            set
            {
                // Must be set before any member uses db or cmd. After creating the table when it
                // is missing, the setter loads the stored employee language through
                // EmployeeLanguage, so the precedence rules apply.
                db = value;
                cmd = db.Command;
                if (!db.TableExists("Translate"))
                {
                    CreateTable();
                }
                EmployeeLanguage = GlobalInfo.Info.FindInfoString("EmployeeLanguage", string.Empty, gclsInfo.eProgram.eUniversal);
            }
        }
    }
}
