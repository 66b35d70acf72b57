/*
 * Shows an instrument's info text in a panel sized to the text length, and disables the info
 * button when there is no text. Awake caches the background and text, exposes the component
 * through Instance and hides the panel, so it is shown later through EnableInfo.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InfoPanelScript : MonoBehaviour
{
    private static InfoPanelScript instance;


    private const int lengthStringInCharacters = 29;
    private const int heightOfLine = 34;

    private Image infoBackground;
    private Text infoText;

    #region Properties

    public static InfoPanelScript Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    public Image InfoBackground
    {
        get
        {
            return infoBackground;
        }
        set
        {
            infoBackground = value;
        }
    }

    public Text InfoText
    {
        get
        {
            return infoText;
        }
        set
        {
            infoText = value;
        }
    }

    #endregion Properties

    private void Awake()
    {
        instance = this;
        infoBackground = GetComponent<Image>();
        // The text is the first Text found under the first child of this object.
        infoText = transform.GetChild(0).GetComponentInChildren<Text>();
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        InterfaceManager.Instance.WindowsCursorInPanelCheck(gameObject);
    }

    public void SetInfo(Instrument _instrument, LanguageType _languageType)
    {
        // The name is set and the text height computed before the empty check, so both happen for
        // empty info too.
        infoText.text = _instrument.Info.GetString(_languageType);

        NameInstrument.Instance.SetName(_instrument, _languageType);

        SetLenghtIntoText(infoText.text);
        if (infoText.text.Equals(string.Empty))
        {
            ToolActionScript.Instance.InfoButton.interactable = false;
            ToolActionScript.Instance.InfoActive = false;
            EnableInfo(ToolActionScript.Instance.InfoActive);
        }
        else
            ToolActionScript.Instance.InfoButton.interactable = true;
    }

    private void SetLenghtIntoText(string _info)
    {        
        // Each line is taken to hold 29 characters and 34 units of height: 60 characters give
        // ceil(60/29)=3 lines and 102, plus 150 outside the android_vert scene, 252 in total.
        // Empty text gives 0 lines.
        float lengtInText = (float) _info.Length / lengthStringInCharacters;
        int countSrtingInText = Mathf.CeilToInt(lengtInText);
        var size = infoText.GetComponent<RectTransform>().sizeDelta;
        float sizePanel = countSrtingInText * heightOfLine;

        if (SceneManager.GetActiveScene().name != "android_vert")
        {
            infoText.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, sizePanel + 150);
        }
        else
        {
            infoText.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, sizePanel);
        }

    }

    public void EnableInfo(bool _trigger)
    {
        gameObject.SetActive(_trigger);
    }

}
