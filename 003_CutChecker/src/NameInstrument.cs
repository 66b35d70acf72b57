/*
 * Keeps one label for the current instrument's name. Awake stores the component as Instance,
 * caches its Text and hides the object. EnableName shows or hides the label, and SetName writes
 * the name in the given language.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Название текущего инструмента. Скрыто, пока не включена информация об инструменте.
/// </summary>
public class NameInstrument : MonoBehaviour
{
    #region Fields
    private static NameInstrument instance;
    private Text nameText;
    #endregion
    #region Properties
    /// <summary>
    /// Null until Awake has run; a later Awake replaces it.
    /// </summary>
    public static NameInstrument Instance { get => instance; }
    #endregion
    #region MainFuncs
    private void Awake()
    {
        instance = this;
        nameText = GetComponent<Text>();
        gameObject.SetActive(false);
    }
    #endregion
    #region Methods
    public void EnableName(bool _trigger)
    {
        gameObject.SetActive(_trigger);
    }
    public void SetName(Instrument _instrument, LanguageType _languageType)
    {
        nameText.text = _instrument.Name.GetString(_languageType);
    }
    #endregion
}
