using Lanvivia.Maths;
using UnityEngine;

namespace Lanvivia.Hierarchy
{
    /// <summary>
    /// A pose in world space.
    /// </summary>
    public interface ILocator
    {
        Vector3 position { get; }
        Quaternion rotation { get; }
        Vector3 scale { get; }
        Normal forward { get; }
    }

    public interface IMutableLocator : ILocator
    {
        new Vector3 position { get; set; }
        new Quaternion rotation { get; set; }
        new Vector3 scale { get; set; }
    }

    /// <summary>
    /// A locator backed by a transform, which components and children can be added to.
    /// </summary>
    public interface IComponentLocator : ILocator
    {
        TComponent AcquireComponent<TComponent>() where TComponent : Component;

        GameObject InstantiateChild(GameObject prefab);

        GameObject InstantiateChild(GameObject prefab, Vector3 position, Quaternion rotation);
    }
}
