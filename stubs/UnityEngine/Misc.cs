// Stand-in for UnityEngine.SceneManagement, UnityEngine.InputSystem.UI and Unity.Behavior (types named by a using): not the real libraries.
namespace UnityEngine.SceneManagement
{
    // src/ only names the namespace; no scene is ever loaded here.
    public static class SceneManager
    {
    }
}

namespace UnityEngine.InputSystem.UI
{
    // src/ only names the namespace; the host clicks UI by name instead.
    public class InputSystemUIInputModule
    {
    }
}

namespace Unity.Behavior
{
    [System.AttributeUsage(System.AttributeTargets.Enum)]
    public class BlackboardEnumAttribute : System.Attribute
    {
    }
}
