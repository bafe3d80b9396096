using System;
using Privotec.Core;

namespace Privotec.Interface
{
	/// <summary>
	/// 排序接口
	/// </summary>
	public interface ISecuritySortedAble
	{
		/// <summary>
		/// 设置排序的类型
		/// </summary>
		void SetSortOrderType(SortOrder order);
          /// <summary>
          /// 对当前操作的块进行排序响应
          /// </summary>
          event Action<bool> SecurityGridSortingEventhandler;
       }
}
