using System;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Turns the SQL Server Compact forms that the program's SQL uses into SQLite's.
    /// </summary>
    public static class SqlCommonFunctions
    {
        /// <summary>
        /// INFORMATION_SCHEMA.TABLES answered from SQLite's catalogue.
        /// </summary>
        private const string InformationSchemaTables =
            "(SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%')";

        /// <summary>
        /// INFORMATION_SCHEMA.COLUMNS answered from SQLite's catalogue: the declared type "nvarchar
        /// (20)" gives DATA_TYPE nvarchar with CHARACTER_MAXIMUM_LENGTH 20, and "numeric(18,6)"
        /// gives numeric with NUMERIC_PRECISION 18 and NUMERIC_SCALE 6.
        /// </summary>
        private const string InformationSchemaColumns =
            "(SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE, " +
            "CASE WHEN DATA_TYPE LIKE '%char%' THEN CAST(SIZE AS INTEGER) END AS CHARACTER_MAXIMUM_LENGTH, " +
            "CASE WHEN DATA_TYPE IN ('numeric', 'decimal') THEN CAST(SIZE AS INTEGER) END AS NUMERIC_PRECISION, " +
            "CASE WHEN DATA_TYPE IN ('numeric', 'decimal') THEN CASE WHEN instr(SIZE, ',') > 0 THEN CAST(substr(SIZE, instr(SIZE, ',') + 1) AS INTEGER) ELSE 0 END END AS NUMERIC_SCALE " +
            "FROM (SELECT m.name AS TABLE_NAME, p.name AS COLUMN_NAME, " +
            "lower(trim(substr(p.type, 1, instr(p.type || '(', '(') - 1))) AS DATA_TYPE, " +
            "CASE WHEN instr(p.type, '(') > 0 THEN trim(substr(p.type, instr(p.type, '(') + 1)) END AS SIZE " +
            "FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite_%'))";

        /// <summary>
        /// Every command text passes through here. "SELECT Top(1) X ..." becomes "SELECT X ...
        /// LIMIT 1", getdate() the local time, "int identity" an autoincrementing key, text columns
        /// compare without trailing spaces, and the INFORMATION_SCHEMA views are read from the
        /// catalogue. Null or empty text comes back as
        /// it is.
        /// </summary>
        public static string FixCommand(string commandText)
        {
            if (string.IsNullOrEmpty(commandText)) return commandText;

            string sql = commandText;
            Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s+", RegexOptions.IgnoreCase);
            if (top.Success) sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;

            sql = Regex.Replace(sql, @"\bgetdate\s*\(\s*\)", "datetime('now', 'localtime')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bint\s+identity\b(\s*\(\s*\d+\s*,\s*\d+\s*\))?", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            // SQL Server Compact ignores trailing spaces when it compares text; text columns are
            // declared with SQLite's RTRIM collation so that comparisons do the same.
            if (Regex.IsMatch(sql, @"^\s*(CREATE|ALTER)\s+TABLE\b", RegexOptions.IgnoreCase))
                sql = Regex.Replace(sql, @"\bn?(var)?char\s*\(\s*\d+\s*\)", "$0 COLLATE RTRIM", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.TABLES\b", InformationSchemaTables, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.COLUMNS\b", InformationSchemaColumns, RegexOptions.IgnoreCase);
            return sql;
        }
    }
}
