// Stand-in, not the real thing: System.Data.SqlClient with SQL Server, which can't be had here. It
// runs SQL Server's SQL on SQLite through the shared core in SqliteProvider.cs.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using FsDatabase.ProviderStubs;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : SqliteStubConnection
    {
        public SqlConnection(string connectionString) : base(connectionString)
        {
            Inner.CreateFunction("len", (string text) => text?.TrimEnd(' ').Length);
            Inner.CreateFunction("charindex", (string find, string text) => text?.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1);
            Inner.CreateFunction("getdate", () => DateTime.Now);
        }

        /// <summary>As on SQL Server, Server and Data Source name the server and Initial Catalog the database.</summary>
        protected override string DatabaseKey => "Initial Catalog";
        protected override DbCommand CreateDbCommand() => new SqlCommand(null, this);
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new SqlTransaction(this, isolationLevel);

        /// <summary>sysobjects: tables (xtype 'U') and views ('V').</summary>
        protected override void OnOpen()
            => Execute("create temp view if not exists sysobjects as select name, rowid as id, case type when 'table' then 'U' else 'V' end as xtype "
                + "from main.sqlite_master where type in ('table', 'view') and name not like 'sqlite%'");

        /// <summary>A string literal, or a "+" outside literals with a literal on either side.</summary>
        private static readonly Regex JoinSql = new Regex(@"'(?:[^']|'')*'|(?<='\s*)\+|\+(?=\s*')");

        /// <summary>A "+" beside a string literal joins strings ("||"); object_id(name) looks the name up in sysobjects, without regard to case.</summary>
        internal override string Translate(string sql, SqliteCommand command)
            => AlterColumn(AlterColumnSql.Match(sql)) ?? OutsideLiterals(Top(JoinSql.Replace(sql, m => m.Value == "+" ? "||" : m.Value)), part =>
                Regex.Replace(part, @"\bobject_id\s*\(", "(select id from sysobjects where name collate nocase = ", Sql));
    }

    public sealed class SqlCommand : SqliteStubCommand
    {
        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText ?? "";
            Connection = connection;
        }
    }

    public sealed class SqlTransaction : SqliteStubTransaction
    {
        internal SqlTransaction(SqlConnection connection, IsolationLevel isolationLevel) : base(connection, isolationLevel) { }
    }

    public sealed class SqlDataAdapter : SqliteStubDataAdapter
    {
        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection) : base(selectCommandText, selectConnection) { }
    }

    public sealed class SqlCommandBuilder : SqliteStubCommandBuilder
    {
        public SqlCommandBuilder(SqlDataAdapter adapter) : base(adapter, "@") { }
    }
}
