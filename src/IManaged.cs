using System;
using Lanvivia.NotificationManagement;

namespace Lanvivia
{
    /// <summary>
    /// An object whose lifetime a manager owns: OnInitialise when registered, OnShutdown when
    /// released.
    /// </summary>
    public interface IManaged<TManager> : IListenAndNotify, IDisposable where TManager : Manager
    {
        void OnInitialise(TManager ownerManager);

        void OnShutdown();
    }
}
