/*
 * Steps through the instruments of the current group with left and right buttons, keeping
 * ViewManager.Counter as the shared position and showing an "N из M" label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolChangeController : MonoBehaviour
{
    private static ToolChangeController instance;    
    [SerializeField] private Button left;
    [SerializeField] private Button right;
    [SerializeField] private Text label;
    private int buffer;

    public static ToolChangeController Instance 
    { 
        get => instance; 
    }

    private void Awake() 
    {
        instance = this;
        left.onClick.AddListener(LeftPush);
        right.onClick.AddListener(RightPush);
    }

    private void LeftPush()
    {
        // ViewManager also sets Counter when an instrument is chosen directly, so buffer is
        // resynced before stepping.
        if (buffer != ViewManager.Instance.Counter)
            buffer = ViewManager.Instance.Counter;

        bool canChange = buffer > 0;
        right.interactable = true;

        if (canChange)
        {
            --buffer;
            ViewManager.Instance.SetCurrentInstrument(buffer);
            ViewManager.Instance.Counter = buffer;
        }

        // After stepping, left is disabled at position 0; e.g. from 1 it moves to 0 and disables
        // itself.
        canChange = buffer > 0;
        left.interactable = canChange;
    }

    private void RightPush()
    {
        if (buffer != ViewManager.Instance.Counter)
            buffer = ViewManager.Instance.Counter;

        // The last valid position is group size minus one: in a group of 3, positions run 0 to 2
        // and right disables at 2.
        bool canChange = buffer < DataManager.NameGroups[ViewManager.Instance.CurrInstrument.GroupName].Count - 1;
        left.interactable = true;

        if (canChange)
        {
            ++buffer;
            ViewManager.Instance.SetCurrentInstrument(buffer);
            ViewManager.Instance.Counter = buffer;
        }

        canChange = buffer < DataManager.NameGroups[ViewManager.Instance.CurrInstrument.GroupName].Count - 1;
        right.interactable = canChange;
    }

    public void SetLabelText(string positionInstrument, string countInstrument)
    {
        label.text = $"{positionInstrument} из {countInstrument}";
    }
}
