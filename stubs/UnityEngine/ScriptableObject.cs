// Stand-in for UnityEngine (ScriptableObject): not the real library.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return System.Activator.CreateInstance<T>();
        }
    }
}
