/*
 * Character tests used by the word filter and nickname checks. Most wrap the matching char method,
 * while the Hangul syllable, Hangul compatibility Jamo and lowercase-letter tests compare fixed
 * Unicode ranges, inclusive at both ends.
 */
using System;

public static class CompareUtil {
    #region Static

    public static bool IsWhiteSpace(char c) {
        return char.IsWhiteSpace(c);
    }

    public static bool IsDigit(char c) {
        return char.IsDigit(c);
    }

    public static bool IsNumber(char c) {
        return char.IsNumber(c);
    }

    public static bool IsLetterOrDigit(char c) {
        return char.IsLetterOrDigit(c);
    }

    public static bool IsHangul(char c) {
        return ('\uAC00' <= c) && (c <= '\uD7AF');
    }

    /// <summary>
    /// Only lowercase ASCII a to z passes, so callers lowercase text first, as SAWordFilter does.
    /// </summary>
    public static bool IsAlphabetic(char c) {
        return ('a' <= c) && (c <= 'z');
    }
    
    public static bool IsHangulJamo(char c) {
        return ('\u3130' <= c) && (c <= '\u318F');
    }

    #endregion

    #region

    /// <summary>
    /// An empty string returns true because the loop body never runs.
    /// </summary>
    public static bool IsNumber(string s) {
        for (int i = 0, max = s.Length; i < max; ++i)
            if (!char.IsNumber(s, i))
                return false;
        return true;
    }

    #endregion
}
