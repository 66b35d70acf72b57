/// <summary>
/// UI состояние верхней панели,
/// стрелка вверх по умолчанию
/// </summary>
internal enum TopPanelStates
{
    /// <summary>
    /// At most one of the two lists is open at a time. There is no state with both on.
    /// </summary>
    OffCategoryOffInstrument,
    OnCategoryOffInstrument,
    OffCategoryOnInstrument
}
internal enum InstrumentRotationState
{
    none,
    pressedOnPanel,
    rotate,
    inertion,
}
/// <summary>
/// Перечисление типа используемой сцены
/// </summary>
public enum CanvasType
{
    Viewer,
    Autorization
}
