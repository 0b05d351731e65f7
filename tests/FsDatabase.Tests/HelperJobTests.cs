/*
 * Tests run each job of an IFsDBHelper made by FsDBHelperFactory against the Access, SQL Server
 * and Oracle back ends. Each test opens a TestDatabase in a using declaration, which sends
 * standard error into its Errors buffer and deletes its temp folder at the end. Helpers come from
 * Create, or from WithTable, which also makes FS_ITEMS(ID, NAME) and numbers the given names from
 * 1. Assertions check returned values, connection state and the error text written along the way.
 * BackEnds and BlobParameters feed the MemberData theories.
 */
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using RENVILIX.FsDatabase.Core;
using Xunit;
using static FsDatabase.Tests.TestDatabase;

namespace FsDatabase.Tests
{
    /// <summary>Each job of IFsDBHelper, on each back end.</summary>
    public class HelperJobTests
    {
        /// <summary>
        /// Each theory fed by this property runs once per entry, so three times, once per back end.
        /// </summary>
        public static TheoryData<enumDbConnType> BackEnds => new TheoryData<enumDbConnType>
        {
            enumDbConnType.enumDbConnAccess, enumDbConnType.enumDbConnSqlServer, enumDbConnType.enumDbConnOracle,
        };

        /// <summary>Each back end's placeholder for a BLOB parameter, and the parameter's name.</summary>
        public static TheoryData<enumDbConnType, string, string> BlobParameters => new TheoryData<enumDbConnType, string, string>
        {
            { enumDbConnType.enumDbConnAccess, "?", "DATA" },
            { enumDbConnType.enumDbConnSqlServer, "@DATA", "@DATA" },
            { enumDbConnType.enumDbConnOracle, ":DATA", "DATA" },
        };

        /// <summary>
        /// Each row pairs a parameter list the factory rejects with the exact message it must write
        /// to standard error.
        /// </summary>
        [Theory]
        [InlineData(enumDbConnType.enumDbConnAccess, new[] { "a.mdb", "user", "password", "more" }, "Access数据库连接参数错误！")]
        [InlineData(enumDbConnType.enumDbConnAccess, new[] { "a.xls" }, "本系统不支持该Access版本")]
        [InlineData(enumDbConnType.enumDbConnSqlServer, new[] { "server", "a.db", "user" }, "SQL Server数据库连接参数错误！")]
        [InlineData(enumDbConnType.enumDbConnOracle, new[] { "a.db" }, "Oracle数据库连接参数错误！")]
        public void CreateDBHelper_ReportsWrongParameters(enumDbConnType type, string[] parameters, string message)
        {
            // The TestDatabase must exist before the factory call, because its constructor is what
            // redirects Console.Error into db.Errors.
            using var db = new TestDatabase();
            // The factory still returns a helper for rejected parameters, and it reports the
            // requested back end.
            IFsDBHelper helper = FsDBHelperFactory.CreateDBHelper(type, parameters);
            Assert.Equal(type, helper.DbConnType);
            // Trim drops surrounding whitespace such as a trailing line break, so only the message
            // text is compared.
            Assert.Equal(message, db.Errors.Trim());
        }

        [Theory]
        [MemberData(nameof(BackEnds))]
        public void Connection_OpensTestsAndCloses(enumDbConnType type)
        {
            using var db = new TestDatabase();
            IFsDBHelper helper = db.Create(type);
            Assert.Equal(type, helper.DbConnType);
            // An empty string from OpenConnection means the connection opened without error.
            Assert.Equal("", helper.OpenConnection());
            Assert.Equal(ConnectionState.Open, helper.GetDbConnection().State);
            helper.CloseConnection();
            Assert.Equal(ConnectionState.Closed, helper.GetDbConnection().State);
            // TestConnection is asserted to succeed even after the connection was closed by hand.
            Assert.True(helper.TestConnection());
            Assert.Equal("", db.Errors);
        }

        [Theory]
        [MemberData(nameof(BackEnds))]
        public void ExecuteSql_RunsStatementsAndReportsErrors(enumDbConnType type)
        {
            using var db = new TestDatabase();
            IFsDBHelper helper = db.WithTable(type, "alpha");
            // Row ID 1 holds "alpha", because WithTable numbers names from 1.
            Assert.True(helper.ExecuteNonQuery("update FS_ITEMS set NAME = 'beta' where ID = 1"));
            Assert.Equal("beta", helper.ExecuteScalar("select NAME from FS_ITEMS where ID = 1"));
            Assert.Equal("", db.Errors);

            // The error string must be assigned before it can be passed by ref.
            string error = "";
            // A failed statement returns false and fills error with text that names the missing
            // table; the same text also reaches standard error.
            Assert.False(helper.ExecuteNonQuery("update NO_TABLE set NAME = 'x'", ref error));
            Assert.Contains("NO_TABLE", error);
            Assert.Contains("NO_TABLE", db.Errors);
            // The connection is expected to be closed again after a failed statement.
            Assert.Equal(ConnectionState.Closed, helper.GetDbConnection().State);
        }

        [Theory]
        [MemberData(nameof(BackEnds))]
        public void Query_ReadsRowsAsReaderTableAndDataSet(enumDbConnType type)
        {
            using var db = new TestDatabase();
            IFsDBHelper helper = db.WithTable(type, "alpha", "beta");
            // The reader is disposed before the next query runs on the same helper.
            using (DbDataReader reader = helper.GetQueryReader("select NAME from FS_ITEMS order by ID"))
            {
                Assert.True(reader.Read());
                Assert.Equal("alpha", reader.GetString(0));
            }
            DataTable table = helper.GetQueryTable("select ID, NAME from FS_ITEMS order by ID");
            // Ordering by ID gives the insertion order, so the names come back as alpha then beta.
            Assert.Equal(new object[] { "alpha", "beta" }, table.Rows.Cast<DataRow>().Select(r => r["NAME"]));
            var dataSet = new DataSet();
            Assert.True(helper.AddTableToDataSet("select * from FS_ITEMS", "items", dataSet));
            Assert.Equal(2, dataSet.Tables["items"].Rows.Count);
            Assert.False(helper.AddTableToDataSet("select * from NO_TABLE", "none", dataSet));
        }

        [Theory]
        [MemberData(nameof(BackEnds))]
        public void DataAdapter_UpdateWritesChangesBack(enumDbConnType type)
        {
            using var db = new TestDatabase();
            IFsDBHelper helper = db.WithTable(type, "alpha", "beta");
            // The adapter comes back with its table filled through the out parameter, ready for
            // edits to be written back.
            DbDataAdapter adapter = helper.GetDataAdapter("select * from FS_ITEMS", out DataTable table);
            table.Rows[0]["NAME"] = "changed";
            table.Rows[1].Delete();
            table.Rows.Add(3, "added");
            // One modified, one deleted and one added row make three affected rows.
            Assert.Equal(3, adapter.Update(table));

            DataTable stored = helper.GetQueryTable("select ID, NAME from FS_ITEMS order by ID");
            // Row 2 is gone, row 1 is renamed and row 3 is new, so the stored names are changed
            // and added.
            Assert.Equal(new object[] { "changed", "added" }, stored.Rows.Cast<DataRow>().Select(r => r["NAME"]));
        }

        /// <summary>
        /// For SQL Server, FSSUBSTR(N, 2) becomes substring(N, 2) and FSCONNECTSTR becomes +. A
        /// quoted 'FSLIKESTR' standing alone is kept as written, while 'aFSLIKESTR' becomes 'a%'.
        /// </summary>
        [Theory]
        [InlineData(enumDbConnType.enumDbConnAccess, "'FSLIKESTR' len(N) mid(N, 2) date() & lcase ucase instr like 'a%'")]
        [InlineData(enumDbConnType.enumDbConnSqlServer, "'FSLIKESTR' len(N) substring(N, 2) getdate() + lower upper charindex like 'a%'")]
        [InlineData(enumDbConnType.enumDbConnOracle, "'FSLIKESTR' length(N) substr(N, 2) sysdate || lower upper instr like 'a%'")]
        public void CastSpecSQLToStandardSQL_TurnsPlaceholdersIntoTheBackEndsSql(enumDbConnType type, string expected)
        {
            using var db = new TestDatabase();
            Assert.Equal(expected, db.Create(type).CastSpecSQLToStandardSQL(
                "'FSLIKESTR' FSLENGTH(N) FSSUBSTR(N, 2) FSSYSDATE FSCONNECTSTR FSLOWERSTR FSUPPERSTR FSFINDSTR like 'aFSLIKESTR'"));
        }

        [Theory]
        [MemberData(nameof(BackEnds))]
        public void CommonSql_RunsOnTheBackEndsFunctions(enumDbConnType type)
        {
            using var db = new TestDatabase();
            // The mixed-case name makes the upper and lower results differ from the stored value.
            IFsDBHelper helper = db.WithTable(type, "Alpha");
            const string sql = "select FSUPPERSTR(NAME) as U, FSLOWERSTR(NAME) as L, FSLENGTH(NAME) as N, FSSUBSTR(NAME, 2, 3) as S, FSSYSDATE as D "
                + "from FS_ITEMS where NAME like 'AlFSLIKESTR'";
            // Every call in this test passes true with SQL written in FS placeholders. The
            // asserted results show the placeholders ran as the back end's own functions.
            DataRow row = helper.GetQueryTable(sql, true).Rows.Cast<DataRow>().Single();
            // FSSUBSTR(NAME, 2, 3) on "Alpha" takes 3 characters from position 2, giving "lph".
            // Convert.ToInt32 makes the length comparable whatever numeric type the back end
            // returns.
            Assert.Equal(new object[] { "ALPHA", "alpha", 5, "lph" }, new[] { row["U"], row["L"], System.Convert.ToInt32(row["N"]), row["S"] });
            // Only a non-null date is checked, since its value depends on the clock.
            Assert.NotEqual(System.DBNull.Value, row["D"]);

            Assert.Equal(5, System.Convert.ToInt32(helper.ExecuteScalar("select FSLENGTH(NAME) from FS_ITEMS", true)));
            Assert.Equal("Alpha!", helper.ExecuteScalar("select NAME FSCONNECTSTR '!' from FS_ITEMS", true));
            // After this update the stored name is "ALPHA", which the lower-case read and the
            // 'AL%' match below rely on.
            Assert.True(helper.ExecuteNonQuery("update FS_ITEMS set NAME = FSUPPERSTR(NAME)", true));
            using (DbDataReader reader = helper.GetQueryReader("select FSLOWERSTR(NAME) from FS_ITEMS", true))
                Assert.True(reader.Read() && reader.GetString(0) == "alpha");
            Assert.True(helper.AddTableToDataSet("select FSSUBSTR(NAME, 1, 2) from FS_ITEMS", "items", new DataSet(), true));
            helper.GetDataAdapter("select * from FS_ITEMS where NAME like 'ALFSLIKESTR'", out DataTable table, true);
            Assert.Equal(1, table.Rows.Count);
            Assert.True(helper.CheckSQLValidity("update FS_ITEMS set NAME = FSLOWERSTR(NAME)", true));
            Assert.True(helper.CheckSQLConditionValidity("FS_ITEMS", "FSLENGTH(NAME) = 5", true));
        }

        [Theory]
        [MemberData(nameof(BackEnds))]
        public void CreateTable_AndDropTable(enumDbConnType type)
        {
            using var db = new TestDatabase();
            // With no names, WithTable leaves FS_ITEMS empty.
            IFsDBHelper helper = db.WithTable(type);
            Assert.True(helper.IsExistsTable(Table));
            // CreateTable returns false when the table already exists.
            Assert.False(helper.CreateTable(Table, new[] { Field("ID", "INTEGER") }));
            Assert.True(helper.DropTable(Table));
            Assert.False(helper.IsExistsTable(Table));
            // Dropping a table that no longer exists returns false.
            Assert.False(helper.DropTable(Table));
        }

        [Theory]
        [MemberData(nameof(BackEnds))]
        public void TableFields_AreAddedDeletedAndAltered(enumDbConnType type)
        {
            using var db = new TestDatabase();
            IFsDBHelper helper = db.WithTable(type);
            // Oracle: a table named with the connection's own user (scott) is that user's table.
            string qualified = type == enumDbConnType.enumDbConnOracle ? "SCOTT." + Table : Table;
            // The new column is NOT NULL, and the table has no rows at this point.
            Assert.True(helper.AddTableField(Table, Field("AGE", "INTEGER", false)));
            Assert.True(helper.IsExistsColumn(qualified, "AGE"));
            // On Oracle the owner-qualified name is accepted here.
            Assert.True(helper.DeleteTableField(qualified, "AGE"));
            Assert.False(helper.IsExistsColumn(Table, "AGE"));
            // The name is stored as text digits, so the later change to INTEGER can carry the
            // value over as 12.
            Assert.True(helper.ExecuteNonQuery("insert into FS_ITEMS(ID, NAME) values (1, '12')"));
            // Statements that fail are reported as failures.
            Assert.False(helper.AddTableField(Table, Field("NAME", "INTEGER")));
            // Deleting a column that does not exist returns false.
            Assert.False(helper.DeleteTableField(Table, "NONE"));
            Assert.False(helper.AlterColumnTypeInfo(Table, "NONE", Field("NONE", "INTEGER")));

            // NAME becomes INTEGER NOT NULL, with null passed as the extra field text.
            Assert.True(helper.AlterColumnTypeInfo(Table, "NAME", Field("NAME", "INTEGER", false, null)));
            Assert.True(helper.IsColumnTypeSame(Table, "NAME", "INTEGER"));
            // The existing value survives the type change as the number 12.
            Assert.Equal(12, System.Convert.ToInt32(helper.ExecuteScalar("select NAME from FS_ITEMS")));
            // The insert fails because NAME is now NOT NULL and gets no value.
            Assert.False(helper.ExecuteNonQuery("insert into FS_ITEMS(ID) values (2)"));
            Assert.True(helper.DeleteTableField(Table, "NAME"));
            // The test expects false when dropping ID, which is now the table's only column and
            // its primary key.
            Assert.False(helper.DeleteTableField(Table, "ID"));
        }

        [Theory]
        [MemberData(nameof(BackEnds))]
        public void Schema_IsInspected(enumDbConnType type)
        {
            using var db = new TestDatabase();
            IFsDBHelper helper = db.WithTable(type);
            // The view gives the checks below an object that must not count as a table.
            Assert.True(helper.ExecuteNonQuery("create view FS_VIEW as select NAME from FS_ITEMS"));
            // GetAllTableNames lists the table but not the view.
            Assert.Equal(new[] { Table }, helper.GetAllTableNames());
            Assert.True(helper.IsExistsTable(Table));
            Assert.False(helper.IsExistsTable("FS_VIEW"));
            Assert.False(helper.IsExistsTable("FS_NONE"));
            Assert.True(helper.IsExistsView("FS_VIEW"));
            Assert.False(helper.IsExistsView(Table));
            // Lower-case table and column names still match.
            Assert.True(helper.IsExistsColumn("fs_items", "name"));
            Assert.False(helper.IsExistsColumn(Table, "NONE"));
            Assert.False(helper.IsExistsColumn("FS_NONE", "ID"));
            Assert.True(helper.IsColumnTypeSame(Table, "NAME", "VARCHAR(20)"));
            Assert.False(helper.IsColumnTypeSame(Table, "NAME", "INTEGER"));
            Assert.True(helper.CreateTable("FS_PRICES", new[] { Field("PRICE", "DECIMAL(10,2)") }));
            Assert.True(helper.IsColumnTypeSame("FS_PRICES", "PRICE", "DECIMAL(10,2)"));
            // The type is given in lower case here, and the check below still matches it written
            // in upper case.
            Assert.True(helper.AddTableField("FS_PRICES", Field("COST", "decimal(10,2)")));
            Assert.True(helper.IsColumnTypeSame("FS_PRICES", "COST", "DECIMAL(10,2)"));
        }

        [Theory]
        [MemberData(nameof(BackEnds))]
        public void GetCurrentMaxID_GivesTheNextFreeID(enumDbConnType type)
        {
            using var db = new TestDatabase();
            IFsDBHelper helper = db.WithTable(type);
            // Even on an empty table the first ID offered is positive.
            int first = helper.GetCurrentMaxID(Table, "ID");
            Assert.True(first > 0);
            Assert.True(helper.ExecuteNonQuery("insert into FS_ITEMS(ID, NAME) values (41, 'x')"));
            // With 41 as the largest ID, the next free ID is 41 + 1 = 42.
            Assert.Equal(42, helper.GetCurrentMaxID(Table, "ID"));
            if (type != enumDbConnType.enumDbConnOracle)
                return;
            // Oracle: a table named with the connection's own user (scott) is that user's table.
            Assert.True(helper.ExecuteNonQuery("insert into FS_ITEMS(ID, NAME) values (99, 'y')"));
            // On Oracle the owner-qualified name reads the same table, whose largest ID is now 99,
            // so 100 is returned.
            Assert.Equal(100, helper.GetCurrentMaxID("SCOTT." + Table, "ID"));
        }

        [Theory]
        [MemberData(nameof(BackEnds))]
        public void CheckSQL_TellsGoodFromBad(enumDbConnType type)
        {
            using var db = new TestDatabase();
            IFsDBHelper helper = db.WithTable(type, "alpha");
            Assert.True(helper.CheckSQLValidity("update FS_ITEMS set NAME = 'beta' where ID = 1"));
            Assert.Equal(ConnectionState.Closed, helper.GetDbConnection().State);
            Assert.Equal("alpha", helper.ExecuteScalar("select NAME from FS_ITEMS where ID = 1"));
            Assert.False(helper.CheckSQLValidity("update FS_ITEMS set NONE = 1"));
            // A condition that matches no row is still valid; only unknown columns such as NONE
            // make it fail.
            Assert.True(helper.CheckSQLConditionValidity(Table, "ID > 0 and NAME = 'beta'"));
            Assert.False(helper.CheckSQLConditionValidity(Table, "NONE = 1"));
        }

        [Theory]
        [MemberData(nameof(BlobParameters))]
        public void Blob_RoundTripsFromBytesAndFiles(enumDbConnType type, string placeholder, string parameter)
        {
            using var db = new TestDatabase();
            IFsDBHelper helper = db.Create(type);
            Assert.True(helper.CreateTable("FS_FILES", new[] { Field("ID", "INTEGER", false, "primary key"), Field("DATA", "BLOB") }));
            // The bytes include 0 and 255, so the round trip must keep zero and high byte values.
            byte[] bytes = { 0, 1, 2, 255, 0, 7 };
            // The placeholder and parameter name come from BlobParameters: "?" with "DATA" on
            // Access, "@DATA" on SQL Server and ":DATA" with "DATA" on Oracle.
            Assert.True(helper.InsertBlobField("insert into FS_FILES(ID, DATA) values (1, " + placeholder + ")", parameter, bytes));
            Assert.Equal(bytes, helper.GetBlobToByteArray("select DATA from FS_FILES where ID = 1", "DATA"));

            string source = db.PathOf("source.bin"), target = db.PathOf("target.bin");
            // The file holds the bytes reversed, so its row differs from row 1.
            File.WriteAllBytes(source, bytes.Reverse().ToArray());
            Assert.True(helper.InsertBlobField("insert into FS_FILES(ID, DATA) values (2, " + placeholder + ")", parameter, source));
            Assert.True(helper.GetBlobToFile("select DATA from FS_FILES where ID = 2", "DATA", target));
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(target));
            // No row has ID 3, so reading it into a file returns false.
            Assert.False(helper.GetBlobToFile("select DATA from FS_FILES where ID = 3", "DATA", target));
        }

        [Theory]
        [MemberData(nameof(BlobParameters))]
        public void Transaction_IsSharedByTheHelpersCommands(enumDbConnType type, string placeholder, string parameter)
        {
            using var db = new TestDatabase();
            IFsDBHelper helper = db.WithTable(type, "alpha");
            DbConnection connection = helper.GetDbConnection();
            // The caller opens the connection and starts the transaction itself, then hands it to
            // the helper.
            connection.Open();
            DbTransaction transaction = connection.BeginTransaction();
            helper.SetDbTransaction(transaction);
            Assert.Same(transaction, helper.GetCommandTransaction());
            // The helper's command carries the same transaction object.
            Assert.Same(transaction, helper.GetDbCommand().Transaction);

            Assert.True(helper.ExecuteNonQuery("insert into FS_ITEMS(ID, NAME) values (2, 'beta')"));
            Assert.True(helper.InsertBlobField("insert into FS_ITEMS(ID, NAME) values (3, " + placeholder + ")", parameter, new byte[] { 1 }));
            // Both inserts are visible inside the transaction, so three rows are counted.
            Assert.Equal(3, helper.GetQueryTable("select * from FS_ITEMS").Rows.Count);
            Assert.True(helper.IsExistsTable(Table));
            // The helper leaves the caller's open connection open while the transaction is set.
            Assert.Equal(ConnectionState.Open, connection.State);
            transaction.Rollback();
            // Clearing the transaction after the rollback lets later commands run without it.
            helper.SetDbTransaction(null);

            // The rollback removed both inserts, leaving only the row WithTable made.
            Assert.Equal(1, helper.GetQueryTable("select * from FS_ITEMS").Rows.Count);
            Assert.Equal("", db.Errors);
        }
    }
}
