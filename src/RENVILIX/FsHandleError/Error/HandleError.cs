using System;

namespace RENVILIX.FsHandleError.Error
{
    /// <summary>
    /// 错误处理：将异常信息报告到标准错误流
    /// </summary>
    public static class HandleError
    {
        /// <summary>
        /// 报告一个异常，其信息占一行
        /// </summary>
        /// <param name="ex">异常</param>
        public static void AddErrorMsg(Exception ex)
        {
            Console.Error.WriteLine(ex.Message.ReplaceLineEndings(" "));
        }
    }
}
