/*
 * Singleton tool bar whose buttons act on ViewManager's current view: they play its animation,
 * toggle the info and name displays, and restore its default rotation and slider value. Awake
 * wires the buttons from fixed child positions and then hides the bar, and ActiveToolAction shows
 * or hides it. InfoActive is shared with InterfaceManager, which keeps the info and name displays
 * hidden while it is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolActionScript : MonoBehaviour
{
    #region Fields
    private static ToolActionScript instance;
    private Button animationButton;
    private Button infoButton;
    private Button resetPositionButton;
    private Button plusAndr;
    private Button minusAndr;
    private bool infoActive;

    #endregion
    #region Properties
    public static ToolActionScript Instance { get => instance; set => instance = value; }
    public Button AnimationButton { get => animationButton; set => animationButton = value; }
    public Button InfoButton { get => infoButton; set => infoButton = value; }
    public Button ResetPositionButton { get => resetPositionButton; set => resetPositionButton = value; }
    public bool InfoActive { get => infoActive; set => infoActive = value; }

    #endregion
    #region MainFuncs
    private void Awake()
    {
        instance = this;
        // Wiring happens in Awake before the bar is hidden, so the buttons are ready the first
        // time it is shown.
        WindowsInitToolAction();
        gameObject.SetActive(false);
    }
    private void OnEnable()
    {
        InterfaceManager.Instance.WindowsCursorInPanelCheck(gameObject);
    }
    #endregion
    #region Methods
    private void WindowsInitToolAction()
    {
        // Child order is fixed: 0 is animation, 1 is info and 2 is reset position.
        animationButton = transform.GetChild(0).GetComponent<Button>();
        infoButton = transform.GetChild(1).GetComponent<Button>();
        resetPositionButton = transform.GetChild(2).GetComponent<Button>();
        animationButton.onClick.AddListener(AssignAnimation);
        infoButton.onClick.AddListener(AssignInfo);
        resetPositionButton.onClick.AddListener(AssignStartPosition);

    }
    private void AndroidInitToolAction()
    {
        animationButton = transform.GetChild(0).GetComponent<Button>();
        infoButton = transform.GetChild(1).GetComponent<Button>();
        // In android_vert, children 2 and 3 are zoom buttons instead of a reset button.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "android_vert")
        {
            plusAndr = transform.GetChild(2).GetComponent<Button>();
            minusAndr = transform.GetChild(3).GetComponent<Button>();
            plusAndr.onClick.AddListener(PushPlus);
            minusAndr.onClick.AddListener(PushMinus);
        }
        else
        {
            resetPositionButton = transform.GetChild(2).GetComponent<Button>();
            resetPositionButton.onClick.AddListener(AssignStartPosition);
        }
        animationButton.onClick.AddListener(AssignAnimation);
        infoButton.onClick.AddListener(AssignInfo);
    }
    private void PushPlus()
    {
        ViewManager.Instance.SetScrollForCurrentInstrument(-0.5f);
    }
    private void PushMinus()
    {
        ViewManager.Instance.SetScrollForCurrentInstrument(0.5f);
    }
    public void AssignAnimation()
    {
        ViewManager.Instance.Current.PlayAnimation();
    }
    public void AssignInfo()
    {
        // Works as a toggle: each click flips infoActive and shows or hides the info and name
        // displays together.
        infoActive = !infoActive;
        InfoPanelScript.Instance.EnableInfo(infoActive);
        NameInstrument.Instance.EnableName(infoActive);
    }
    public void AssignStartPosition()
    {
        // Asks the current view to reset its rotation and then its slider value, so Current must
        // be non-null.
        ViewManager.Instance.Current.SetDefaultRotation();
        ViewManager.Instance.Current.SetValueSliderForThisInstrument();
    }
    public void ActiveToolAction(bool _active)
    {
        gameObject.SetActive(_active);
    }
    public void OffInfoPanel()
    {
        // Unlike AssignInfo, this always ends with info off, so the next info click turns it on.
        infoActive = false;
        InfoPanelScript.Instance.EnableInfo(false);
        NameInstrument.Instance.EnableName(false);
    }
    #endregion
}
