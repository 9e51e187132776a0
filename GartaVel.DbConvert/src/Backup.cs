/*
 * Reads a SQL Server Compact database and writes its schema and data to one XML file: a Database
 * element holding one Table element per table, each with Column elements for the schema and Row
 * elements for the data. The whole document is built in memory and saved only at the end.
 * Restore.RestoreFromXml reads this layout back.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Xml.Linq;

namespace GartaVel.DbConvert
{
    static class Backup
    {
        public static void BackupToXml(string connectionString, string xmlFilePath)
        {
            // Connect
            using (SqlCeConnection conn = new SqlCeConnection(connectionString))
            {
                conn.Open();

                // Get table names
                List<string> tableNames = new List<string>();
                // The table names are collected into a list first, so this reader is closed before
                // the per-table queries run on the same connection.
                using (SqlCeCommand cmd = new SqlCeCommand("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES", conn))
                using (SqlCeDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        tableNames.Add(reader[0].ToString());
                }

                // Create XDocument
                XDocument xDoc = new XDocument();
                // The Name attribute comes from conn.Database; Restore only walks the Table
                // elements and does not read it.
                XElement db = new XElement("Database", new XAttribute("Name", conn.Database));
                xDoc.Add(db);

                foreach (string tableName in tableNames)
                {
                    XElement table = new XElement("Table", new XAttribute("Name", tableName));
                    db.Add(table);

                    // Get column info
                    using (SqlCeCommand cmd = new SqlCeCommand(
                        "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @tableName", conn))
                    {
                        // The table name is bound as a parameter here, so this metadata query
                        // needs no quoting, unlike the data query below.
                        cmd.Parameters.AddWithValue("@tableName", tableName);
                        using (SqlCeDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                XElement column = new XElement("Column", new XAttribute("Name", reader["COLUMN_NAME"]), new XAttribute("Type", reader["DATA_TYPE"]));
                                // Precision, Scale and Length are written only when the schema
                                // value is non-null. Restore needs Length for types containing
                                // "char" and needs Precision and Scale for numeric and decimal.
                                if (!reader.IsDBNull(reader.GetOrdinal("NUMERIC_PRECISION"))) column.Add(new XAttribute("Precision", reader["NUMERIC_PRECISION"]));
                                if (!reader.IsDBNull(reader.GetOrdinal("NUMERIC_SCALE"))) column.Add(new XAttribute("Scale", reader["NUMERIC_SCALE"]));
                                if (!reader.IsDBNull(reader.GetOrdinal("CHARACTER_MAXIMUM_LENGTH"))) column.Add(new XAttribute("Length", reader["CHARACTER_MAXIMUM_LENGTH"]));
                                table.Add(column);
                            }
                        }
                    }

                    // Get data
                    using (SqlCeCommand cmd = new SqlCeCommand(string.Format("SELECT * FROM [{0}]", tableName.Replace("]", "]]")), conn))
                    using (SqlCeDataReader reader = cmd.ExecuteReader())
                    {
                        // The data query brackets the table name and doubles any ']' in it, so a
                        // table named a]b is queried as [a]]b]. Each row read becomes one Row
                        // element.
                        while (reader.Read())
                        {
                            // Create a row
                            XElement row = new XElement("Row");
                            // The Row is added before its values, so a row whose values are all
                            // null still appears as an empty Row element, which Restore skips.
                            table.Add(row);

                            // Add data
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                object val = reader[i];
                                // Booleans are stored as Int16, so true is written as "1" and
                                // false as "0".
                                if (val is bool) val = Convert.ToInt16(val);
                                // Binary values become Base64 text; Restore decodes them again for
                                // types containing "binary", "image" or "rowversion".
                                if (val is byte[]) val = Convert.ToBase64String((byte[])val);
                                // The Type attribute is taken per value from the reader's data
                                // type name, and Restore uses it to decide on Base64 decoding.
                                XElement data = new XElement("Column", new XAttribute("Name", reader.GetName(i)), new XAttribute("Type", reader.GetDataTypeName(i)), val);
                                // Null values are left out entirely. Restore then omits those
                                // columns from its INSERT, and they get NULL because the tables it
                                // creates declare no defaults.
                                if (!reader.IsDBNull(i)) row.Add(data);
                            }
                        }
                    }                    
                }

                // Write to file
                xDoc.Save(xmlFilePath);
            }
        }
    }
}
