/*
 * Plain state machine for the top bar with three states: no panel open, category panel open, or
 * instrument panel open. The Pressed methods move between states, and the getters turn the current
 * state into panel visibility and button sprite types, which InterfaceManager reads after each
 * press. A separate flag records whether the instrument button is available. It turns on at the
 * first subcategory choice and off on Reset.
 */
using UnityEngine;

public class TopPanelController
{
    #region Prop
    /// <summary>
    /// The category button is always shown.
    /// </summary>
    public bool categoryButtonActive { get => true; }
    public bool InstrumentButtonActive { get => instrumentButtonActive; }
    #endregion
    #region Prop(WithUsingStates)
    /// <summary>
    /// Until Reset or a press changes it, this holds the enum's default value.
    /// </summary>
    TopPanelStates topPanelStates;
    bool instrumentButtonActive;
    /// <summary>
    /// A button gets butImage only while its own panel is open. States outside the three listed
    /// throw here, while the panel getters below return false for them.
    /// </summary>
    public SpriteType categorySpriteType
    {
        get
        {
            switch (topPanelStates)
            {
                case TopPanelStates.OffCategoryOffInstrument:
                    return SpriteType.noImage;
                case TopPanelStates.OnCategoryOffInstrument:
                    return SpriteType.butImage;
                case TopPanelStates.OffCategoryOnInstrument:
                    return SpriteType.noImage;
                default:
                    throw new System.Exception("Imposible case");
            }
        }
    }
    public SpriteType instrumentSpriteType
    {
        get
        {
            switch (topPanelStates)
            {
                case TopPanelStates.OffCategoryOffInstrument:
                    return SpriteType.noImage;
                case TopPanelStates.OnCategoryOffInstrument:
                    return SpriteType.noImage;
                case TopPanelStates.OffCategoryOnInstrument:
                    return SpriteType.butImage;
                default:
                    throw new System.Exception("Imposible case");
            }
        }
    }

    public bool categoryPanelActive
    {
        get
        {
            switch (topPanelStates)
            {
                case TopPanelStates.OffCategoryOffInstrument:
                    return false;
                case TopPanelStates.OnCategoryOffInstrument:
                    return true;
                case TopPanelStates.OffCategoryOnInstrument:
                    return false;
                default:
                    return false;
            }
        }
    }
    public bool intsrumentPanelActive
    {
        get
        {
            switch (topPanelStates)
            {
                case TopPanelStates.OffCategoryOffInstrument:
                    return false;
                case TopPanelStates.OffCategoryOnInstrument:
                    return true;
                case TopPanelStates.OnCategoryOffInstrument:
                    return false;
                default:
                    return false;
            }
        }
    }
    #endregion
    #region Methods
    /// <summary>
    /// Toggles the category panel. From the closed state or the instrument state it opens the
    /// category panel, and from the category state it closes everything. The two panels are never
    /// open together.
    /// </summary>
    public void CategoryPanelPressed()
    {
        switch (topPanelStates)
        {
            case TopPanelStates.OffCategoryOffInstrument:
                topPanelStates = TopPanelStates.OnCategoryOffInstrument;
                break;
            case TopPanelStates.OffCategoryOnInstrument:
                topPanelStates = TopPanelStates.OnCategoryOffInstrument;
                break;
            case TopPanelStates.OnCategoryOffInstrument:
                topPanelStates = TopPanelStates.OffCategoryOffInstrument;
                break;
        }
    }
    /// <summary>
    /// Mirrors CategoryPanelPressed for the instrument panel. For example, an instrument press with
    /// the category panel open gives instrument open, and pressing again gives both closed.
    /// </summary>
    public void InstrumentPanelPressed()
    {
        switch (topPanelStates)
        {
            case TopPanelStates.OffCategoryOffInstrument:
                topPanelStates = TopPanelStates.OffCategoryOnInstrument;
                break;
            case TopPanelStates.OffCategoryOnInstrument:
                topPanelStates = TopPanelStates.OffCategoryOffInstrument;
                break;
            case TopPanelStates.OnCategoryOffInstrument:
                topPanelStates = TopPanelStates.OffCategoryOnInstrument;
                break;
        }
    }
    public void SubCategoryPanelPressed()
    {
        // The flag is set before the switch, so it is true even when a throwing case is hit. Only
        // the category-open state is valid here, and choosing a subcategory closes the category
        // panel and opens the instrument panel.
        instrumentButtonActive = true;
        switch (topPanelStates)
        {
            case TopPanelStates.OffCategoryOffInstrument:
                throw new System.Exception("Imposible case.");
            case TopPanelStates.OffCategoryOnInstrument:
                throw new System.Exception("Imposible case.");
            case TopPanelStates.OnCategoryOffInstrument:
                topPanelStates = TopPanelStates.OffCategoryOnInstrument;
                break;
        }
    }
    public void Reset()
    {
        topPanelStates = TopPanelStates.OffCategoryOffInstrument;
        instrumentButtonActive = false;


    }
    public void AndroidPressedInstumentButton()
    {
        // Unlike Reset, this leaves instrumentButtonActive unchanged.
        topPanelStates = TopPanelStates.OffCategoryOffInstrument;
    }
    #endregion
}
