using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A place within a scroll view's content that a selector can scroll to, by id.
    /// </summary>
    public interface IUiLocator
    {
        string Id { get; }

        Vector2 Position { get; }

        bool Active { get; }
    }
}
