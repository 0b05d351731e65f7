using System;
using System.Data.Common;
using System.Data;

namespace RENVILIX.FsDatabase.Core
{
    /// <summary>
    /// FSDB字段属性结构
    /// </summary>
   public struct FsStructField
   {
       /// <summary>
       /// 字段名称
       /// </summary>
       public string FieldName;

       /// <summary>
       /// 字段类型:
       /// 整数类型:FdInteger
       /// 小数类型:FdDecimal
       /// 字符串类型:FdVarChar, String 后面跟括号，表示长度
       /// 二进制类型:FsBinary
       /// 日期类型:FdDate
       /// </summary>
       public string FieldType;

       /// <summary>
       /// 字段是否可空
       /// </summary>
       public bool IsNullable;

       /// <summary>
       /// 其它属性
       /// </summary>
       public string strOthers;
   }

   /// <summary>
   ///  数据库连接类型
   /// </summary>
   public enum enumDbConnType
    { 
        /// <summary>
        /// The numeric values may be stored or passed as integers elsewhere; keep them fixed when
        /// adding members.
        /// </summary>
        enumDbConnAccess=1,
        enumDbConnOracle=2,
        enumDbConnSqlServer=3
    }
   /// <summary>
   /// 数据库助手接口
   /// </summary>
   public interface IFsDBHelper
    {
        /// <summary>
        /// 数据库连接类型
        /// </summary>
        enumDbConnType DbConnType
        {
            // Fixed at construction; the value is passed to the base constructor.
            get;
        }

        /// <summary>
        /// 数据库连接参数
        /// </summary>
        string[] DbConnPars
        {
            // The meaning of each position depends on the connection type: the SQL Server helper
            // wants exactly four values, the Access helper one to three with the file path first.
            get;
        }

        /// <summary>
        /// 与相应的数据库建立连接，确认操作是否成功
        /// </summary>
        string OpenConnection();

        /// <summary>
        /// 断开当前数据库的连接，释放资源
        /// </summary>
        void CloseConnection();

        /// <summary>
        /// 测试当前数据库连接是否正常
        /// </summary>
        bool TestConnection();


        /// <summary>
        /// 删除一个表
        /// </summary>
        /// <param name="strTableName">表名</param>
        bool DropTable(string strTableName);

        /// <summary>
        /// 执行一个返回单一值的SQL语句
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        object ExecuteScalar(string strSQL);

        /// <summary>
        /// 执行一个返回单一值的SQL语句
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <param name="IsCommonSql">是否是通用SQL语句</param>
        object ExecuteScalar(string strSQL, bool IsCommonSql);

        /// <summary>
        /// 执行一个增、删、改的SQL语句，不返回结果
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        bool ExecuteNonQuery(string strSQL);

        /// <summary>
        /// 执行一个增、删、改的SQL语句，不返回结果(当有错误时，错误信息通过参数返回）
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <param name="strError">错误信息</param>
        bool ExecuteNonQuery(string strSQL, ref string strError);

        /// <summary>
        /// 执行一个增、删、改的SQL语句，不返回结果
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <param name="IsCommonSql">是否是通用的SQL语句</param>
        bool ExecuteNonQuery(string strSQL, bool IsCommonSql);


        /// <summary>
        /// 通过SQL语句向一个数据集中增加一个表
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <param name="strTableName">表名，不可重复</param>
        /// <param name="dataSet">数据集</param>
        bool AddTableToDataSet(string strSQL, string strTableName, DataSet dataSet);

        /// <summary>
        /// 通过SQL语句向一个数据集中增加一个表
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <param name="strTableName">表名，不可重复</param>
        /// <param name="dataSet">数据集</param>
        /// <param name="IsCommonSql">是否是通用的SQL语句</param>
        bool AddTableToDataSet(string strSQL, string strTableName, DataSet dataSet, bool IsCommonSql);

        /// <summary>
        /// 取得指定表的指定字段最大值
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strFieldName">字段名</param>
        int GetCurrentMaxID(string strTableName, string strFieldName);

        /// <summary>
        /// 判断指定的视图表是否存在
        /// </summary>
        /// <param name="strViewName">视图名</param>
        bool IsExistsView(string strViewName);

        /// <summary>
        /// 判断指定的表是否存在
        /// </summary>
        /// <param name="strTableName">表名</param>
        bool IsExistsTable(string strTableName);


        /// <summary>
        /// 判断指定的表是否存在指定的字段
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strColumnName">字段名</param>
        bool IsExistsColumn(string strTableName, string strColumnName);


        /// <summary>
        /// 判断指定列的类型和指定的类型是否一致
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strColumnName">列名称</param>
        /// <param name="strNewColumnType">指定类型</param>
        bool IsColumnTypeSame(string strTableName, string strColumnName, string strNewColumnType);


        /// <summary>
        /// 新建指定表
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="fsTableFields">字段属性数组</param>
        bool CreateTable(string strTableName, FsStructField[] fsTableFields);

        /// <summary>
        /// 为指定表添加一个字段
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="fsTableField">字段属性</param>
        bool AddTableField(string strTableName, FsStructField fsTableField);

        /// <summary>
        /// 删除表中的一个字段
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strFieldName">字段属性</param>
        bool DeleteTableField(string strTableName, string strFieldName);

        /// <summary>
        /// 改变指定表的列的类型和长度
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strColumnName">列名称</param>
        /// <param name="fsTableField">列属性</param>
        /// <returns></returns>
        bool AlterColumnTypeInfo(string strTableName, string strColumnName, FsStructField fsTableField);

        /// <summary>
        /// 检查SQL语句的合法性（可以适用于INSERT、DELETE、UPDATE与CREATE语句）
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        bool CheckSQLValidity(string strSQL);

        /// <summary>
        /// 检查SQL语句的合法性（可以适用于INSERT、DELETE、UPDATE与CREATE语句）
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <param name="IsCommonSql">是否是通用的SQL语句</param>
        bool CheckSQLValidity(string strSQL, bool IsCommonSql);

        /// <summary>
        /// 检查SQL只含有条件语句的合法性
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strSQLCondition">SQL条件语句</param>
        bool CheckSQLConditionValidity(string strTableName, string strSQLCondition);

        /// <summary>
        /// 检查SQL只含有条件语句的合法性
        /// </summary>
        /// <param name="strTableName">表名</param>
        /// <param name="strSQLCondition">SQL条件语句</param>
        /// <param name="IsCommonSql">是否是通用的SQL语句</param>
        bool CheckSQLConditionValidity(string strTableName, string strSQLCondition, bool IsCommonSql);

        /// <summary>
        /// 取得当前数据库中所有表的表名
        /// </summary>
        string[] GetAllTableNames();



        #region BLOB型字段的相关处理
        /// <summary>
        /// 将文件插入BLOB型字段
        /// </summary>
        /// <param name="strSQL">插入指定表中BLOB型字段的SQL语句</param>
        /// <param name="strBlobFieldName">BLOB型字段的名称</param>
        /// <param name="strFilePath">文件位置</param>
        bool InsertBlobField(string strSQL, string strBlobFieldName, string strFilePath);

        /// <summary>
        /// 将文件插入BLOB型字段
        /// </summary>
        /// <param name="strSQL">插入指定表中BLOB型字段的SQL语句</param>
        /// <param name="strBlobFieldName">BLOB型字段的名称</param>
        /// <param name="byteFile">文件</param>
        bool InsertBlobField(string strSQL, string strBlobFieldName, Byte[] byteFile);

        /// <summary>
        /// 将BLOB型字段内容写到本地文件中
        /// </summary>
        /// <param name="strSQL">查询BLOB型字段的SQL语句</param>
        /// <param name="strFieldName">BLOB型字段的名称</param>
        /// <param name="strFilePath">文件位置</param>
        bool GetBlobToFile(string strSQL, string strFieldName, string strFilePath);

        /// <summary>
        /// 读取BLOB型字段内容导出到字符数组中
        /// </summary>
        /// <param name="strSQL">查询BLOB型字段的SQL语句</param>
        /// <param name="strFieldName">BLOB型字段的名称</param>
        Byte[] GetBlobToByteArray(string strSQL, string strFieldName);
        #endregion


        #region 为特定数据库提供服务
        /// <summary>
        /// 将数据库特定的SQL语句转换为标准SQL语句
        /// </summary>
        /// <param name="strSpecSQL">SQL语句</param>
        string CastSpecSQLToStandardSQL(string strSpecSQL);

        /// <summary>
        /// 通过SQL语句返回DataReader
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        DbDataReader GetQueryReader(string strSQL);

        /// <summary>
        /// 通过SQL语句返回DataReader
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <param name="IsCommonSql">是否是通用的SQL语句</param>
        DbDataReader GetQueryReader(string strSQL, bool IsCommonSql);

        /// <summary>
        /// 通过SQL语句返回本地数据表DataTable
        /// </summary>
        /// <param name="strSQL">查询数据的SQL语句</param>
        DataTable GetQueryTable(string strSQL);

        /// <summary>
        /// 通过SQL语句返回本地数据表DataTable
        /// </summary>
        /// <param name="strSQL">查询数据的SQL语句</param>
        /// <param name="IsCommonSql">是否是通用的SQL语句</param>
        DataTable GetQueryTable(string strSQL, bool IsCommonSql);

        /// <summary>
        /// 返回一个DataAdapter和相应的DataTable
        /// </summary>
        /// <param name="strSQL">查询数据的SQL语句</param>
        /// <param name="dataTable">DataTable，执行Update方法后自动修改该DataTable</param>
        DbDataAdapter GetDataAdapter(string strSQL, out DataTable dataTable);

        /// <summary>
        /// 返回一个DataAdapter和相应的DataTable
        /// </summary>
        /// <param name="strSQL">查询数据的SQL语句</param>
        /// <param name="dataTable">DataTable，执行Update方法后自动修改该DataTable</param>
        /// <param name="IsCommonSql">是否是通用的SQL语句</param>
        DbDataAdapter GetDataAdapter(string strSQL, out DataTable dataTable, bool IsCommonSql);

        /// <summary>
        /// 返回已连接的数据库连接
        /// </summary>
        DbConnection GetDbConnection();

        /// <summary>
        /// 返回数据库命令之间的公用事务
        /// </summary>
        DbTransaction GetCommandTransaction();

        /// <summary>
        /// 返回执行命令的对象
        /// </summary>
        DbCommand GetDbCommand();

        /// <summary>
        /// 设置数据库命令之间的公用事务
        /// </summary>
        /// <param name="pDbTransaction">DbTransaction</param>
        void SetDbTransaction(DbTransaction pDbTransaction);
        #endregion
    }
}
