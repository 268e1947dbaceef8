/*
 * Collects DefProblem entries under a task label. Add skips nulls and already contained items, and
 * any error sets TaskExecuted to false; a constructor concatenates two lists.
 */
using System.Collections.Generic;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core
{
	[LanronoSerializable]
	public class DefProblemList : List<DefProblem>
	{
		public string TaskLabel { get; }
		public bool? TaskExecuted { get; set; }

		public DefProblemList(string taskLabel)
		{
			TaskLabel = taskLabel;
		}

		public DefProblemList(DefProblemList oldList, DefProblemList newList)
		{
			if (oldList != null)
				AddRange(oldList);
			if (newList != null)
			{
				// Labels "Load" and "Save" join as "Load, Save"; without an old list, the new
				// label stands alone.
				TaskLabel = oldList != null ? oldList.TaskLabel + ", " + newList.TaskLabel : newList.TaskLabel;
				TaskExecuted = newList.TaskExecuted;
				AddRange(newList);
			}
		}

		public new void Add(DefProblem item)
		{
			if (item == null)
				return;

			// Placed before the duplicate check, so a repeated error still marks the task failed.
			if (item.ProblemType == DefProblem.DefProblemType.Error)
				TaskExecuted = false;

			if (Contains(item))
				return;

			base.Add(item);
		}
	}
}
