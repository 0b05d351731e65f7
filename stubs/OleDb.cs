// Stand-in, not the real thing: System.Data.OleDb with the Jet/ACE engine of Access, which can't be
// had here. It runs Access's SQL on SQLite through the shared core in SqliteProvider.cs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using FsDatabase.ProviderStubs;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType { LongVarBinary = 205 }

    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public sealed class OleDbConnection : SqliteStubConnection
    {
        /// <summary>Jet's functions that SQLite knows under other names.</summary>
        private static readonly Dictionary<string, string> Functions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            { ["len"] = "length", ["mid"] = "substr", ["lcase"] = "lower", ["ucase"] = "upper" };

        public OleDbConnection(string connectionString) : base(connectionString) { }

        internal override bool Positional => true;
        protected override DbCommand CreateDbCommand() => new OleDbCommand { Connection = this };
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new OleDbTransaction(this, isolationLevel);

        /// <summary>
        /// Only a leading "select top N" and the four functions above are rewritten. Other Jet
        /// syntax, such as # date literals, reaches SQLite unchanged.
        /// </summary>
        internal override string Translate(string sql, SqliteCommand command)
            => AlterColumn(AlterColumnSql.Match(sql)) ?? OutsideLiterals(Top(sql), part =>
                Regex.Replace(part.Replace("&", "||"), @"\b\w+(?=\s*\()", m => Functions.TryGetValue(m.Value, out string name) ? name : m.Value));

        /// <summary>The tables (TABLE_TYPE "TABLE") and views ("VIEW"), of the type in restrictions[3] where one is given.</summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            // The schema argument is ignored, and only TABLE_NAME and TABLE_TYPE come back. The
            // real OleDbConnection picks the rowset by that Guid and returns further columns such
            // as TABLE_SCHEMA.
            var table = new DataTable();
            using SqliteCommand command = Command("select name as TABLE_NAME, upper(type) as TABLE_TYPE from sqlite_master "
                + "where type in ('table', 'view') and name not like 'sqlite%' and upper(type) = upper(coalesce(@p0, type))", restrictions[3]);
            using (SqliteDataReader reader = command.ExecuteReader())
                table.Load(reader);
            return table;
        }
    }

    public sealed class OleDbCommand : SqliteStubCommand { }

    public sealed class OleDbTransaction : SqliteStubTransaction
    {
        internal OleDbTransaction(OleDbConnection connection, IsolationLevel isolationLevel) : base(connection, isolationLevel) { }
    }

    public sealed class OleDbDataAdapter : SqliteStubDataAdapter
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection) : base(selectCommandText, selectConnection) { }
    }

    public sealed class OleDbCommandBuilder : SqliteStubCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter) : base(adapter, "?") { }
    }
}
