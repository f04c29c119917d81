// Stand-in for UnityEngine (Debug): not the real library.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(Text(message));
        }

        /// <summary>
        /// The context object is ignored here; Unity uses it to highlight that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context)
        {
            System.Console.WriteLine(Text(message));
        }

        public static void LogError(object message)
        {
            System.Console.WriteLine("Error: " + Text(message));
        }

        public static void LogException(System.Exception exception)
        {
            System.Console.WriteLine(exception);
        }

        // Draws nothing: there is no screen.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
