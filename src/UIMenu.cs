/*
 * Runs the in-game menu overlay. Game events switch between the background with the preparation
 * screen and the play view. Add events update coin and soft counters in the text fields. The Pause
 * input opens a pause menu, and tweens animate switching between the preparation and shop screens.
 * Start subscribes the handlers and OnDestroy removes them.
 */
using DG.Tweening;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIMenu : MonoBehaviour {
    [SerializeField] private UIPreparation uiPreparation;
    [SerializeField] private TMP_Text coinsText;
    [SerializeField] private TMP_Text softText;
    [SerializeField] private UIShop uiShop;
    [SerializeField] private Button buttonShop;
    [SerializeField] private GameObject background;
    [SerializeField] private Button buttonBack;
    [SerializeField] private GameObject pauseMenu;
    [SerializeField] private Button buttonPauseExit;
    [SerializeField] private PlayerInput playerInput;
    
    private int coinsCount;
    private int softCount;

    private InputAction pauseAction;
    void Start(){
        Events.StartGame += OnStartGame;
        Events.EndGame += OnEndGame;
        Events.AddCoins += OnAddCoins;
        Events.AddSoft += OnAddSoft;
        buttonShop.onClick.AddListener(ShowShopScreen);
        buttonBack.onClick.AddListener(ShowPreparationScreen);
        buttonPauseExit.onClick.AddListener(ExitGame);

        // Update reads this action every frame, so the lookup must happen in Start before the
        // first Update.
        pauseAction = playerInput.actions.FindAction("Pause");
        coinsText.text = "x 0";
        softText.text = "x 0";
    }

    void OnDestroy() {
        Events.StartGame -= OnStartGame;
        Events.EndGame -= OnEndGame;
        Events.AddCoins -= OnAddCoins;
        Events.AddSoft -= OnAddSoft;
    }

    private void Update() {
        // paused
        if (pauseAction.WasPressedThisFrame()) {
            // The background is shown only outside a game, so Pause does nothing on the menu
            // screens.
            if (background.activeSelf) {
                return;
            }
            pauseMenu.SetActive(true);
            Events.OnShowUI?.Invoke(true);
        }
    }

    /// <summary>
    /// Closes the pause overlay and clears the UI-shown state before raising GameOver.
    /// </summary>
    private void ExitGame() {
        pauseMenu.SetActive(false);
        Events.OnShowUI?.Invoke(false);
        Events.GameOver?.Invoke();
    }

    void OnStartGame() {
        background.SetActive(false);
        uiPreparation.Hide();
    }

    void OnEndGame() {
        background.SetActive(true);
        uiPreparation.Show();
    }


    public void ShowPreparationScreen() {
        uiPreparation.transform.DOScale(Vector3.one, 0.3f);
        uiShop.transform.DOScale(Vector3.one * 2, 0.3f);
        // When the fade finishes, the shop is deactivated.
        uiShop.canvasGroup.DOFade(0, 0.3f).onComplete = () => uiShop.gameObject.SetActive(false);
    }
    
    public void ShowShopScreen() {
        // A fade-out still running would hide the shop again when it ends.
        uiShop.canvasGroup.DOKill();
        uiPreparation.transform.DOScale(Vector3.one * 0.5f, 0.3f);
        uiShop.gameObject.SetActive(true);
        // Resetting scale and alpha makes the zoom from 2x and the fade-in start from the same
        // state even after an interrupted hide.
        uiShop.transform.localScale = Vector3.one * 2;
        uiShop.canvasGroup.alpha = 0;
        uiShop.transform.DOScale(Vector3.one, 0.3f);
        uiShop.canvasGroup.DOFade(1, 0.3f);
    }

    private void OnAddSoft() {
        softCount++;
        softText.text = "x " + softCount;
    }
    
    /// <summary>
    /// Coins grow by the given count, while soft grows by one per event. For example, 3 coins plus
    /// count 5 shows "x 8".
    /// </summary>
    private void OnAddCoins(int count) {
        coinsCount += count;
        coinsText.text = "x " + coinsCount;
    }
}
