// Stand-in for UnityEngine.UI and UnityEngine (Button, Image, CanvasGroup: state only): not the real library.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        // A property, so that a copied button never shares its listeners with the original.
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount = 1f;
    }
}

namespace UnityEngine
{
    public class CanvasGroup : MonoBehaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }
    }
}
