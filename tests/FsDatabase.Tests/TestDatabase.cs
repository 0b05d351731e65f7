using System;
using System.IO;
using RENVILIX.FsDatabase.Core;

// Tests catch what HandleError writes on the standard error stream, which is one for the process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FsDatabase.Tests
{
    /// <summary>
    /// Helpers made through the factory, as a caller makes them, on database files in a temp folder
    /// of their own; what HandleError reports is kept in Errors.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public const string Table = "FS_ITEMS";
        private readonly string folder = Directory.CreateTempSubdirectory("fsdb").FullName;
        private readonly StringWriter errors = new StringWriter();
        private readonly TextWriter standardError = Console.Error;

        public TestDatabase() => Console.SetError(errors);

        public string Errors => errors.ToString();

        public string PathOf(string name) => Path.Combine(folder, name);

        public static FsStructField Field(string name, string type, bool nullable = true, string others = "")
            => new FsStructField { FieldName = name, FieldType = type, IsNullable = nullable, strOthers = others };

        public IFsDBHelper Create(enumDbConnType type) => FsDBHelperFactory.CreateDBHelper(type, type switch
        {
            enumDbConnType.enumDbConnAccess => new[] { PathOf("access.mdb") },
            enumDbConnType.enumDbConnSqlServer => new[] { "localhost", PathOf("sqlserver.db"), "sa", "secret" },
            _ => new[] { PathOf("oracle.db"), "scott", "tiger" },
        });

        /// <summary>A helper whose database holds FS_ITEMS(ID, NAME) with the given rows' names, numbered from 1.</summary>
        public IFsDBHelper WithTable(enumDbConnType type, params string[] names)
        {
            IFsDBHelper helper = Create(type);
            Xunit.Assert.True(helper.CreateTable(Table, new[] { Field("ID", "INTEGER", false, "primary key"), Field("NAME", "VARCHAR(50)") }));
            for (int i = 0; i < names.Length; i++)
                Xunit.Assert.True(helper.ExecuteNonQuery("insert into " + Table + "(ID, NAME) values (" + (i + 1) + ", '" + names[i] + "')"));
            return helper;
        }

        public void Dispose()
        {
            Console.SetError(standardError);
            Directory.Delete(folder, true);
        }
    }
}
