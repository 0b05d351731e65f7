// Stand-in, not the real thing: System.Data.OracleClient with Oracle, which can't be had here. It
// runs Oracle's SQL on SQLite through the shared core in SqliteProvider.cs; sequences are kept in
// the table FS_SEQUENCES of the database file, which the catalog views leave out.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using FsDatabase.ProviderStubs;
using Microsoft.Data.Sqlite;

namespace System.Data.OracleClient
{
    public enum OracleType { Blob = 2 }

    public sealed class OracleConnection : SqliteStubConnection
    {
        private static readonly Regex ModifySql = new Regex(@"^\s*alter\s+table\s+(\S+)\s+modify\s*\(\s*(\S+)\s+(.*)\)\s*$", Sql);
        private static readonly Regex CreateSequenceSql = new Regex(@"^\s*create\s+sequence\s+(\w+)(.*)$", Sql);
        private static readonly Regex DropSequenceSql = new Regex(@"^\s*drop\s+sequence\s+(\w+)\s*$", Sql);

        /// <summary>Oracle's catalog, with names in upper case as Oracle keeps unquoted names.</summary>
        private const string Catalog = @"
create table if not exists FS_SEQUENCES(NAME text primary key, NEXT_VALUE integer, INCREMENT integer);
create temp view if not exists FS_OBJECTS as select upper(name) as NAME, upper(type) as TYPE, name as REAL_NAME from main.sqlite_master
    where type in ('table', 'view') and name not like 'sqlite%' and name <> 'FS_SEQUENCES';
create temp view if not exists USER_TABLES as select NAME as TABLE_NAME from FS_OBJECTS where TYPE = 'TABLE';
create temp view if not exists USER_VIEWS as select NAME as VIEW_NAME from FS_OBJECTS where TYPE = 'VIEW';
create temp view if not exists DBA_OBJECTS as select upper(fs_user()) as OWNER, TYPE as OBJECT_TYPE, NAME as OBJECT_NAME from FS_OBJECTS;
create temp view if not exists ALL_TAB_COLS as select o.NAME as TABLE_NAME, upper(c.name) as COLUMN_NAME from FS_OBJECTS o join pragma_table_info(o.REAL_NAME) c;
create temp view if not exists USER_TAB_COLUMNS as select * from ALL_TAB_COLS;
create temp view if not exists USER_SEQUENCES as select NAME as SEQUENCE_NAME from main.FS_SEQUENCES;
create temp view if not exists DUAL as select 'X' as DUMMY;";

        public OracleConnection(string connectionString) : base(connectionString)
        {
            Inner.CreateFunction("fs_user", () => UserId);
        }

        internal override Type IntegerType => typeof(decimal);
        protected override DbCommand CreateDbCommand() => new OracleCommand { Connection = this };
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new OracleTransaction(this, isolationLevel);
        protected override void OnOpen() => Execute(Catalog);

        /// <summary>A name qualified with the connection's own user names that user's object, as in Oracle.</summary>
        internal override string Translate(string sql, SqliteCommand command)
        {
            sql = OutsideLiterals(sql, part => Regex.Replace(part, @"\b(\w+)\.(?=\w)",
                m => string.Equals(m.Groups[1].Value, UserId, StringComparison.OrdinalIgnoreCase) ? "" : m.Value));
            Match sequence = CreateSequenceSql.Match(sql);
            if (sequence.Success)
            {
                Match start = Regex.Match(sequence.Groups[2].Value, @"start\s+with\s+(\d+)", Sql), increment = Regex.Match(sequence.Groups[2].Value, @"increment\s+by\s+(-?\d+)", Sql);
                // Only START WITH and INCREMENT BY are read; options such as MAXVALUE, CYCLE or
                // CACHE are dropped. The row is written in the pending transaction, whereas
                // Oracle's CREATE SEQUENCE commits.
                Execute("insert into FS_SEQUENCES(NAME, NEXT_VALUE, INCREMENT) values (upper(@p0), @p1, @p2)", sequence.Groups[1].Value,
                    start.Success ? long.Parse(start.Groups[1].Value) : 1, increment.Success ? long.Parse(increment.Groups[1].Value) : 1);
                return ";";
            }
            sequence = DropSequenceSql.Match(sql);
            if (sequence.Success)
                return Execute("delete from FS_SEQUENCES where NAME = upper(@p0) returning NAME", sequence.Groups[1].Value) != null ? ";"
                    : throw new SqliteException("ORA-02289: sequence does not exist", 1);
            int next = 0;
            // Only a statement ending in "where rownum = 1" is rewritten; rownum in any other form
            // reaches SQLite unchanged.
            return AlterColumn(ModifySql.Match(sql)) ?? OutsideLiterals(Regex.Replace(sql, @"\s+where\s+rownum\s*=\s*1\s*$", " limit 1", Sql), part =>
                Regex.Replace(Regex.Replace(part, @"\bsysdate\b", "datetime('now', 'localtime')", Sql), @"\b(\w+)\.nextval\b", m =>
                {
                    // Each occurrence of nextval takes its own value, and a rollback of the
                    // pending transaction undoes the increment. Oracle gives all references in a
                    // row one value and never rolls a sequence back.
                    object value = Execute("update FS_SEQUENCES set NEXT_VALUE = NEXT_VALUE + INCREMENT where NAME = upper(@p0) returning NEXT_VALUE - INCREMENT", m.Groups[1].Value)
                        ?? throw new SqliteException("ORA-02289: sequence does not exist", 1);
                    command.Parameters.AddWithValue("@fs_nextval" + next, value);
                    return "@fs_nextval" + next++;
                }, Sql));
        }
    }

    public sealed class OracleCommand : SqliteStubCommand { }

    public sealed class OracleTransaction : SqliteStubTransaction
    {
        internal OracleTransaction(OracleConnection connection, IsolationLevel isolationLevel) : base(connection, isolationLevel) { }
    }

    public sealed class OracleDataAdapter : SqliteStubDataAdapter
    {
        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection) : base(selectCommandText, selectConnection) { }
    }

    public sealed class OracleCommandBuilder : SqliteStubCommandBuilder
    {
        public OracleCommandBuilder(OracleDataAdapter adapter) : base(adapter, ":") { }
    }
}
