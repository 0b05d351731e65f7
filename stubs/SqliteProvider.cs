// Stand-in, not the real thing: the shared core of the stand-ins for the ADO.NET providers
// System.Data.OleDb, System.Data.SqlClient and System.Data.OracleClient and for their engines
// (Access, SQL Server, Oracle), none of which can be had here. It runs the SQL on SQLite through
// Microsoft.Data.Sqlite; OleDb.cs, SqlClient.cs and OracleClient.cs add each engine's dialect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace FsDatabase.ProviderStubs
{
    /// <summary>A connection to the SQLite file named by the connection string's Data Source, or the key that DatabaseKey gives.</summary>
    public abstract class SqliteStubConnection : DbConnection
    {
        internal const RegexOptions Sql = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        /// <summary>"alter table T alter column C definition", as Jet and SQL Server write it.</summary>
        internal static readonly Regex AlterColumnSql = new Regex(@"^\s*alter\s+table\s+(\S+)\s+alter\s+column\s+(\S+)\s+(.*)$", Sql);
        internal readonly SqliteConnection Inner = new SqliteConnection();
        internal SqliteStubTransaction Pending;
        /// <summary>The connection string's User ID; sign-in itself is not rebuilt.</summary>
        protected string UserId;
        private string connectionString;

        protected SqliteStubConnection(string connectionString) => ConnectionString = connectionString;

        /// <summary>The connection string's key that names the database, here its SQLite file.</summary>
        protected virtual string DatabaseKey => "Data Source";

        public override string ConnectionString
        {
            get => connectionString;
            set
            {
                connectionString = value;
                var keys = new DbConnectionStringBuilder { ConnectionString = value };
                UserId = keys.TryGetValue("User ID", out object user) ? (string)user : "";
                // The SQLite file comes from Data Source, or from Initial Catalog for SqlClient.
                // Setting the string throws when that key is absent, whereas a real SqlConnection
                // without Initial Catalog opens the login's default database.
                Inner.ConnectionString = new SqliteConnectionStringBuilder { DataSource = (string)keys[DatabaseKey], Pooling = false }.ToString();
            }
        }

        /// <summary>
        /// Always empty here, whereas the real SqlConnection reports the name of the current
        /// database.
        /// </summary>
        public override string Database => "";
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        /// <summary>
        /// Always throws here, whereas the real SqlConnection switches to the named database.
        /// </summary>
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();
        public override void Open() { Inner.Open(); OnOpen(); }
        public override void Close() { Pending = null; Inner.Close(); }

        /// <summary>Sets up the engine's catalog on a newly opened connection.</summary>
        protected virtual void OnOpen() { }
        /// <summary>OleDb binds "?" by position.</summary>
        internal virtual bool Positional => false;
        /// <summary>The .NET type of columns declared INT...</summary>
        internal virtual Type IntegerType => typeof(int);
        /// <summary>Turns the engine's SQL into SQLite's; a statement it runs itself becomes ";".</summary>
        internal abstract string Translate(string sql, SqliteCommand command);

        /// <summary>A SQLite command in the pending transaction, with its values bound to @p0, @p1...</summary>
        internal SqliteCommand Command(string sql, params object[] values)
        {
            SqliteCommand command = Inner.CreateCommand();
            command.Transaction = Pending?.Inner;
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return command;
        }

        internal object Execute(string sql, params object[] values)
        {
            using SqliteCommand command = Command(sql, values);
            return command.ExecuteScalar();
        }

        /// <summary>Applies a change to the parts of the SQL outside its string literals.</summary>
        internal static string OutsideLiterals(string sql, Func<string, string> change)
            => Regex.Replace(sql, "'(?:[^']|'')*'|[^']+", m => m.Value[0] == '\'' ? m.Value : change(m.Value));

        /// <summary>"select top N ..." becomes "select ... limit N".</summary>
        internal static string Top(string sql)
        {
            Match top = Regex.Match(sql, @"^\s*select\s+top\s+(\d+)\s+(.*)$", Sql);
            return top.Success ? "select " + top.Groups[2].Value + " limit " + top.Groups[1].Value : sql;
        }

        /// <summary>
        /// Gives column C of table T a new definition, which SQLite can't do in place: the table is
        /// built again with it and the rows copied, all or nothing. A match of (T, C, definition)
        /// is run and gives ";"; no match gives null.
        /// </summary>
        internal string AlterColumn(Match alter)
        {
            if (!alter.Success)
                return null;
            string table = alter.Groups[1].Value, column = alter.Groups[2].Value;
            string create = Execute("select sql from sqlite_master where type = 'table' and name = @p0 collate nocase", table) as string
                ?? throw new SqliteException("no such table: " + table, 1);
            int open = create.IndexOf('(');
            var columns = new List<string>(Regex.Split(create.Substring(open + 1, create.LastIndexOf(')') - open - 1), @",(?![^(]*\))"));
            int index = columns.FindIndex(c => string.Equals(Regex.Match(c, @"\S+").Value.Trim('"', '[', ']', '`'), column, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new SqliteException("no such column: " + column, 1);
            columns[index] = column + " " + alter.Groups[3].Value;
            Execute("pragma legacy_alter_table = on; savepoint fs_alter");
            try
            {
                Execute("alter table " + table + " rename to fs_alter_old; create table " + table + "(" + string.Join(",", columns)
                    + "); insert into " + table + " select * from fs_alter_old; drop table fs_alter_old; release fs_alter");
            }
            catch
            {
                Execute("rollback to fs_alter; release fs_alter");
                throw;
            }
            finally
            {
                Execute("pragma legacy_alter_table = off");
            }
            return ";";
        }
    }

    public abstract class SqliteStubTransaction : DbTransaction
    {
        private readonly SqliteStubConnection connection;
        internal readonly SqliteTransaction Inner;

        protected SqliteStubTransaction(SqliteStubConnection connection, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            Inner = connection.Inner.BeginTransaction(isolationLevel);
            connection.Pending = this;
        }

        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() { Inner.Commit(); connection.Pending = null; }
        public override void Rollback() { Inner.Rollback(); connection.Pending = null; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && connection.Pending == this)
                Rollback();
            base.Dispose(disposing);
        }
    }

    public abstract class SqliteStubCommand : DbCommand
    {
        private readonly SqliteStubParameterCollection parameters = new SqliteStubParameterCollection();

        public override string CommandText { get; set; } = "";
        /// <summary>
        /// The value is kept but never applied to the SQLite command. The real providers stop a
        /// command that runs longer than this many seconds.
        /// </summary>
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection => parameters;
        public new SqliteStubParameterCollection Parameters => parameters;
        /// <summary>
        /// Cancel and Prepare do nothing here. The real SqlCommand asks the server to stop a
        /// running command or to prepare the statement.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new SqliteStubParameter();

        public override int ExecuteNonQuery()
        {
            using SqliteCommand command = Translate();
            return command.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using DbDataReader reader = ExecuteReader();
            return reader.Read() ? reader.GetValue(0) : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            SqliteCommand command = Translate();
            return new SqliteStubDataReader(command.ExecuteReader(behavior), command, ((SqliteStubConnection)Connection).IntegerType);
        }

        /// <summary>The SQLite command that runs this one, as its engine would.</summary>
        private SqliteCommand Translate()
        {
            var connection = (SqliteStubConnection)Connection;
            if (connection == null || connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command needs an open connection.");
            // As the real providers, a command must run in the connection's pending transaction.
            if (Transaction != connection.Pending)
                throw new InvalidOperationException("The command's transaction is not the connection's pending transaction.");
            SqliteCommand command = connection.Command("");
            string sql = connection.Translate(CommandText, command);
            int position = 0;
            if (connection.Positional)
                sql = SqliteStubConnection.OutsideLiterals(sql, part => Regex.Replace(part, @"\?", m => "@p" + position++));
            for (int i = 0; i < parameters.Count; i++)
                command.Parameters.AddWithValue(connection.Positional ? "@p" + i : parameters[i].ParameterName, parameters[i].Value ?? DBNull.Value);
            command.CommandText = sql;
            return command;
        }
    }

    /// <summary>A parameter that keeps what the command builder sets, SourceVersion among it.</summary>
    public sealed class SqliteStubParameter : DbParameter
    {
        public override DbType DbType { get; set; } = DbType.Object;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; } = "";
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }
        public override void ResetDbType() => DbType = DbType.Object;
    }

    public sealed class SqliteStubParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> items = new List<DbParameter>();

        /// <summary>Adds a parameter of the provider's own type (OleDbType, SqlDbType, OracleType); SQLite binds it by its value.</summary>
        public DbParameter Add(string parameterName, Enum providerType)
        {
            // The provider type is not stored, so DbType stays Object. The real collections set
            // OleDbType, SqlDbType or OracleType from it.
            var parameter = new SqliteStubParameter { ParameterName = parameterName };
            items.Add(parameter);
            return parameter;
        }

        public override int Count => items.Count;
        public override object SyncRoot => items;
        public override int Add(object value) { items.Add((DbParameter)value); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (object value in values) Add(value); }
        public override void Clear() => items.Clear();
        public override bool Contains(object value) => items.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => items.GetEnumerator();
        protected override DbParameter GetParameter(int index) => items[index];
        /// <summary>
        /// A name that is not in the list gives index -1 and so an ArgumentOutOfRangeException from
        /// List, whereas the real SqlParameterCollection throws IndexOutOfRangeException.
        /// </summary>
        protected override DbParameter GetParameter(string parameterName) => items[IndexOf(parameterName)];
        public override int IndexOf(object value) => items.IndexOf((DbParameter)value);
        public override int IndexOf(string parameterName) => items.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => items.Insert(index, (DbParameter)value);
        public override void Remove(object value) => items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => RemoveAt(IndexOf(parameterName));
        protected override void SetParameter(int index, DbParameter value) => items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = value;
    }

    /// <summary>Reads SQLite's rows with the .NET types that the engine gives the columns' declared types.</summary>
    internal sealed class SqliteStubDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;
        private readonly SqliteCommand command;
        private readonly Type integerType;

        internal SqliteStubDataReader(SqliteDataReader inner, SqliteCommand command, Type integerType)
        {
            this.inner = inner;
            this.command = command;
            this.integerType = integerType;
        }

        public override Type GetFieldType(int ordinal)
        {
            string declared = inner.GetDataTypeName(ordinal).ToUpperInvariant();
            if (declared.Contains("INT")) return integerType;
            if (declared.Contains("CHAR") || declared.Contains("TEXT") || declared.Contains("CLOB")) return typeof(string);
            if (declared.Contains("BLOB") || declared.Contains("BINARY")) return typeof(byte[]);
            if (declared.Contains("DEC") || declared.Contains("NUM")) return typeof(decimal);
            if (declared.Contains("DOUBLE") || declared.Contains("FLOAT") || declared.Contains("REAL")) return typeof(double);
            if (declared.Contains("DATE") || declared.Contains("TIME")) return typeof(DateTime);
            return inner.GetFieldType(ordinal);
        }

        public override object GetValue(int ordinal)
        {
            if (inner.IsDBNull(ordinal)) return DBNull.Value;
            Type type = GetFieldType(ordinal);
            if (type == typeof(int)) return inner.GetInt32(ordinal);
            if (type == typeof(decimal)) return inner.GetDecimal(ordinal);
            if (type == typeof(double)) return inner.GetDouble(ordinal);
            if (type == typeof(string)) return inner.GetString(ordinal);
            if (type == typeof(DateTime)) return inner.GetDateTime(ordinal);
            if (type == typeof(byte[])) return inner.GetFieldValue<byte[]>(ordinal);
            return inner.GetValue(ordinal);
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }

        public override void Close() { inner.Close(); command.Dispose(); }
        public override int Depth => 0;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;
        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override bool Read() => inner.Read();
        public override bool NextResult() => inner.NextResult();
        public override DataTable GetSchemaTable() => inner.GetSchemaTable();
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal));
        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));
        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal));
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal));
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal));
        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));
        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));
        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));
        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));
        public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal));
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    public abstract class SqliteStubDataAdapter : DbDataAdapter
    {
        protected SqliteStubDataAdapter(string selectCommandText, DbConnection connection)
        {
            SelectCommand = connection.CreateCommand();
            SelectCommand.CommandText = selectCommandText;
        }

        internal event Action<RowUpdatingEventArgs> RowUpdating;
        protected override void OnRowUpdating(RowUpdatingEventArgs value) => RowUpdating?.Invoke(value);
    }

    /// <summary>
    /// Builds the insert, update and delete commands for an adapter's Update, comparing only the key
    /// (dates that SQLite keeps as text would otherwise read as concurrency conflicts).
    /// </summary>
    public abstract class SqliteStubCommandBuilder : DbCommandBuilder
    {
        private readonly string marker;

        /// <param name="marker">"?" for OleDb's positional parameters, else the prefix of named ones</param>
        protected SqliteStubCommandBuilder(SqliteStubDataAdapter adapter, string marker)
        {
            this.marker = marker;
            ConflictOption = ConflictOption.OverwriteChanges;
            DataAdapter = adapter;
        }

        /// <summary>
        /// Leaves each parameter's type unset, whereas the real SqlCommandBuilder sets SqlDbType
        /// from the column's schema row.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { }
        protected override string GetParameterName(int parameterOrdinal) => "p" + parameterOrdinal;
        protected override string GetParameterName(string parameterName) => parameterName;
        protected override string GetParameterPlaceholder(int parameterOrdinal) => marker == "?" ? marker : marker + GetParameterName(parameterOrdinal);

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            var stub = (SqliteStubDataAdapter)adapter;
            if (adapter == DataAdapter)
                stub.RowUpdating -= RowUpdatingHandler;
            else
                stub.RowUpdating += RowUpdatingHandler;
        }
    }
}
