/*
 * Runs the app end to end through the host's text commands and then checks the scene by object
 * path. xUnit makes a new instance for each test, so every test starts with the console redirected
 * to a buffer, the data folder set to the portal's folder, and the scene built and run until idle.
 * Do sends commands through Host.Execute and fails on any non-empty reply, while Shown, Text and
 * Error read back what is visible. Tests that call Start again treat it as the next launch of the
 * app, and the portal and the data folder carry over to it. Dispose puts the console back and
 * disposes the portal.
 */
using System;
using System.IO;
using System.Linq;
using CutCheckerHost;
using Host = CutCheckerHost.Program;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CutChecker.Tests
{
	/// <summary>
	/// The app's jobs end to end: the host's scene and the real scripts, driven by the host's
	/// commands, against the portal stand-in.
	/// </summary>
	public class AppTests : IDisposable
	{
		/// <summary>
		/// Paths are slash-separated names starting at a root object, so Form + "Login" names the
		/// login field under the sign-in panel.
		/// </summary>
		private const string Form = "AutorizationCanvas/Panel/";
		private const string Viewer = "ViewerCanvas/";
		private readonly TestPortal portal = new TestPortal();
		private readonly StringWriter console = new StringWriter();
		/// <summary>
		/// Field initialisers run before the constructor body, so this holds the real Console.Out
		/// from before the redirect, and Dispose can restore it.
		/// </summary>
		private readonly TextWriter standardOutput = Console.Out;

		public AppTests()
		{
			// The console is captured so tests can find the OpenURL and served lines written
			// during the test.
			Console.SetOut(console);
			// Files the app caches land in the portal's folder, which the package tests list with
			// Directory.GetFiles.
			Application.persistentDataPath = portal.Folder;
			Start();
		}

		private static void Start()
		{
			// Tests call this again to act as the next launch of the app. RunUntilIdle returns
			// once no coroutine waits on a request or on the end of a frame, or after 30 seconds.
			SceneBuilder.Build();
			Player.RunUntilIdle();
		}

		private static void Do(params string[] commands)
		{
			foreach (var command in commands)
			{
				// Host.Execute answers an empty string when the command acted, and a message
				// otherwise, such as "nothing to click at" followed by the path. On failure the
				// assertion shows that message.
				Assert.Equal(string.Empty, Host.Execute(command));
			}
		}

		private static void SignIn(string login = "petrova", string password = "suture22")
		{
			// Fills both fields and then clicks the button. The defaults are credentials the
			// portal accepts, and the sign-in test passes "wrong" to get the error instead.
			Do("type " + Form + "Login " + login, "type " + Form + "Password " + password, "click " + Form + "SignIn");
		}

		private static bool Shown(string path)
		{
			// A path that resolves to nothing counts as hidden. activeInHierarchy also treats an
			// object under an inactive parent as hidden.
			var found = SceneBuilder.Find(path);
			return found != null && found.activeInHierarchy;
		}

		private static string Text(string path)
		{
			// An InputField's text is read before a Text component's. A path that finds nothing,
			// or an object with neither component, throws NullReferenceException.
			var found = SceneBuilder.Find(path);
			var field = found.GetComponent<InputField>();
			return field != null ? field.text : found.GetComponent<Text>().text;
		}

		private static string Error
		{
			// Empty while the error label is hidden, so asserting an empty Error checks that no
			// error is shown.
			get { return Shown("LoadBarCanvas/Error_text") ? Text("LoadBarCanvas/Error_text") : string.Empty; }
		}

		private static Transform Model
		{
			// Throws while no model is current, as in demo mode, where Current is null.
			get { return ViewManager.Instance.Current.transform; }
		}

		private void PickInstrument(string category, string id)
		{
			// The dropdown must be opened and a category chosen first. Choosing closes the
			// category list and shows that category's list with images, which holds the
			// instrument's button.
			Do("click " + Viewer + "TopPanel/DropDownGroups", "click " + Viewer + "TopPanel/DropDownGroups/Categories/" + category,
				"click " + Viewer + category + "_content/WithImages/" + id + "_button");
		}

		[Fact]
		public void StartWithoutARememberedDeviceShowsTheLoginForm()
		{
			Assert.True(Shown(Form + "Login"));
			Assert.False(Shown("ViewerCanvas"));
			// The toggle starts on. The remembered-device test relies on this when its single
			// click turns the toggle off.
			Assert.True(SceneBuilder.Find(Form + "RememberMe").GetComponent<Toggle>().isOn);
		}

		[Fact]
		public void SignInByTheButtonOpensTheViewerWithAnInstrumentOfEachCategory()
		{
			portal.MarkPaid("petrova");
			// With empty fields, and then with a wrong password, the form stays up with a message.
			// Only the third attempt opens the viewer.
			Do("click " + Form + "SignIn");
			Assert.Equal("Введите логин и пароль", Error);
			SignIn("petrova", "wrong");
			Assert.Equal("Неверный логин или пароль", Error);
			SignIn();
			Assert.True(Shown("ViewerCanvas"));
			Assert.False(Shown("AutorizationCanvas"));
			Assert.Equal("petrova", Text(Viewer + "TopPanel/user-name"));
			// There is one panel per category, named after the category plus "_content". Order is
			// ignored on both sides.
			Assert.Equal(SceneBuilder.Categories.Select(c => c + "_content").OrderBy(n => n), InterfaceManager.Instance.AllInstrumentsPanels.Select(p => p.name).OrderBy(n => n));
			var current = ViewManager.Instance.CurrInstrument;
			Assert.True(Shown("MainCamera/" + current.Id));
			Assert.Equal(current.Name.GetString(LanguageType.Russian), Text(Viewer + "InstrumentName"));
			Assert.Equal(current.Info.GetString(LanguageType.Russian), Text(Viewer + "InfoPanel/Content/Text"));
			// NumberInGroup counts from zero, so the first of three instruments shows "1 из 3".
			Assert.Equal((ViewManager.Instance.Current.NumberInGroup + 1) + " из " + DataManager.NameGroups[current.GroupName].Count, Text(Viewer + "ToolChange/Label"));
		}

		[Fact]
		public void EnterInAFieldSignsInOnlyWhenBothFieldsHoldText()
		{
			// Enter with only the login filled leaves the form up. Once the password is typed,
			// Enter in the login field signs in.
			Do("type " + Form + "Login petrova", "enter " + Form + "Login");
			Assert.True(Shown(Form + "Login"));
			Do("type " + Form + "Password suture22", "enter " + Form + "Login");
			Assert.Equal("petrova", Text(Viewer + "TopPanel/user-name"));
		}

		[Fact]
		public void UnpaidUserStaysInDemoModeAndAPaidOneGetsBothPackagesCached()
		{
			// ivanov is not marked paid at first, so sign-in succeeds in demo mode with no current
			// model and nothing cached.
			SignIn("ivanov", "scalpel1");
			Assert.True(DataManager.IsDemo);
			Assert.True(Shown(Viewer + "TopPanel/Menu"));
			Assert.Null(ViewManager.Instance.Current);
			Assert.Empty(Directory.GetFiles(portal.Folder));

			Do("click " + Viewer + "TopPanel/Exit_to_autoriz");
			portal.MarkPaid("ivanov");
			SignIn("ivanov", "scalpel1");
			Assert.False(DataManager.IsDemo);
			// After paying, the same account gets all 7 instruments and 7 images, and the two
			// package files land in the data folder.
			Assert.Equal(7, DataManager.ListInstruments.Count);
			Assert.Equal(7, DataManager.AllImages.Count);
			Assert.Equal(new[] { "windows_Images", "windows_Models" }, Directory.GetFiles(portal.Folder).Select(Path.GetFileName).OrderBy(f => f));
		}

		[Fact]
		public void RememberedDeviceResumesAtTheNextStartAndAForgottenOneDoesNot()
		{
			// The toggle starts on, so this click turns it off and the next start shows the form.
			// The second round leaves the toggle as Start shows it, and the next start then
			// resumes in the viewer as petrova, even after the exit.
			Do("click " + Form + "RememberMe");
			SignIn();
			Do("click " + Viewer + "TopPanel/Exit_to_autoriz");
			Start();
			Assert.True(Shown(Form + "Login"));

			SignIn();
			Do("click " + Viewer + "TopPanel/Exit_to_autoriz");
			Start();
			Assert.True(Shown("ViewerCanvas"));
			Assert.Equal("petrova", Text(Viewer + "TopPanel/user-name"));
		}

		[Fact]
		public void SecondRunSigningInWhileTheFirstHoldsTheSessionIsTold()
		{
			// The first run signs in and never exits, so its session stays on the portal. Start
			// then acts as a second run, whose sign-in is refused with the active-session message
			// while the button stays usable.
			SignIn();
			Start();
			SignIn();
			Assert.Equal("Обнаружена активная сессия", Error);
			Assert.True(Shown(Form + "Login"));
			Assert.True(SceneBuilder.Find(Form + "SignIn").GetComponent<Button>().interactable);
		}

		[Fact]
		public void ConnectionTroubleOffersRepeatWhichCarriesOnOnceThePortalAnswers()
		{
			// Port 0 lets the system pick a free port. This server answers 502 to every request,
			// and as HttpClient's default proxy it gives that answer to the requests the app sends
			// during Start.
			var failing = Microsoft.AspNetCore.Builder.WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
			Microsoft.AspNetCore.Builder.RunExtensions.Run(failing, context => { context.Response.StatusCode = 502; return System.Threading.Tasks.Task.CompletedTask; });
			failing.StartAsync().Wait();
			System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy(failing.Urls.First());
			Start();
			// The server is stopped only after Start returns, because RunUntilIdle has already
			// waited out the requests by then.
			failing.StopAsync().Wait();
			Assert.Equal("Проблемы с интернет-соединением", Error);
			Assert.False(Shown(Form + "Login"));

			// With the proxy aimed at the portal's address, the repeated requests succeed: the
			// error clears, the Repeat button hides and the form appears.
			System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy(portal.Url);
			Do("click LoadBarCanvas/Repeat_button");
			Assert.Equal(string.Empty, Error);
			Assert.False(Shown("LoadBarCanvas/Repeat_button"));
			Assert.True(Shown(Form + "Login"));
		}

		[Fact]
		public void ListsOpenAndCloseAsTheTopPanelRulesAndPickingAnInstrumentShowsIt()
		{
			portal.MarkPaid("petrova");
			SignIn();
			// InstGroups is hidden until a category has been picked. It is clicked further down,
			// after Clamping is chosen.
			Assert.False(Shown(Viewer + "TopPanel/InstGroups"));
			Do("click " + Viewer + "TopPanel/DropDownGroups");
			Assert.True(Shown(Viewer + "TopPanel/DropDownGroups/Categories"));
			Do("click " + Viewer + "TopPanel/DropDownGroups/Categories/Clamping");
			Assert.False(Shown(Viewer + "TopPanel/DropDownGroups/Categories"));
			Assert.True(Shown(Viewer + "Clamping_content/WithImages"));
			// Each button's picture is the sprite named after the instrument's id.
			Assert.Equal("hemostat", SceneBuilder.Find(Viewer + "Clamping_content/WithImages/hemostat_button/Picture").GetComponent<Image>().sprite.name);

			// ImageSwitch swaps the category's list with images for the list without.
			Do("click " + Viewer + "TopPanel/ImageSwitch");
			Assert.True(Shown(Viewer + "Clamping_content/NoImages"));
			Assert.False(Shown(Viewer + "Clamping_content/WithImages"));
			// The first InstGroups click hides the category's content and the second brings it
			// back, so the NoImages button can then be clicked.
			Do("click " + Viewer + "TopPanel/InstGroups");
			Assert.False(Shown(Viewer + "Clamping_content"));
			Do("click " + Viewer + "TopPanel/InstGroups");
			Do("click " + Viewer + "Clamping_content/NoImages/needle_holder_button");
			Assert.True(Shown("MainCamera/needle_holder"));
			Assert.Equal("Иглодержатель", Text(Viewer + "InstrumentName"));
			Assert.StartsWith("Иглодержатель Гегара", Text(Viewer + "InfoPanel/Content/Text"));
			// needle_holder is the second of Clamping's two instruments.
			Assert.Equal("2 из 2", Text(Viewer + "ToolChange/Label"));
		}

		[Fact]
		public void PreviousAndNextStepInsideTheCategoryAndStopAtItsEnds()
		{
			portal.MarkPaid("petrova");
			SignIn();
			// Cutting holds scalpel, scissors and osteotome in that order. From scissors, Right
			// reaches the last one and disables Right. Two Lefts then reach the first, hide
			// scissors and disable Left.
			PickInstrument("Cutting", "scissors");
			Do("click " + Viewer + "ToolChange/Right");
			Assert.True(Shown("MainCamera/osteotome"));
			Assert.Equal("3 из 3", Text(Viewer + "ToolChange/Label"));
			Assert.False(SceneBuilder.Find(Viewer + "ToolChange/Right").GetComponent<Button>().interactable);
			Do("click " + Viewer + "ToolChange/Left", "click " + Viewer + "ToolChange/Left");
			Assert.True(Shown("MainCamera/scalpel"));
			Assert.False(Shown("MainCamera/scissors"));
			Assert.Equal("1 из 3", Text(Viewer + "ToolChange/Label"));
			Assert.False(SceneBuilder.Find(Viewer + "ToolChange/Left").GetComponent<Button>().interactable);
		}

		[Fact]
		public void DragRotatesWithInertiaUnlessPressedOnAPanel()
		{
			portal.MarkPaid("petrova");
			SignIn();
			PickInstrument("Cutting", "scalpel");
			var start = Model.localRotation;
			// A press over the ToolActions panel starts no rotation, so the model keeps its start
			// rotation.
			Do("pointer " + Viewer + "ToolActions enter", "drag 20 0", "release");
			Assert.Equal(start, Model.localRotation);

			Do("pointer " + Viewer + "ClickableArea enter", "drag 20 10");
			var dragged = Model.localRotation;
			Assert.NotEqual(start, dragged);
			// Release changes the rotation again, and the frames that follow keep turning it,
			// which is the inertia.
			Do("release");
			var released = Model.localRotation;
			Assert.NotEqual(dragged, released);
			Do("frames 3");
			Assert.NotEqual(released, Model.localRotation);
		}

		[Fact]
		public void WheelSliderAndButtonsZoomWithinTheModelsLimitsAndResetRestores()
		{
			portal.MarkPaid("petrova");
			SignIn();
			PickInstrument("Cutting", "scalpel");
			var start = Model.localRotation;
			Assert.Equal("(-0.854, -0.331, -0.108, 0.386)", start.ToString());
			var slider = SceneBuilder.Find(Viewer + "Zoom/Slider").GetComponent<Slider>();
			Assert.Equal(0.5f, slider.value, 3);
			// Zoom moves the model along z between 11.25 and 31.24, with the slider at 0 at the
			// near end. So z = 11.25 + value × 19.99: a value of 0.25 gives 16.25, and 0.5 gives
			// about 21.24. A wheel step of 100 reaches the near limit and −100 the far one. Minus
			// adds 1 to z and Plus subtracts 1.
			Do("pointer " + Viewer + "ClickableArea enter", "wheel 100");
			Assert.Equal(11.25f, Model.localPosition.z, 2);
			Assert.Equal(0f, slider.value);
			Do("click " + Viewer + "Zoom/Minus");
			Assert.Equal(12.25f, Model.localPosition.z, 2);
			Do("wheel -100");
			Assert.Equal(31.24f, Model.localPosition.z, 2);
			Do("click " + Viewer + "Zoom/Plus");
			Assert.Equal(30.24f, Model.localPosition.z, 2);
			Do("slider " + Viewer + "Zoom/Slider 0.25", "drag 5 5", "release");
			Assert.Equal(16.25f, Model.localPosition.z, 2);

			// The drag over ToolActions leaves the model unturned. Reset then brings back the
			// middle zoom, the slider at 0.5 and the start rotation.
			Do("pointer " + Viewer + "ToolActions enter", "drag 0 0", "release", "click " + Viewer + "ToolActions/Reset");
			Assert.Equal(21.24f, Model.localPosition.z, 2);
			Assert.Equal(0.5f, slider.value, 3);
			Assert.Equal(start, Model.localRotation);
		}

		[Fact]
		public void InfoTogglesDescriptionAndNameAndAnimationPlaysOnlyForAnimatedModels()
		{
			portal.MarkPaid("petrova");
			SignIn();
			PickInstrument("Cutting", "scalpel");
			Do("click " + Viewer + "ToolActions/Info");
			Assert.True(Shown(Viewer + "InfoPanel") && Shown(Viewer + "InstrumentName"));
			Do("click " + Viewer + "ToolActions/Info");
			Assert.False(Shown(Viewer + "InfoPanel") || Shown(Viewer + "InstrumentName"));

			// The scalpel has no animation, so Execute finds no Animation button to click and
			// answers with this message. Scissors, one step to the right, has an animation.
			Assert.Equal("nothing to click at " + Viewer + "ToolActions/Animation\n", Host.Execute("click " + Viewer + "ToolActions/Animation"));
			Do("click " + Viewer + "ToolChange/Right", "click " + Viewer + "ToolActions/Animation");
			Assert.Equal("Animator state=Instrument_Close trigger=inst_trigger controller=Instrument=scissors", ViewManager.Instance.Current.GetComponent<Animator>().ToString());
		}

		[Fact]
		public void MenuOpensClosesOpensItsUrlsAndExitLogsOut()
		{
			// There is no MarkPaid here, so the menu is tested on a demo account.
			SignIn();
			Do("click " + Viewer + "TopPanel/Menu");
			Assert.True(Shown(Viewer + "MenuPanel") && Shown(Viewer + "Blocker"));
			Do("click " + Viewer + "Blocker");
			Assert.False(Shown(Viewer + "MenuPanel") || Shown(Viewer + "Blocker"));
			foreach (var item in new[] { "Support", "OtherProduct", "EvviBex", "BuyFull" })
			{
				Do("click " + Viewer + "TopPanel/Menu", "click " + Viewer + "MenuPanel/" + item);
				Assert.False(Shown(Viewer + "MenuPanel"));
			}
			// Each OpenURL line is cut at its last '/' or '?' and trimmed, so a URL ending in
			// "?utm_source=buy_button" yields "utm_source=buy_button". The four pieces must come
			// in the order the items were clicked.
			Assert.Equal(new[] { "personalAccount", "projects", "university.example", "utm_source=buy_button" },
				console.ToString().Split('\n').Where(l => l.StartsWith("OpenURL ")).Select(l => l.Trim().Split('/', '?').Last()));
			Do("click " + Viewer + "TopPanel/Menu", "click " + Viewer + "MenuPanel/Exit");
			Assert.True(Shown(Form + "Login"));
			Assert.False(DataManager.IsLogin);
		}

		[Fact]
		public void TopPanelExitResetsTheInterfaceAndTheNextSignInLoadsFromTheCache()
		{
			portal.MarkPaid("petrova");
			SignIn();
			PickInstrument("Cutting", "scalpel");
			// Info is opened first so that the check on InfoPanel shows the exit hides it again.
			Do("click " + Viewer + "ToolActions/Info", "click " + Viewer + "TopPanel/Exit_to_autoriz");
			Assert.True(Shown(Form + "Login"));
			Assert.Empty(InterfaceManager.Instance.AllInstrumentsPanels);
			Assert.Null(SceneBuilder.Find(Viewer + "Cutting_content"));
			Assert.Null(SceneBuilder.Find("MainCamera/scalpel"));
			Assert.False(SceneBuilder.Find(Viewer + "InfoPanel").activeSelf);
			Assert.Empty(BunldesManager.Instance.LoadedBundles);

			// The first sign-in leaves 2 served lines. The second sign-in must add none, since its
			// data comes from the cache in the data folder.
			var served = console.ToString().Split('\n').Count(l => l.StartsWith("served "));
			SignIn();
			Assert.Equal(2, served);
			Assert.Equal(served, console.ToString().Split('\n').Count(l => l.StartsWith("served ")));
			// The 3 panels, one per category, are built again.
			Assert.Equal(3, InterfaceManager.Instance.AllInstrumentsPanels.Count);
			Assert.False(Shown(Viewer + "TopPanel/InstGroups"));
		}

		[Fact]
		public void TabMovesFocusBetweenTheFieldsAndSignUpAndForgottenPasswordOpenUrls()
		{
			// Tab moves the focus from Login to Password, and from Password back to Login.
			Do("focus " + Form + "Login", "key Tab");
			Assert.True(SceneBuilder.Find(Form + "Password").GetComponent<InputField>().isFocused);
			Do("key Tab");
			Assert.True(SceneBuilder.Find(Form + "Login").GetComponent<InputField>().isFocused);
			// Each button prints an OpenURL line, which is looked for in the captured console.
			Do("click " + Form + "SignUp", "click " + Form + "ForgetPass");
			Assert.Contains("OpenURL https://www.medportal.example/app-portal/?form=modal-reg\n", console.ToString());
			Assert.Contains("OpenURL https://www.medportal.example/app-portal/?form=modal-remember-pass\n", console.ToString());
		}

		[Fact]
		public void DebugWindowListsLoggedMessagesAndItsButtonTurnsTheWriterOffAndOn()
		{
			// No answer comes back through this proxy, so the request made at Start fails, and its
			// exception is logged and shown by Host.Show.
			System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:9");
			Start();
			Assert.Contains("Exception: Unexpected response received from service. TryResumeSession method called.", Host.Show());
			// The same gui point is clicked twice. The first click turns the DebugWriter off, and
			// no text area is drawn. The second turns it on, and its one text area holds the
			// logged message.
			Do("gui 1270 710");
			Assert.False(SceneBuilder.Find("DebugWindow").GetComponent<DebugWriter>().enabled);
			Assert.Empty(GUI.TextAreas);
			Do("gui 1270 710");
			Assert.Contains("TryResumeSession method called", GUI.TextAreas.Single());
		}

		[Fact]
		public void DownloadsHandEachFileToItsOwnHandlerAndOneWithNoResponseStillAnswers()
		{
			// Two downloads run at once, and answers is keyed by the handler each Download
			// returned. Each answer records the status and length, which are compared with a
			// direct fetch of the same URL.
			var proxy = new HttpWebRequestProxy();
			var answers = new System.Collections.Generic.Dictionary<ClientToServer.RequestHandler, string>();
			proxy.ResponseReseived += (handler, status, stream) => answers[handler] = (int)status + " " + stream.Length;
			var urls = new[] { portal.Url + "/packages/windows_Images.pak", portal.Url + "/packages/windows_Models.pak" };
			var handlers = urls.Select(url => proxy.Download(new Uri(url))).ToArray();
			Player.RunUntilIdle();
			Assert.Equal(urls.Select(url => "200 " + new System.Net.Http.HttpClient().GetByteArrayAsync(url).Result.Length), handlers.Select(h => answers[h]));

			// With no answer through the proxy, the handler still gets a reply: status 0 and an
			// empty stream.
			System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:9");
			var failed = proxy.Download(new Uri(urls[0]));
			Player.RunUntilIdle();
			Assert.Equal("0 0", answers[failed]);
		}

		[Fact]
		public void XmlParserAddsAnInstrumentPerElementNamedByItsIdWhenItHasNoNameAndReadsDotDecimalsInAnyCulture()
		{
			// ru-RU writes decimals with a comma, so reading "5.5" correctly shows that the parser
			// ignores the current culture. The culture is restored in finally even if parsing
			// throws.
			var machineCulture = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
			try
			{
				new XmlParser(System.Xml.Linq.XDocument.Parse("<c><i id=\"a\" x=\"1\" y=\"5.5\" z=\"2\"/><i id=\"b\" name=\"Бета\" x=\"0\" y=\"0\" z=\"3\"><ruInfo>Описание</ruInfo></i></c>"));
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = machineCulture;
			}
			// Element a has no name, so its id serves as the name and its info is empty, hence the
			// two spaces. MaxDimension is the largest of x, y and z: 5.5 from 1, 5.5 and 2 for a,
			// and 3 from 0, 0 and 3 for b.
			Assert.Equal(new[] { "a a  5.5", "b Бета Описание 3" }, DataManager.ListInstruments.Select(i =>
				i.Id + " " + i.Name.GetString(LanguageType.Russian) + " " + i.Info.GetString(LanguageType.Russian) + " " + i.MaxDimension));
		}

		public void Dispose()
		{
			// Restores the real console, so output after the test no longer lands in this test's
			// buffer.
			Console.SetOut(standardOutput);
			portal.Dispose();
		}
	}
}
