/*
 * Builds the scene in code. Build creates the UI tree under seven root objects, attaches the
 * scripts, fills their inspector fields and passes the roots to Player.Load. Ui and Button make
 * RectTransform objects with the given components, and Button can add a text label. Serialize
 * writes non-public fields by reflection, while public fields are assigned directly. The Roots
 * array later serves Find and Program.Show, so only objects reachable from a root can be targeted
 * or shown.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CutCheckerHost
{
    /// <summary>
    /// The host's part: builds the scene the scripts expect, sets the serialized values as scene
    /// loading does, and wakes the scripts in an order that meets their Awake needs.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// These are the button names in the category panel. CategoryLabels holds the shown text at
        /// the same index, so the loop in Build needs it to be at least as long.
        /// </summary>
        public static readonly string[] Categories = { "Cutting", "Clamping", "Retracting" };
        private static readonly string[] CategoryLabels = { "Режущие", "Зажимные", "Расширяющие" };

        public static GameObject[] Roots { get; private set; }

        public static void Build()
        {
            Player.Reset();
            BunldesManager.Instance.UnloadAll();

            var eventSystem = new GameObject("EventSystem", typeof(EventSystem));
            var debugWindow = new GameObject("DebugWindow");
            var camera = new GameObject("MainCamera", typeof(Camera));
            var managers = new GameObject("Managers");

            var loadBarCanvas = Ui("LoadBarCanvas", null);
            var loading = Ui("Loading", loadBarCanvas);
            var emptyBar = Ui("EmptyBar", loading, typeof(Image));
            emptyBar.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 20);
            // The bar starts at width 0 beside the 400-wide empty bar, and both rects are handed
            // to LoadBarManager below.
            var bar = Ui("Bar", loading, typeof(Image));
            bar.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 20);
            var loadingLabel = Ui("Label", loading, typeof(Text));
            // Build keeps no reference to these two, so a command reaches them by path, e.g.
            // LoadBarCanvas/Repeat_button.
            Ui("Error_text", loadBarCanvas, typeof(Text));
            Button("Repeat_button", loadBarCanvas, "Повторить");

            var viewerCanvas = Ui("ViewerCanvas", null);
            var topPanel = Ui("TopPanel", viewerCanvas, typeof(Image), typeof(EventTrigger));
            // A null label adds no Text child here. The button's own text is added later with
            // Label, after its children.
            var categoryButton = Button("DropDownGroups", topPanel, null);
            var categoryPanel = Ui("Categories", categoryButton);
            for (int i = 0; i < Categories.Length; i++)
            {
                Button(Categories[i], categoryPanel, CategoryLabels[i]);
            }
            Ui("Polosochka", categoryButton, typeof(Image));
            Label(categoryButton, "Категории");
            var instrumentButton = Button("InstGroups", topPanel, null);
            Ui("Polosochka2", instrumentButton, typeof(Image));
            Label(instrumentButton, "Инструменты");
            // InstGroups starts inactive, so Show leaves it out and commands cannot act on it
            // until it is activated.
            instrumentButton.SetActive(false);
            var imageSwitch = Button("ImageSwitch", topPanel, null);
            Button("Exit_to_autoriz", topPanel, "Выход");
            Ui("user-name", topPanel, typeof(Text));
            var menu = Button("Menu", topPanel, "Меню");
            var blocker = Button("Blocker", viewerCanvas, null);
            var menuPanel = Ui("MenuPanel", viewerCanvas, typeof(Image));
            Button("Support", menuPanel, "Поддержка");
            Button("OtherProduct", menuPanel, "Другие продукты");
            Button("EvviBex", menuPanel, "Наш сайт");
            var buyFull = Button("BuyFull", menuPanel, "Купить полную версию");
            Button("Exit", menuPanel, "Выход");
            var toolActions = Ui("ToolActions", viewerCanvas, typeof(EventTrigger));
            Button("Animation", toolActions, null);
            Button("Info", toolActions, null);
            Button("Reset", toolActions, null);
            var infoPanel = Ui("InfoPanel", viewerCanvas, typeof(Image), typeof(EventTrigger));
            Ui("Text", Ui("Content", infoPanel), typeof(Text));
            var instrumentName = Ui("InstrumentName", viewerCanvas, typeof(Text));
            var zoom = Ui("Zoom", viewerCanvas, typeof(EventTrigger));
            Ui("Slider", zoom, typeof(Slider));
            Button("Plus", zoom, "+");
            Button("Minus", zoom, "-");
            var toolChange = Ui("ToolChange", viewerCanvas);
            var left = Button("Left", toolChange, "<");
            var right = Button("Right", toolChange, ">");
            var counter = Ui("Label", toolChange, typeof(Text));
            var clickableArea = Ui("ClickableArea", viewerCanvas, typeof(EventTrigger));
            // The entry gets only an event type, so a pointer enter command on ClickableArea
            // invokes its callback list as the scripts leave it.
            clickableArea.GetComponent<EventTrigger>().triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter });

            var autorizationCanvas = Ui("AutorizationCanvas", null);
            Ui("Title", autorizationCanvas, typeof(Text)).GetComponent<Text>().text = "CutChecker";
            var panel = Ui("Panel", autorizationCanvas, typeof(Image));
            Ui("Logo", panel, typeof(Image));
            Ui("Caption", panel, typeof(Text)).GetComponent<Text>().text = "Вход";
            Ui("Login", panel, typeof(InputField));
            Ui("Password", panel, typeof(InputField));
            Button("SignIn", panel, "Войти");
            Button("SignUp", panel, "Регистрация");
            var forgetPass = Button("ForgetPass", panel, "Забыли пароль?");
            Ui("RememberMe", panel, typeof(Toggle)).GetComponent<Toggle>().isOn = true;

            // Scripts in wake order.
            debugWindow.AddComponent<DebugWriter>();
            debugWindow.AddComponent<DebugWindowController>();
            var canvasSwitcher = managers.AddComponent<CanvasSwitcher>();
            // Public fields are assigned right after AddComponent, before Player.Load receives the
            // roots.
            canvasSwitcher.AutorizationCanvas = autorizationCanvas;
            canvasSwitcher.ViewerCanvas = viewerCanvas;
            canvasSwitcher.LoadBarCanvas = loadBarCanvas;
            var interfaceManager = managers.AddComponent<InterfaceManager>();
            // Show prints the sprite name of an Image, so these names tell which sprite is shown,
            // e.g. sprite=list_open.
            interfaceManager.spriteForImageButton = new Sprite { name = "with_images" };
            interfaceManager.spriteForEmptyButton = new Sprite { name = "without_images" };
            interfaceManager.butImage = new Sprite { name = "list_open" };
            interfaceManager.noImage = new Sprite { name = "list_closed" };
            interfaceManager.regular = new Font { name = "Regular" };
            interfaceManager.bold = new Font { name = "Bold" };
            managers.AddComponent<RequestManager>();
            // Serialize takes name/value pairs: rectBar gets the Bar rect, emptyBar the EmptyBar
            // rect and labelForLoading the loading Text.
            Serialize(loading.AddComponent<LoadBarManager>(), "rectBar", bar.GetComponent<RectTransform>(),
                "emptyBar", emptyBar.GetComponent<RectTransform>(), "labelForLoading", loadingLabel.GetComponent<Text>());
            var creator = managers.AddComponent<UIDynamicCreator>();
            // The template objects made here have no parent and are not in Roots, so Find and Show
            // never reach them.
            creator.prefubPanel = InstrumentsPanelPrefab();
            // An empty label still adds a Text child, unlike null. Only the with-image template
            // gets a Picture child.
            creator.withImagePrefub = Button("InstrumentButtonWithImage", null, string.Empty);
            Ui("Picture", creator.withImagePrefub, typeof(Image));
            creator.withoutImagePrefub = Button("InstrumentButton", null, string.Empty);
            var viewManager = managers.AddComponent<ViewManager>();
            viewManager.speedRotate = 1f;
            viewManager.decelerationSpeed = 0.9f;
            viewManager.wheelSens = 2f;
            infoPanel.AddComponent<InfoPanelScript>();
            instrumentName.AddComponent<NameInstrument>();
            toolActions.AddComponent<ToolActionScript>();
            zoom.AddComponent<SliderForScaleScript>();
            Serialize(toolChange.AddComponent<ToolChangeController>(), "left", left.GetComponent<Button>(),
                "right", right.GetComponent<Button>(), "label", counter.GetComponent<Text>());
            Serialize(menu.AddComponent<CustomDropDown>(), "panelWithSupport", menuPanel, "blocker", blocker.GetComponent<Button>());
            buyFull.AddComponent<FlickeringManager>();
            clickableArea.AddComponent<ClickableArea>();
            viewerCanvas.AddComponent<InstrumentRotationController>();
            Serialize(topPanel.AddComponent<TopPanelInitializater>(), "imageSwitch", imageSwitch.GetComponent<Button>());
            Serialize(autorizationCanvas.AddComponent<AuthorizationManager>(), "forgetPassButton", forgetPass.GetComponent<Button>());

            Roots = new[] { eventSystem, debugWindow, camera, managers, loadBarCanvas, viewerCanvas, autorizationCanvas };
            // Roots is assigned before Player.Load, so Find works from then on.
            Player.Load(Roots);
        }

        /// <summary>
        /// An object by its path of names from a root, joined by '/'.
        /// </summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            // Only the first segment is matched against root names, and the rest goes to
            // Transform.Find. ViewerCanvas/ToolChange/Left finds the Left button, a single segment
            // returns the root itself, and an unknown root gives null.
            var root = Roots.FirstOrDefault(r => r.name == names[0]);
            var found = root == null || names.Length == 1 ? root?.transform : root.transform.Find(string.Join("/", names.Skip(1)));
            return found == null ? null : found.gameObject;
        }

        private static GameObject InstrumentsPanelPrefab()
        {
            var panel = Ui("InstrumentsPanel", null, typeof(Image), typeof(ScrollRect), typeof(EventTrigger));
            Ui("NoImages", panel);
            Ui("WithImages", panel);
            panel.AddComponent<InstrumentsPanelScript>();
            return panel;
        }

        private static GameObject Ui(string name, GameObject parent, params Type[] components)
        {
            // RectTransform is always listed first, so the object is created with it in place of a
            // plain Transform.
            var gameObject = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            if (parent != null)
            {
                // worldPositionStays is false, so local values such as the sizeDelta set
                // afterwards stay relative to the parent.
                gameObject.transform.SetParent(parent.transform, false);
            }
            return gameObject;
        }

        private static GameObject Button(string name, GameObject parent, string label)
        {
            var button = Ui(name, parent, typeof(Image), typeof(Button));
            if (label != null)
            {
                Label(button, label);
            }
            return button;
        }

        private static void Label(GameObject parent, string text)
        {
            Ui("Text", parent, typeof(Text)).GetComponent<Text>().text = text;
        }

        private static void Serialize(object script, params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                // Each name is looked up as a non-public instance field. A misspelled or public
                // name makes GetField return null so the call throws, and an odd argument count
                // runs past the array.
                script.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, namesAndValues[i + 1]);
            }
        }
    }
}
