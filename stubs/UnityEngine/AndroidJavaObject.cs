// A stand-in for the engine's bridge to Android's Java objects, not the engine: there is no Java
// runtime here.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
    }
}
