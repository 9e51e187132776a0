namespace System.Data.SqlServerCe
{
    /// <summary>
    /// How the command text is read, as SqlCeCommand.CommandType gives it.
    /// </summary>
    public enum CommandType
    {
        Text,
        StoredProcedure,
        TableDirect
    }
}
