/*
 * Hands out ETTasks that stay pending until FlushResult completes every collected one at once. It
 * then empties the list, so tasks added afterwards wait for the next flush. The generic form gives
 * every waiter the same value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ETModel
{
	public class TaskList
	{
		public List<ETTaskCompletionSource> tcsList = new List<ETTaskCompletionSource>();

        public TaskList()
		{
		}

		/// <summary>
		/// 返回的ETTask只在FlushResult后才有结果,其他地方不要使用
		/// </summary>
		/// <returns></returns>
		public ETTask AddTask()
		{
			ETTaskCompletionSource tcs = new ETTaskCompletionSource();
			tcsList.Add(tcs);
			return tcs.Task;
		}
		
		public virtual void FlushResult()
		{
			foreach (ETTaskCompletionSource tcs in tcsList)
			{
				// TrySetResult does not fail on a source that is already complete. The null check
				// covers null entries written straight into the public list.
				tcs?.TrySetResult();
			}
			tcsList.Clear();
		}
	}


	public class TaskList<T>
	{
		public List<ETTaskCompletionSource<T>> tcsList = new List<ETTaskCompletionSource<T>>();

        public TaskList()
		{
		}

		/// <summary>
		/// 返回的ETTask<T>只在FlushResult(T value)后才有结果,其他地方不要使用
		/// </summary>
		/// <returns></returns>
		public ETTask<T> AddTask()
		{
			ETTaskCompletionSource<T> tcs = new ETTaskCompletionSource<T>();
			tcsList.Add(tcs);
			return tcs.Task;
		}

		/// <summary>
		/// value此时已经向下传出去了,外面的程序可能还要用,如若清空或者重置记得复制一份
		/// </summary>
		/// <param name="value"></param>
		public virtual void FlushResult(T value)
		{
			foreach (ETTaskCompletionSource<T> tcs in tcsList)
			{
				// All waiters receive the same value instance, so they share any mutable object.
				tcs?.TrySetResult(value);
			}
			tcsList.Clear();
		}
	}
}
