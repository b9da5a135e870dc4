/*
 * When the back key is released, clicks this object's Button, but only while no regular menu is
 * open.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class AndroidBackButtonParentMenu : MonoBehaviour
{
	[Inject] private UIState uiState;

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape) &&
		    uiState.MenuOpen.Value == Menu.None)
		{
			gameObject.GetComponent<Button>().onClick.Invoke();
		}
	}
}
