/*
 * Maps numeric text ids to English strings, and get_string returns an empty string for any id that
 * has no entry.
 */
using System.Collections.Generic;

/// <summary>
/// The game's texts by id, in English.
/// </summary>
public class LanguageScript
{
    /// <summary>
    /// The ids are sparse. Gaps such as 15 to 37 have no entry and read as empty text.
    /// </summary>
    private static readonly Dictionary<int, string> texts = new Dictionary<int, string>
    {
        { 12, "gold" },
        { 13, "helmets" },
        { 14, "weapons" },
        { 38, "chest" },
        { 39, "chests" },
        { 131, "Day" },
        { 134, "First to 5 kills wins" },
        { 135, "First to 10 kills wins" }
    };

    public static string get_string(int id)
    {
        string text;
        if (texts.TryGetValue(id, out text))
            return text;
        return string.Empty;
    }
}
