/*
 * Pulses the alpha of a button's image from start until the button is first clicked, then leaves
 * it opaque white.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс мигания клавиш.
/// </summary>
public class FlickeringManager : MonoBehaviour
{
    private Color storedColor;
    private float precalculatedFactor;
    private float currentTime;

    [SerializeField]
    private float duration = 1f;
    [SerializeField]
    private float count = 1f;

    private IEnumerator Coroutine()
    {
        while (true)
        {
            // Alpha is |sin(π·count/duration·t)|, so with duration 1 and count 1 it rises from 0
            // to 1 and back to 0 once per second; count sets the pulses per duration.
            var fadeFactor = Mathf.Abs(Mathf.Sin(precalculatedFactor * currentTime));
            var _newAlpha = Mathf.Lerp(0f, 1f, fadeFactor);
            GetComponent<Image>().color = new Color(storedColor.r, storedColor.g, storedColor.b, _newAlpha);
            currentTime += Time.deltaTime;
            yield return 1;
        }
    }

    public void Enable(bool enabled)
    {
        currentTime = 0;
        if (enabled)
        {
            StartCoroutine(Coroutine());
        }
        else
        {
            StopAllCoroutines();
            // Stopping sets plain white rather than restoring storedColor.
            GetComponent<Image>().color = Color.white;
        }
    }
    private void Start()
    {
        precalculatedFactor = Mathf.PI * count / duration;
        storedColor = GetComponent<Image>().color;

        Enable(true);
        GetComponent<Button>().onClick.AddListener(() => { Enable(false); });
    }
}
