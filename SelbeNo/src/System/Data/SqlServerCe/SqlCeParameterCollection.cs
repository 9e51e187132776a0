using System;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// The parameters of one command. They are kept in the command's own SqliteCommand, so the
    /// insert fix-up in SqlCeCommand.ExecuteNonQuery sees them.
    /// </summary>
    public class SqlCeParameterCollection
    {
        private SqlCeCommand command;

        public SqlCeParameter this[string parameterName]
        {
            get { return new SqlCeParameter(command.ACommand.Parameters[parameterName]); }
        }

        public SqlCeParameter Add(SqlCeParameter value)
        {
            command.ACommand.Parameters.Add(value.AParameter);
            return value;
        }

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            return new SqlCeParameter(command.ACommand.Parameters.AddWithValue(parameterName, value));
        }

        public SqlCeParameterCollection(SqlCeCommand command)
        {
            this.command = command;
        }
    }
}
