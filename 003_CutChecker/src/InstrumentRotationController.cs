using UnityEngine;

/// <summary>
/// Вращение текущего инструмента мышью с инерцией и приближение колесиком.
/// A press over a panel does nothing until release.
/// </summary>
public class InstrumentRotationController : MonoBehaviour
{
    private InstrumentRotationState state = InstrumentRotationState.none;

    private void Update()
    {
        if (ViewManager.Instance.Current == null)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            state = InterfaceManager.Instance.CursorInPanel ? InstrumentRotationState.pressedOnPanel : InstrumentRotationState.rotate;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Only a release after rotating carries the model on; a release after a press on a panel
            // ends it.
            state = state == InstrumentRotationState.rotate ? InstrumentRotationState.inertion : InstrumentRotationState.none;
        }

        switch (state)
        {
            case InstrumentRotationState.rotate:
                ViewManager.Instance.SetRotationForCurrentInstrument(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
                break;
            case InstrumentRotationState.inertion:
                ViewManager.Instance.EndRotationCurrentInstrument();
                break;
        }

        // Wheel up brings the model closer, as the plus button does.
        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel != 0f && !InterfaceManager.Instance.CursorInPanel)
            ViewManager.Instance.SetScrollForCurrentInstrument(-wheel);
    }
}
