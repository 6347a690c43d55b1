/*
 * An empty component type deriving from UnityBehaviour; it adds no members of its own.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
    public class AddSceneToBuild : UnityBehaviour
    {}
}
