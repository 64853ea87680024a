using System;

namespace Belsalia.Extand
{
    /// <summary>
    /// 执行结果：Result 为 0 表示成功，其他为各方法自己的错误代码；Message 为提示信息
    /// </summary>
    [Serializable]
    public class ResultData
    {
        public int Result;
        public string Message;
    }

    /// <summary>
    /// 应用程序的版本信息
    /// </summary>
    public class SoftInfo
    {
        public string Company;
    }
}
