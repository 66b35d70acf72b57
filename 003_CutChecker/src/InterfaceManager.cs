/*
 * Singleton that drives the viewer's top bar, category panel and instrument panels. Buttons call
 * the Initializate methods, which advance the TopPanelController state and then call
 * SetPanelsActivity. That method reads the state back and toggles buttons, panels, strips and
 * sprites, then ends in ChoisePanelForLaunch, which picks the pictured or plain list inside the
 * current instrument panel. Category buttons are wired to panels by name through
 * AssigningButtonsToPanels. SetTopPanelController must run before any method that reads
 * topPanelController. The manager also owns the load-error label and the repeat button, and tracks
 * whether the pointer is over a registered panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;

public class InterfaceManager : MonoBehaviour
{
    #region Fields
    private static InterfaceManager instance;
    public Sprite spriteForImageButton;
    public Sprite spriteForEmptyButton;
    private List<Button> categoriesButtons = new List<Button>();
    /// <summary>
    /// Set true on pointer enter over any panel registered through the two CursorInPanelCheck
    /// methods and false on exit (on a move event for the Android variant). Other scripts read it
    /// through CursorInPanel.
    /// </summary>
    private bool cursorInPanel;
    private bool categoryButtonSwitch;
    private bool instrumentButtonSwitch;
    /// <summary>
    /// True shows each instrument panel's pictured child and false its plain child.
    /// ViewInstrumentImages flips it.
    /// </summary>
    private bool IMAGEORNOT = true;
    private TopPanelController topPanelController;
    private List<InstrumentsPanelScript> allInstrumentsPanels = new List<InstrumentsPanelScript>();
    public Sprite butImage;
    public Sprite noImage;
    public Font regular;
    public Font bold; 
    private LoadBarManager autorizationLoadBar;
    private LoadBarManager viewerLoadBar;
    private Dictionary<Button, InstrumentsPanelScript> buttonAndCategories = new Dictionary<Button, InstrumentsPanelScript>();
    private GameObject errorLabelViewer;
    private Text errorTextViewer;
    private Button repeatButton;
    /// <summary>
    /// Panel that ChoisePanelForLaunch and SetPanelsActivity act on. An instrument panel sets
    /// itself here through AssingCurrentPanel when its category button is clicked.
    /// </summary>
    InstrumentsPanelScript currentInstrumentPanel;
    #endregion
    #region Properties
    public static InterfaceManager Instance { get => instance; }
    public List<Button> CategoriesButtons { get => categoriesButtons; set => categoriesButtons = value; }
    public bool CursorInPanel { get => cursorInPanel; }
    public List<InstrumentsPanelScript> AllInstrumentsPanels { get => allInstrumentsPanels; set => allInstrumentsPanels = value; }
    public GameObject ErrorLabelViewer { get => errorLabelViewer; set => errorLabelViewer = value; }
    public Text ErrorTextViewer { get => errorTextViewer; set => errorTextViewer = value; }
    public Button RepeatButton { get => repeatButton; }
    public InstrumentsPanelScript CurrentInstrumentPanel { get => currentInstrumentPanel; set => currentInstrumentPanel = value; }
    public Dictionary<Button, InstrumentsPanelScript> ButtonAndCategories { get => buttonAndCategories; set => buttonAndCategories = value; }

    #endregion
    #region  MainFuncs
    private void Awake()
    {
        // Other scripts reach the manager through Instance, so it is set before anything else
        // here. A second instance would overwrite it.
        instance = this;
        errorLabelViewer = CanvasSwitcher.Instance.LoadBarCanvas.transform.Find("Error_text").gameObject;
        // In the android_vert scene the Text sits on a child of the error label. Everywhere else
        // it sits on the label itself.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "android_vert")
        {
            errorTextViewer = errorLabelViewer.GetComponent<Text>();
        }
        else
        {
            errorTextViewer = errorLabelViewer.GetComponentInChildren<Text>();
        }
        repeatButton = CanvasSwitcher.Instance.LoadBarCanvas.transform.Find("Repeat_button").GetComponent<Button>();
        // The repeat button starts hidden until other code shows it.
        repeatButton.gameObject.SetActive(false);
        repeatButton.onClick.AddListener(() =>
        {
            repeatButton.gameObject.SetActive(false);
            errorLabelViewer.SetActive(false);
            // The retry path depends on login. A logged-in client restarts initialization, and
            // otherwise the session for the stored client id is resumed.
            if (DataManager.IsLogin)
            {
                DataManager.BeginInitialize();
            }
            else
            {
                DataManager.ResumeSession(DataManager.ClientId);
            }
        });

    }

    #endregion
    #region Methods
    public void SetTopPanelController(TopPanelController _topPanelController)
    {
        topPanelController = _topPanelController;
    }
    public void AssigningButtonsToPanels(string nameOfPanel, InstrumentsPanelScript panel)
    {
        // Panels are named after their button plus "_content"; for example, "Saws_content" gives
        // the button name "Saws".
        string currentButtonName = nameOfPanel.Replace("_content", string.Empty);
        Button needButton = null;
        // The loop has no break, so if several buttons share the name the last one wins. If none
        // matches, needButton stays null and the next call throws a NullReferenceException.
        foreach (var button in categoriesButtons)
        {
            if (button.gameObject.name == currentButtonName)
            {
                needButton = button;
            }
        }
        // Clearing first means that calling this again for the same button replaces the handler
        // rather than adding a second one.
        needButton.onClick.RemoveAllListeners();
        needButton.onClick.AddListener(() => { ButtonOfInstInit(panel); });
        // Re-applies the list choice for the current panel using the controller's instrument-panel
        // flag, so topPanelController must already be set.
        ChoisePanelForLaunch(topPanelController.intsrumentPanelActive);
    }
    private void ChoisePanelForLaunch(bool _instrumentButtonSwitch)
    {
        // Without a current panel nothing changes. The chosen list shows only when the argument is
        // true, and the other list is always hidden. The ScrollRect is retargeted to the chosen
        // list so that scrolling moves the visible content.
        if (currentInstrumentPanel != null)
        {
            if (!IMAGEORNOT)
            {
                currentInstrumentPanel.NoImagesPanel.SetActive(_instrumentButtonSwitch);
                currentInstrumentPanel.WithImagesPanel.SetActive(false);
                currentInstrumentPanel.ContentScrollRect.content = currentInstrumentPanel.NoImagesPanel.GetComponent<RectTransform>();
            }
            else
            {
                currentInstrumentPanel.WithImagesPanel.SetActive(_instrumentButtonSwitch);
                currentInstrumentPanel.NoImagesPanel.SetActive(false);
                currentInstrumentPanel.ContentScrollRect.content = currentInstrumentPanel.WithImagesPanel.GetComponent<RectTransform>();
            }
        }

    }
    public void ChangeImage(bool image)
    {
        // Only swaps the sprite on the switch button; ChoisePanelForLaunch makes the list choice
        // itself.
        if (image)
        {
            TopPanelInitializater.Instance.ImageSwitch.GetComponent<Image>().sprite = spriteForImageButton;
        }
        else
        {
            TopPanelInitializater.Instance.ImageSwitch.GetComponent<Image>().sprite = spriteForEmptyButton;
        }
    }
    public void InstButtonOff()
    {
        TopPanelInitializater.Instance.InstrumentButton.gameObject.SetActive(false);
    }
    public void InitializateCategoryButton()
    {
        topPanelController.CategoryPanelPressed();
        SetPanelsActivity();
    }
    public void InitializateInstrumentButton()
    {
        topPanelController.InstrumentPanelPressed();
        SetPanelsActivity();
    }
    /// <summary>
    /// Order matters here: the panel becomes current before the state changes, so SetPanelsActivity
    /// shows this panel. SubCategoryPanelPressed throws unless the controller is in the
    /// category-open state.
    /// </summary>
    private void ButtonOfInstInit(InstrumentsPanelScript _instrumentsPanelScript)
    {
        _instrumentsPanelScript.AssingCurrentPanel();
        topPanelController.SubCategoryPanelPressed();
        SetPanelsActivity();
    }
    public void SetCursorInPanel(bool isActive)
    {
        cursorInPanel = isActive;
    }
    public void InitializateForClosePanels()
    {
        // Closes both panels through the controller without touching the instrument button flag,
        // then refreshes the UI.
        topPanelController.AndroidPressedInstumentButton();
        SetPanelsActivity();
    }
    private void SetPanelsActivity()
    {
        // All state is read once up front, and everything below derives from these flags and the
        // controller's sprite types. For example, in OnCategoryOffInstrument the category panel
        // and its strip show, the current instrument panel is hidden and the category button gets
        // butImage.
        bool catPanActive = topPanelController.categoryPanelActive;
        bool instPanActive = topPanelController.intsrumentPanelActive;
        bool catButActive = topPanelController.categoryButtonActive;
        bool instButActive = topPanelController.InstrumentButtonActive;
        TopPanelInitializater.Instance.CategoryButton.gameObject.SetActive(catButActive);
        TopPanelInitializater.Instance.InstrumentButton.gameObject.SetActive(instButActive);
        // In the android_vert scene the info display, name, info button and current view are
        // hidden while either panel is open. The info display and name also require InfoActive.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "android_vert")
        {
            InfoPanelScript.Instance.EnableInfo(!catPanActive && !instPanActive && ToolActionScript.Instance.InfoActive);
            NameInstrument.Instance.EnableName(!catPanActive && !instPanActive && ToolActionScript.Instance.InfoActive);
            if (ViewManager.Instance.Current != null)
            {
                ViewManager.Instance.Current.gameObject.SetActive(!catPanActive && !instPanActive);
            }
            ToolActionScript.Instance.InfoButton.gameObject.SetActive(!catPanActive && !instPanActive);
        }
        TopPanelInitializater.Instance.CategoryPanel.gameObject.SetActive(catPanActive);
        if (currentInstrumentPanel != null)
        {
            currentInstrumentPanel.gameObject.SetActive(instPanActive);
        }
        // Each strip shows only when its button uses the butImage sprite type, which the
        // controller gives only while that button's own panel is open.
        TopPanelInitializater.Instance.Polosochka.SetActive(topPanelController.categorySpriteType == SpriteType.butImage);
        TopPanelInitializater.Instance.Polosochka2.SetActive(topPanelController.instrumentSpriteType == SpriteType.butImage);
        Font catFont = catPanActive ? bold : regular;
        Font instFont = instPanActive ? bold : regular;
        Sprite catSprite = topPanelController.categorySpriteType == SpriteType.butImage ? butImage : noImage;
        Sprite instSprite = topPanelController.instrumentSpriteType == SpriteType.butImage ? butImage : noImage;
        TopPanelInitializater.Instance.CategoryButton.image.sprite = catSprite;
        TopPanelInitializater.Instance.InstrumentButton.image.sprite = instSprite;
        // Passing instPanActive keeps the chosen list hidden while the instrument panel is closed.
        ChoisePanelForLaunch(instPanActive);
    }
    public void ViewInstrumentImages()
    {
        // Flips between pictured and plain lists and updates the switch sprite to match. It then
        // re-shows the current panel's list if the instrument panel is open.
        IMAGEORNOT = !IMAGEORNOT;
        ChangeImage(IMAGEORNOT);
        ChoisePanelForLaunch(topPanelController.intsrumentPanelActive);
    }
    public void WindowsCursorInPanelCheck(GameObject panel)
    {
        // Existing triggers are cleared so that repeated enables of the same panel do not pile up
        // duplicate enter and exit entries. The panel must carry an EventTrigger component.
        panel.GetComponent<EventTrigger>().triggers.Clear();
        EventTrigger.Entry OverEnter = new EventTrigger.Entry();
        EventTrigger.Entry OverExit = new EventTrigger.Entry();
        OverEnter.eventID = EventTriggerType.PointerEnter;
        OverExit.eventID = EventTriggerType.PointerExit;
        OverEnter.callback.AddListener((b) => { cursorInPanel = true; });
        OverExit.callback.AddListener((b) => { cursorInPanel = false; });
        panel.GetComponent<EventTrigger>().triggers.Add(OverEnter);
        panel.GetComponent<EventTrigger>().triggers.Add(OverExit);
    }
    public void AndroidInPanelCheck(GameObject panel)
    {
        panel.GetComponent<EventTrigger>().triggers.Clear();
        EventTrigger.Entry OverEnter = new EventTrigger.Entry();
        EventTrigger.Entry OverExit = new EventTrigger.Entry();
        OverEnter.eventID = EventTriggerType.PointerEnter;
        // Here the Move event, not PointerExit, sets cursorInPanel back to false.
        OverExit.eventID = EventTriggerType.Move;
        OverEnter.callback.AddListener((b) => { cursorInPanel = true; });
        OverExit.callback.AddListener((b) => { cursorInPanel = false; });
        panel.GetComponent<EventTrigger>().triggers.Add(OverEnter);
        panel.GetComponent<EventTrigger>().triggers.Add(OverExit);
    }
    public void DestoyAllInstrumentsPanels()
    {
        foreach (InstrumentsPanelScript panel in allInstrumentsPanels)
        {
            // Only destroys the objects. The list keeps the references until the caller clears it,
            // as ResetInterface does right after.
            Destroy(panel.gameObject);
        }
    }
    public void ResetInterface()
    {
        // Hides the tools, info and slider, returns the controller to its no-panel state with the
        // instrument button off, removes every instrument panel, then refreshes the UI from that
        // reset state. Only SliderForScaleScript.Instance is null-checked here.
        InstButtonOff();
        ToolActionScript.Instance.OffInfoPanel();
        ToolActionScript.Instance.ActiveToolAction(false);
        InfoPanelScript.Instance.gameObject.SetActive(false);
        if (SliderForScaleScript.Instance != null)
        {
            SliderForScaleScript.Instance.ActiveSlider(false);
        }
        topPanelController.Reset();
        DestoyAllInstrumentsPanels();
        allInstrumentsPanels.Clear();
        SetPanelsActivity();
    }
    #endregion
}
