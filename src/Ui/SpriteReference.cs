using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Lanvivia.Ui
{
    /// <summary>
    /// Lets a sprite be assigned in the inspector and read from a GameObject.
    /// </summary>
    public class SpriteReference : MonoBehaviour
    {
        public Sprite sprite;
    }
}
