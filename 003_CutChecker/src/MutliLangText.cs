/*
 * Maps languages to strings; entries are added in a chain and looked up by language.
 */
using System.Collections.Generic;

//класс, представляющий из себя многоязычный текст/тайтл
public class MutliLangText
{
    private Dictionary<LanguageType, string> textDictionary = new Dictionary<LanguageType, string>();

    public string GetString(LanguageType type)
    {
        string result = string.Empty;
        // If the language is missing, TryGetValue sets result to null, not empty.
        textDictionary.TryGetValue(type, out result); return result;
    }
    public MutliLangText AddString(LanguageType type, string text)
    {
        // Add throws on a duplicate language.
        textDictionary.Add(type, text);
        return this;
    }
}
