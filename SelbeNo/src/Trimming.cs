namespace SelbeNo
{
    /// <summary>
    /// String helpers for scanned and typed values, called as Trimming.TrimX(s) or s.TrimX().
    /// </summary>
    public static class Trimming
    {
        /// <summary>
        /// Trims white space and the control characters a scanner may add at either end; null
        /// gives an empty string.
        /// </summary>
        public static string TrimX(this string Value)
        {
            if (Value == null)
                return string.Empty;
            int iStart = 0;
            int iEnd = Value.Length - 1;
            while (iStart <= iEnd && (char.IsWhiteSpace(Value[iStart]) || char.IsControl(Value[iStart])))
                iStart++;
            while (iEnd >= iStart && (char.IsWhiteSpace(Value[iEnd]) || char.IsControl(Value[iEnd])))
                iEnd--;
            return Value.Substring(iStart, iEnd - iStart + 1);
        }

        /// <summary>
        /// The value for a quoted SQL string literal: single quotes doubled, null empty.
        /// </summary>
        public static string ToSqlString(this string Value)
        {
            if (Value == null)
                return string.Empty;
            return Value.Replace("'", "''");
        }
    }
}
