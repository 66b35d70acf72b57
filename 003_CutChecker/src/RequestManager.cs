/*
 * Runs HTTP requests as coroutines on a scene object and delivers each result to a RequestHandler
 * through the proxy set by SetWebRequestProxy, which must be assigned before any request
 * completes. MakeRequest sends a JSON POST; Download fetches a file by GET while reporting
 * progress to the load bar.
 */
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
        // StartCoroutine runs the coroutine up to its first yield at once, so these fields are
        // read before MakeRequest returns.
        serviceUri = uri;
        this.requestParameters = requestParameters;
        StartCoroutine(MakeRequestAsync(requestHandler));
    }

    private IEnumerator MakeRequestAsync(RequestHandler handler)
    {
        // Put builds a request carrying the raw body, and the method is then changed to POST.
        var request = UnityWebRequest.Put(serviceUri, requestParameters);
        request.method = postMethod;
        request.SetRequestHeader("Content-Type", jsonContentType);
        request.downloadHandler = new DownloadHandlerBuffer();
        yield return request.Send();

        var status = (ResponseStatusCode)request.responseCode;

        Stream getStream = new MemoryStream(request.downloadHandler.data);
        getStream.Seek(0, SeekOrigin.Begin);

        httpWebRequestProxy.SetHandler(handler, status, getStream);

        // The stream is closed once SetHandler returns, so the handler must read it during that
        // call.
        getStream.Close();
        request.Dispose();
    }

    public void Download(string uri, RequestHandler requestHandler)
    {
        StartCoroutine(DownloadAsync(uri, requestHandler));
    }

    private IEnumerator DownloadAsync(string fileUri, RequestHandler handler)
    {
        // A HEAD request is sent first for the file's length; without one it stays at int.MaxValue.
        long length = int.MaxValue;
        using (var uwr = UnityWebRequest.Head(fileUri))
        {
            yield return uwr.SendWebRequest();
            long headLength;
            // The HEAD length is used only for an Ok response with a positive, parseable
            // Content-Length.
            if ((ResponseStatusCode)uwr.responseCode == ResponseStatusCode.Ok && long.TryParse(uwr.GetResponseHeader("Content-Length"), out headLength) && headLength > 0)
            {
                length = headLength;
            }
        }

        float progress = 0f;

        var request = UnityWebRequest.Get(fileUri);
        request.method = getMethod;
        request.downloadHandler = new DownloadHandlerBuffer();
        request.Send();
        while (!request.isDone)
        {

            // Progress is downloaded bytes over length: 512 of 1024 bytes gives 0.5; with the
            // int.MaxValue fallback it stays near zero.
            progress = (float)request.downloadedBytes / length;

            LoadBarManager.Instance.SetProgress(progress);

            yield return new WaitForEndOfFrame();
        }

        // After a network error the handler gets the response code and an empty stream.
        if (request.isNetworkError)
        {
            Debug.LogFormat("Download error: {0}", request.error);
            // Only network errors take this branch; HTTP error codes still go through the normal
            // path with whatever body arrived.
            httpWebRequestProxy.SetHandler(handler, (ResponseStatusCode)request.responseCode, Stream.Null);
        }
        else
        {
            var status = (ResponseStatusCode)request.responseCode;

            Stream getStream = new MemoryStream(request.downloadHandler.data);
            getStream.Seek(0, SeekOrigin.Begin);

            httpWebRequestProxy.SetHandler(handler, status, getStream);
        }
        request.Dispose();
    }
}
