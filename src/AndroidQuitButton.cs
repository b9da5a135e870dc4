/*
 * When the back key is released and neither a menu nor a parent menu is open, opens the quit
 * popup. Quit passes the exit on to the saver.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class AndroidQuitButton : MonoBehaviour
{
    [Inject] private UIState uiState;
    [Inject] MainSaver saver;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) &&
            uiState.MenuOpen.Value == Menu.None &&
            uiState.ParentMenuOpen.Value == Menu.None)
        {
            uiState.MenuOpen.Value = Menu.AndroidQuitPopup;
        }
    }

    public void Quit()
    {
        saver.QuitApplicationFromAndroidQuitMenu();
    }
}
