/*
 * Provides the shared ADO.NET layer that each database-specific helper builds on. A subclass
 * creates one connection and one reusable command in InitConn, supplies commands, adapters and
 * command builders, and translates generic SQL tokens. On top of these, this class runs queries,
 * non-queries, scalar reads, DataSet fills, SQL checks and BLOB reads. Most operations open the
 * connection, run through the single shared command, then call CloseConnection, which leaves the
 * connection open while that command carries a transaction set through SetDbTransaction. Failures
 * go to HandleError and come back as false, null or an empty string instead of being thrown.
 */
using System;
using System.Data.Common;
using System.Data;
using RENVILIX.FsHandleError.Error;
using System.IO;
namespace RENVILIX.FsDatabase.Core
{
    abstract class DBHelper : IFsDBHelper
    {
        /// <summary>
        /// Connection-string keys that subclasses join to their values with " = " and separate with
        /// semicolons in InitConn.
        /// </summary>
        protected const string CON_strServer = "Server";
        protected const string CON_strDataBase = "Data Source";
        protected const string CON_strUser = "User ID";
        protected const string CON_strPwd = "Password";
        protected const string CON_strConnTimeOut = "Connect Timeout = 2";
        public abstract bool DeleteTableField(string strTableName, string strFieldName);
        public abstract string[] GetAllTableNames();
        public abstract bool IsColumnTypeSame(string strTableName, string strColumnName, string strNewColumnType);
        public abstract bool CreateTable(string strTableName,FsStructField[] fsTableFields);
        public abstract bool AlterColumnTypeInfo(string strTableName, string strColumnName, FsStructField fsTableField);
        public abstract bool AddTableField(string strTableName, FsStructField fsTableField);
        public abstract int GetCurrentMaxID(string strTableName, string strFieldName);
        /// <summary>
        /// 更新二进制BLOB字段
        /// </summary>
        /// <param name="strSQL">含参的SQL字符串</param>
        /// <param name="strBlobFieldName">二进制BLOB字段名</param>
        /// <param name="strFilePath">二进制字段对应数据的文件路径</param>
        /// <returns></returns>
        public abstract bool InsertBlobField(string strSQL, string strBlobFieldName, string strFilePath);
        /// <summary>
        /// 更新二进制BLOB字段
        /// </summary>
        /// <param name="strSQL">含参的SQL字符串</param>
        /// <param name="strBlobFieldName">二进制BLOB字段名</param>
        /// <param name="byteFile">二进制字段对应数据</param>
        /// <returns></returns>
        public abstract bool InsertBlobField(string strSQL, string strBlobFieldName, byte[] byteFile);

        /// <summary>
        /// Created by the subclass in InitConn; it stays null when the connection parameters are
        /// rejected, and OpenConnection then logs a failure on every call.
        /// </summary>
        protected DbConnection m_Connection = null;
        /// <summary>
        /// 判断当前连接的类型
        /// </summary>
        private enumDbConnType m_DbConnType = enumDbConnType.enumDbConnAccess;
        /// <summary>
        /// 当前Helper类初始化所用的连接参数
        /// </summary>
        private string[] m_DbConnPars = null;
        /// <summary>
        /// The one command object that GetCommand hands out for every statement, so its text,
        /// parameters and Transaction carry over between calls; a transaction attached to it is
        /// what stops CloseConnection from closing.
        /// </summary>
        protected DbCommand m_DbCommand = null;
        /// <summary>
        /// InitConn is a virtual call made from this base constructor, so it runs before the body
        /// of any derived constructor: derived field initializers have already run, but nothing set
        /// in a derived constructor body is available to it yet.
        /// </summary>
        protected DBHelper(enumDbConnType dbConnType, string[] dbConnPars)
        {
            m_DbConnType = dbConnType;
            m_DbConnPars = dbConnPars;
            InitConn(dbConnPars);
        }

        public enumDbConnType DbConnType
        {
            get { return m_DbConnType; }
        }
        public string[] DbConnPars
        {
            get { return m_DbConnPars; }
        }
        /// <summary>
        /// 初始化数据库连接：没必要捕获异常，在进行数据库操作前将捕获各类异常，并抛出
        /// </summary>
        /// <param name="dbConnPars">连接参数</param>
        protected abstract void InitConn(string[] dbConnPars);
        /// <summary >
        /// 获得对应具体数据连接的command对象
        /// </summary>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        protected abstract DbCommand GetCommand(string strSQL);
        /// <summary>
        /// 获得对应具体数据连接的数据适配器
        /// </summary>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        protected abstract DbDataAdapter GetDbDataAdapter(string strSQL);
        /// <summary>
        /// 根据通用的数据适配器获取对应的特定数据连接下的commandBuilder
        /// </summary>
        /// <param name="dataAdapter"></param>
        /// <returns></returns>
        protected abstract DbCommandBuilder GetDbCommandBuilder(DbDataAdapter dataAdapter);
        /// <summary>
        /// 将通用SQL语句转换为当前数据库识别的SQL语句
        /// </summary>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        protected abstract string CastSqlToSpeDBSql(string strSQL);
        /// <summary>
        /// 打开数据库连接
        /// </summary>
        /// <returns> </returns>
        public string OpenConnection()
        {
            // Empty on success; the methods in this class ignore the returned text, so a failed
            // open shows up later as an exception when the command executes.
            string strError = "";
            try
            {
                //判断数据库的连接状态，如果未打开则打开
                if (m_Connection.State != ConnectionState.Open)
                    m_Connection.Open();

            }
            catch (System.Exception e)
            {
                strError = "数据库连接失败！ " + e.Message;
                HandleError.AddErrorMsg(new System.Exception(strError));
            }
            return strError;
        }
        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void CloseConnection()
        {
            // Closing a connection would end its pending transaction, so the connection stays open
            // while the shared command holds one, until the transaction is detached and
            // CloseConnection runs again.
            if (null == m_DbCommand?.Transaction)
            {
                if (m_Connection != null &&
                m_Connection.State == ConnectionState.Open)
                {
                    m_Connection.Close();
                }
            }
        }
        /// <summary>
        /// 测试连接是否可用
        /// </summary>
        /// <returns> </returns>
        public bool TestConnection()
        {
            // A failed open gives false without logging anything; the following CloseConnection
            // only closes when no transaction is attached, so testing inside a transaction leaves
            // the connection open.
            bool bResult = true;
            try
            {
                //判断数据库的连接状态，如果未打开则打开
                if (m_Connection.State != ConnectionState.Open)
                    m_Connection.Open();
                bResult = true;
            }
            catch
            {
                bResult = false;
            }
            CloseConnection();

            return bResult;
        }
        /// <summary>
        /// 返回查询接果集中第一行第一例的字段形式
        /// 抽象类，实现标准的ADO.NET接口
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <returns></returns>
        public object ExecuteScalar(string strSQL)
        {
            // Returns the first column of the first row; null means either that the query returned
            // no rows or that it failed, with the error sent to HandleError.
            object obj = null;
            try
            {
                OpenConnection();
                // GetCommand rewrites the text of the shared command instead of creating a new
                // one.
                DbCommand sc = GetCommand(strSQL);
                if (null != sc)
                    obj = sc.ExecuteScalar();
                CloseConnection();
            }
            catch (System.Exception ex)
            {
                HandleError.AddErrorMsg(ex);
                CloseConnection();
            }
            return obj;

        }
        /// <summary>
        /// 返回查询接果集中第一行第一例的字段形式
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <param name="IsCommonSql">是否是通用SQL语句</param>
        /// <returns></returns>
        public object ExecuteScalar(string strSQL, bool IsCommonSql)
        {
            //将一般通用SQL语句转换为当前数据库识别的SQL语句
            if (IsCommonSql)
            {
                // The subclass rewrites generic placeholder tokens before the plain overload runs;
                // an exception thrown by this translation is not caught here, unlike failures
                // inside the delegated call.
                strSQL = CastSqlToSpeDBSql(strSQL);
            }
            return ExecuteScalar(strSQL);
        }
        /// <summary>
        /// 不返回任何结果集的执行方式
        /// 抽象类，实现标准的ADO.NET接口
        /// </summary>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        public bool ExecuteNonQuery(string strSQL)
        {
            // true only means no exception was raised; the affected-row count is discarded, so a
            // statement that matches no rows still returns true.
            bool bResult = false;
            try
            {

                OpenConnection();
                DbCommand sc = GetCommand(strSQL);
                if (null != sc)
                    sc.ExecuteNonQuery();
                CloseConnection();
                bResult = true;
            }
            catch (System.Exception ex)
            {
                HandleError.AddErrorMsg(ex);
                CloseConnection();
            }
            return bResult;
        }
        /// <summary >
        /// 不返回任何结果集的执行方式，并返回错误信息
        /// </summary>
        /// <param name="strSQL"> </param>
        /// <param name="strError"> </param>
        /// <returns> </returns>
        public bool ExecuteNonQuery(string strSQL, ref string strError)
        {
            bool bResult = false;
            try
            {

                OpenConnection();
                DbCommand sc = GetCommand(strSQL);
                if (null != sc)
                    sc.ExecuteNonQuery();
                CloseConnection();
                bResult = true;
            }
            catch (System.Exception ex)
            {
                HandleError.AddErrorMsg(ex);
                // strError is written only on failure; on success it keeps whatever value the
                // caller passed in.
                strError = ex.Message;
                CloseConnection();
            }
            return bResult;
        }
        /// <summary >
        /// 不返回任何结果集的执行方式
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="IsCommonSql">是否是通用SQL语句</param>
        /// <returns></returns>
        public bool ExecuteNonQuery(string strSQL, bool IsCommonSql)
        {
            //将一般通用SQL语句转换为当前数据库识别的SQL语句
            if (IsCommonSql)
            {
                strSQL = CastSqlToSpeDBSql(strSQL);
            }
            return ExecuteNonQuery(strSQL);
        }
        /// <summary>
        /// 查询数据库中指定的视图是否存在
        /// </summary>
        /// <param name="strViewName">要查询的视图名称</param>
        /// <returns></returns>
        public abstract bool IsExistsView(string strViewName);
        /// <summary>
        /// 查询数据库中指定的表是否存在
        /// </summary>
        /// <param name="strTableName">要查询的表名称</param>
        /// <returns></returns>
        public abstract bool IsExistsTable(string strTableName);
        /// <summary>
        /// 查询指定表中是否存在指定字段
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="strColumnName"></param>
        /// <returns></returns>
        public abstract bool IsExistsColumn(string strTableName, string strColumnName);
        /// <summary>
        /// 删除指定表
        /// </summary>
        /// <param name="strTableName"></param>
        /// <returns></returns>
        public bool DropTable(string strTableName)
        {
            // The name is inserted as given, so an owner-qualified name such as OWNER.TABLE is
            // dropped the same way; a missing table ends as false with the error logged.
            return ExecuteNonQuery(" drop table " + strTableName);
        }


        /// <summary >
        /// 未通过数据集的方式，执行查询，直接返回 OleDbDataReader抽象类，实现标准的ADO.NET接口
        /// </summary>
        /// <param name="strSQL"> </param>
        /// <returns> </returns>
        public DbDataReader GetQueryReader(string strSQL)
        {
            // The reader needs the open connection, so it is not closed here; GetBlobToByteArray
            // shows the expected order of disposing the reader first and then calling
            // CloseConnection. On failure the result is null.
            DbDataReader dbReader = null;
            try
            {
                OpenConnection();
                DbCommand cmd = GetCommand(strSQL);
                if (null != cmd)
                {
                    dbReader = cmd.ExecuteReader();
                }

            }
            catch (System.Exception ex)
            {
                HandleError.AddErrorMsg(ex);
            }
            return dbReader;
        }
        public DbDataReader GetQueryReader(string strSQL, bool IsCommonSql)
        {
            //将一般通用SQL语句转换为当前数据库识别的SQL语句
            if (IsCommonSql)
            {
                strSQL = CastSqlToSpeDBSql(strSQL);
            }
            return GetQueryReader(strSQL);
        }
        /// <summary>
        /// 返回查询结果的 DataTable
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <returns>查询结果</returns>
        public DataTable GetQueryTable(string strSQL)
        {
            // Returns null on failure, so callers can tell an error apart from a query that
            // returned no rows, which yields an empty table.
            try
            {
                OpenConnection();
                DataTable myDataTable = new DataTable();
                DbDataAdapter odda = GetDbDataAdapter(strSQL);
                odda.Fill(myDataTable);
                CloseConnection();
                return myDataTable;
            }
            catch (System.Exception ex)
            {
                HandleError.AddErrorMsg(ex);
                CloseConnection();
                return null;
            }
        }
        public DataTable GetQueryTable(string strSQL, bool IsCommonSql)
        {
            //将一般通用SQL语句转换为当前数据库识别的SQL语句
            if (IsCommonSql)
            {
                strSQL = CastSqlToSpeDBSql(strSQL);
            }
            return GetQueryTable(strSQL);
        }
        /// <summary>
        /// 将通过SQL获得的表导入到，DataSet中去，效率比较高
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="strTableName"></param>
        /// <returns></returns>
        public bool AddTableToDataSet(string strSQL, string strTableName, DataSet dataSet)
        {
            // There is no explicit open because DbDataAdapter.Fill opens a closed connection for
            // the fill and closes it again, and leaves an open one open. Rows go into the DataSet
            // table named strTableName, which Fill creates if it is missing. The original
            // exception is replaced by a fixed message.
            bool bResult = true;
            try
            {
                DbDataAdapter pDataAdapter = GetDbDataAdapter(strSQL);
                pDataAdapter.Fill(dataSet,strTableName);
            }
            catch
            {
                HandleError.AddErrorMsg(new System.Exception("向DataSet中添加表是发生错误！"));
                bResult = false;
            }
            return bResult;
        }
        public bool AddTableToDataSet(string strSQL, string strTableName, DataSet dataSet,bool IsCommonSql)
        {
            //将一般通用SQL语句转换为当前数据库识别的SQL语句
            if (IsCommonSql)
            {
                strSQL = CastSqlToSpeDBSql(strSQL);
            }
            return AddTableToDataSet(strSQL, strTableName,dataSet);
        }
        /// <summary>
        /// 将标准的SQL语句转换成具体数据格式的SQL语句
        /// </summary>
        /// <param name="strSpecSQL"></param>
        /// <returns></returns>
        public string CastSpecSQLToStandardSQL(string strSpecSQL)
        {
            // The method runs the generic-to-specific translation of CastSqlToSpeDBSql, whatever
            // its name says; an empty string comes back if that translation throws.
            string strResult = "";
            try
            {
                strResult = CastSqlToSpeDBSql(strSpecSQL);
            }
            catch (System.Exception ex)
            {
                HandleError.AddErrorMsg(ex);
            }
            return strResult;
        }

        /// <summary>
        /// 通过SQL获得的表导入到，DataSet中去，效率比较高
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public DbDataAdapter GetDataAdapter(string strSQL, out DataTable dataTable)
        {
            // The command builder is created only for its side effect: it attaches to the adapter,
            // so a later Update on the returned adapter can generate insert, update and delete
            // commands from the select and write changes made to dataTable back.
            dataTable = null;
            DbDataAdapter pDataAdapter = null;
            try
            {
                dataTable = new DataTable();
                pDataAdapter = GetDbDataAdapter(strSQL);
                DbCommandBuilder cb = GetDbCommandBuilder(pDataAdapter);
                pDataAdapter.Fill(dataTable);
                return pDataAdapter;
            }
            catch (System.Exception ex)
            {
                HandleError.AddErrorMsg(ex);
                // The adapter is still returned on failure, non-null if the error came after it
                // was created, with dataTable empty or partly filled.
                return pDataAdapter;
            }
        }
        public DbDataAdapter GetDataAdapter(string strSQL, out DataTable dataTable,bool IsCommonSql)
        {
            //将一般通用SQL语句转换为当前数据库识别的SQL语句
            if (IsCommonSql)
            {
                strSQL = CastSqlToSpeDBSql(strSQL);
            }
            return GetDataAdapter(strSQL,out dataTable);
        }
        /// <summary>
        /// 检测SQL语句是否合法
        /// </summary>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        public bool CheckSQLValidity(string strSQL)
        {
            bool bResult = false;
            try
            {
                OpenConnection();
                DbCommand sc = GetCommand(strSQL);
                if (null != sc)
                {
                    //未共享事务时，在自己的事务中执行后回滚，只检查而不修改数据
                    DbTransaction pCheckTransaction = (null == sc.Transaction) ? m_Connection.BeginTransaction() : null;
                    // When the shared command already carries a transaction, the statement runs
                    // inside that transaction and is not rolled back here, so its changes remain
                    // part of it.
                    if (null != pCheckTransaction)
                        sc.Transaction = pCheckTransaction;
                    try
                    {
                        sc.ExecuteNonQuery();
                    }
                    finally
                    {
                        if (null != pCheckTransaction)
                        {
                            // Rollback sits in finally so the check leaves no changes even when
                            // execution throws; detaching the rolled-back transaction afterwards
                            // keeps CloseConnection from treating the connection as still in a
                            // transaction.
                            pCheckTransaction.Rollback();
                            sc.Transaction = null;
                        }
                    }
                }
                CloseConnection();
                bResult = true;
            }
            catch
            {
                // Any failure, a syntax error included, gives false; the logged exception carries
                // no message.
                HandleError.AddErrorMsg(new System.Exception());
                CloseConnection();
            }
            return bResult;
        }
        /// <summary>
        /// 检测SQL语句是否合法
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="IsCommonSql">是否是通用SQL语句,true:通用的SQL语句,false:针对特定数据库的SQL语句</param>
        /// <returns></returns>
        public bool CheckSQLValidity(string strSQL, bool IsCommonSql)
        {
            //将一般通用SQL语句转换为当前数据库识别的SQL语句
            if (IsCommonSql)
            {
                strSQL = CastSqlToSpeDBSql(strSQL);
            }
            return CheckSQLValidity(strSQL);
        }
        /// <summary>
        /// 检查SQLCondition查询条件的合法性
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="strSQLCondition"></param>
        /// <returns></returns>
        public bool CheckSQLConditionValidity(string strTableName, string strSQLCondition)
        {
            bool bResult = false;
            try
            {
                OpenConnection();
                // Example: table ROADS with condition ID > 3 gives select 0 from ROADS where ID >
                // 3; executing it makes the database parse and evaluate the condition without
                // returning rows to the caller.
                string strSql = "select 0 from " + strTableName + " where " + strSQLCondition;
                DbCommand sc = GetCommand(strSql);
                if (null != sc)
                    sc.ExecuteNonQuery();
                CloseConnection();
                bResult = true;
            }
            catch
            {
                HandleError.AddErrorMsg(new System.Exception());
                CloseConnection();
            }
            return bResult;
        }
        /// <summary>
        /// 检查SQLCondition查询条件的合法性
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="strSQLCondition"></param>
        /// <param name="IsCommonSql">是否是通用SQL语句,true:通用的SQL语句,fale:针对特定数据库的SQL语句</param>
        /// <returns></returns>
        public bool CheckSQLConditionValidity(string strTableName, string strSQLCondition, bool IsCommonSql)
        {
            //将一般通用SQL语句转换为当前数据库识别的SQL语句
            if (IsCommonSql)
            {
                // Only the condition is translated; the table name is used as given.
                strSQLCondition = CastSqlToSpeDBSql(strSQLCondition);
            }
            return CheckSQLConditionValidity(strTableName, strSQLCondition);
        }
        /// <summary>
        /// 读取数据库的Blob字段，并生成相应的文件
        /// </summary>
        /// <param name="strFieldName">Blob字段名称</param>
        /// <param name="strSQL">Blob字段的查询语句</param>
        /// <param name="strFilePath">文件生成目录</param>
        /// <returns></returns>
        public bool GetBlobToFile(string strSQL, string strFieldName, string strFilePath)
        {
            bool bResult = false;
            try
            {
                byte[] byteData = GetBlobToByteArray(strSQL, strFieldName);
                // With no bytes (failed query, no row, or a value that could not be read as bytes)
                // the call returns false before any file is touched.
                if (byteData == null)
                    return false;
                // FileMode.Create would truncate an existing file anyway; deleting first means a
                // file that cannot be deleted fails the call before anything is written.
                if (File.Exists(strFilePath))
                    File.Delete(strFilePath);

                using (FileStream fs = new FileStream(strFilePath, FileMode.Create))
                {
                    fs.Write(byteData, 0, byteData.Length);
                }
                bResult = true;
            }
            catch
            {
                HandleError.AddErrorMsg(new System.Exception());
            }
            return bResult;
        }
        /// <summary>
        /// 读取数据库中的Blob字段
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="strFieldName"></param>
        /// <returns></returns>
        public byte[] GetBlobToByteArray(string strSQL, string strFieldName)
        {
            byte[] byteData = null;
            try
            {
                OpenConnection();
                using (DbDataReader dbReader = GetQueryReader(strSQL))
                {
                    // Only the first row is read. A DBNull value fails the byte[] cast, and a null
                    // reader from a failed query fails on Read; both end in the catch and return
                    // null.
                    if (dbReader.Read())
                        byteData = (byte[])dbReader[strFieldName];
                }
                // The using block has disposed the reader before the connection is closed.
                CloseConnection();
            }
            catch
            {
                HandleError.AddErrorMsg(new System.Exception());
                CloseConnection();
            }
            return byteData;
        }

		#region 维护接口

		/// <summary>
		/// These expose the shared connection and command, so a caller can begin a transaction on
		/// the connection and attach it with SetDbTransaction; while it is attached, every command
		/// this helper runs joins it and CloseConnection leaves the connection open.
		/// </summary>
		public DbConnection GetDbConnection()
		{
			return m_Connection;
		}

		public void SetDbTransaction(DbTransaction pDbTransaction)
		{
			// Passing null detaches the transaction, so CloseConnection closes the connection
			// again.
			m_DbCommand.Transaction = pDbTransaction;
		}

		public DbTransaction GetCommandTransaction()
		{
			return m_DbCommand.Transaction;
		}

		public DbCommand GetDbCommand()
		{
			return m_DbCommand;
		}

		#endregion

	}
}
