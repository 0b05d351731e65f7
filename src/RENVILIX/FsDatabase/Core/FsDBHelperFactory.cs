/*
 * Maps a connection type to its helper and passes the parameters on, so the helper builds its
 * connection at once; the Access, SQL Server and Oracle values each get their own helper class.
 */
namespace RENVILIX.FsDatabase.Core
{
    public static class FsDBHelperFactory
    {
        /// <summary>
        /// 工厂方法连接数据库
        /// </summary>
        /// <param name="dbConnType">连接的数据库类型</param>
        /// <param name="dbConnPars">连接参数</param>
        /// <returns>DBHelper实例</returns>
        public static IFsDBHelper CreateDBHelper(enumDbConnType dbConnType, string[] dbConnPars)
        {
            IFsDBHelper dbHelper = null;
            // Any other enum value matches no case, and the method returns null.
            switch (dbConnType)
            {
                case enumDbConnType.enumDbConnAccess:
                    dbHelper = new AccessHelper(dbConnType, dbConnPars);
                    break;
                case enumDbConnType.enumDbConnSqlServer:
                    dbHelper = new SQLServerHelper(dbConnType, dbConnPars);
                    break;
                case enumDbConnType.enumDbConnOracle:
                    dbHelper = new OracleHelper(dbConnType, dbConnPars);
                    break;
            }
            return dbHelper;
        }
    }
}
