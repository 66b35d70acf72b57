using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Класс клавишы, ограничивающей область выделения камеры по модели. В случае, если пользовательский кликает вне области модели.
/// </summary>
public class ClickableArea : MonoBehaviour 
{
    void Start ()
    {
        // Registers on the first EventTrigger entry so that any event there marks the cursor as
        // being outside the panel.
        UnityAction<BaseEventData> entryAction = new UnityAction<BaseEventData>(delegate
        {
            InterfaceManager.Instance.SetCursorInPanel(false);
        });

        // This requires an EventTrigger component with at least one entry configured.
        GetComponent<EventTrigger>().triggers[0].callback.AddListener(entryAction);
  }
}
