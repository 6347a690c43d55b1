/*
 * Steps an enumerator by hand, one Update call at a time. Nested enumerators go on a stack so each
 * runs to completion before its parent resumes. isFinished and isUpdating both read the stack
 * depth. Dispose nulls the stack, after which Update and both properties would throw.
 */
using System.Collections;
using UnityEngine;

using Lanvivia.Collections.Generic;

namespace Lanvivia.Execution
{
	public class CoroutineWrapper : System.IDisposable
	{
		private Stack<IEnumerator> currentEnumerators;

		public CoroutineWrapper(IEnumerator enumerator)
		{
			currentEnumerators = new Stack<IEnumerator>();
			currentEnumerators.Push(enumerator);
		}

		public bool isFinished
		{
			get { return (currentEnumerators.Count == 0); }
		}

		public bool isUpdating
		{
			get { return (currentEnumerators.Count > 0); }
		}

		public void Dispose()
		{
			currentEnumerators = null;
		}

		/// <summary>
		/// Returns the next YieldInstruction to wait on. It returns null both for a plain yielded
		/// value and once the whole stack has ended, and isFinished tells the two apart.
		/// </summary>
		public YieldInstruction Update()
		{
			while (currentEnumerators.Count > 0)
			{
				IEnumerator currentEnumerator = currentEnumerators.Peek();
				bool moveNext = currentEnumerator.MoveNext();

				if (moveNext)
				{
					var currentObject = currentEnumerator.Current;
					YieldInstruction currentYieldInstruction = currentObject as YieldInstruction;

					if (currentYieldInstruction != null)
					{
						return currentYieldInstruction;
					}
					else
					{
						IEnumerator nestedEnumerator = currentObject as IEnumerator;

						if (nestedEnumerator != null)
						{
							currentEnumerators.Push(nestedEnumerator);
						}
						else
						{
							// currentYieldInstruction is null on this path, so a plain yielded
							// value comes out as null.
							return currentYieldInstruction;
						}
					}
				}
				else
				{
					currentEnumerators.Pop();
				}
			}

			return null;
		}
	}
}
