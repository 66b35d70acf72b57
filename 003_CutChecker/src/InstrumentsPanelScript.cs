/*
 * Each time the panel is enabled it caches its two child lists, moves itself under the viewer
 * canvas, takes its ScrollRect and registers pointer enter and exit tracking with
 * InterfaceManager. AssingCurrentPanel makes this panel the one InterfaceManager shows and
 * switches.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class InstrumentsPanelScript: MonoBehaviour 
{
    private GameObject withImagesPanel;
    private GameObject noImagesPanel;
    private ScrollRect contentScrollRect;
    public GameObject WithImagesPanel {get => withImagesPanel; set=> withImagesPanel = value;}
    public GameObject NoImagesPanel {get=>noImagesPanel; set=>noImagesPanel = value;}
    public ScrollRect ContentScrollRect {get=> contentScrollRect; set=> contentScrollRect = value;}
    private void OnEnable() 
    {
       
        WindowsInit();
        
    }
    private void OnDisable() 
    {

    }
    public void AssingCurrentPanel()
    {
        InterfaceManager.Instance.CurrentInstrumentPanel = this;
    } 
     private void WindowsInit()
    {
       // Child order is fixed: index 0 is the plain list and index 1 the list with pictures, and
       // InterfaceManager toggles between them.
       noImagesPanel = transform.GetChild(0).gameObject;
       withImagesPanel = transform.GetChild(1).gameObject;
       // Passing false keeps the local position, rotation and scale, not the world ones, when the
       // panel moves under the viewer canvas.
       transform.SetParent(CanvasSwitcher.Instance.ViewerCanvas.transform, false);
       contentScrollRect = GetComponent<ScrollRect>();
       InterfaceManager.Instance.WindowsCursorInPanelCheck(gameObject);
    }
    private void AndroidInit()
    {
        InterfaceManager.Instance.SetCursorInPanel(false);
        noImagesPanel = transform.GetChild(0).gameObject;
        withImagesPanel = transform.GetChild(1).gameObject;
        transform.SetParent(CanvasSwitcher.Instance.ViewerCanvas.transform, false);
        contentScrollRect = GetComponent<ScrollRect>();
        InterfaceManager.Instance.AndroidInPanelCheck(gameObject);
    }
}
