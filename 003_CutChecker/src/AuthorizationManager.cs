/*
 * Drives the login panel. It finds the panel's fields, buttons and toggle by child index, wires
 * their events, then hides itself. Pressing sign-in, or Enter with both fields filled, copies the
 * field texts into Login and Password. It then either shows an empty-input error or passes them to
 * DataManager.Login. Errors are written to the label and text exposed by
 * InterfaceManager.Instance. Tab swaps focus between the two fields, and re-enabling the object
 * makes every control interactive again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;

public class AuthorizationManager : MonoBehaviour {

	#region SingleTone

	/// <summary>
	/// Set in Awake to the last instance awakened and read through Instance by other scripts, e.g.
	/// to show an error or block the UI.
	/// </summary>
	private static AuthorizationManager instance;

	public static AuthorizationManager Instance => instance;

	#endregion

	#region Presets

	[SerializeField] private GameObject panelAutoriz;

	[SerializeField] private InputField loginField;
	[SerializeField] private InputField passwordField;

	[SerializeField] private Button signInButton;
	[SerializeField] private Button signUpButton;
	[SerializeField] private Button forgetPassButton;
	[SerializeField] private Toggle rememberMe;

	#endregion

	#region URls & Pass

	public bool IsHttpsUsing;
	
	private const string signUpURL = "https://www.medportal.example/app-portal/?form=modal-reg";
	private const string forgetPassURL = "https://www.medportal.example/app-portal/?form=modal-remember-pass";

	/// <summary>
	/// Hold the credentials of the last sign-in attempt; overwritten on every attempt, even when
	/// the fields are empty.
	/// </summary>
	public string Login = string.Empty;
	public string Password = string.Empty;

	#endregion

	#region Properties

	public GameObject PanelAutoriz
	{
		get { return panelAutoriz; }
		set { panelAutoriz = value; }
	}

	public InputField LoginField
	{
		get { return loginField; }
		set { loginField = value; }
	}

	public InputField PasswordField
	{
		get { return passwordField; }
		set { passwordField = value; }
	}

	public Toggle RememberMe
	{
		get { return rememberMe; }
		set { rememberMe = value; }
	}

	#endregion

	private void Awake()
	{
		// Instance is assigned first, so it is already set while DataManager.Init and the panel
		// wiring run.
		instance = this;

		DataManager.Init();
		WindowsInitAutorization();
	}

	private void Start()
	{

	}

	#region Platforms

	/// <summary>
	/// The lookups replace any Inspector values and rely on the hierarchy order: the panel is child
	/// 1, and inside it login is 2, password 3, sign-in 4, sign-up 5 and the remember-me toggle 7.
	/// The object is deactivated at the end, so the panel stays hidden until something activates
	/// it.
	/// </summary>
	private void WindowsInitAutorization ()
	{
		panelAutoriz = transform.GetChild(1).gameObject;

		loginField = panelAutoriz.transform.GetChild(2).GetComponent<InputField>();
		passwordField = panelAutoriz.transform.GetChild(3).GetComponent<InputField>();

		signInButton = panelAutoriz.transform.GetChild(4).GetComponent<Button>();
		signUpButton = panelAutoriz.transform.GetChild(5).GetComponent<Button>();

		rememberMe = panelAutoriz.transform.GetChild(7).GetComponent<Toggle>();

		HideError();

		// onEndEdit also fires when focus just leaves the field, so the Enter keys are checked to
		// submit only on Enter, and only when the other field already has text.
		loginField.onEndEdit.AddListener((string temp) => 
		{
			if (string.IsNullOrEmpty(passwordField.text))
			return;

			if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
				signInButton.onClick.Invoke();
		});

		passwordField.onEndEdit.AddListener((string temp) => 
		{
			if (string.IsNullOrEmpty(loginField.text))
			return;
			
			if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
				signInButton.onClick.Invoke();
		});

		signInButton.onClick.AddListener(() =>
		{
			StartCoroutine(ShowLoading());
		});

		signUpButton.onClick.AddListener(() =>
		{
			ShowURL(signUpURL);
		});

		forgetPassButton.onClick.AddListener(() =>
		{
			ShowURL(forgetPassURL);
		});

		gameObject.SetActive(false);
	}

    private void GorAndroidInitialization()
    {
       		panelAutoriz = transform.GetChild(1).gameObject;

		loginField = panelAutoriz.transform.GetChild(2).GetComponent<InputField>();
		passwordField = panelAutoriz.transform.GetChild(3).GetComponent<InputField>();

		signInButton = panelAutoriz.transform.GetChild(4).GetComponent<Button>();
		signUpButton = panelAutoriz.transform.GetChild(5).GetComponent<Button>();

		rememberMe = panelAutoriz.transform.GetChild(7).GetComponent<Toggle>();
    
    }

	/// <summary>
	/// Same wiring as the Windows path; in the android_vert scene the Inspector references are kept
	/// instead of being looked up by child index.
	/// </summary>
	private void AndoidControllerAutorization()
	{
        if (SceneManager.GetActiveScene().name != "android_vert")
            GorAndroidInitialization();

		HideError();

		loginField.onEndEdit.AddListener((string temp) => 
		{
			if (string.IsNullOrEmpty(passwordField.text))
			return;
			
			if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
				signInButton.onClick.Invoke();
		});

		passwordField.onEndEdit.AddListener((string temp) => 
		{
			if (string.IsNullOrEmpty(loginField.text))
			return;
			
			if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
				signInButton.onClick.Invoke();
		});

		signInButton.onClick.AddListener(() =>
		{
			StartCoroutine(ShowLoading ());
		});

		signUpButton.onClick.AddListener(() =>
		{
			ShowURL(signUpURL);
		});

		forgetPassButton.onClick.AddListener(() =>
		{
			ShowURL(forgetPassURL);
		});

		gameObject.SetActive(false);

	}

	#endregion

	/// <summary>
	/// Sending happens before the first yield, so the request starts in the click's frame; the
	/// yield only ends the coroutine at that frame's end.
	/// </summary>
	private IEnumerator ShowLoading ()
	{
		AsignLoginAndPassword();
		SendData();
		yield return new WaitForEndOfFrame();
	}

	private void Update()
	{
		// Tab moves focus login to password and password to login; with neither field focused it
		// does nothing.
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			if (loginField.isFocused)
				DataManager.EventSystem.SetSelectedGameObject(passwordField.gameObject, new BaseEventData(DataManager.EventSystem));

			else if (passwordField.isFocused)
				DataManager.EventSystem.SetSelectedGameObject(loginField.gameObject, new BaseEventData(DataManager.EventSystem));
		}
	}

	/// <summary>
	/// Each re-activation makes every control interactive again, undoing BlockUI.
	/// </summary>
	private void OnEnable()
		{
			UnblockUI();
		}

	#region UI
	/// <summary>
	/// Disables every control and hides any error; UnblockUI or re-enabling the object reverses it.
	/// </summary>
	public void BlockUI()
	{
		loginField.interactable = false;
		loginField.text.Equals(string.Empty);
		passwordField.interactable = false;
		passwordField.text.Equals(string.Empty);
		signInButton.interactable = false;
		signUpButton.interactable = false;
		forgetPassButton.interactable = false;
		rememberMe.interactable = false;
		HideError();
	}

	public void UnblockUI()
	{
		loginField.interactable = true;
		passwordField.interactable = true;
		signInButton.interactable = true;
		signUpButton.interactable = true;
		forgetPassButton.interactable = true;
		rememberMe.interactable = true;
	}

	#endregion

	#region Logic
	private void AsignLoginAndPassword()
	{
		Login = loginField.text;
		Password = passwordField.text;
	}

	private void SendData()
	{
		// The field texts equal Login and Password here because ShowLoading assigns them just
		// before; an empty login or password never reaches DataManager.
		if (string.IsNullOrEmpty(loginField.text) || string.IsNullOrEmpty(passwordField.text))
		{
			ShowError(AutorizationError.EmptyInputField);
		}
		else
		{
			DataManager.Login(Login, Password);
		}
	}

	public void ClearPasswordField()
	{
		passwordField.text = string.Empty;
	}

	#endregion

	#region Errors Views

	/// <summary>
	/// None hides the label; a value without a case leaves the current message as it is.
	/// </summary>
	public void ShowError(AutorizationError errorType)
	{
		switch (errorType)
		{
			case AutorizationError.LoginAndPass:
				WriteError("Неверный логин или пароль");
				break;
			case AutorizationError.None:
				HideError();
				break;
			case AutorizationError.ConnectionTrouble:
				WriteError("Проблемы с интернет-соединением");
				break;
			case AutorizationError.OtherSession:
				WriteError("Обнаружена активная сессия");
				break;
			case AutorizationError.EmptyInputField:
				WriteError("Введите логин и пароль");
				break;
		}
	}

	private void HideError()
	{
		InterfaceManager.Instance.ErrorLabelViewer.SetActive(false);
		InterfaceManager.Instance.ErrorTextViewer.text = string.Empty;
	}

	private void WriteError(string _text)
	{
		InterfaceManager.Instance.ErrorLabelViewer.SetActive(true);
		InterfaceManager.Instance.ErrorTextViewer.text = _text;
	}

	#endregion

	#region URL

	/// <summary>
	/// Clears both fields, whereas ClearPasswordField keeps the login.
	/// </summary>
	public void ShowIncorrect()
	{
		loginField.text = string.Empty;
		passwordField.text = string.Empty;
	}

	private void ShowURL(string url)
	{
		Application.OpenURL(url);
	}

	#endregion
}
