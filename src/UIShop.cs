using UnityEngine;

/// <summary>
/// The shop screen; UIMenu zooms it in and out and fades its canvasGroup.
/// </summary>
public class UIShop : MonoBehaviour
{
    public CanvasGroup canvasGroup;
}
