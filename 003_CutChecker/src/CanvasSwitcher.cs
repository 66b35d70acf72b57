/*
 * Switches the app between the authorization and viewer canvases, keeping one of the two active
 * and recording which one in CurrentCanvas; other classes reach it through the static Instance set
 * in Awake.
 */
using UnityEngine;

public class CanvasSwitcher : MonoBehaviour
{
    public GameObject AutorizationCanvas;
    public GameObject ViewerCanvas;

    public GameObject LoadBarCanvas;

    private static CanvasSwitcher instance;


    private CanvasType currentCanvas;

    public CanvasSwitcher()
    {

    }

    #region Properties

    public static CanvasSwitcher Instance
    {
        get
        {
            return instance;
        }
    }

    public CanvasType CurrentCanvas
    {
        get
        {
            return currentCanvas;
        }
    }

    #endregion Properties

    private void Awake()
    {
        instance = this;
    }

    public void EnableViewer()
    {
        ViewerCanvas.SetActive(true);
        AutorizationCanvas.SetActive(false);
        currentCanvas = CanvasType.Viewer;
        // Entering the viewer also hides the Loading child of the load bar canvas; Find returns
        // null if that child is absent.
        LoadBarCanvas.transform.Find("Loading").gameObject.SetActive(false);
    }

    public void EnableAutorization()
    {
        AutorizationCanvas.SetActive(true);
        ViewerCanvas.SetActive(false);
        currentCanvas = CanvasType.Autorization;
    }
}
