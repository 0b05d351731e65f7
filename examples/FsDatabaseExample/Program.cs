/*
 * Picks a database kind from the first argument and passes the remaining arguments to
 * FsDBHelperFactory as connection parameters. Every later step goes through the one IFsDBHelper it
 * returns. The run returns 1 for an unknown kind or when CreateTable returns false, and 0
 * otherwise.
 */
using System;
using System.Data;
using RENVILIX.FsDatabase.Core;

// Creates a table, inserts two rows numbered by GetCurrentMaxID, prints them and drops the table.
// Usage: FsDatabaseExample <Access|SqlServer|Oracle> <connection parameters...>
enumDbConnType type;
// With no arguments at all, the empty string falls to the default branch, which prints the usage
// and exits with 1.
switch (args.Length > 0 ? args[0] : "")
{
    case "Access": type = enumDbConnType.enumDbConnAccess; break;
    case "SqlServer": type = enumDbConnType.enumDbConnSqlServer; break;
    case "Oracle": type = enumDbConnType.enumDbConnOracle; break;
    default:
        Console.WriteLine("usage: FsDatabaseExample <Access|SqlServer|Oracle> <connection parameters...>");
        return 1;
}

// With only the kind given, args[1..] is an empty array rather than an error.
IFsDBHelper helper = FsDBHelperFactory.CreateDBHelper(type, args[1..]);
FsStructField[] fields =
{
    new FsStructField { FieldName = "ID", FieldType = "INTEGER", IsNullable = false, strOthers = "primary key" },
    new FsStructField { FieldName = "NAME", FieldType = "VARCHAR(50)", IsNullable = true, strOthers = "" },
};
if (!helper.CreateTable("FS_EXAMPLE", fields))
    return 1;

foreach (string name in new[] { "first", "second" })
{
    // The ID is fetched again on each pass, after the previous insert.
    int id = helper.GetCurrentMaxID("FS_EXAMPLE", "ID");
    helper.ExecuteNonQuery("insert into FS_EXAMPLE(ID, NAME) values (" + id + ", '" + name + "')");
}

DataTable table = helper.GetQueryTable("select ID, NAME from FS_EXAMPLE order by ID");
foreach (DataRow row in table.Rows)
    Console.WriteLine(row["ID"] + " " + row["NAME"]);

helper.DropTable("FS_EXAMPLE");
return 0;
