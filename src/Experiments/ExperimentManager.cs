/*
 * Abstract manager for experiments. Subclasses prepare for activation and switch on one variant of
 * a named experiment, and Initialise does nothing unless overridden.
 */
using UnityEngine;

namespace Lanvivia.Experiments
{
	public abstract class ExperimentManager : Manager
	{
		protected ExperimentManager()
		{

		}

		public virtual void Initialise()
		{

		}

		protected abstract void PrepareForActivate();

		protected abstract void ActivateExperimentVariant(string experiment, string variant);
	}
}
