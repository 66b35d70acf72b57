using ClientToServer;
using ClientToServer.Contract;
using CutChecker.Core;
using MemFS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Общие данные приложения: связь с порталом, загруженные пакеты, инструменты и их модели.
/// </summary>
public static class DataManager
{
    #region Fields
    private const int copyBufferSize = 65536;

    private static ServiceProvider serviceProvider;
    private static PackageServiceProvider packageServiceProvider;
    #endregion

    #region Properties
    public static bool IsLogin { get; private set; }
    /// <summary>
    /// Set by PackageServiceProvider: true while the models package is not available to the user.
    /// </summary>
    public static bool IsDemo { get; set; }
    /// <summary>
    /// This device: the OS user and the device id, on Windows.
    /// </summary>
    public static ClientId ClientId { get => new ClientId(Environment.UserName, SystemInfo.deviceUniqueIdentifier, PlatformType.Windows); }
    public static EventSystem EventSystem { get => EventSystem.current; }
    public static List<Instrument> ListInstruments { get; private set; }
    /// <summary>
    /// The instruments of each category, in the order of its XML.
    /// </summary>
    public static Dictionary<string, List<Instrument>> NameGroups { get; private set; }
    public static Dictionary<Instrument, InstrumentView> ModelToView { get; private set; }
    public static Dictionary<InstrumentView, Instrument> ViewToModel { get; private set; }
    public static List<Sprite> AllImages { get; private set; }
    #endregion

    #region Methods
    /// <summary>
    /// Connects to the portal and tries to resume this device's session.
    /// </summary>
    public static void Init()
    {
        IsLogin = false;
        IsDemo = false;
        ListInstruments = new List<Instrument>();
        NameGroups = new Dictionary<string, List<Instrument>>();
        ModelToView = new Dictionary<Instrument, InstrumentView>();
        ViewToModel = new Dictionary<InstrumentView, Instrument>();
        AllImages = new List<Sprite>();

        serviceProvider = new ServiceProvider(new HttpWebRequestProxy());
        packageServiceProvider = new PackageServiceProvider(serviceProvider);
        serviceProvider.AuthorizationSuccess += OnAuthorizationSuccess;
        serviceProvider.TakeSessionAttempt += OnTakeSessionAttempt;
        serviceProvider.ConnectionProblem += OnConnectionProblem;
        serviceProvider.LoggedOut += OnLoggedOut;
        packageServiceProvider.ConnectionProblem += OnConnectionProblem;
        packageServiceProvider.PackageLoaded += OnPackageLoaded;

        ResumeSession(ClientId);
    }

    public static void Login(string login, string password)
    {
        serviceProvider.BeginLogIn(login, password);
    }

    public static void LogOut()
    {
        serviceProvider.BeginLogOut();
    }

    public static void ResumeSession(ClientId clientId)
    {
        serviceProvider.BeginTryResumeSession(clientId);
    }

    public static void BeginInitialize()
    {
        packageServiceProvider.BeginInitialize();
    }

    public static Instrument GetInstument(string id)
    {
        return ListInstruments.FirstOrDefault(instrument => instrument.Id == id);
    }

    public static Instrument GetInstument(InstrumentView view)
    {
        return ViewToModel[view];
    }

    public static InstrumentView GetInstumentView(string id)
    {
        return ModelToView[GetInstument(id)];
    }

    public static InstrumentView GetInstrumentView(string groupName, int number)
    {
        return ModelToView[NameGroups[groupName][number]];
    }
    #endregion

    #region EventHandlers
    /// <summary>
    /// Signed in: the login goes to the top panel, then the session is checked and taken.
    /// </summary>
    private static void OnAuthorizationSuccess(Profile profile)
    {
        IsLogin = true;
        TopPanelInitializater.Instance.SetLoginText(profile.login);
        serviceProvider.Client.BeginCheckSessionActivity();
    }

    private static void OnTakeSessionAttempt(bool isTaken)
    {
        if (isTaken)
        {
            CanvasSwitcher.Instance.EnableViewer();
            BeginInitialize();
        }
        else
        {
            CanvasSwitcher.Instance.EnableAutorization();
            AuthorizationManager.Instance.UnblockUI();
            AuthorizationManager.Instance.ShowError(AutorizationError.OtherSession);
        }
    }

    private static void OnConnectionProblem()
    {
        AuthorizationManager.Instance.ShowError(AutorizationError.ConnectionTrouble);
        InterfaceManager.Instance.RepeatButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// The package stream is copied out and released, then loaded as a bundle: the images bundle
    /// gives the pictures, the models bundle the instruments.
    /// </summary>
    private static void OnPackageLoaded(Stream packageData)
    {
        var bundleData = new MemoryStream();
        new StreamHelper(copyBufferSize).CopyFromStreamToStream(packageData, bundleData);
        packageServiceProvider.ReleaseStream(packageData);

        AssetBundle bundle = BunldesManager.Instance.LoadBundle(bundleData.ToArray());
        if (bundle.name.Contains("images"))
        {
            AllImages.AddRange(bundle.LoadAllAssets<Sprite>());
        }
        else if (bundle.name.Contains("models"))
        {
            InitializeInstruments(bundle);
        }
    }

    /// <summary>
    /// One XML per category: its instruments get the category as GroupName, a view each, a panel
    /// for the category and a button each.
    /// </summary>
    private static void InitializeInstruments(AssetBundle bundle)
    {
        foreach (TextAsset category in bundle.LoadAllAssets<TextAsset>())
        {
            List<Instrument> group = new XmlParser(XDocument.Parse(category.text)).Instruments;
            NameGroups[category.name] = group;

            UIDynamicCreator.Instance.CreatePanel(category.name);
            for (int i = 0; i < group.Count; i++)
            {
                group[i].GroupName = category.name;
                GameObject model = UnityEngine.Object.Instantiate(bundle.LoadAsset<GameObject>(group[i].Id));
                model.name = group[i].Id;
                InstrumentView view = model.AddComponent<InstrumentView>();
                view.NumberInGroup = i;
                ModelToView.Add(group[i], view);
                ViewToModel.Add(view, group[i]);
                UIDynamicCreator.Instance.CreateButton(group[i].Id);
            }
        }

        ViewManager.Instance.InitializationInstruments();
        LoadBarManager.Instance.EnableLoadBar(false);
    }

    /// <summary>
    /// Views, instruments, pictures and bundles are dropped, so the next sign-in loads them again.
    /// </summary>
    private static void OnLoggedOut()
    {
        IsLogin = false;
        foreach (InstrumentView view in ViewToModel.Keys)
        {
            UnityEngine.Object.Destroy(view.gameObject);
        }
        ListInstruments.Clear();
        NameGroups.Clear();
        ModelToView.Clear();
        ViewToModel.Clear();
        AllImages.Clear();
        BunldesManager.Instance.UnloadAll();
    }
    #endregion
}
