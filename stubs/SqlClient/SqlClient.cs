// Stand-in for System.Data.SqlClient: no SQL Server runs here, so these classes hold only the
// members that the library calls and hand each call on to MariaDB through MySqlConnector,
// which does the real work.
using System.Collections.Generic;
using MySqlConnector;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        internal readonly MySqlConnection Inner;

        public SqlConnection(string connectionString) => Inner = new MySqlConnection(connectionString);

        public ConnectionState State => Inner.State;

        public void Open() => Inner.Open();

        public void Close() => Inner.Close();

        public void Dispose() => Inner.Dispose();
    }

    public sealed class SqlParameter
    {
        internal readonly MySqlParameter Inner;

        /// <summary>
        /// The dbType argument is dropped, so MySqlConnector infers the type from the value, while
        /// the real SqlParameter records it in SqlDbType.
        /// </summary>
        public SqlParameter(string parameterName, SqlDbType dbType) => Inner = new MySqlParameter { ParameterName = parameterName };

        public ParameterDirection Direction { get => Inner.Direction; set => Inner.Direction = value; }

        public object Value { get => Inner.Value; set => Inner.Value = value; }
    }

    public sealed class SqlParameterCollection
    {
        private readonly MySqlParameterCollection inner;
        private readonly List<SqlParameter> items = new List<SqlParameter>();

        internal SqlParameterCollection(MySqlParameterCollection inner) => this.inner = inner;

        public SqlParameter this[string parameterName] =>
            items.Find(p => Named(p, parameterName)) ?? throw new IndexOutOfRangeException(parameterName);

        internal bool Contains(string parameterName) => items.Exists(p => Named(p, parameterName));

        public SqlParameter Add(SqlParameter parameter)
        {
            inner.Add(parameter.Inner);
            items.Add(parameter);
            return parameter;
        }

        public SqlParameter Add(string parameterName, SqlDbType sqlDbType) => Add(new SqlParameter(parameterName, sqlDbType));

        /// <summary>
        /// Size is ignored here, while the real overload sets the parameter's Size.
        /// </summary>
        public SqlParameter Add(string parameterName, SqlDbType sqlDbType, int size) => Add(parameterName, sqlDbType);

        public SqlParameter AddWithValue(string parameterName, object value) =>
            Add(new SqlParameter(parameterName, SqlDbType.Variant) { Value = value });

        private static bool Named(SqlParameter parameter, string name) =>
            string.Equals(parameter.Inner.ParameterName.TrimStart('@'), name.TrimStart('@'), StringComparison.OrdinalIgnoreCase);
    }

    public sealed class SqlCommand : IDisposable
    {
        private readonly MySqlCommand inner = new MySqlCommand();

        public SqlCommand() => Parameters = new SqlParameterCollection(inner.Parameters);

        public SqlCommand(string commandText, SqlConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get => inner.CommandText; set => inner.CommandText = value; }

        public int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }

        public CommandType CommandType { get => inner.CommandType; set => inner.CommandType = value; }

        public SqlConnection Connection { get; set; }

        public SqlParameterCollection Parameters { get; }

        public int ExecuteNonQuery()
        {
            Prepare();
            return inner.ExecuteNonQuery();
        }

        public SqlDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        public SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            Prepare();
            return new SqlDataReader(inner.ExecuteReader(behavior));
        }

        public void Dispose() => inner.Dispose();

        // SQL Server lets a procedure's parameter default to NULL and MariaDB has no defaults, so
        // each IN parameter that the procedure declares and the call left unset is given NULL.
        private void Prepare()
        {
            // With no Connection set this throws NullReferenceException, where the real SqlCommand
            // throws InvalidOperationException. Each stored-procedure call also runs an extra
            // schema query first, which the real class does not.
            inner.Connection = Connection.Inner;
            if (CommandType != CommandType.StoredProcedure)
                return;
            var unset = new List<string>();
            using (var query = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS " +
                "WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND PARAMETER_MODE = 'IN'", Connection.Inner))
            {
                query.Parameters.AddWithValue("@name", CommandText);
                using (var reader = query.ExecuteReader())
                    while (reader.Read())
                        if (!Parameters.Contains(reader.GetString(0)))
                            unset.Add(reader.GetString(0));
            }
            foreach (var name in unset)
                Parameters.AddWithValue("@" + name, DBNull.Value);
        }
    }
}
