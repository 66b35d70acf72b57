/*
 * Wraps the service client for authorization and session handling: it builds a cached client from
 * connection settings, forwards the Begin calls, and turns the client's completion callbacks into
 * events and UI actions. Results reach OnRequestCompleted, which sends each to an End method by
 * the method it completed; those End methods chain further requests, so a login runs Login,
 * optionally RegisterSession, then GetProfile, and GetProfile success raises AuthorizationSuccess.
 * Package requests go through the Client property to their own events, and unexpected statuses
 * throw.
 */
using ClientToServer;
using ClientToServer.Contract;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Provides access to all methods supported by service.
/// </summary>
internal class ServiceProvider : IDisposable
{
    #region Fields

    private const string unexpectedResponseMessage = "Unexpected response received from service. {0} method called. Response status is {1}.";

    private const string connectionProblemMessage = "Connection problem occurred. {0} method called.";

    private IClient _client;

    #endregion Fields

    #region Constructors

    public ServiceProvider(IHttpWebRequestProxy webRequestProxy)
    {
        var host = string.Empty;
        string port = null;

        // Without HTTPS a development host and an explicit port are used; with HTTPS the port
        // stays null.
        if (!AuthorizationManager.Instance.IsHttpsUsing)
        {
            host = "university-dev.example";
            port = "44386";
        }
        else
        {
            host = "portal.example";
        }

        var settings = new ConnectionSettings()
        {
            Host = host,
            Port = port,
            UrlPath = "/app-portal/api/",
            ProductId = "YOUR_PRODUCT_ID",
            Version = "0.9.0",
            UseHTTPS = AuthorizationManager.Instance.IsHttpsUsing
        };

        var cachePath = Application.persistentDataPath;
        // The client's cache is kept under the app's persistent data path.
        _client = new SecuredClientWithCache(settings, webRequestProxy, cachePath);

        _client.RequestCompleted += OnRequestCompleted;
        _client.GetProfileCompleted += OnGetProfileCompleted;
        // The provider subscribes to its own events, so WrongLoginOrPassword and
        // ResumeSessionFailed always have at least this one subscriber.
        WrongLoginOrPassword += OnWrongLoginOrPassword;
        ResumeSessionFailed += OnSessionFailed;
    }
    #endregion Constructors

    #region Events

    /// <summary>
    /// Raised for HttpFail or RequestTimeout on any method routed through OnRequestCompleted.
    /// </summary>
    public event Action ConnectionProblem;
    /// <summary>
    /// Raised in response to any authorized value.
    /// </summary>
    public event Action<Profile> AuthorizationSuccess;

    public event Action LoggedOut;
    public event Action WrongLoginOrPassword;

    /// <summary>
    /// Carries whether the session could be taken: true when it was already active or
    /// TryTakeSession succeeded.
    /// </summary>
    public event Action<bool> TakeSessionAttempt;

    public event Action ResumeSessionFailed;

    public event Action SessionRegistered;


    #endregion Events

    #region Properties

    public IClient Client
    {
        // PackageServiceProvider takes this client, so both providers share one client and its
        // session.
        get { return _client; }
    }

    #endregion Properties

    #region Methods

    public void BeginLogIn(string login, string password)
    {
        _client.BeginLogin(login, password);
    }

    public void BeginLogOut()
    {
        _client.BeginLogout();
    }

    public void BeginTryResumeSession(ClientId _clientId)
    {
        _client.BeginTryResumeSession(_clientId);
    }


    public void Dispose()
    {
        // Dispose starts a logout before dropping the client; a second call does nothing because
        // _client is already null.
        if (_client != null)
        {
            _client.BeginLogout();
            _client = null;
        }
    }

    #endregion Methods

    #region EventHandlers

    void OnSessionFailed()
    {
        // A failed resume returns to the authorization canvas only when remember-me is on.
        if (AuthorizationManager.Instance.RememberMe.isOn)
        {
            CanvasSwitcher.Instance.EnableAutorization();
        }
    }

    /// <summary>
    /// This is the single completion callback for all client methods. HttpFail and RequestTimeout are
    /// turned into ConnectionProblem before the method is dispatched.
    /// </summary>
    void OnRequestCompleted(ResponseStatus responseStatus, Method methodName)
    {
        // A connection failure for any method raises ConnectionProblem and skips that method's End
        // handler.
        if (responseStatus == ResponseStatus.HttpFail || responseStatus == ResponseStatus.RequestTimeout)
        {
            if (ConnectionProblem != null)
            {
                ConnectionProblem();
            }

            return;
        }

        switch (methodName)
        {
            case Method.Login:
                EndLogIn(responseStatus);
                break;

            case Method.Logout:
                EndLogout(responseStatus);
                break;

            case Method.CheckSessionActivity:
                EndCheckSessionActivity(responseStatus);
                break;

            case Method.TryTakeSession:
                EndTryTakeSession(responseStatus);
                break;

            case Method.SendStatistics:
                EndSendStatistics(responseStatus);
                break;

            case Method.SendException:
                EndSendException(responseStatus);
                break;

            case Method.TryResumeSession:
                EndTryResumeSession(responseStatus);
                break;

            case Method.RegisterSession:
                EndRegisterSession(responseStatus);
                break;


            // Package results belong to PackageServiceProvider's own events; if they reach this
            // handler it throws. Method values not listed here are ignored.
            case Method.GetPackages:
            case Method.LoadPackage:
                throw new Exception();
        }
    }

    void OnWrongLoginOrPassword()
    {
        AuthorizationManager.Instance.ShowError(AutorizationError.LoginAndPass);
    }

    void OnGetProfileCompleted(ResponseStatus responseStatus, Profile profile)
    {
        switch (responseStatus)
        {
            case ResponseStatus.Success:
                if (AuthorizationSuccess != null)
                {
                    // The profile reaches subscribers only on Success; any other status throws.
                    AuthorizationSuccess(profile);
                }

                break;

            default:
                string message = string.Format(unexpectedResponseMessage, "Profile", responseStatus);
                throw new Exception(message);
        }
    }

    void EndLogIn(ResponseStatus responseStatus)
    {
        switch (responseStatus)
        {
            case ResponseStatus.Success:

                // With remember-me on, the session is registered first and EndRegisterSession then
                // requests the profile; otherwise the profile is requested at once. Either way the
                // UI is blocked while the requests run.
                if (AuthorizationManager.Instance.RememberMe.isOn)
                {
                    _client.BeginRegisterSession(DataManager.ClientId);
                }
                else
                {
                    _client.BeginGetProfile();
                }

                AuthorizationManager.Instance.BlockUI();

                break;

            case ResponseStatus.WrongLoginOrPassword:
                // OnWrongLoginOrPassword is subscribed in the constructor, so this shows the
                // login-and-password error.
                if (WrongLoginOrPassword != null)
                {
                    WrongLoginOrPassword();
                }

                break;

            default:
                string message = string.Format(unexpectedResponseMessage, "Login", responseStatus);
                throw new Exception(message);
        }
    }

    void EndLogout(ResponseStatus responseStatus)
    {
        switch (responseStatus)
        {
            case ResponseStatus.Success:
                // The interface reset and the switch to the authorization canvas happen only when
                // LoggedOut has subscribers.
                if (LoggedOut != null)
                {
                    LoggedOut();
                    InterfaceManager.Instance.ResetInterface();
                    CanvasSwitcher.Instance.EnableAutorization();
                }

                break;

            default:
                string message = string.Format(unexpectedResponseMessage, "Logout", responseStatus);
                throw new Exception(message);
        }
    }

    void EndCheckSessionActivity(ResponseStatus responseStatus)
    {
        bool isActive;

        switch (responseStatus)
        {
            case ResponseStatus.Success:
                isActive = true;
                break;

            case ResponseStatus.NotSuccess:
                isActive = false;
                break;

            default:
                // Only Success and NotSuccess are expected; anything else throws.
                string message = string.Format(unexpectedResponseMessage, "CheckSessionActivity", responseStatus);
                throw new Exception(message);
        }

        // An active session reports TakeSessionAttempt(true) directly; an inactive one starts
        // TryTakeSession, whose End handler reports the outcome.
        if (isActive)
        {
            if (TakeSessionAttempt != null)
            {
                TakeSessionAttempt(isActive);
            }
        }
        else
        {
            _client.BeginTryTakeSession();
        }
    }

    void EndTryTakeSession(ResponseStatus responseStatus)
    {
        bool isSuccessfully;

        switch (responseStatus)
        {
            case ResponseStatus.Success:
                isSuccessfully = true;
                break;

            case ResponseStatus.NotSuccess:
                isSuccessfully = false;
                break;

            default:
                string message = string.Format(unexpectedResponseMessage, "TryTakeSession", responseStatus);
                throw new Exception(message);
        }

        // Success and NotSuccess reach subscribers as true or false; other statuses have already
        // thrown.
        if (TakeSessionAttempt != null)
        {
            TakeSessionAttempt(isSuccessfully);
        }
    }

    void EndSendStatistics(ResponseStatus responseStatus)
    {
        //ничего не делаем, т.к. в любом случае не имеет значения отправили статистику или нет.
    }

    void EndSendException(ResponseStatus responseStatus)
    {
        //ничего не делаем, т.к. в любом случае не имеет значения отправили ошибку или нет.
    }


    void EndRegisterSession(ResponseStatus responseStatus)
    {
        switch (responseStatus)
        {
            case ResponseStatus.Success:
                if (SessionRegistered != null)
                {
                    // SessionRegistered is raised before the profile request starts.
                    SessionRegistered();
                }
                    

                _client.BeginGetProfile();

                break;

            default:
                string message = string.Format(unexpectedResponseMessage, "RegisterSession", responseStatus);
                throw new Exception(message);
        }
    }

    /// <summary>
    /// Public, unlike the other End methods, and reached here through OnRequestCompleted after
    /// BeginTryResumeSession.
    /// </summary>
    public void EndTryResumeSession(ResponseStatus responseStatus)
    {
        switch (responseStatus)
        {
            case ResponseStatus.Success:
                // A resumed session goes straight to the profile request, with no login step.
                _client.BeginGetProfile();
                break;

            case ResponseStatus.NotSuccess:
            // SessionAlreadyActive is treated the same as NotSuccess.
            case ResponseStatus.SessionAlreadyActive:
                if (ResumeSessionFailed != null)
                {
                    ResumeSessionFailed();
                }
                break;

            default:
                var message = string.Format(unexpectedResponseMessage, "TryResumeSession", responseStatus);
                throw new Exception(message);
        }
    }
    #endregion EventHandlers
}
