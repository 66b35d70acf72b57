using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Класс динамического создания компонентов пользовательского интерфейса
/// </summary>
public class UIDynamicCreator : MonoBehaviour
{
    private static UIDynamicCreator instance;   //Сслыка на экземпляр класса
    //Префабы кнопок инструментов и панели со списком инструментов
    public GameObject withImagePrefub;
    public GameObject withoutImagePrefub;
    public GameObject prefubPanel;
    private InstrumentsPanelScript instrumentsPanel;    //Ссылка на текущую панель инструментов

    public static UIDynamicCreator Instance     //Свойство доступа к экземпляру класса
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Метод, вызываемый до момента начала отрисовки первого
    /// кадра объекта на сцене
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Метод создания динамической панели, отвечающей за список инструментов
    /// </summary>
    /// <param name="groupName">Имя категории</param>
    public void CreatePanel(string groupName)
    {
        // Creates an instrument list panel from the prefab. Each call also makes it the current
        // panel that CreateButton fills.
        GameObject instrPanel = Instantiate(prefubPanel);

        // The name gets a "_content" suffix so InterfaceManager can match the panel to its
        // category button by name; for example "Drills" becomes "Drills_content".
        instrPanel.name = groupName + "_content";
        InterfaceManager.Instance.AssigningButtonsToPanels(instrPanel.name, instrPanel.GetComponent<InstrumentsPanelScript>());
        instrumentsPanel = instrPanel.GetComponent<InstrumentsPanelScript>();
        // New panels start hidden, and the top panel shows one when its category is picked.
        instrPanel.SetActive(false);
        InterfaceManager.Instance.AllInstrumentsPanels.Add(instrumentsPanel);
    }

    /// <summary>
    /// Метод динамического создания кнопок инструментов
    /// </summary>
    /// <param name="instrumentName">Имя инструмента</param>
    public void CreateButton(string instrumentName)
    {
        // Every tool gets two buttons, one in the picture list and one in the plain list, so the
        // photo toggle only swaps which list is shown.
        GameObject buttonWithImage = Instantiate(withImagePrefub);
        GameObject buttonWithoutImage = Instantiate(withoutImagePrefub);

        buttonWithImage.name = instrumentName;
        buttonWithoutImage.name = instrumentName;
        // The false argument keeps the local layout, so prefab sizes are not rescaled by the
        // parent. CreatePanel must have run first, or instrumentsPanel is null.
        buttonWithImage.transform.SetParent(instrumentsPanel.WithImagesPanel.transform, false);
        buttonWithoutImage.transform.SetParent(instrumentsPanel.NoImagesPanel.transform, false);
        buttonWithImage.GetComponentInChildren<Text>().text = DataManager.GetInstument(instrumentName).Name.GetString(LanguageType.Russian);
        buttonWithoutImage.GetComponentInChildren<Text>().text = DataManager.GetInstument(instrumentName).Name.GetString(LanguageType.Russian);
        buttonWithImage.GetComponent<Button>().onClick.RemoveAllListeners();
        buttonWithImage.GetComponent<Button>().onClick.AddListener(() => { InitializateButtonClick(buttonWithImage.name); });
        buttonWithoutImage.GetComponent<Button>().onClick.RemoveAllListeners();
        buttonWithoutImage.GetComponent<Button>().onClick.AddListener(() => { InitializateButtonClick(buttonWithoutImage.name);});
        // Sprites are matched to the bare tool name, so this must run before the "_button" suffix
        // is added. If names repeat, the last match wins.
        foreach (Sprite g in DataManager.AllImages)
        {
            if (g.name == buttonWithImage.name)
            {
                buttonWithImage.transform.GetChild(1).GetComponent<Image>().sprite = g;
            }
        }
        // The "_button" suffix is removed again on click. The click lambdas read the name at click
        // time, so they see the suffixed name.
        buttonWithImage.name = instrumentName + "_button";
        buttonWithoutImage.name = instrumentName + "_button";

    }

    /// <summary>
    /// Метод, вызываемый в результате клика по кнопке инструмента из списка
    /// </summary>
    /// <param name="buttonName">Имя кнопки инструмента</param>
    private void InitializateButtonClick(string buttonName)
    {
        // Removes "_button" to get the tool name back; for example "Saw_button" becomes "Saw".
        string instName = buttonName.Replace("_button", string.Empty);
        ViewManager.Instance.
            SetCurrentInstrument(DataManager.GetInstumentView(instName));
        // Reads the tool back from the view just set as current, so SetCurrentInstrument must come
        // first.
        Instrument instrum = DataManager.GetInstument(ViewManager.Instance.Current);
        InfoPanelScript.
            Instance.SetInfo(
            instrum,
            LanguageType.Russian);
        ToolActionScript.
            Instance.
            ActiveToolAction(true);
        ViewManager.Instance.Current.SetValueSliderForThisInstrument();
    }

}
