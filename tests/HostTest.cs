using System;
using System.IO;
using Lanvivia.Hierarchy;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts from a reset host with its own data folder, and fails if the engine logged
    /// an error.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        protected HostTest()
        {
            Host.Reset();
            Host.DataFolder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
        }

        public virtual void Dispose()
        {
            Assert.True(Host.LoggedErrors.Count == 0, string.Join("\n", Host.LoggedErrors));
            Host.Reset();
        }

        /// <summary>
        /// Loads a scene holding one starter, as the example does, and steps a frame so it starts.
        /// </summary>
        protected static TInitialiser StartScene<TInitialiser>(string sceneName = "Main") where TInitialiser : Initialiser
        {
            // The peer-to-peer id types are registered once a process, and a new process starts
            // without the registration an earlier program in this one left.
            Lanvivia.Networking.PeerToPeer.Unet.UnetManager.Shutdown();
            Func<TInitialiser> starter = AddStarterScene<TInitialiser>(sceneName);
            Host.Start(sceneName);
            Host.Step();
            return starter();
        }

        /// <summary>
        /// Steps frames until the condition holds, for work that finishes on other threads.
        /// </summary>
        protected static void StepUntil(Func<bool> condition)
        {
            DateTime giveUp = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < giveUp, "Timed out");
                System.Threading.Thread.Sleep(1);
                Host.Step();
            }
        }

        /// <summary>
        /// Names a scene holding one starter; the function gives the starter once the scene is built.
        /// </summary>
        protected static Func<TInitialiser> AddStarterScene<TInitialiser>(string sceneName) where TInitialiser : Initialiser
        {
            TInitialiser initialiser = null;
            Host.AddScene(sceneName, () => initialiser = new GameObject("Initialiser").AddComponent<TInitialiser>());
            return () => initialiser;
        }
    }
}
