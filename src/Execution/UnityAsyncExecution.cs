/*
 * A MonoBehaviour that hosts executors. It forwards the engine's Update, LateUpdate and
 * FixedUpdate to one UpdateCollection per UpdateType. It also starts and stops coroutines for
 * CoroutineExecutor and records which executor owns which Coroutine. The public StartCoroutine and
 * StopCoroutine members are hidden and throw, so calls through this type must use
 * CreateCoroutineForExecutor and CancelCoroutineExecutor, which reach the engine through base. The
 * nested DebugInfo only reads the counters and maps.
 */
using System.Collections;
using UnityEngine;

namespace Lanvivia.Execution
{
	/// <summary>
	/// Exposes Unity's Coroutine and Update methods.
	/// </summary>
	public class UnityAsyncExecution : MonoBehaviour
	{
		/// <summary>
		/// Peak number of executor entries, sampled right after each coroutine that survives its
		/// first step. It only ever grows.
		/// </summary>
		private int maxConcurrentCoroutines;
		/// <summary>
		/// Counts only coroutines still registered after StartCoroutine returns, so one that
		/// finished in its first step is not counted.
		/// </summary>
		private int totalSpawnedCoroutines;

		private Lanvivia.Collections.Generic.Dictionary<UpdateType, UpdateCollection> collectionsByType = new Lanvivia.Collections.Generic.Dictionary<UpdateType, UpdateCollection>();
		
		/// <summary>
		/// One entry per running CoroutineExecutor. The entry is added before its coroutine starts
		/// and removed by CancelCoroutineExecutor, which can run while the engine is still inside
		/// StartCoroutine.
		/// </summary>
		private Collections.Generic.DeferredDictionary<CoroutineExecutor, Coroutine> coroutinesByExecutor = new Collections.Generic.DeferredDictionary<CoroutineExecutor, Coroutine>();

		public UnityAsyncExecution()
		{

		}

		private void Update()
		{
			//run the update delegates
			UpdateCollection updateCollection;
			// No collection exists for an update type until its first delegate is added, so this
			// lookup can miss.
			if (collectionsByType.TryGetValue(UpdateType.Update, out updateCollection))
			{
				updateCollection.Update();
			}
		}

		private void LateUpdate()
		{
			//run the late update delegates
			UpdateCollection lateUpdateCollection;
			if (collectionsByType.TryGetValue(UpdateType.LateUpdate, out lateUpdateCollection))
			{
				lateUpdateCollection.Update();
			}
		}

		private void FixedUpdate()
		{
			UpdateCollection fixedUpdateCollection;
			if (collectionsByType.TryGetValue(UpdateType.FixedUpdate, out fixedUpdateCollection))
			{
				fixedUpdateCollection.Update();
			}
		}

		public void AddUpdateDelegate(UpdateDelegate delegateToAdd, UpdateType updateType = UpdateType.Update)
		{
			UpdateCollection collection;
			if (!collectionsByType.TryGetValue(updateType, out collection))
			{
				// Created lazily as a ScriptableObject and kept for the life of this component,
				// even after all its delegates are removed.
				collection = ScriptableObject.CreateInstance<UpdateCollection>();
				collectionsByType.Add(updateType, collection);
			}

			collection.AddDelegate(delegateToAdd);
		}

		public void RemoveUpdateDelegate(UpdateDelegate delegateToRemove, UpdateType updateType = UpdateType.Update)
		{
			// Expects a collection for updateType to exist already, and only AddUpdateDelegate
			// creates one.
			var collection = collectionsByType[updateType];
			collection.RemoveDelegate(delegateToRemove);
		}

		public Coroutine CreateCoroutineForExecutor(IEnumerator enumerator, CoroutineExecutor executor)
		{
			// Stored before starting, because the engine steps the enumerator inside
			// StartCoroutine and an executor that ends at once looks its coroutine up then.
			coroutinesByExecutor.Add(executor, null);

			// base is required because this class hides StartCoroutine with a version that throws.
			var unityCoroutine = base.StartCoroutine(enumerator);

			// An executor that ended at once has removed itself already and gets no coroutine.
			if (!coroutinesByExecutor.ContainsKey(executor))
			{
				return null;
			}

			// Replaces the null placeholder with the real handle once the coroutine has survived
			// its first step.
			coroutinesByExecutor[executor] = unityCoroutine;

			// Example: with three executors registered, a fourth raises Count to 4 and the peak
			// from 3 to 4.
			if (maxConcurrentCoroutines < coroutinesByExecutor.Count)
			{
				maxConcurrentCoroutines = coroutinesByExecutor.Count;
			}

			totalSpawnedCoroutines++;

			return unityCoroutine;
		}

		public void CancelCoroutineExecutor(CoroutineExecutor executor)
		{
			// Indexed before the IsExecuting check, so the executor must still have an entry here.
			// A stopped executor keeps its entry until this call removes it.
			var coroutine = coroutinesByExecutor[executor];

			// IsExecuting is false when the executor's handle was already cleared, such as after
			// Cancel or a first-step finish. StopCoroutine is then skipped, but the entry is
			// removed either way.
			if (executor.IsExecuting)
			{
				base.StopCoroutine(coroutine);
			}

			coroutinesByExecutor.Remove(executor);
		}

		#region unity hiding

		/// <summary>
		/// Each member in this region hides the MonoBehaviour member with new and throws. Calls
		/// made through a UnityAsyncExecution reference therefore fail, and only base calls reach
		/// the engine's coroutine API.
		/// </summary>
		public new Coroutine StartCoroutine(string methodName)
		{
			throw new System.NotSupportedException("Method is not supported in the Lanvivia engine.");
		}

		public new Coroutine StartCoroutine(string methodName, object value)
		{
			throw new System.NotSupportedException("Method is not supported in the Lanvivia engine.");
		}

		public new Coroutine StartCoroutine(IEnumerator enumerator)
		{
			throw new System.NotSupportedException("Method is not supported in the Lanvivia engine.");
		}

		public new Coroutine StartCoroutine_Auto(IEnumerator enumerator)
		{
			throw new System.NotSupportedException("Method is not supported in the Lanvivia engine.");
		}

		public new void StopCoroutine(string methodName)
		{
			throw new System.NotSupportedException("Method is not supported in the Lanvivia engine.");
		}

		public new void StopCoroutine(Coroutine coroutine)
		{
			throw new System.NotSupportedException("Method is not supported in the Lanvivia engine.");
		}

		public new void StopCoroutine(IEnumerator enumerator)
		{
			throw new System.NotSupportedException("Method is not supported in the Lanvivia engine.");
		}

		public new void StopAllCoroutines()
		{
			throw new System.NotSupportedException("Method is not supported in the Lanvivia engine.");
		}

		#endregion

		/// <summary>
		/// Read-only view for debug display. It keeps the owner and reads live values on each
		/// access rather than a snapshot.
		/// </summary>
		public class DebugInfo
		{
			private UnityAsyncExecution owner;

			public DebugInfo(UnityAsyncExecution owner)
			{
				this.owner = owner;
			}

			public bool TryGetDebugInfoForUpdateType(UpdateType updateType, out UpdateCollection.DebugInfo debugInfo)
			{
				UpdateCollection updateCollection;
				if (owner.collectionsByType.TryGetValue(updateType, out updateCollection))
				{
					debugInfo = new UpdateCollection.DebugInfo(updateCollection);
					return true;
				}
				else
				{
					debugInfo = null;
					return false;
				}
			}

			public int MaxConcurrentCoroutines
			{
				get { return owner.maxConcurrentCoroutines; }
			}

			public int TotalSpawnedCoroutines
			{
				get { return owner.totalSpawnedCoroutines; }
			}

			public Lanvivia.Collections.Generic.IEnumerable<CoroutineExecutor> CoroutineExecutors
			{
				get { return owner.coroutinesByExecutor.Keys; }
			}
		}
	}
}
