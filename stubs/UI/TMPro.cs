// Stand-in for TextMesh Pro (TMPro: TMP_Text, TMP_Dropdown: state only): not the real library.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] private string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    public class TMP_Dropdown : MonoBehaviour
    {
    }
}
