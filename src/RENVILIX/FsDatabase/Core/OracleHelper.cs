/*
 * Implements the database helper for Oracle through System.Data.OracleClient. The connection
 * string is built from three or four parameters, every statement runs through the single
 * OracleCommand created with the connection, and adapters share its transaction. Schema questions
 * are answered from data dictionary views, with names uppercased and single quotes doubled before
 * they go into literals. Table and column DDL is built by concatenating field definitions. IDs
 * come from per-column sequences that are created or rebuilt to stay above the column's current
 * maximum, and generic FS placeholder tokens in SQL are rewritten to Oracle functions and
 * operators.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Data.OracleClient;
using System.Data;
using RENVILIX.FsHandleError.Error;
using System.IO;
namespace RENVILIX.FsDatabase.Core
{
    class OracleHelper : DBHelper
    {
        //记录数据库的拥有者
        private string strUser = null;

        #region 构造函数
        public OracleHelper(enumDbConnType dbConnType, string[] dbConnPars)
            : base(dbConnType, dbConnPars)
        {

        }

        #endregion
        /// <summary>
        /// 查询数据库中指定的视图是否存在
        /// </summary>
        /// <param name="strViewName">要查询的视图名称</param>
        /// <returns></returns>
        public override bool IsExistsView(string strViewName)
        {
            bool bResult = false;
            try
            {
                OpenConnection();
                // user_views lists only views owned by the connected user, and Oracle stores
                // unquoted names in upper case, hence ToUpper; a count of exactly 1 means the view
                // exists.
                string strCommand =
                   "select count(*) from user_views where view_name='" + strViewName.ToUpper().Replace("'", "''") + "' ";
                int iCount = Convert.ToInt32(ExecuteScalar(strCommand));
                if (iCount == 1)
                {
                    bResult = true;
                }
                else
                {
                    bResult = false;
                }

            }
            catch
            {
                HandleError.AddErrorMsg(new System.Exception());
            }
            return bResult;
        }
        /// <summary>
        /// 查询数据库中指定的表是否存在
        /// </summary>
        /// <param name="strTableName">要查询的表名称</param>
        /// <returns></returns>
        public override bool IsExistsTable(string strTableName)
        {
            bool bResult = false;
            try
            {
                //存放查询语句
                string strCommand = null;
                //如果表名称中带有".",则必须将其分割
                if (strTableName != null && strTableName.Contains("."))
                {
                    // A name such as GIS.ROADS is looked up in DBA_OBJECTS for owner GIS and table
                    // ROADS. A name with more than one dot leaves strCommand null, so the scalar
                    // query fails inside ExecuteScalar, its null converts to 0, and the result is
                    // false.
                    string[] strTableNames = strTableName.Split(new char[] { '.' });
                    if (strTableNames.Length == 2)
                    {
                        string strOwner = strTableNames[0].Trim();
                        string strRealName = strTableNames[1].Trim();
                        strCommand = @"SELECT COUNT(*) FROM DBA_OBJECTS WHERE OWNER = '" + strOwner.ToUpper().Replace("'", "''")
                            + @"' AND OBJECT_TYPE = 'TABLE' AND OBJECT_NAME='" + strRealName.ToUpper().Replace("'", "''") + @"'";
                    }
                }
                else
                {
                    // An unqualified name is looked up only among the connected user's own tables;
                    // a null name throws here and is logged, giving false.
                    strCommand = @"SELECT COUNT(*) FROM USER_TABLES WHERE TABLE_NAME='" + strTableName.ToUpper().Replace("'", "''") + @"' ";
                }
                OpenConnection();
                int iCount = Convert.ToInt32(ExecuteScalar(strCommand));
                if (iCount == 1)
                    bResult = true;
                else
                    bResult = false;
            }
            catch (System.Exception ex)
            {
                HandleError.AddErrorMsg(ex);
            }
            return bResult;
        }
        /// <summary>
        /// 查询指定表中是否存在指定字段
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="strColumnName"></param>
        /// <returns></returns>
        public override bool IsExistsColumn(string strTableName, string strColumnName)
        {
            bool bResult = false;
            try
            {
                OpenConnection();
                // The owner prefix is cut at the last dot (no dot gives index 0, the whole name),
                // so GIS.ROADS becomes ROADS. ALL_TAB_COLS is then searched by table name alone,
                // so a same-named table under any visible owner also counts.
                string strCommand = @"SELECT COLUMN_NAME FROM ALL_TAB_COLS WHERE TABLE_NAME = '" + strTableName.Substring(strTableName.LastIndexOf('.') + 1).ToUpper().Replace("'", "''") + @"'";
                DataTable dt = GetQueryTable(strCommand);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Column names are compared case-insensitively in memory; a null table from a
                    // failed query throws on Rows and ends as false.
                    if (dt.Rows[i][0].ToString().ToUpper() == strColumnName.ToUpper())
                    {
                        bResult = true;
                        break;
                    }
                }

            }
            catch
            {
                HandleError.AddErrorMsg(new System.Exception());
            }
            return bResult;
        }
        /// <summary>
        /// 获取所有用户表名 
        /// </summary>
        /// <returns></returns>
        public override string[] GetAllTableNames()
        {

            string[] strTableNames = null;
            try
            {
                string strCommand = null;
                OpenConnection();
                //oracle 数据库获取所有表名称
                strCommand = @"select table_name from user_tables";
                DataTable dt = GetQueryTable(strCommand);
                if (dt != null)
                {
                    // Stays null when the query fails and becomes an empty array when the user
                    // owns no tables; the finally block closes the connection on both paths.
                    strTableNames = new string[dt.Rows.Count];
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        strTableNames[i] = dt.Rows[i][0].ToString();
                    }
                }
                return strTableNames;
            }
            catch
            {
                HandleError.AddErrorMsg(new System.Exception());
                return strTableNames;
            }
            finally
            {
                CloseConnection();
            }

        }
        /// <summary>
        /// 创建表
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="fsTableFields">字段</param>
        /// <returns></returns>
        public override bool CreateTable(string strTableName, FsStructField[] fsTableFields)
        {
            bool bResult = false;
            try
            {
                StringBuilder strCreateSQL = new StringBuilder();
                strCreateSQL.Append("create table " + strTableName + "(");
                // Example: ID typed INTEGER, not nullable, with strOthers primary key, followed by
                // NAME typed VARCHAR2(50), gives create table T(ID INTEGER not null primary
                // key,NAME VARCHAR2(50) ). Types pass through unchanged, so they must already be
                // Oracle type names. An empty field array gives create table T(), which fails and
                // returns false.
                for (int i = 0; i < fsTableFields.Length; i++)
                {
                    FsStructField fsField = fsTableFields[i];
                    strCreateSQL.Append(fsField.FieldName + " ");
                    strCreateSQL.Append(CastFieldTypeToOracle(fsField.FieldType) + " ");
                    if (!fsField.IsNullable) strCreateSQL.Append("not null ");
                    if (null != fsField.strOthers && fsField.strOthers.Trim() != "")
                    {
                        strCreateSQL.Append(fsField.strOthers);
                    }
                    if (i < fsTableFields.Length - 1)
                    {
                        strCreateSQL.Append(",");
                    }
                }
                strCreateSQL.Append(")");
                string strSQL = strCreateSQL.ToString();
                bResult = ExecuteNonQuery(strSQL);
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }
        /// <summary>
        /// 向数据库中添加新字段 
        /// </summary>
        /// <param name="strTableName">数据表名称</param>
        /// <param name="fsTableField">待添加字段结构</param>
        /// <returns></returns>
        public override bool AddTableField(string strTableName, FsStructField fsTableField)
        {
            bool bResult = false;
            try
            {
                // Nullability here comes only from whatever strOthers contains; a null strOthers
                // adds nothing, because concatenating null yields an empty string.
                string strSQL = @" alter table " + strTableName + " add " + fsTableField.FieldName + " ";
                strSQL += CastFieldTypeToOracle(fsTableField.FieldType) + " ";
                strSQL += fsTableField.strOthers;
                bResult = ExecuteNonQuery(strSQL);
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }
        /// <summary>
        /// 删除指定表的字段 
        /// </summary>
        /// <param name="strTableName">指定的表名称</param>
        /// <param name="strFieldName">待删除字段的名称</param>
        /// <returns></returns>
        public override bool DeleteTableField(string strTableName, string strFieldName)
        {
            bool bResult = false;
            try
            {
                if (IsExistsTable(strTableName))
                {
                    string strSQL = "SELECT COUNT(*) FROM ALL_TAB_COLS WHERE TABLE_NAME=UPPER('" + strTableName.Substring(strTableName.LastIndexOf('.') + 1).Replace("'", "''") + "') ";
                    object oResult = ExecuteScalar(strSQL);
                    if (null != oResult)
                    {
                        int iColNumber = Convert.ToInt32(oResult);
                        // The drop runs only when the table exists and more than one column is
                        // counted, so a table always keeps at least one column; the count uses the
                        // name without its owner and so includes any visible table of that name.
                        if (iColNumber > 1)
                        {
                            strSQL = @" alter table " + strTableName + " drop column " + strFieldName + " ";
                            bResult = ExecuteNonQuery(strSQL);
                        }
                    }
                }
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }
        /// <summary>
        /// 检测指定表的字段类型是否与预期相同，存在则返回True，不存在或者不相同都返回False
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="strColumnName"></param>
        /// <param name="strNewColumnType"></param>
        /// <returns></returns>
        public override bool IsColumnTypeSame(string strTableName, string strColumnName, string strNewColumnType)
        {
            bool bResult = false;
            try
            {
                // The expected type goes through the same mapping as DDL and is then turned into a
                // .NET type name, so VARCHAR2(50) becomes System.String; a type the mapping does
                // not know becomes an empty string and never matches.
                string strNewType = CastFieldTypeToOracle(strNewColumnType);
                strNewType = CastOracleFieldTypeToDotNet(strNewType);
                // ROWNUM=1 limits the fetch to at most one row. What gets compared is the filled
                // DataTable's column schema, which Fill creates even when the table has no rows. A
                // missing column or a failed query gives false.
                DataTable dt = GetQueryTable("select * from " + strTableName + " WHERE ROWNUM=1");
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (dt.Columns[i].ColumnName.ToUpper() == strColumnName.ToUpper())
                    {
                        if (dt.Columns[i].DataType.ToString().ToUpper() == strNewType.ToUpper())
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }
        /// <summary>
        /// 修改指定字段的类型 
        /// </summary>
        /// <param name="strTableName">表名称</param>
        /// <param name="strColumnName">待修改字段的名称</param>
        /// <param name="fsTableField">待修改字段的类型</param>
        /// <returns></returns>
        public override bool AlterColumnTypeInfo(string strTableName, string strColumnName, FsStructField fsTableField)
        {
            bool bResult = false;
            try
            {
                // The column changed is the one named by fsTableField.FieldName. Example: NAME,
                // VARCHAR2(100), not nullable gives alter table T modify(NAME VARCHAR2(100) not
                // null ). strOthers is left out when it contains PRIMARY, so a primary-key clause
                // from the field definition is not added to the modify.
                string strSQL = @" alter table " + strTableName + " modify(" + fsTableField.FieldName + " ";
                strSQL += CastFieldTypeToOracle(fsTableField.FieldType) + " ";
                if (!fsTableField.IsNullable) strSQL += "not null ";
                if (null != fsTableField.strOthers && !fsTableField.strOthers.ToUpper().Contains("PRIMARY"))
                {
                    strSQL += fsTableField.strOthers;
                }
                strSQL += ")";
                bResult = ExecuteNonQuery(strSQL);
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }
        /// <summary>
        /// 将Oracle类型的字段描述转换成.net中类型的描述
        /// </summary>
        /// <param name="strFieldType"></param>
        /// <returns></returns>
        private string CastOracleFieldTypeToDotNet(string strFieldType)
        {
            string strResult = "";
            // The checks are ordered substring matches, so VARCHAR2(50) hits VARCHAR and becomes
            // System.String. INTEGER and DECIMAL both become System.Decimal, which is how an
            // Oracle NUMBER column shows up in a filled DataTable. Anything else, such as
            // NUMBER(10) or CLOB, returns an empty string.
            if (strFieldType.ToUpper().Contains("INTEGER"))
            {
                strResult = "System.Decimal";
            }
            else if (strFieldType.ToUpper().Contains("DECIMAL"))
            {
                strResult = "System.Decimal";
            }
            else if (strFieldType.ToUpper().Contains("VARCHAR"))
            {
                strResult = "System.String";
            }
            else if (strFieldType.ToUpper().Contains("BLOB"))
            {
                strResult = "System.Byte[]";
            }
            else if (strFieldType.ToUpper().Contains("DATE"))
            {
                strResult = "System.DateTime";
            }
            return strResult;
        }
        /// <summary>
        /// 将字段类型转换成Oracle数据库所支持的语句类型
        /// </summary>
        /// <param name="strFieldType"></param>
        /// <returns></returns>
        private string CastFieldTypeToOracle(string strFieldType)
        {
            // Returns the type text unchanged, so every caller relies on field types already
            // written in Oracle syntax.
            return strFieldType;
        }

        /// <summary>
        /// 获取指定表字段的最大值 
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="strFieldName"></param>
        /// <returns></returns>
        public override int GetCurrentMaxID(string strTableName, string strFieldName)
        {
            // Stays -1 when reading, creating or dropping the sequence fails.
            int result = -1;
            try
            {
                string strTableNameReal = strTableName;
                if (null != strTableName && strTableName.Contains("."))
                {
                    string[] strTableNames = strTableName.Split(new char[] { '.' });
                    if (strTableNames.Length == 2)
                    {
                        strTableNameReal = strTableNames[1];
                    }
                }
                // 1 is kept when the column has no value (null or DBNull) or its maximum cannot be
                // converted to int, so a new sequence then starts at 2.
                int iCurMax = 1;
                string strSql = " select  max(" + strFieldName + ") from " + strTableName;
                object oNewValue = ExecuteScalar(strSql);
                if (null != oNewValue && oNewValue != DBNull.Value)
                {
                    try
                    {
                        iCurMax = Convert.ToInt32(oNewValue);
                    }
                    catch (System.Exception ex1)
                    {
                        HandleError.AddErrorMsg(ex1);
                    }
                }
                int iStartVal = iCurMax + 1;
                // The sequence is named after the table without its owner plus the field, so
                // GIS.ROADS and ID give ROADS_ID; it is looked up among the connected user's
                // sequences.
                string strSeqName = strTableNameReal + "_" + strFieldName;
                strSql = "select sequence_name from user_sequences where sequence_name ='" + strSeqName.ToUpper().Replace("'", "''") + "'";
                DataTable dt = this.GetQueryTable(strSql);
                if (null == dt || dt.Rows.Count == 0)
                {
                    // Example: with max(ID) 41 and no sequence, one is created starting at 42, and
                    // its first nextval, 42, is returned.
                    strSql = " CREATE SEQUENCE " + strSeqName +
                        @" increment by 1 start with " + iStartVal + @" maxvalue  99999999999999999 minvalue 1";
                    //创建序列名称
                    if (ExecuteNonQuery(strSql))
                    {
                        strSql = " select " + strSeqName + ".nextval seq from dual";
                        result = Convert.ToInt32(ExecuteScalar(strSql));
                    }
                }
                else
                {
                    strSql = " select " + strSeqName + ".nextval seq from dual";
                    object obj = ExecuteScalar(strSql);
                    int iObj = Convert.ToInt32(obj);
                    // A nextval not above the current maximum means the sequence lags the data,
                    // e.g. 30 against 41: it is dropped and recreated at 42, and 42 is returned.
                    // Otherwise the fetched nextval is the result. Every call consumes a sequence
                    // value.
                    if (iObj <= iCurMax)
                    {
                        if (ExecuteNonQuery("DROP SEQUENCE " + strSeqName))
                        {
                            strSql = " CREATE SEQUENCE " + strSeqName +
                        @" increment by 1 start with " + iStartVal + @" maxvalue  99999999999999999 minvalue 1";
                            //创建序列名称
                            if (ExecuteNonQuery(strSql))
                            {
                                strSql = " select " + strSeqName + ".nextval seq from dual";
                                result = Convert.ToInt32(ExecuteScalar(strSql));
                            }
                        }
                    }
                    else
                    {
                        result = iObj;
                    }
                }

            }
            catch (System.Exception ex)
            {
                HandleError.AddErrorMsg(ex);
            }
            return result;
        }
        #region 覆盖编写的方法
        #region 数据库基础方法
        /// <summary>
        /// Oracle初始化数据库连接
        /// </summary>
        /// <param name="dbConnPars">3个参数：数据库名称,用户名,密码；4个参数：服务器名,数据库名称,用户名,密码</param>
        protected override void InitConn(string[] dbConnPars)
        {
            string strCon = "";
            // On null or a wrong parameter count the error is only logged, and m_Connection and
            // m_DbCommand stay null, so later calls fail when they use them.
            if (null == dbConnPars)
            {
                HandleError.AddErrorMsg(new System.Exception("Oracle数据库连接参数不能为空！"));
            }
            else
            {
                // Three parameters A, B, C give Data Source = A;User ID = B;Password = C; four
                // parameters add Server = first at the front and shift the rest. The trailing
                // semicolon is removed before the OracleConnection is built.
                if (dbConnPars.Length == 3)
                {
                    strUser = dbConnPars[1];
                    strCon += CON_strDataBase + " = " + dbConnPars[0] + ";";
                    strCon += CON_strUser + " = " + dbConnPars[1] + ";";
                    strCon += CON_strPwd + " = " + dbConnPars[2] + ";";
                }
                else if (dbConnPars.Length == 4)
                {
                    strUser = dbConnPars[2];
                    strCon = CON_strServer + " = " + dbConnPars[0] + ";";
                    strCon += CON_strDataBase + " = " + dbConnPars[1] + ";";
                    strCon += CON_strUser + " = " + dbConnPars[2] + ";";
                    strCon += CON_strPwd + " = " + dbConnPars[3] + ";";
                }
                else
                {
                    HandleError.AddErrorMsg(new System.Exception("Oracle数据库连接参数错误！"));
                    return;
                }
                strCon = strCon.Substring(0, strCon.Length - 1);
                m_Connection = new OracleConnection(strCon);
                // The single shared command is created here, bound to this connection.
                m_DbCommand = m_Connection.CreateCommand();
            }
        }

        //将标准的SQL转换成ORACLE的SQL
        protected override string CastSqlToSpeDBSql(string strSQL)
        {
            // Each generic token is replaced wherever it appears, so FSUPPERSTR(name) FSCONNECTSTR
            // 'x' becomes upper(name) || 'x'.
            if (strSQL.Contains(@"FSLENGTH")) strSQL = strSQL.Replace(@"FSLENGTH", @"length");

            if (strSQL.Contains(@"FSSUBSTR")) strSQL = strSQL.Replace(@"FSSUBSTR", @"substr");

            if (strSQL.Contains(@"FSSYSDATE")) strSQL = strSQL.Replace(@"FSSYSDATE", @"sysdate");

            if (strSQL.Contains(@"FSCONNECTSTR")) strSQL = strSQL.Replace(@"FSCONNECTSTR", @"||");

            if (strSQL.Contains(@"FSLOWERSTR")) strSQL = strSQL.Replace(@"FSLOWERSTR", @"lower");

            if (strSQL.Contains(@"FSUPPERSTR")) strSQL = strSQL.Replace(@"FSUPPERSTR", @"upper");

            if (strSQL.Contains(@"FSFINDSTR")) strSQL = strSQL.Replace(@"FSFINDSTR", @"instr");


            //根据ORACLE的SQL语句的写法更改like 语句
            if (strSQL.Contains(@" like") || strSQL.Contains(@" LIKE"))
            {
                string strLikeSign = null;
                if (strSQL.Contains(@"like"))
                {
                    strLikeSign = @"like";
                }
                else
                {
                    strLikeSign = @"LIKE";
                }
                // FSLIKESTR becomes % only from the first like keyword onward. Lowercase like is
                // chosen when both cases occur, and without a like preceded by a space the token
                // is left as it is. Example: name like 'FSLIKESTRab' becomes name like '%ab'.
                int iIndex = strSQL.IndexOf(strLikeSign);
                string strBefore = strSQL.Substring(0, iIndex);
                string strAfter = strSQL.Substring(iIndex);
                strAfter = strAfter.Replace(@"FSLIKESTR", @"%");
                strSQL = strBefore + strAfter;
            }
            return strSQL;
        }

        /// <summary>
        /// 更新二进制BLOB字段
        /// </summary>
        /// <param name="strSQL">含参的SQL字符串</param>
        /// <param name="strBlobFieldName">二进制BLOB字段名</param>
        /// <param name="strFilePath">二进制字段对应数据的文件路径</param>
        /// <returns></returns>
        public override bool InsertBlobField(string strSQL, string strBlobFieldName, string strFilePath)
        {
            bool bResult = false;
            try
            {
                //读取数据
                using FileStream fileStream = new FileStream(strFilePath, FileMode.Open, FileAccess.Read);
                // The whole file is read into one array and passed to the byte overload; a missing
                // or unreadable file is logged and returns false.
                byte[] byteFile = new byte[fileStream.Length];
                fileStream.Read(byteFile, 0, ((int)fileStream.Length));
                fileStream.Close();

                bResult = InsertBlobField(strSQL, strBlobFieldName, byteFile);

            }
            catch (System.Exception ex)
            {
                HandleError.AddErrorMsg(ex);
            }
            return bResult;
        }
        /// <summary>
        /// 更新二进制BLOB字段
        /// </summary>
        /// <param name="strSQL">含参的SQL字符串</param>
        /// <param name="strBlobFieldName">二进制BLOB字段名</param>
        /// <param name="byteFile">二进制字段对应数据</param>
        /// <returns></returns>
        public override bool InsertBlobField(string strSQL, string strBlobFieldName, byte[] byteFile)
        {
            bool bResult = false;
            try
            {
                // Only a Closed connection is opened here; an open one, such as one holding a
                // transaction, is reused.
                OracleConnection connection = m_Connection as OracleConnection;
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();
                OracleCommand command = (m_DbCommand as OracleCommand);
                command.CommandText = strSQL;
                // Parameters are cleared before and after because this is the shared command that
                // GetCommand reuses for every other statement, and a leftover BLOB parameter would
                // otherwise travel along with them.
                command.Parameters.Clear();
                // strSQL must refer to a parameter with this name; the bytes are bound as an
                // Oracle BLOB.
                command.Parameters.Add(strBlobFieldName, OracleType.Blob).Value = byteFile;
                command.ExecuteNonQuery();
                bResult = true;
                command.Parameters.Clear();
                CloseConnection();
            }
            catch (System.Exception ex)
            {
                bResult = false;
                HandleError.AddErrorMsg(ex);
                CloseConnection();
            }
            return bResult;
        }
        /// <summary >
        /// 获得对应具体数据连接的command对象
        /// </summary>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        protected override DbCommand GetCommand(string strSQL)
        {
            // Returns the shared command with only its text replaced; its parameters and
            // transaction stay as they are.
            OracleCommand cmd = m_DbCommand as OracleCommand;
            cmd.CommandText = strSQL;
            return cmd;
        }

        /// <summary>
        /// 获得对应Oracle数据连接的数据适配器
        /// </summary>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        protected override DbDataAdapter GetDbDataAdapter(string strSQL)
        {
            DbDataAdapter dataAdapter = new OracleDataAdapter(strSQL, m_Connection as OracleConnection);
            // The adapter gets its own select command on the shared connection, so the shared
            // command's transaction is copied to it; this makes fills take part in a transaction
            // set through SetDbTransaction.
            dataAdapter.SelectCommand.Transaction = m_DbCommand.Transaction;
            return dataAdapter;
        }
        /// <summary>
        /// 根据通用的数据适配器获取对应的Oracle数据连接下的commandBuilder
        /// </summary>
        /// <param name="dataAdapter"></param>
        /// <returns></returns>
        protected override DbCommandBuilder GetDbCommandBuilder(DbDataAdapter dataAdapter)
        {
            // The cast requires an adapter created by GetDbDataAdapter; the builder attaches to it
            // to generate its update commands.
            return new OracleCommandBuilder((OracleDataAdapter)dataAdapter);
        }
        #endregion
        #endregion

    }
}
