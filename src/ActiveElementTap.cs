using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

/// <summary>
/// The tap script of an active-element prefab: a tap collects the element's weighted reward, which
/// flies from here to the HUD, and removes the element.
/// </summary>
public class ActiveElementTap : MonoBehaviour, IPointerDownHandler
{
    [Inject]
    ActiveElementRunner activeElements;

    public ActiveElementType ElementType;

    public void OnPointerDown(PointerEventData eventData)
    {
        activeElements.CollectReward(transform, false, ElementType);
        Destroy(gameObject);
    }
}
