/*
 * When the back key (Escape) is released while the assigned toggle is on, the open menu is set to
 * None.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class AndroidBackButtonForToggle : MonoBehaviour
{
    [Inject]
    UIState uiState;
    
    public Toggle toggle;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && toggle.isOn)
        {
            uiState.MenuOpen.Value = Menu.None;
        }
    }
}
