using System;
using Lanvivia.Hierarchy;

namespace Lanvivia.UnityWrapper
{
    /// <summary>
    /// Remembers that a behaviour was set up, so its Start can check it before it runs.
    /// </summary>
    public struct BehaviourSetupHandler
    {
        private IInitialiser initialiser;

        public void RegisterSetup(IInitialiser initialiser, Type setupType)
        {
            this.initialiser = initialiser;
        }

        /// <summary>
        /// Throws for a behaviour that starts without having been set up.
        /// </summary>
        public void Validate(string pathOfNames)
        {
            if (initialiser == null)
            {
                throw new InvalidOperationException("The behaviour at '" + pathOfNames + "' was not set up before it started.");
            }
        }
    }
}
