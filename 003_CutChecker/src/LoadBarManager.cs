/*
 * Singleton progress bar that widens a fill rect in proportion to a 0 to 1 progress value and
 * shows a loading label. It hides itself in Awake and reappears on the next SetProgress.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadBarManager : MonoBehaviour
{
    #region Fields
    private static LoadBarManager instance;
    private float width, x, y;
    [SerializeField] private RectTransform rectBar;
    [SerializeField] private RectTransform emptyBar;
    [SerializeField] private Text labelForLoading;
    #endregion
    #region Properties
    public static LoadBarManager Instance { get => instance; }

    #endregion
    #region MainFuncs
    private void Awake()
    {
        instance = this;
        // The full width comes from the empty bar's rect. For example, with x = 400, progress 0.25
        // gives a fill width of 100 while the height stays fixed.
        x = Mathf.Abs(emptyBar.rect.xMin - emptyBar.rect.xMax);
        y = rectBar.sizeDelta.y;
        gameObject.SetActive(false);
    }
    #endregion
    #region Methods
    public void SetProgress(float progress)
    {
        EnableLoadBar(true);
        width = x * progress;
        rectBar.sizeDelta = new Vector2(width, y);
    }
    public void EnableLoadBar(bool _trigger)
    {
        gameObject.SetActive(_trigger);
    }
    public void LoadingThisPackage(string _labelText)
    {
        labelForLoading.text = _labelText;
    }
    #endregion
}
