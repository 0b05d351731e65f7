/*
 * Carries out the shared database helper operations against an Access file through OLE DB.
 * InitConn turns path-based parameters into a Jet or ACE connection string and creates the shared
 * m_Connection and m_DbCommand, which later calls rely on, so it must have succeeded first.
 * GetCommand and the byte-array blob insert reuse that one command, while each data adapter copies
 * its transaction. Schema questions are answered from OLE DB schema tables or from the columns of
 * a trial query. DDL is built by concatenating names with type text mapped by
 * CastFieldTypeToAccess, and failures are mostly recorded through HandleError and returned as
 * false, null or -1.
 */
using System;
using System.IO;

using System.Data;
using System.Data.Common;
using System.Data.OleDb;

using RENVILIX.FsHandleError.Error;

namespace RENVILIX.FsDatabase.Core
{
    /// <summary>
    /// Access数据库操作类
    /// </summary>
    internal class AccessHelper : DBHelper
    {
        public AccessHelper(enumDbConnType dbConnType, string[] dbConnPars) : base(dbConnType, dbConnPars) { }


        /// <summary>
        /// 获取当前数据库所有表名
        /// </summary>
        public override string[] GetAllTableNames()
        {
            // Stays null if the schema lookup throws or returns no DataTable; a database without
            // tables gives an empty array instead.
            string[] strTableNames = null;

            try
            {
                // GetOleDbSchemaTable needs an open connection, so the connection is opened before
                // m_Connection is cast.
                OpenConnection();

                OleDbConnection oleConn = m_Connection as OleDbConnection;
                // The four restriction values filter on catalog, schema, table name and table
                // type; only the type is set, so views and system tables are left out of the
                // result.
                DataTable datatable = oleConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                if (datatable != null)
                {
                    strTableNames = new string[datatable.Rows.Count];
                    for (int i = 0; i < datatable.Rows.Count; i++)
                    {
                        // Names come from the TABLE_NAME column in the order the provider returns
                        // the rows.
                        strTableNames[i] = datatable.Rows[i]["TABLE_NAME"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // If an exception occurs inside the loop, the partly filled array is still
                // returned with its remaining entries null.
                HandleError.AddErrorMsg(ex);
            }

            return strTableNames;
        }

        /// <summary>
        /// 判断是否存在指定的视图
        /// </summary>
        /// <param name="strViewName">视图名</param>
        public override bool IsExistsView(string strViewName)
        {
            bool blnIsExists = false;
            try
            {
                OpenConnection();

                OleDbConnection oleConn = m_Connection as OleDbConnection;
                // Same schema query as GetAllTableNames, but with the type restriction set to
                // "View", so base tables are not matched here.
                DataTable datatable = oleConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "View" });

                // DataTable.Select filters the schema rows with an expression comparing TABLE_NAME
                // to the given name written as a quoted literal.
                DataRow[] drs = datatable.Select("TABLE_NAME='" + strViewName + "'");

                // Exactly one matching row means the view exists; zero rows leaves the result
                // false.
                if (drs.Length == 1)
                {
                    blnIsExists = true;
                }
                else
                {
                    blnIsExists = false;
                }
            }
            catch
            {
                // Any failure, including failing to open the connection, records an error and
                // returns false.
                HandleError.AddErrorMsg(new Exception());
            }

            return blnIsExists;
        }

        /// <summary>
        /// 判断是否存在指定的表
        /// </summary>
        /// <param name="strTableName">表名</param>
        public override bool IsExistsTable(string strTableName)
        {
            bool blnIsExists = false;
            try
            {
                OpenConnection();

                OleDbConnection oleConn = m_Connection as OleDbConnection;
                // Restricted to type TABLE, the lookup ignores views, so a view name passed here
                // reports false; DeleteTableField relies on this check before dropping a column.
                DataTable datatable = oleConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });

                // For example, a table named Orders yields the filter TABLE_NAME='Orders'.
                DataRow[] drs = datatable.Select("TABLE_NAME='" + strTableName + "'");

                if (drs.Length == 1)
                {
                    blnIsExists = true;
                }
                else
                {
                    blnIsExists = false;
                }
            }
            catch
            {
                HandleError.AddErrorMsg(new Exception());
            }

            return blnIsExists;
        }


        /// <summary>
        /// 判断指定的表是否存在指定的字段
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strColumnName">字段名</param>
        public override bool IsExistsColumn(string strTableName, string strColumnName)
        {
            bool blnIsExists = false;
            try
            {
                OpenConnection();

                // TOP 1 keeps the rows read to at most one; only the column list of the result is
                // examined, so an empty table still answers correctly.
                string strSQL = "select top 1 * from " + strTableName;
                DataTable pTable = GetQueryTable(strSQL);

                for (int i = 0; i < pTable.Columns.Count; i++)
                {
                    // Names compare case-insensitively: a column ID matches a request for id.
                    if (pTable.Columns[i].ColumnName.ToUpper() == strColumnName.ToUpper())
                    {
                        blnIsExists = true;
                        break;
                    }
                }
            }
            catch
            {
                // A query error, or a null result whose Columns then throws, ends here with the
                // result still false.
                HandleError.AddErrorMsg(new Exception());
            }

            return blnIsExists;
        }

        /// <summary>
        /// 创建表
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="fsTableFields">字段属性数组</param>
        public override bool CreateTable(string strTableName, FsStructField[] fsTableFields)
        {
            // Always overwritten, either by the execution result or by false from the catch.
            bool blnSuccess = true;

            try
            {
                // Each field adds its name, its type, an optional not null and its strOthers text,
                // then a comma. For ID Integer, not nullable, with strOthers "primary key", and
                // Name VarChar(50), nullable, with null strOthers, the text reaches "create table
                // T(ID Integer not null primary key,Name VarChar(50) ," and after the last comma
                // is cut and the parenthesis added, "create table T(ID Integer not null primary
                // key,Name VarChar(50) )".
                string strSQL = "create table " + strTableName + "(";
                for (int i = 0; i < fsTableFields.Length; i++) {
                    FsStructField fsTableField = fsTableFields[i];
                    strSQL += fsTableField.FieldName + " ";
                    // Any type containing DECIMAL becomes double in Access, as CastFieldTypeToAccess
                    // also maps it for AddTableField, AlterColumnTypeInfo and IsColumnTypeSame.
                    if (fsTableField.FieldType.ToUpper().Contains("DECIMAL"))
                    {
                        strSQL += " double ";
                    }
                    else {
                        // Types other than DECIMAL go through CastFieldTypeToAccess, which
                        // rewrites NUMBER and BLOB and passes the rest through unchanged.
                        strSQL += CastFieldTypeToAccess(fsTableField.FieldType) + " ";
                    }
                    if (!fsTableField.IsNullable)
                        strSQL += "not null ";
                    // A null strOthers concatenates as an empty string, so the comma is still
                    // appended.
                    strSQL += fsTableField.strOthers + ",";
                }

                // Removes the last comma; with an empty field array there is no comma, so the
                // opening parenthesis is removed instead. A null array throws in the loop and
                // returns false from the catch.
                strSQL = strSQL.Substring(0, strSQL.Length - 1);
                strSQL += ")";
                // The execution result is returned, and true is passed as the IsCommonSql
                // argument.
                blnSuccess = ExecuteNonQuery(strSQL, true);
            }
            catch
            {
                blnSuccess = false;
            }

            return blnSuccess;
        }

        /// <summary>
        /// 为指定的表增加字段
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="fsTableField">字段属性</param>
        public override bool AddTableField(string strTableName,
                                       FsStructField fsTableField)
        {
            bool blnSuccess = false;

            try
            {
                // 依次填写字段属性值
                string strSQL;
                // Builds "alter table T add F type [not null ] others"; the same mapping as
                // CreateTable applies, so DECIMAL is added as double and NUMBER(10) as
                // Decimal(10).
                strSQL = " alter table " + strTableName + " add " + fsTableField.FieldName + " ";
                strSQL += CastFieldTypeToAccess(fsTableField.FieldType) + " ";
                if (!fsTableField.IsNullable)
                    strSQL += "not null ";
                strSQL += fsTableField.strOthers;

                // Uses the single-argument ExecuteNonQuery, whereas CreateTable uses the overload
                // with IsCommonSql.
                blnSuccess = ExecuteNonQuery(strSQL);
            }
            catch
            {
                blnSuccess = false;
            }

            return blnSuccess;
        }

        /// <summary>
        /// 从表中删除列
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strFieldName">列名</param>
        /// <returns></returns>
        public override bool DeleteTableField(string strTableName, string strFieldName)
        {
            bool blnSuccess = false;
            try
            {
                string strSQL;
                // A drop is attempted only on an existing base table; for a missing table false is
                // returned without running any statement.
                if (IsExistsTable(strTableName))
                {
                    //查询语句一定要返回至少一列数据，否则在执行executenonquery时会出错
                    strSQL = "select * from " + strTableName + "";
                    // All rows are read here only so that the table's columns can be counted.
                    DataTable dt = GetQueryTable(strSQL);
                    // With one column left the drop is skipped and false is returned, so the table
                    // never loses its last column.
                    if (dt != null&&dt.Columns.Count > 1)
                    {
                        // 依次填写字段属性值
                        strSQL = " alter table " + strTableName + " drop column " + strFieldName + " ";

                        blnSuccess = ExecuteNonQuery(strSQL);
                    }
                }
            }
            catch
            {
                blnSuccess = false;
            }

            return blnSuccess;
        }


        /// <summary>
        /// 判断指定列的类型和指定的类型是否一致
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strColumnName">列名称</param>
        /// <param name="strNewColumnType">指定类型</param>
        /// <returns></returns>
        public override bool IsColumnTypeSame(string strTableName, string strColumnName, string strNewColumnType)
        {
            bool blnIsSame = false;

            try
            {
                // Example: VarChar(50) passes through unchanged and then maps to System.String. An
                // unrecognised type maps to an empty string, which no column type name equals, so
                // the result is false.
                string strOrigColumnType = CastFieldTypeToAccess(strNewColumnType);
                // The same type mapping as AddTableField, then a .NET name: DECIMAL columns are
                // double, so a DECIMAL check expects System.Double.
                strOrigColumnType = CastAccessFieldTypeToDotNet(strOrigColumnType);

                // Only the Columns collection of the result is inspected.
                DataTable pTable = GetQueryTable("select * from " + strTableName);

                for (int i = 0; i < pTable.Columns.Count; i++)
                {
                    if (pTable.Columns[i].ColumnName.ToUpper() == strColumnName.ToUpper())
                    {
                        // DataType.ToString() yields the full .NET name such as System.Int32, and
                        // both sides are upper-cased before comparing.
                        if (pTable.Columns[i].DataType.ToString().ToUpper() == strOrigColumnType.ToUpper())
                        {
                            // Returns as soon as a column matches both by name and by type; a name
                            // match with a different type keeps searching and ends false.
                            return true;
                        }
                    }
                }
            }
            catch
            {
                blnIsSame = false;
            }

            return blnIsSame;
        }

        /// <summary>
        /// 改变列的类型和长度
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strColumnName">列名称</param>
        /// <param name="fsTableField">新列结构</param>
        /// <returns></returns>
        public override bool AlterColumnTypeInfo(string strTableName, string strColumnName, FsStructField fsTableField)
        {
            bool blnSuccess = false;

            try
            {
                // 依次填写字段属性值
                string strSQL;
                strSQL = " alter table " + strTableName + " alter column " + fsTableField.FieldName + " ";
                // The type goes through CastFieldTypeToAccess, so a DECIMAL field is altered to
                // double and NUMBER(8) to Decimal(8).
                strSQL += CastFieldTypeToAccess(fsTableField.FieldType) + " ";

                if (!fsTableField.IsNullable)
                    strSQL += "not null ";
                // strOthers is appended only when present and free of PRIMARY, so a key clause
                // such as "primary key" is not repeated on alter, while text like "default 0" is
                // kept.
                if (null != fsTableField.strOthers && !fsTableField.strOthers.ToUpper().Contains("PRIMARY"))
                {
                    strSQL += fsTableField.strOthers;
                }
                blnSuccess = ExecuteNonQuery(strSQL);
            }
            catch
            {
                blnSuccess = false;
            }

            return blnSuccess;
        }

        /// <summary>
        /// FsDB支持的基本字段类型到.net类型的转换
        /// </summary>
        /// <param name="strFieldType">FsDB支持的字段类型</param>
        /// <returns></returns>
        private string CastAccessFieldTypeToDotNet(string strFieldType)
        {
            // Substring checks run in the order INTEGER, DECIMAL, VARCHAR, BINARY, DATE, DOUBLE
            // and the first match wins. Decimal(10) gives System.Decimal, VarBinary gives
            // System.Byte[], DateTime gives System.DateTime and double gives System.Double; text
            // matching none gives an empty string.
            string strOrigColumnType = "";

            if (strFieldType.ToUpper().Contains("INTEGER"))
            {
                strOrigColumnType = "System.Int32";
            }
            else if (strFieldType.ToUpper().Contains("DECIMAL"))
            {
                strOrigColumnType = "System.Decimal";
            }
            else if (strFieldType.ToUpper().Contains("VARCHAR"))
            {
                strOrigColumnType = "System.String";
            }
            else if (strFieldType.ToUpper().Contains("BINARY"))
            {
                strOrigColumnType = "System.Byte[]";
            }
            else if (strFieldType.ToUpper().Contains("DATE"))
            {
                strOrigColumnType = "System.DateTime";
            }
            else if (strFieldType.ToUpper().Contains("DOUBLE"))
            {
                strOrigColumnType = "System.Double";
            }
            return strOrigColumnType;
        }

        /// <summary>
        /// FsDB支持的基本字段类型到Access的转换
        /// </summary>
        /// <param name="strFieldType">FsDB支持的字段类型</param>
        /// <returns></returns>
        private string CastFieldTypeToAccess(string strFieldType)
        {
            // DECIMAL becomes double, as in CreateTable; NUMBER and BLOB are converted in any case.
            if (strFieldType.ToUpper().Contains("DECIMAL"))
                return "double";
            // For example, number(10,2) does not contain DECIMAL, so a case-insensitive replace
            // turns it into Decimal(10,2); because the DECIMAL check has already run, it stays
            // decimal. blob becomes Binary, and VarChar(50) is returned unchanged.
            if (strFieldType.ToUpper().Contains("NUMBER"))
                strFieldType = strFieldType.Replace("NUMBER", "Decimal", StringComparison.OrdinalIgnoreCase);
            if (strFieldType.ToUpper().Contains("BLOB"))
                strFieldType = strFieldType.Replace("BLOB", "Binary", StringComparison.OrdinalIgnoreCase);

            return strFieldType;
        }

        /// <summary>
        /// 获取指定表的某字段中的最大值(字段中的值类型为数字)
        /// </summary>
        /// <param name="strTableName">表名称</param>
        /// <param name="strFieldName">指定的字段名称</param>
        /// <returns></returns>
        public override int GetCurrentMaxID(string strTableName, string strFieldName)
        {
            try
            {
                // For field ID and table T the query is "select Max(ID)  from T"; both names are
                // inserted as given.
                string strSQL = "select Max(" + strFieldName + ")  from " + strTableName;
                object objResult = ExecuteScalar(strSQL);

                // MAX over an empty table is NULL, read as DBNull, so numbering starts at 1; a
                // maximum of 41 gives 42.
                if (objResult == System.DBNull.Value || objResult == null)
                    return 1;

                // Convert.ToInt32 rounds a fractional maximum, so 3.6 becomes 4 and 5 is returned.
                return (Convert.ToInt32(objResult) + 1);
            }
            catch
            {
                // A failing query, or a maximum that cannot be converted, records an error and
                // returns -1.
                HandleError.AddErrorMsg(new Exception("字段类型错误！"));
                return -1;
            }
        }

        #region BLOB型字段的相关处理
        /// <summary>
        /// 将文件写入BLOB型字段
        /// </summary>
        /// <param name="strSQL">插入指定表中BLOB型字段的SQL语句</param>
        /// <param name="strBlobFieldName">BLOB型字段的名称</param>
        /// <param name="strFilePath">文件位置</param>
        public override bool InsertBlobField(string strSQL, string strBlobFieldName, string strFilePath)
        {
            bool blnSuccess = false;

            try
            {
                // The file is opened read-only and disposed by the using block even when reading
                // throws.
                using (FileStream fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized to the whole file and filled by one Read call, with the
                    // length cast to int for that call.
                    Byte[] byteFile = new Byte[fs.Length];
                    fs.Read(byteFile, 0, (int)fs.Length);

                    // Failures inside the byte overload are recorded there and come back as false;
                    // only file errors are recorded here.
                    blnSuccess = InsertBlobField(strSQL, strBlobFieldName, byteFile);
                }
            }
            catch (Exception ex)
            {
                HandleError.AddErrorMsg(ex);
            }

            return blnSuccess;
        }

        /// <summary>
        /// 将文件写入BLOB型字段
        /// </summary>
        /// <param name="strSQL">插入指定表中BLOB型字段的SQL语句</param>
        /// <param name="strBlobFieldName">BLOB型字段的名称</param>
        /// <param name="byteFile">文件</param>
        public override bool InsertBlobField(string strSQL, string strBlobFieldName, Byte[] byteFile)
        {
            bool blnSuccess = false;

            try
            {
                // The connection is opened directly when it is closed, not through OpenConnection.
                OleDbConnection pConn = m_Connection as OleDbConnection;
                if (pConn.State == ConnectionState.Closed)
                    pConn.Open();

                // This is the shared command, so its CommandText and parameters are overwritten,
                // which also changes any command object GetCommand handed out earlier.
                OleDbCommand pCmd = m_DbCommand as OleDbCommand;
                pCmd.CommandText = strSQL;
                // Clearing first drops parameters left by earlier uses of the shared command, and
                // clearing again afterwards leaves it empty for the next caller.
                pCmd.Parameters.Clear();
                // OleDbCommand binds parameters by position to ? placeholders, so strSQL must
                // contain one ? for the blob; strBlobFieldName only names the parameter.
                pCmd.Parameters.Add(strBlobFieldName, OleDbType.LongVarBinary).Value = byteFile;
                pCmd.ExecuteNonQuery();
                pCmd.Parameters.Clear();

                blnSuccess = true;
            }
            catch (Exception ex)
            {
                blnSuccess = false;
                HandleError.AddErrorMsg(ex);
            }

            return blnSuccess;
        }
        #endregion



        #region 内部方法

        /// <summary>
        /// 初始化数据库连接信息
        /// </summary>
        /// <param name="dbConnPars">数据库连接信息</param>
        protected override void InitConn(string[] dbConnPars)
        {
            // dbConnPars holds one to three values: the file path, then optionally a database
            // password, or a user ID followed by a password.
            string strConnectionStr = "Provider = ";
            string strAccessdbPath;
            if (dbConnPars == null)
            {
                HandleError.AddErrorMsg(new Exception("Access数据库连接参数不能为空！"));
                // Each error branch returns before m_Connection and m_DbCommand are assigned.
                return;
            }

            if (dbConnPars.Length >= 1 && dbConnPars.Length <= 3)
            {
                strAccessdbPath = dbConnPars[0];
                // The version is the text after the last dot, lower-cased, so x.ACCDB gives accdb;
                // a path without a dot yields the whole lower-cased path and falls to the default
                // case.
                string accessVersion = strAccessdbPath.Substring(strAccessdbPath.LastIndexOf('.') + 1).ToLower();

                switch (accessVersion)
                {
                    // access 2003 及以前
                    case "mdb":
                        strConnectionStr += "Microsoft.Jet.OleDb.4.0;";
                        break;
                    // access 2007 及以上
                    case "accdb":
                        strConnectionStr += "Microsoft.ACE.OLEDB.12.0;";
                        break;
                    default:
                        HandleError.AddErrorMsg(new Exception("本系统不支持该Access版本"));
                        return;
                }

                // For a single value x.mdb the result is "Provider = Microsoft.Jet.OleDb.4.0;Data
                // Source = x.mdb".
                strConnectionStr += "Data Source = " + strAccessdbPath;
                if (dbConnPars.Length == 2){
                    // With two values, the second is the database password.
                    strConnectionStr += "; Jet OLEDB:Database Password = " + dbConnPars[1];
                }
                else if (dbConnPars.Length == 3){
                    // With three values, the second is the user ID and the third the database
                    // password.
                    strConnectionStr += "; User ID = " + dbConnPars[1];
                    strConnectionStr += ";  Jet OLEDB:Database Password = " + dbConnPars[2];
                }
            }
            else
            {
                HandleError.AddErrorMsg(new Exception("Access数据库连接参数错误！"));
                return;
            }

            m_Connection = new OleDbConnection(strConnectionStr);
            // m_DbCommand is created on the new connection; GetCommand and InsertBlobField reuse
            // it, and adapters copy its Transaction.
            m_DbCommand = m_Connection.CreateCommand();
        }

        /// <summary>
        /// 将SQL语句转换为数据库特定的SQL语句
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        protected override string CastSqlToSpeDBSql(string strSQL)
        {
            // Generic tokens are replaced by Access functions and operators throughout the text,
            // case-sensitively and inside string literals as well; for example, "select
            // FSLENGTH(Name) FSCONNECTSTR 'x' from T" becomes "select len(Name) & 'x' from T".
            if (strSQL.Contains("FSLENGTH"))
                strSQL = strSQL.Replace("FSLENGTH", "len");
            if (strSQL.Contains("FSSUBSTR"))
                strSQL = strSQL.Replace("FSSUBSTR", "mid");
            if (strSQL.Contains("FSSYSDATE"))
                strSQL = strSQL.Replace("FSSYSDATE", "date()");
            if (strSQL.Contains("FSCONNECTSTR"))
                strSQL = strSQL.Replace("FSCONNECTSTR", "&");
            if (strSQL.Contains("FSLOWERSTR"))
                strSQL = strSQL.Replace("FSLOWERSTR", "lcase");
            if (strSQL.Contains("FSUPPERSTR"))
                strSQL = strSQL.Replace("FSUPPERSTR", "ucase");
            if (strSQL.Contains("FSFINDSTR"))
                strSQL = strSQL.Replace("FSFINDSTR", "instr");
            // FSLIKESTR becomes % only from the first like onward, so tokens before it are kept.
            // If lower-case like appears anywhere it is the split point, otherwise LIKE is; a
            // mixed-case Like passes neither check and nothing is replaced. For example, "where
            // Name like 'FSLIKESTRab'" becomes "where Name like '%ab'".
            if (strSQL.Contains(" like") || strSQL.Contains(" LIKE"))
            {
                string strTemp = null;
                if (strSQL.Contains("like"))
                {
                    strTemp = "like";
                }
                else
                {
                    strTemp = "LIKE";
                }
                int nIndex = strSQL.IndexOf(strTemp);
                string strBefore = strSQL.Substring(0, nIndex);
                string strAfter = strSQL.Substring(nIndex);
                strAfter = strAfter.Replace("FSLIKESTR", "%");

                strSQL = strBefore + strAfter;
            }

            return strSQL;
        }

        /// <summary>
        /// 获取专用命令对象
        /// </summary>
        protected override DbCommand GetCommand(string strSQL)
        {
            // Opens the shared connection if it is closed, then reuses m_DbCommand with new text;
            // its parameters are not cleared here.
            OleDbConnection pConn = m_Connection as OleDbConnection;
            if (pConn.State == ConnectionState.Closed)
            {
                pConn.Open();
            }

            // The same command object is returned on every call, so a caller must finish with it
            // before asking for another.
            OleDbCommand pCmd = m_DbCommand as OleDbCommand;
            pCmd.CommandText = strSQL;

            return pCmd;
        }

        /// <summary>
        /// 获取专用数据适配器
        /// </summary>
        protected override DbDataAdapter GetDbDataAdapter(string strSQL)
        {
            // A new adapter is made per call on the shared connection; its select command takes
            // the transaction held by m_DbCommand, which ADO.NET requires while a local
            // transaction is pending on that connection.
            OleDbDataAdapter dataAdapter = new OleDbDataAdapter(strSQL, m_Connection as OleDbConnection);
            dataAdapter.SelectCommand.Transaction = m_DbCommand.Transaction as OleDbTransaction;

            return dataAdapter;
        }

        /// <summary>
        /// 获取专用命令构造器
        /// </summary>
        protected override DbCommandBuilder GetDbCommandBuilder(DbDataAdapter dataAdapter)
        {
            // The builder derives insert, update and delete commands from the adapter's select
            // command.
            return new OleDbCommandBuilder(dataAdapter as OleDbDataAdapter);
        }
        #endregion
    }
}
