/*
 * Holds a set of update delegates and calls each one whenever Update runs. A delegate is dropped
 * as soon as it returns UpdateState.Finished. The class also records the peak set size and the
 * number of additions for DebugInfo.
 */
using Lanvivia.Collections.Generic;
using UnityEngine;

namespace Lanvivia.Execution
{
	public class UpdateCollection : UnityScriptableObject
	{
		private int maxDelegates;
		/// <summary>
		/// Counts every AddDelegate call, including calls for a delegate already in the set, so it
		/// can exceed the peak.
		/// </summary>
		private int totalDelegates;

		private DeferredHashSet<UpdateDelegate> delegates = new DeferredHashSet<UpdateDelegate>();

		public UpdateCollection()
		{
		}

		public void AddDelegate(UpdateDelegate delegateToAdd)
		{
			delegates.Add(delegateToAdd);
			totalDelegates++;
		}

		public void RemoveDelegate(UpdateDelegate delegateToRemove)
		{
			delegates.Remove(delegateToRemove);
		}

		public void Update()
		{
			// A delegate that returns Finished is removed from inside this loop over the same set,
			// through RemoveDelegate.
			foreach (var updateDelegate in delegates)
			{
				UpdateState updateState = updateDelegate();

				if (updateState == UpdateState.Finished)
				{
					RemoveDelegate(updateDelegate);
				}
			}

			// Sampled once per Update, after this pass has requested its removals.
			if (maxDelegates < delegates.Count)
			{
				maxDelegates = delegates.Count;
			}
		}

		public class DebugInfo
		{
			private UpdateCollection owner;

			public DebugInfo(UpdateCollection owner)
			{
				this.owner = owner;
			}

			public int MaxDelegates
			{
				get { return owner.maxDelegates; }
			}

			public int TotalDelegates
			{
				get { return owner.totalDelegates; }
			}

			public IEnumerable<UpdateDelegate> Delegates
			{
				get { return owner.delegates; }
			}
		}
	}
}
