/*
 * Singleton zoom control made of a slider and plus and minus buttons, found as children 0, 1 and
 * 2. It starts hidden and registers pointer tracking with InterfaceManager each time it is
 * enabled. It forwards slider changes and button steps to ViewManager's current view.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderForScaleScript : MonoBehaviour
{
    #region Fields
    private static SliderForScaleScript instance;
    private Slider slider;
    private Button plus;
    private Button minus;
    #endregion
    #region Properties
    public static SliderForScaleScript Instance { get => instance; }
    public Slider Slider { get => slider; set => slider = value; }
    #endregion
    #region MainFuncs
    private void Awake()
    {
        instance = this;
        slider = transform.GetChild(0).GetComponent<Slider>();
        plus = transform.GetChild(1).GetComponent<Button>();
        minus = transform.GetChild(2).GetComponent<Button>();
        plus.onClick.AddListener(PushPlus);
        minus.onClick.AddListener(PushMinus);
        gameObject.SetActive(false);
    }
    private void OnEnable()
    {
        InterfaceManager.Instance.WindowsCursorInPanelCheck(gameObject);
    }
    private void Start()
    {
        // The listener is attached in Start and forwards slider.value to the current view.
        // ViewManager.Instance.Current must be non-null whenever the value changes, including
        // through SetValue.
        slider.onValueChanged.AddListener((float b) => { ViewManager.Instance.Current.SetValue(slider.value); });
    }
    #endregion
    #region Methods
    public void SetValue(float _value)
    {
        slider.value = _value;
    }
    private void PushMinus()
    {
        ViewManager.Instance.SetScrollForCurrentInstrument(0.5f);
    }
    /// <summary>
    /// Plus sends -0.5 and minus sends +0.5, the same signs ToolActionScript uses.
    /// </summary>
    private void PushPlus()
    {
        ViewManager.Instance.SetScrollForCurrentInstrument(-0.5f);
    }
    public void ActiveSlider(bool _trigger)
    {
        gameObject.SetActive(_trigger);
    }
    #endregion
}
