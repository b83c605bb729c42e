/*
 * Holds a named loading task with an integer size, and sums the sizes of a set of tasks.
 */
using PRIBEVAN.Storage;
using System.Collections.Generic;

namespace PRIBEVAN
{
	public class LoadTask : INamed
	{
		public string Name
		{
			get;
			set;
		}

		public int Size
		{
			get;
			set;
		}

		public LoadTask(string name, int size)
		{
			Name = name;
			Size = size;
		}

		/// <summary>
		/// Non-positive sizes are logged but still added. For example, sizes 3, 0 and 2 give 5,
		/// with one error logged.
		/// </summary>
		public static int GetTotalSize(IEnumerable<LoadTask> tasks)
		{
			var totalSize = 0;
			foreach(var task in tasks)
			{
				if(task.Size <= 0)
				{
					Log.Error("Loading", "Task size was not 1 or more: " + task.Name);
				}
				totalSize += task.Size;
			}
			return totalSize;
		}
	}
}
