/*
 * Carries out the shared database helper operations against SQL Server through SqlClient. InitConn
 * builds the connection string from exactly four ordered values and creates m_Connection and
 * m_DbCommand, which later calls need. Unlike the Access helper, GetCommand returns a new
 * SqlCommand each time and takes only the connection and the transaction from the shared command.
 * Tables and views are looked up in sysobjects, columns are read from the schema of a trial query,
 * and DDL is assembled from FsStructField values, with NUMBER and BLOB renamed by
 * CastFieldTypeToSQLServer. Failures are mostly recorded through HandleError and returned as
 * false, null or -1.
 */
using System;
using System.IO;

using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using RENVILIX.FsHandleError.Error;

namespace RENVILIX.FsDatabase.Core
{
    /// <summary>
    /// SQL Server数据库操作类
    /// </summary>
    internal class SQLServerHelper : DBHelper
    {
        public SQLServerHelper(enumDbConnType dbConnType, string[] dbConnPars) :base(dbConnType, dbConnPars) { }


        /// <summary>
        /// 判断是否存在指定的表
        /// </summary>
        /// <param name="strTableName">表名</param>
        public override bool IsExistsTable(string strTableName)
        {
            bool blnIsExists = false;
            try
            {
                // OpenConnection runs first so that ExecuteScalar has a connection to use.
                OpenConnection();
                // xtype U selects user tables, and object_id resolves the name, which may be
                // schema-qualified such as dbo.T. Single quotes are doubled, so Order's is sent as
                // object_id('Order''s'). A null name becomes empty, object_id returns NULL, the
                // count is 0 and the result is false.
                string strSQL = "select count(*) from sysobjects " +
                                "where xtype='U' and id=object_id('" + (strTableName ?? "").Replace("'", "''") + "')";

                int nResult = Convert.ToInt32(ExecuteScalar(strSQL));

                // object_id yields at most one id, so the count is 0 or 1, and 1 means the table
                // exists.
                if (nResult == 1)
                {
                    blnIsExists = true;
                }
                else
                {
                    blnIsExists = false;
                }
            }
            catch (Exception ex)
            {
                // A failed lookup is reported with its cause, and the method returns false.
                HandleError.AddErrorMsg(ex);
            }

            return blnIsExists;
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
                // The command from GetCommand does not open the connection, so it is opened here
                // before ExecuteScalar.
                OpenConnection();
                // Views are kept in sysobjects with xtype 'V'; the name is passed as a parameter.
                SqlCommand pCmd = GetCommand("select count(*) from sysobjects " +
                                             "where xtype='V' and id=object_id(@ViewName)") as SqlCommand;
                // The name is passed as an NVarChar parameter, so quotes in a view name cannot end
                // the SQL text.
                pCmd.Parameters.Add("@ViewName", SqlDbType.NVarChar).Value = strViewName;

                int nResult = Convert.ToInt32(pCmd.ExecuteScalar());
                // The connection is closed once the count has been read.
                CloseConnection();

                if (nResult == 1)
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

                // TOP 1 limits the rows read; only the column schema of the result is used.
                string strSQL = "select top 1 * from " + strTableName;
                DataTable pTable = GetQueryTable(strSQL);

                for (int i = 0; i < pTable.Columns.Count; i++)
                {
                    // Compared case-insensitively, so a column ID matches a request for id.
                    if (pTable.Columns[i].ColumnName.ToUpper() == strColumnName.ToUpper())
                    {
                        blnIsExists = true;
                        break;
                    }
                }
            }
            catch
            {
                // A missing table reads as "column absent".
                HandleError.AddErrorMsg(new Exception());
            }

            return blnIsExists;
        }


        /// <summary>
        /// 获取当前数据库所有表名
        /// </summary>
        public override string[] GetAllTableNames()
        {
            string[] strTableNames = null;

            try
            {
                OpenConnection();

                // Returns bare names from sysobjects with no schema prefix, so same-named tables
                // in two schemas both appear unqualified.
                string strSQL = "select name from sysobjects where xtype='U'";

                DataTable datatable = GetQueryTable(strSQL);
                if (datatable != null)
                {
                    strTableNames = new string[datatable.Rows.Count];
                    for (int i = 0; i < datatable.Rows.Count; i++)
                    {
                        // The name is the first and only column of each row; null is returned if
                        // GetQueryTable gives no table or anything throws.
                        strTableNames[i] = datatable.Rows[i][0].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleError.AddErrorMsg(ex);
            }

            return strTableNames;
        }

        /// <summary>
        /// 创建表
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="fsTableFields">字段属性数组</param>
        public override bool CreateTable(string strTableName, FsStructField[] fsTableFields)
        {
            bool blnSuccess = true;

            try
            {
                // Unlike the Access helper, DECIMAL is passed to SQL Server as written. For a
                // field ID, NUMBER(10), not nullable, with strOthers "primary key", the statement
                // is "create table T(ID Decimal(10) not null primary key)".
                string strSQL = "create table " + strTableName + "(";
                for (int i = 0; i < fsTableFields.Length; i++)
                {
                    FsStructField fsTableField = fsTableFields[i];
                    strSQL += fsTableField.FieldName + " " +
                              CastFieldTypeToSQLServer(fsTableField.FieldType) + " ";
                    if (!fsTableField.IsNullable)
                        strSQL += "not null ";
                    // A null strOthers adds nothing before the comma.
                    strSQL += fsTableField.strOthers + ",";
                }

                // Cuts the trailing comma; an empty field array has none, so the opening
                // parenthesis is cut instead, and a null array throws and returns false.
                strSQL = strSQL.Substring(0, strSQL.Length - 1);
                strSQL += ")";
                blnSuccess = ExecuteNonQuery(strSQL);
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
                // Produces "alter table T add F type [not null ] others"; for example, a nullable
                // field Photo of type BLOB with null strOthers gives " alter table T add Photo
                // Binary ".
                strSQL = " alter table " + strTableName + " add " + fsTableField.FieldName + " ";
                strSQL += CastFieldTypeToSQLServer(fsTableField.FieldType) + " ";
                if (!fsTableField.IsNullable)
                    strSQL += "not null ";
                strSQL += fsTableField.strOthers;

                blnSuccess = ExecuteNonQuery(strSQL);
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
                // Example: NUMBER(10,2) becomes Decimal(10,2), then System.Decimal, which matches
                // a decimal column. There is no DOUBLE mapping here, so float types map to an
                // empty string and never match.
                string strOrigColumnType = CastFieldTypeToSQLServer(strNewColumnType);
                strOrigColumnType = CastSQLServerFieldTypeToDotNet(strOrigColumnType);

                DataTable pTable = GetQueryTable("select * from " + strTableName);

                for (int i = 0; i < pTable.Columns.Count; i++)
                {
                    if (pTable.Columns[i].ColumnName.ToUpper() == strColumnName.ToUpper())
                    {
                        // Full type names such as System.Int32 are compared upper-cased, and true
                        // is returned at the first column matching both name and type.
                        if (pTable.Columns[i].DataType.ToString().ToUpper() == strOrigColumnType.ToUpper())
                        {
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
                // Builds "alter table T alter column F type [not null ] others", with the type
                // mapped as in AddTableField.
                strSQL = " alter table " + strTableName + " alter column " + fsTableField.FieldName + " ";
                strSQL += CastFieldTypeToSQLServer(fsTableField.FieldType) + " ";

                if (!fsTableField.IsNullable)
                    strSQL += "not null ";
                // A clause containing PRIMARY, such as "primary key", is left out on alter; other
                // strOthers text is appended.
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
                // Only an existing user table is changed; otherwise false is returned with no
                // statement run.
                if (IsExistsTable(strTableName))
                {
                    // The last remaining column of a table is never dropped.
                    DataTable dt = GetQueryTable("select * from " + strTableName);
                    if (dt != null && dt.Columns.Count > 1)
                    {
                        blnSuccess = ExecuteNonQuery(" alter table " + strTableName + " drop column " + strFieldName + " ");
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
        /// FsDB支持的基本字段类型到.net类型的转换
        /// </summary>
        /// <param name="strFieldType">FsDB支持的字段类型</param>
        /// <returns></returns>
        private string CastSQLServerFieldTypeToDotNet(string strFieldType)
        {
            // The first matching substring wins, checked in the order INTEGER, DECIMAL, VARCHAR,
            // BINARY, DATE. NVarChar(20) gives System.String, VarBinary(100) gives System.Byte[],
            // DateTime gives System.DateTime, and unmatched text gives an empty string.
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
            return strOrigColumnType;
        }
        /// <summary>
        /// FsDB支持的基本字段类型到SQL Server的转换
        /// </summary>
        /// <param name="strFieldType">FsDB支持的字段类型</param>
        /// <returns></returns>
        private string CastFieldTypeToSQLServer(string strFieldType)
        {
            // NUMBER and BLOB are rewritten in any case; other type text is passed through as given.
            if (strFieldType.ToUpper().Contains("NUMBER"))
                strFieldType = strFieldType.Replace("NUMBER", "Decimal", StringComparison.OrdinalIgnoreCase);
            // Replacement ignores case: blob(16) becomes Binary(16), and number(8) becomes
            // Decimal(8).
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
                // For field ID and table T the query is "select Max(ID)  from T", with both names
                // inserted as given.
                object objResult = ExecuteScalar("select Max(" + strFieldName + ")  from " + strTableName);

                // An empty table gives DBNull from MAX, so numbering starts at 1; otherwise the next
                // free value, the maximum plus one, is returned.
                if (objResult == System.DBNull.Value || objResult == null)
                    return 1;

                return (Convert.ToInt32(objResult) + 1);
            }
            catch
            {
                // Reached when the query fails or the maximum cannot be converted to an int, such
                // as text that is not a number.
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
                // The file is only read; the using declaration closes it if Read throws.
                using FileStream fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read);
                Byte[] byteFile = new Byte[fs.Length];
                fs.Read(byteFile, 0, (int)fs.Length);
                // Closing here releases the file before the database call; the later dispose from
                // using does nothing more.
                fs.Close();

                blnSuccess = InsertBlobField(strSQL, strBlobFieldName, byteFile);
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
                SqlConnection pConn = m_Connection as SqlConnection;
                // Opened directly if closed, because the command below executes at once.
                if (pConn.State == ConnectionState.Closed)
                    pConn.Open();

                // A separate command is used, so the shared m_DbCommand keeps its text, but it
                // joins the shared transaction. SqlClient binds parameters by name, so strSQL must
                // contain the placeholder given in strBlobFieldName, for example @Doc in "insert
                // into T(Doc) values(@Doc)".
                SqlCommand pCmd = new SqlCommand(strSQL, pConn);
                pCmd.Transaction = m_DbCommand.Transaction as SqlTransaction;
                pCmd.Parameters.Add(strBlobFieldName, SqlDbType.Binary).Value = byteFile;
                pCmd.ExecuteNonQuery();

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
            string strConnectionStr = "";
            if (dbConnPars == null)
            {
                HandleError.AddErrorMsg(new Exception("SQL Server数据库连接参数不能为空！"));
                return;
            }

            // Exactly four values are required, in the order server, database, user ID,
            // password; any other count records an error and leaves m_Connection unset.
            if (dbConnPars.Length == 4)
            {
                // For values srv, db, u, pw the string is "Server = srv;Initial Catalog = db;User
                // ID = u;Password = pw;", followed by CON_strConnTimeOut.
                strConnectionStr = "Server = " + dbConnPars[0] + ";";
                strConnectionStr += "Initial Catalog = " + dbConnPars[1] + ";";
                strConnectionStr += "User ID = " + dbConnPars[2] + ";";
                strConnectionStr += "Password = " + dbConnPars[3] + ";";
            }
            else
            {
                HandleError.AddErrorMsg(new Exception("SQL Server数据库连接参数错误！"));
                return;
            }

            strConnectionStr += CON_strConnTimeOut;

            m_Connection = new SqlConnection(strConnectionStr);
            // The shared command is created on the new connection; GetCommand, adapters and blob
            // inserts copy its Transaction.
            m_DbCommand = m_Connection.CreateCommand();
        }

        /// <summary>
        /// 将SQL语句转换为数据库特定的SQL语句
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        protected override string CastSqlToSpeDBSql(string strSQL)
        {
            // Tokens become T-SQL functions and operators throughout the text, case-sensitively
            // and inside literals too. For example, "select FSSUBSTR(Name,1,2) FSCONNECTSTR 'x'
            // from T" becomes "select substring(Name,1,2) + 'x' from T", and FSSYSDATE becomes
            // getdate().
            if (strSQL.Contains("FSLENGTH"))
                strSQL = strSQL.Replace("FSLENGTH", "len");
            if (strSQL.Contains("FSSUBSTR"))
                strSQL = strSQL.Replace("FSSUBSTR", "substring");
            if (strSQL.Contains("FSSYSDATE"))
                strSQL = strSQL.Replace("FSSYSDATE", "getdate()");
            if (strSQL.Contains("FSCONNECTSTR"))
                strSQL = strSQL.Replace("FSCONNECTSTR", "+");
            if (strSQL.Contains("FSLOWERSTR"))
                strSQL = strSQL.Replace("FSLOWERSTR", "lower");
            if (strSQL.Contains("FSUPPERSTR"))
                strSQL = strSQL.Replace("FSUPPERSTR", "upper");
            if (strSQL.Contains("FSFINDSTR"))
                strSQL = strSQL.Replace("FSFINDSTR", "charindex");
            // FSLIKESTR is replaced by % only from the first like onward, with lower-case like
            // preferred over LIKE when both appear. For example, "where Code like 'FSLIKESTR01'"
            // becomes "where Code like '%01'"; a mixed-case Like passes neither check.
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
            // A new command is created on each call, bound to the shared connection and joined to the
            // transaction set on the shared command.
            SqlCommand pCmd = new SqlCommand(strSQL, m_Connection as SqlConnection);
            pCmd.Transaction = m_DbCommand.Transaction as SqlTransaction;
            // The connection is not opened here; IsExistsView calls OpenConnection before it
            // executes the returned command.
            return pCmd;
        }

        /// <summary>
        /// 获取专用数据适配器
        /// </summary>
        protected override DbDataAdapter GetDbDataAdapter(string strSQL)
        {
            // A new adapter is made per call; when an adapter fills from a closed connection, it
            // opens and closes that connection itself. Its select command joins the pending
            // transaction, which SqlClient requires for commands on a connection inside a local
            // transaction.
            SqlDataAdapter dataAdapter = new SqlDataAdapter(strSQL, m_Connection as SqlConnection);
            dataAdapter.SelectCommand.Transaction = m_DbCommand.Transaction as SqlTransaction;

            return dataAdapter;
        }

        /// <summary>
        /// 获取专用命令构造器
        /// </summary>
        protected override DbCommandBuilder GetDbCommandBuilder(DbDataAdapter dataAdapter)
        {
            // Derives insert, update and delete commands from the adapter's select command.
            return new SqlCommandBuilder(dataAdapter as SqlDataAdapter);
        }
        #endregion
    }
}
