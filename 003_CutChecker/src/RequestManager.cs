using ClientToServer;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
public class RequestManager : MonoBehaviour
{
    #region Fields

    private const string getMethod = "GET";
    private const string postMethod = "POST";
    private const string jsonContentType = "application/json;charset=UTF-8";

    private string serviceUri;
    private string fileUri;
    private byte[] requestParameters;

    private HttpWebRequestProxy httpWebRequestProxy;

    private static RequestManager instance;
    #endregion Fields

    #region Constructors

    public RequestManager()
    {

    }

    #endregion Constructors

    #region Properties
    public static RequestManager Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion Properties

    public void SetWebRequestProxy(HttpWebRequestProxy proxy)
    {
        httpWebRequestProxy = proxy;
    }

    private void Awake()
    {
        instance = this;
    }
    public void MakeRequest(string uri, byte[] requestParameters, RequestHandler requestHandler)
    {
        // The URI and body are stored in fields and read when the coroutine starts. A second call
        // made before then replaces them.
        serviceUri = uri;
        this.requestParameters = requestParameters;
        StartCoroutine(MakeRequestAsync(requestHandler));
    }

    /// <summary>
    /// Sends requestParameters as a JSON POST. UnityWebRequest.Put is only used to attach the body,
    /// and the method is then switched to POST.
    /// </summary>
    private IEnumerator MakeRequestAsync(RequestHandler handler)
    {
        var request = UnityWebRequest.Put(serviceUri, requestParameters);
        request.method = postMethod;
        request.SetRequestHeader("Content-Type", jsonContentType);
        request.downloadHandler = new DownloadHandlerBuffer();
        yield return request.Send();

        // The HTTP status number is cast directly to ResponseStatusCode.
        var status = (ResponseStatusCode)request.responseCode;

        Stream getStream = new MemoryStream(request.downloadHandler.data);
        getStream.Seek(0, SeekOrigin.Begin);

        // The handler gets a stream positioned at the start. The stream is closed as soon as
        // SetHandler returns, so it must be consumed synchronously.
        httpWebRequestProxy.SetHandler(handler, status, getStream);

        getStream.Close();
        request.Dispose();
    }

    public void Download(string uri, RequestHandler requestHandler)
    {
        fileUri = uri;
        StartCoroutine(DownloadAsync(requestHandler));
    }

    private IEnumerator DownloadAsync(RequestHandler handler)
    {
        // A HEAD request is sent first, but its result is never read.
        using (var uwr = UnityWebRequest.Head(fileUri))
        {
            yield return uwr.SendWebRequest();
        }

        // Because length stays at int.MaxValue, progress stays near zero. For example, 10 MB
        // downloaded gives about 0.0049 of 99.
        int length = int.MaxValue;

        float currentLength = 0;
        float progress = 0f;

        int count = 0;
        var request = UnityWebRequest.Get(fileUri);
        request.method = getMethod;
        request.downloadHandler = new DownloadHandlerBuffer();
        request.Send();
        while (!request.isDone)
        {

            progress = (float)request.downloadedBytes / length;

            // The bar is scaled to at most 99.
            LoadBarManager.Instance.SetProgress(progress * 99f);
            count++;

            yield return new WaitForEndOfFrame();
        }

        // After a network error the handler is never called, so the caller gets no completion.
        if (request.isNetworkError)
        {
            Debug.LogFormat("Download error: {0}", request.error);
        }
        else
        {
            var status = (ResponseStatusCode)request.responseCode;

            Stream getStream = new MemoryStream(request.downloadHandler.data);
            getStream.Seek(0, SeekOrigin.Begin);

            httpWebRequestProxy.SetHandler(handler, status, getStream);

            request.Dispose();
        }
    }
}
