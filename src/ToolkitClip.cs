/*
 * Wraps a named audio play event for a target object; Awake builds it and Play queues it on the
 * shared controller.
 */
using UnityEngine;

[System.SerializableAttribute]
public class ToolkitClip : MonoBehaviour, Playable {

  public string name;
  public GameObject TargetObject;

  AudioEvent m_Event;

  void Awake() {
    m_Event = new AudioEvent(name, AUDIOEVENTACTION.Play, TargetObject);
  }

  public void Play() {
    if (m_Event!=null ) {
      AudioController.Instance.QueueEvent(m_Event);
    }
  }
}
