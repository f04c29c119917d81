// Stand-in for UnityEngine's immediate-mode GUI (GUILayout): not the real library.
namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }

        /// <summary>Offers the button; true on the OnGUI pass after the host clicked its label.</summary>
        public static bool Button(string text) => Engine.GuiButton(text);
    }
}
