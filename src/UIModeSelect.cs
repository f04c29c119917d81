/*
 * Records a game mode: clicking the start button stores this component's serialized mode in the
 * static GameController.Mode.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIModeSelect : MonoBehaviour {
   [SerializeField] private UIMainMenu mainMenu;
   [SerializeField] private TMP_Dropdown dropdown;
   [SerializeField] private Button buttonStart;
   [SerializeField] private GameMode gameMode;
   void Start(){
       buttonStart.onClick.AddListener(Click);
   }

   private void Click() {
       GameController.Mode = gameMode;
   }
}
