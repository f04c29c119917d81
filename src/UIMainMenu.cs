using UnityEngine;

/// <summary>
/// The main menu screen; UIModeSelect holds it, nothing is called on it.
/// </summary>
public class UIMainMenu : MonoBehaviour
{
}
