/*
 * Keeps a single instrument on show. Choosing one hides the previous view, parents the new one to
 * the main camera and resets its rotation. It also refreshes the tool actions, the info panel, the
 * animation button and the position label. An instrument is chosen either as a view or by its
 * number within the current group. Rotation and scroll input go to the shown view, with inertia
 * kept between a drag and its release.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ViewManager : MonoBehaviour
{
    private static ViewManager instance;
    public float speedRotate;
    public float decelerationSpeed;
    public float wheelSens;
    /// <summary>
    /// Position of the shown instrument within its group; -1 until one is chosen.
    /// </summary>
    public int Counter = -1;

    private Camera mainCamera;
    private AnimatorOverrideController overrideController;
    private InstrumentView current;
    private Instrument currInstrument;
    private float inertionX;
    private float inertionY;

    public static ViewManager Instance 
    { 
        get => instance; 
    }

    public Camera MainCamera 
    { 
        get => mainCamera; 
    }

    public AnimatorOverrideController OverrideController 
    { 
        get => overrideController; 
        set => overrideController = value; 
    }

    public InstrumentView Current 
    { 
        get => current; 
    }

    public Instrument CurrInstrument
    {
        get => currInstrument;
    }

	private void Awake () 
    {
        instance = this;
        mainCamera = Camera.main;
        overrideController = Resources.Load<AnimatorOverrideController>("Animations/ForInst/Override_Controller");
	}
	
    public void SetRotationForCurrentInstrument(float x, float y)
    {
        // Inertia is input scaled by speedRotate and, on release, by decelerationSpeed:
        // speedRotate 2 and x 3 store 6, and decelerationSpeed 0.5 then passes 3 to EndRotation.
        inertionX = speedRotate * x;
        inertionY = speedRotate * y;
        current.SetRotation(x, y);
    }

    public void EndRotationCurrentInstrument()
    {
        inertionX = inertionX * decelerationSpeed; 
        inertionY = inertionY * decelerationSpeed;
        current.EndRotation(inertionX, inertionY);
    }

    public void InitializationInstruments()
    {
        foreach (var view in DataManager.ModelToView.Values) 
        {
            view.gameObject.SetActive(false);
            view.SetDefaultRotation();
        }

        // Every view is hidden and reset, then one is picked at random; the int overload of
        // Random.Range excludes its maximum, so the index stays within 0 to Count-1.
        SetCurrentInstrument(DataManager.ModelToView.Values.ElementAt(Random.Range(0, DataManager.ModelToView.Values.Count)));
    }

    public void SetScrollForCurrentInstrument(float _scrollWheel)
    {
        current.SetScroll(_scrollWheel * wheelSens);
    }

    public void SetCurrentInstrument(InstrumentView instrumentView)
    {
        if (current != null)
        {
            current.gameObject.SetActive(false);
        }
        
        current = instrumentView;
        currInstrument = DataManager.ViewToModel[current];
        Counter = current.NumberInGroup;
        InitializeCurrentInstrument();
    }

    public void SetCurrentInstrument(int number)
    {
        // With nothing shown yet the group name stays empty. Counter is not updated here;
        // ToolChangeController sets it after the call.
        string groupName = string.Empty;

        if (current != null)
        {
            current.gameObject.SetActive(false);
            groupName = currInstrument.GroupName;
        }

        current = DataManager.GetInstrumentView(groupName, number);
        currInstrument = DataManager.ViewToModel[current];

        InitializeCurrentInstrument();
    }

    private void InitializeCurrentInstrument()
    {
        current.gameObject.SetActive(true);
        current.transform.SetParent(mainCamera.transform);
        current.SetDefaultRotation();
        ToolActionScript.Instance.ActiveToolAction (true);
        InfoPanelScript.Instance.SetInfo (DataManager.GetInstument(current), LanguageType.Russian);

        // In the android_vert scene the animation button is hidden when the instrument has no
        // animation; elsewhere it stays visible but disabled.
        if (SceneManager.GetActiveScene ().name == "android_vert")
            ToolActionScript.Instance.AnimationButton.gameObject.SetActive(Instance.Current.ExistenceOfAnimation());
        else
            ToolActionScript.Instance.AnimationButton.interactable = Instance.Current.ExistenceOfAnimation();

        // The label is 1-based: NumberInGroup 0 in a group of 4 shows "1 из 4".
        if (ToolChangeController.Instance != null)
            ToolChangeController.Instance.SetLabelText($"{current.NumberInGroup + 1}", $"{DataManager.NameGroups[currInstrument.GroupName].Count}");

    }
}
