using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

/// <summary>
/// The tap script of an active-element prefab: a tap collects the element's weighted reward, which
/// flies from here to the HUD, and hides the element, destroyed once the reward has left it.
/// </summary>
public class ActiveElementTap : MonoBehaviour, IPointerDownHandler
{
    [Inject]
    ActiveElementRunner activeElements;

    public ActiveElementType ElementType;

    public void OnPointerDown(PointerEventData eventData)
    {
        activeElements.CollectReward(transform, false, ElementType);
        // HudManager sends the reward's particles from here, one a frame for up to ten frames.
        gameObject.SetActive(false);
        Destroy(gameObject, 1f);
    }
}
