/*
 * Adapts the ClientToServer proxy interface to RequestManager. Constructing it registers it with
 * RequestManager.Instance, and each request returns a fresh RequestHandler at once. Replies come
 * back through SetHandler, which raises ResponseReseived.
 */
using ClientToServer;
using System;
using System.Text;

public class HttpWebRequestProxy : IHttpWebRequestProxy
{
    #region Инициализация

    public HttpWebRequestProxy()
    {        
        RequestManager.Instance.SetWebRequestProxy(this);
    }

    #endregion


    #region Методы интерфейса IHttpWebRequestProxy

    public RequestHandler MakeRequest(Uri serviceUri, string method, string requestParameters)
    {
        Uri requestUri = method == null ? serviceUri : new Uri(serviceUri, method);
        byte[] reqBytes = Encoding.UTF8.GetBytes(requestParameters);

        RequestHandler requestHandler = new RequestHandler();
        RequestManager.Instance.MakeRequest(requestUri.AbsoluteUri, reqBytes, requestHandler);

        return requestHandler;
    }

    public RequestHandler Download(Uri fileUri)
    {
        RequestHandler handler = new RequestHandler();
        RequestManager.Instance.Download(fileUri.AbsoluteUri, handler);

        return handler;
    }

    /// <summary>
    /// Closes the stream and always reports success.
    /// </summary>
    public bool ReleaseResponse(System.IO.Stream responseStream)
    {
        responseStream.Close();

        return true;
    }

    #endregion


    #region Вызов события

    internal void SetHandler(RequestHandler handler, ResponseStatusCode responseStatus, System.IO.Stream stream)
    {
        ResponseReseived(handler, responseStatus, stream);
    }

    #endregion

    public event ResponseReseivedHandler ResponseReseived;
}
