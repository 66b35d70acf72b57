using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Класс по инициализации компонентов верхней панели
/// </summary>
public class TopPanelInitializater : MonoBehaviour
{
    private static TopPanelInitializater instance;              //Ссылка на экземпляр класса

    private Button categoryButton;      //Кнопка открытия панели категорий
    private Button instrumentsButton;   //Кнопка открытия панели инструментов
    private GameObject polosochka;      //Синяя полоса у панели категорий
    private GameObject polosochka2;     //Синяя полоса у панели инструментов

    [SerializeField]
    Button imageSwitch;                 //Кнопка переключения картинок на кнопках инструментов и без них

    private GameObject categoryPanel;   //Панель категорий

    private Button outSessionButton;    //Кнопка выхода из под своей сессии

    private Text userName;              //Имя пользователя

    public static TopPanelInitializater Instance            //Свойство доступа к экземпляру класса
    {
        get
        {
            return instance;
        }
    }
    public Button CategoryButton                            //Свойство доступа к кнопке открытия панели категорий
    {
        get
        {
            return categoryButton;
        }
        set
        {
            categoryButton = value;
        }
    }
    public Button InstrumentButton                          //Свойство доступа к кнопке открытия панели инструментов
    {
        get
        {
            return instrumentsButton;
        }
        set
        {
            instrumentsButton = value;
        }
    }
    public GameObject Polosochka                            //Свойство доступа к синий полосе у панели категорий
    {
        get
        {
            return polosochka;
        }
        set
        {
            polosochka = value;
        }
    }
    public GameObject Polosochka2                           //Свойство доступа к синий полосе у панели инструментов
    {
        get
        {
            return polosochka2;
        }
        set
        {
            polosochka2 = value;
        }
    }
    public Button ImageSwitch                               //Свойство доступа к кнопке переключения сущностей инструментов
    {
        get
        {
            return imageSwitch;
        }
    }
    public GameObject CategoryPanel                         //Свойство доступа к панели категорий
    {
        get
        {
            return categoryPanel;
        }
        set
        {
            categoryPanel = value;
        }
    }
    public Button OutSessionButton                          //Свойство доступа к кнопке выхода из сессии
    {
        get
        {
            return outSessionButton;
        }
        set
        {
            outSessionButton = value;
        }
    }

    public Text UserName                                    //Свойство доступа в виде текста к логину пользователя
    {
        get
        {
            return userName;
        }
    }
    /// <summary>
    /// Метод, вызываемый до момента начала отрисовки первого 
    /// кадра объекта на сцене
    /// </summary>
    private void Awake()
    {
        // The static reference is set before init so code reached from WindowsInit can already use
        // Instance.
        instance = this;
        // Only the Windows layout is wired here. AndroidInit looks children up by index instead of
        // by name.
        WindowsInit();
    }

    /// <summary>
    /// Инициализация компонентов верхней панели для ОС Windows
    /// </summary>
    private void WindowsInit()
    {
        // Registers this panel with InterfaceManager for its Windows cursor check, so
        // InterfaceManager must have woken before this Awake runs or Instance is null here.
        InterfaceManager.Instance.WindowsCursorInPanelCheck(this.gameObject);
        //Инициализация кнопки открытия/закрытия группы категорий
        categoryButton = this.transform.Find("DropDownGroups").GetComponent<Button>();
        // The category list panel is assumed to be the first child of the category button, and the
        // blue strip its second child.
        categoryPanel = categoryButton.gameObject.transform.GetChild(0).gameObject;
        // Listeners are cleared first so a repeated init leaves a single handler on the button
        // instead of stacking them.
        categoryButton.onClick.RemoveAllListeners();
        categoryButton.onClick.AddListener(InterfaceManager.Instance.InitializateCategoryButton);
        //Инициализация кнопки открытия/закрытия списка инструменов для выбранной категории
        instrumentsButton = this.transform.Find("InstGroups").GetComponent<Button>();
        instrumentsButton.onClick.RemoveAllListeners();
        instrumentsButton.onClick.AddListener(InterfaceManager.Instance.InitializateInstrumentButton);
        // Child indices are fixed by the prefab layout; reordering children under either button
        // breaks these lookups.
        polosochka = categoryButton.transform.GetChild(1).gameObject;
        polosochka2 = instrumentsButton.transform.GetChild(0).gameObject;
        //Инициализация кнопки переключения наличия фотографий на кнопках инструментов
        imageSwitch.onClick.AddListener(InterfaceManager.Instance.ViewInstrumentImages);
        //Заполнение списка кнопок категорий
        foreach (Transform g in categoryPanel.GetComponentInChildren<Transform>())
        {
            // Every direct child of the category panel is added, so a child without a Button adds
            // a null entry to the list.
            InterfaceManager.Instance.CategoriesButtons.Add(g.gameObject.GetComponent<Button>());
        }
        //Скрытие групп категорий и инструментов
        categoryPanel.SetActive(false);
        // Hides the parent object, and with it this panel, at startup. Everything this panel needs
        // is set up before this line.
        this.transform.parent.gameObject.SetActive(false);
        TopPanelController con = new TopPanelController();
        InterfaceManager.Instance.SetTopPanelController(con);
        outSessionButton = this.transform.Find("Exit_to_autoriz").GetComponent<Button>();
        // No RemoveAllListeners here, unlike the category buttons, so a second init would make
        // LogOut run twice per click.
        outSessionButton.onClick.AddListener(DataManager.LogOut);
        userName = this.transform.Find("user-name").GetComponent<Text>();        
    }

    /// <summary>
    /// Инициализация компонентов верхней панели для мобильных ОС
    /// </summary>
    private void AndroidInit()
    {
        InterfaceManager.Instance.AndroidInPanelCheck(this.gameObject);
        //Инициализация кнопки открытия/закрытия группы категорий
        if (SceneManager.GetActiveScene().name == "android_vert")
        {
            categoryButton = this.transform.GetChild(0).GetComponent<Button>();
            categoryPanel = categoryButton.gameObject.transform.GetChild(0).gameObject;
            //Инициализация кнопки открытия/закрытия списка инструменов для выбранной категории
            instrumentsButton = this.transform.GetChild(1).GetComponent<Button>();
            polosochka = categoryButton.transform.GetChild(1).gameObject;
            polosochka2 = instrumentsButton.transform.GetChild(0).gameObject; 
            // Both layouts expect children 0 and 1 to be the buttons, 2 the user name and 3 the
            // exit button.
            outSessionButton = this.transform.GetChild(3).GetComponent<Button>();
            //Инициализация кнопки переключения наличия фотографий на кнопках инструментов
            imageSwitch.onClick.AddListener(InterfaceManager.Instance.ViewInstrumentImages);
        }
        else
        {
            categoryButton = this.transform.GetChild(0).GetComponent<Button>();
            categoryPanel = categoryButton.gameObject.transform.GetChild(0).gameObject;
            //Инициализация кнопки открытия/закрытия списка инструменов для выбранной категории
            instrumentsButton = this.transform.GetChild(1).GetComponent<Button>();
            polosochka = categoryButton.transform.GetChild(1).gameObject;
            polosochka2 = instrumentsButton.transform.GetChild(0).gameObject;
            outSessionButton = this.transform.GetChild(3).GetComponent<Button>();
            userName = this.transform.GetChild(2).GetComponent<Text>();
            //Инициализация кнопки переключения наличия фотографий на кнопках инструментов
            imageSwitch.onClick.AddListener(InterfaceManager.Instance.ViewInstrumentImages);
        }
        categoryButton.onClick.RemoveAllListeners();
        categoryButton.onClick.AddListener(InterfaceManager.Instance.InitializateCategoryButton);
        instrumentsButton.onClick.RemoveAllListeners();
        instrumentsButton.onClick.AddListener(InterfaceManager.Instance.InitializateInstrumentButton);
        //Заполнение списка кнопок категорий
        foreach (Transform g in categoryPanel.GetComponentInChildren<Transform>())
        {
            InterfaceManager.Instance.CategoriesButtons.Add(g.gameObject.GetComponent<Button>());
        }
        //Скрытие групп категорий и инструментов
        categoryPanel.SetActive(false);
        this.transform.parent.gameObject.SetActive(false);
        TopPanelController con = new TopPanelController();
        InterfaceManager.Instance.SetTopPanelController(con);
        // LogOut is added only after the shared setup, whatever the scene branch.
        outSessionButton.onClick.AddListener(DataManager.LogOut);

    }

    /// <summary>
    /// Метод установки логина пользователя в поле меню
    /// </summary>
    /// <param name="login">Логин пользователя</param>
    public void SetLoginText(string login)
    {
        // Throws if userName was never found, so call it only after init has run for a layout that
        // has the name field.
        userName.text = login;
    }

}
