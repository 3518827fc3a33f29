/*
 * Gives out rising positive int IDs per instance, starting at 2, and restarts at 1, logging an
 * error, once the counter wraps negative.
 */
namespace Common
{
	/// <summary>
	/// 对动态产生的ID进行管理，确保不重复
	/// </summary>
	public class DynamicIDGenerater
	{
		private int LogicIDIndex { get; set; } = 1;
		public int GetLogicID()
		{
			var newId = ++LogicIDIndex;
			if (newId > 0)
				return newId;

			//如果溢出，会把之前没有释放的ID进行清理，所以要在游戏结束后清理
			LoggerLib.Error("Global player logic id overflow!");
			LogicIDIndex = 0;
			newId = ++LogicIDIndex;
			return newId;
		}
	}
}
