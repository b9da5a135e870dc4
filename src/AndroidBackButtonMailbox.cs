/*
 * When the back key is released, clicks this object's Button, unless the gifting service reports a
 * blocking state.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

public class AndroidBackButtonMailbox : MonoBehaviour
{
    [Inject] GiftingService gifting;
    
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && !gifting.BlockingState.Value)
        {
            gameObject.GetComponent<Button>().onClick.Invoke();
        }
    }
}
