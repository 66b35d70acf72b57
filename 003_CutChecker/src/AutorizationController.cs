/// <summary>
/// Перечисление ошибок авторизации
/// </summary>
public enum AutorizationError
{
    /// <summary>
    /// The order of these values sets their numbers, so don't reorder them if they are stored or
    /// compared as integers.
    /// </summary>
    EmptyInputField,
    LoginAndPass,
    None,
    ConnectionTrouble,
    OtherSession
}

/// <summary>
/// Перечисление типа языка
/// </summary>
public enum LanguageType
{
    English,
    Russian
}

/// <summary>
/// Перечисление типа спрайта
/// </summary>
public enum SpriteType
{
    butImage,
    noImage
}
