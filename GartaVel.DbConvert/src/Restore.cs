/*
 * Recreates in a SQLite database the tables and rows written by Backup.BackupToXml. For each Table
 * element it builds and runs a CREATE TABLE from the Column elements, empties the table, and adds
 * an index for a few known table names. It then inserts each Row, with one parameter for each
 * stored value. Journaling is switched off first, and a failed insert is skipped, so the remaining
 * rows still load.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Xml.Linq;

namespace GartaVel.DbConvert
{
    static class Restore
    {
        /// <summary>
        /// Lookups use the exact table name with the default case-sensitive comparer, so any table
        /// not listed gets no index.
        /// </summary>
        static Dictionary<String, string> indexes = new Dictionary<string, string> {
            {"Info", "CREATE INDEX IF NOT EXISTS IdxSubCode ON Info (Code, SubCode)"},
            {"Options", "CREATE INDEX IF NOT EXISTS IdxOption ON Options (ID, Code)"},
            {"Scans", "CREATE INDEX IF NOT EXISTS IdxScans ON Scans (ID, Scan)"},
            {"Log", "CREATE INDEX IF NOT EXISTS IdxEntry ON Log (Entry)"} };

        static string QuoteName(string name)
        {
            // Wraps the name in double quotes and doubles any quote inside it, so my"tab becomes
            // "my""tab".
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public static void RestoreFromXml(String connectionString, String xmlFilePath)
        {
            // These characters are trimmed from the end of each built statement to drop the ", "
            // left after the last column or parameter.
            char[] removeChars = ", ".ToCharArray();
            
            using (SqliteConnection conn = new SqliteConnection(connectionString))
            {
                conn.Open();

                try
                {
                    new SqliteCommand("PRAGMA journal_mode=OFF", conn).ExecuteNonQuery();
                }
                catch
                {
                    // ignore
                }

                XDocument xDoc = XDocument.Load(xmlFilePath);

                foreach (XElement table in xDoc.Root.Elements("Table"))
                {
                    string tableName = table.Attribute("Name").Value;

                    // IF NOT EXISTS lets a rerun reuse a table already made; its rows are
                    // deleted below, so they are not inserted a second time.
                    SqliteCommand cmd = new SqliteCommand(string.Format("CREATE TABLE IF NOT EXISTS {0} (", QuoteName(tableName)), conn);

                    foreach (XElement column in table.Elements("Column"))
                    {
                        String columnName = column.Attribute("Name").Value;
                        String dataType = column.Attribute("Type").Value;

                        // Types containing "char" (char, nchar, nvarchar) get their length, so
                        // nvarchar with Length 100 becomes "nvarchar (100)". A missing Length
                        // attribute makes .Value throw.
                        if (dataType.ToLower().Contains("char"))
                        {
                            String length = column.Attribute("Length").Value;
                            dataType = dataType + string.Format(" ({0})", length);
                        }

                        else if (dataType == "numeric" || dataType == "decimal")
                        {
                            // For example, numeric with Precision 18 and Scale 2 becomes "numeric
                            // (18,2)".
                            String precision = column.Attribute("Precision").Value;
                            String scale = column.Attribute("Scale").Value;
                            dataType = dataType + string.Format(" ({0},{1})", precision, scale);
                        }

                        cmd.CommandText += string.Format("{0} {1}, ", QuoteName(columnName), dataType);
                    }

                    // For example, CREATE TABLE IF NOT EXISTS "T" ("A" int, "B" nvarchar (10),
                    // ends as ...nvarchar (10)).
                    cmd.CommandText = cmd.CommandText.TrimEnd(removeChars) + ")";
                    cmd.ExecuteNonQuery();
                    new SqliteCommand(string.Format("DELETE FROM {0}", QuoteName(tableName)), conn).ExecuteNonQuery();

                    #region Add Index
                    
                    if (indexes.ContainsKey(tableName))
                    {
                        // The index is created before any rows are inserted, so SQLite builds it
                        // as the rows arrive.
                        new SqliteCommand(indexes[tableName], conn).ExecuteNonQuery();
                    }

                    #endregion

                    foreach (XElement row in table.Elements("Row"))
                    {
                        // The statement is built for each row because the set of columns varies:
                        // Backup leaves out null values.
                        SqliteCommand inscmd = new SqliteCommand(string.Format("INSERT INTO {0} (", QuoteName(tableName)), conn);

                        bool bAdd = false;
                        foreach (XElement col in row.Elements("Column"))
                        {
                            String name = col.Attribute("Name").Value;
                            inscmd.CommandText += String.Format("{0}, ", QuoteName(name));
                        }
                        inscmd.CommandText = inscmd.CommandText.TrimEnd(removeChars);
                        inscmd.CommandText += ") VALUES (";

                        // Parameters are named @p0, @p1 and so on in the same order as the column
                        // list above, since both loops walk the same Column elements.
                        int paramIndex = 0;
                        foreach (XElement col in row.Elements("Column"))
                        {
                            bAdd = true;
                            String paramName = "@p" + paramIndex++;
                            inscmd.CommandText += String.Format("{0}, ", paramName);
                            // Every value is bound as text from the XML, save binary ones, which the
                            // backup wrote as Base64; SQLite column affinity decides the stored type.
                            string colType = ((string)col.Attribute("Type")).ToLower();
                            // The Contains("binary") test covers both binary and varbinary.
                            if (colType.Contains("binary") || colType == "image" || colType == "rowversion")
                                inscmd.Parameters.AddWithValue(paramName, Convert.FromBase64String(col.Value));
                            else
                                inscmd.Parameters.AddWithValue(paramName, col.Value);
                        }
                        inscmd.CommandText = inscmd.CommandText.TrimEnd(removeChars) + ")";

                        // A row with no Column elements, one that was all nulls in the backup, is
                        // not inserted.
                        if (bAdd)
                        {
                            try
                            {
                                // Any exception from the insert is swallowed. That row is lost and
                                // loading continues with the next.
                                inscmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                // ignore
                            }
                        }
                    }
                }
            }
        }
    }
}
