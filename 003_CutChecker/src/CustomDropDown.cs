/*
 * Drives a menu button that opens and closes a panel of child buttons, each child opening a web
 * page or logging out according to its GameObject name. Awake wires the main button, the children
 * and a blocker button; opening the panel also shows the blocker, and a click on the blocker
 * toggles the panel closed again. The trigger field holds the open state shared by TriggerChange
 * and EnablePanel, and the button image switches between the active and passive colours to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomDropDown : MonoBehaviour {

    [SerializeField]
    private GameObject panelWithSupport;
    private Button button;
    private Color active = new Color(113/255f, 123/255f, 152/255f);
    private Color passive = new Color(26 / 255f, 39 / 255f, 63 / 255f);
    private Image image;

    /// <summary>
    /// True while the panel is open; TriggerChange flips it and EnablePanel sets it, so both paths
    /// keep it in step with the panel.
    /// </summary>
    private bool trigger = false;

    private const string supportUrl = "http://www.portal.example/app-portal/personalAccount";
    private const string othersProductsUrl = "http://www.portal.example/app-portal/projects";
    private const string wwwEvviBex = "http://university.example";
    private const string buyFullVersionUrl = "https://portal.example/app-portal/3d_atlas?utm_source=buy_button";
    [SerializeField]
    private Button blocker;

    private static CustomDropDown instance;

    #region Properties
    public static CustomDropDown Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion

    private void Awake()
    {
        instance = this;
        button = GetComponent<Button>();
        image = GetComponent<Image>();

        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(TriggerChange);

        Button[] childButtons = panelWithSupport.GetComponentsInChildren<Button>();

        for (int i = 0; i < childButtons.Length; i++)
        {
            Button childButton = childButtons[i];
            childButton.onClick.RemoveAllListeners();
            // childButton is declared inside the loop, so each lambda captures its own button and
            // passes that button's name, not the last one's.
            childButton.onClick.AddListener(() => DropdownValueChoise(childButton.name));
        }

        blocker.onClick.AddListener(TriggerChange);
        blocker.gameObject.SetActive(false);
        panelWithSupport.SetActive(false);
        // The blocker is moved to the end of the sibling list first and the panel after it, so the
        // panel draws above the blocker.
        blocker.transform.SetAsLastSibling();
        panelWithSupport.transform.SetAsLastSibling();
    }

    private void TriggerChange()
    {
        trigger = !trigger;
        panelWithSupport.SetActive(trigger);
        blocker.gameObject.SetActive(trigger);
        ChangeColor(trigger);
        InterfaceManager.Instance.InitializateForClosePanels();

    }

    private void EnablePanel(bool isEnable)
    {
        trigger = isEnable;
        panelWithSupport.SetActive(isEnable);
        blocker.gameObject.SetActive(isEnable);
        ChangeColor(isEnable);
    }


    private void ChangeColor(bool _trigger)
    {
        image.color = _trigger ? active : passive;
    }

    private void DropdownValueChoise(string _itemName)
    {
        switch (_itemName)
        {
            case "Support":
                ShowURL(supportUrl);
                break;
            case "OtherProduct":
                ShowURL(othersProductsUrl);
                break;
            case "EvviBex":
                ShowURL(wwwEvviBex);
                break;
            case "BuyFull":
                 ShowURL(buyFullVersionUrl);
                break;
            case "Exit":
                DataManager.LogOut();
                break;
            default:
                break;
        }
        // The panel closes after any choice, including names that match no case.
        EnablePanel(false);
    }

    private void ShowURL(string url)
    {
        Application.OpenURL(url);
    }
}
