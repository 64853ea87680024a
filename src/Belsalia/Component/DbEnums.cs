namespace Belsalia.Component
{
	/// <summary>
	/// 资源类型（与 DbPopem.ResourceType 相同：1 存储设备，2 文件夹，3 文件）
	/// </summary>
	public enum DbImpart { Soft = 3 }
	public enum ObjectType { Album = 3 }

	/// <summary>
	/// 日志对象（DbLog.RelationType）、操作（DbLog.OperateType）与去重分钟数
	/// </summary>
	public enum DbLogMaster { File = 9 }
	public enum DbLogChild { _File_Read = 6 }
	public enum DbLogLevel { Middle = 1440 }

	/// <summary>
	/// 分级类型（DbLevel.Type）：2 为超级管理员
	/// </summary>
	public enum DbOwner { Manager = 2 }
}
