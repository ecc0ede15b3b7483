/*
 * Word filter built on a static trie. AddFilter and Load insert lowercased words character by
 * character, marking each word's last node as a leaf and tagging new nodes with the exception
 * flag. Filter and TryGetFilter slide a start index across the lowercased text and ask _Compare
 * how many characters match from there. A positive count is masked with chReplace in the original
 * text, a negative count (an exception word) is skipped, and zero advances one character. Because
 * masking uses indexes from the lowercased copy, it relies on ToLower keeping the length
 * unchanged.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public static class SAWordFilter {
    #region private-class

    /// <summary>
    /// Trie node with one child per next character and a link back to its parent.
    /// </summary>
    private sealed class S_Node {
        #region public-var

        private char m_chValue;
        private S_Node m_ndParent;
        private Dictionary<char, S_Node> m_ndChildren;

        #endregion

        /// <summary>
        /// The root holds '\0' and has no parent, so its depth is 0.
        /// </summary>
        public S_Node() : this('\0', null, false) { }
        public S_Node(char value, S_Node parent, bool isException = false) {
            m_chValue = value;
            m_ndParent = parent;
            m_ndChildren = new Dictionary<char, S_Node>();
            isLeaf = false;
            this.isException = isException;
        }

        #region public-property

        public S_Node parent {
            get { return m_ndParent; }
        }
        public char value {
            get { return m_chValue; }
        }

        public bool isException { get; set; }
        public bool isLeaf { get; set; }

        public bool hasChild { 
            get { return (m_ndChildren.Count > 0); }
        }
        /// <summary>
        /// Computed by walking the parent chain on every call.
        /// </summary>
        public int depth {
            get {
                if (m_ndParent == null) {
                    return 0;
                }
                return m_ndParent.depth + 1;
            }
        }
        #endregion

        #region public-method
        /// <summary>
        /// Returns the existing child when there is one, so words that share a prefix share nodes.
        /// The isException flag is set only when a node is created; if an exception word ends on a
        /// node first added by a censored word, that leaf keeps false.
        /// </summary>
        public S_Node AddChild(char value, S_Node parent, bool isException = false) {
            S_Node child = FindChild(value);
            if (child == null) {
                child = new S_Node(value, parent, isException);
                m_ndChildren.Add(value, child);
            }
            return child;
        }

        public S_Node FindChild(char key) {
            S_Node ret = null;
            if (m_ndChildren.TryGetValue(key, out ret) == true) {
                return ret;
            }
            return null;
        }

        public bool Contains(char key) {
            return m_ndChildren.ContainsKey(key);
        }
        #endregion
    }
    #endregion

    #region public-property
    private static S_Node m_ndRoot { get; set; }
    public static char chReplace { private get; set; }
    #endregion

    static SAWordFilter() {
        m_ndRoot = new S_Node();
        chReplace = '*';
    }

    /// <summary>
    /// Example with "ab" in the trie and input "xAbY": at 0, 'x' has no root child, so the index
    /// moves to 1. At 1, "aby" matches a and b, reaching a leaf with count 2, then stops at 'y'.
    /// Indexes 1 and 2 become '*', giving "x**Y". The ambiguity flag is ignored here.
    /// </summary>
    public static string Filter(string text) {
        string compare = text.ToLower();
        int deletion = 0;

        bool isAmbiguous = false;
        while (compare.Length > deletion) {
            int matching = _Compare(compare.Substring(deletion, compare.Length - deletion), out isAmbiguous);
            // Filtering
            if (0 < matching) {
                text = _Replace(text, deletion, matching);
                deletion += matching;
            } else if (0 > matching) { // Pass filtering
                // A negative count is the length of an exception word, which is passed over
                // without masking.
                deletion += Mathf.Abs(matching);
            } else {
                deletion ++;
            }
        }
        return text;
    }

    /// <summary>
    /// Tries every start position with the strict trie walk, which skips no characters and ignores
    /// exception flags.
    /// </summary>
    public static bool HasBadWord(string word) {
        string compare = word.ToLower();
        for (int i = 0; compare.Length > i; ++i) {
            int matching = _CompareSimple(compare.Substring(i, compare.Length - i));
            if (0 < matching) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rejects whitespace, Hangul Jamo and anything that is not a letter or digit; an empty name
    /// passes.
    /// </summary>
    public static bool IsValidNickname(string nickname) {
        for (int i = 0, max = nickname.Length; i < max; ++i) {
            char c = nickname[i];

            if (CompareUtil.IsWhiteSpace(c) || CompareUtil.IsHangulJamo(c) || !CompareUtil.IsLetterOrDigit(c))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Works like Filter, but an ambiguous match replaces the whole text with "*" and returns true
    /// at once. ret is true if anything was masked.
    /// </summary>
    public static bool TryGetFilter(ref string text) {
        string compare = text.ToLower();
        int deletion = 0;
        bool ret = false;

        bool isAmbiguous = false;
        while (compare.Length > deletion) {
            int matching = _Compare(compare.Substring(deletion, compare.Length - deletion), out isAmbiguous);

            if(isAmbiguous == true)
            {
                text = "*";
                return ret = true;
            }

            // Filtering
            if (0 < matching) {
                ret = true;
                text = _Replace(text, deletion, matching);
                deletion += matching;
            }
            // Pass filtering
            else if (0 > matching) {
                // ~matching + 1 equals -matching, the exception word's length.
                deletion += ~matching + 1;
            }
            else {
                deletion++;
            }
        }
        return ret;
    }

    /// <summary>
    /// Null or empty words are ignored. Words are stored lowercased to match the lowercased text
    /// being compared.
    /// </summary>
    public static void AddFilter(string word, bool isException = false) {
        if (string.IsNullOrEmpty(word)) {
            return;
        }

        string filter = word.ToLower();
        S_Node ndCurrent = m_ndRoot;
        for (int i = 0, max = filter.Length; i < max; ++i) {
            if (ndCurrent != null) {
                ndCurrent = ndCurrent.AddChild(filter[i], ndCurrent, isException);
            }
        }

        if (ndCurrent != null) {
            ndCurrent.isLeaf = true;
        }
    }

    /// <summary>
    /// Returns the length of the longest stored word that is a prefix of text, or 0. With "ab" and
    /// "abcd" stored, "abcx" reaches the leaf at b (2), then c is not a leaf and x has no node, so
    /// the result is 2.
    /// </summary>
    private static int _CompareSimple(string text) {
        S_Node ndCurrent = m_ndRoot;
        int ret = 0;
        for (int i = 0, max = text.Length; i < max; ++i) {
            ndCurrent = ndCurrent.FindChild(text[i]);
            if (ndCurrent == null) {
                return ret;
            }
            if (ndCurrent.isLeaf) {
                ret = i + 1;
            }
        }
        return ret;
    }

    /// <summary>
    /// Matches from the first character of non-empty text, allowing gaps. When the next character
    /// has no node and the word began with a Latin letter, a non-letter, or a repeat of the last
    /// matched letter, is skipped but still counted; the same applies to Hangul words and
    /// non-Hangul characters. With "ab" stored, "a-b" and "aab" both return 3. The result covers
    /// only the characters up to the last leaf, and it is negated when that leaf is an exception.
    /// </summary>
    private static int _Compare(string text, out bool isAmbiguous) {
        char ci = text[0];
        isAmbiguous = false;

        if (m_ndRoot.FindChild(ci) == null) {
            return 0;
        }

        int nRet = 0;
        int nNextValue = 0;
        char chCurrent = '\0';
        bool isException = false;
        bool isCheckAmbiguous = false;

        S_Node ndTmp = m_ndRoot;
        S_Node ndCurrent = ndTmp;

        Queue<char> que = new Queue<char>(text.ToCharArray());
        while (que.Count > 0) {
            chCurrent = que.Dequeue();
            ndCurrent = ndCurrent.FindChild(chCurrent);

            if (ndCurrent == null) {
                // Alphabet Filter
                if (CompareUtil.IsAlphabetic(ci) == true) {
                    // Updated on every gap, so only the most recent skipped character decides
                    // whether a later leaf counts as ambiguous.
                    isCheckAmbiguous = CompareUtil.IsHangul(chCurrent);
                    if (CompareUtil.IsAlphabetic(chCurrent) == false) {
                        // Skipping keeps the walk at the last matched node, so the next character
                        // is looked up from there.
                        ndCurrent = ndTmp;
                        ++nNextValue;
                    } else if (ndTmp.value == chCurrent) {
                        ndCurrent = ndTmp;
                        ++nNextValue;
                    }
                    else {
                        return isException ? -nRet : nRet;
                    }
                }
                else if (CompareUtil.IsHangul(ci) == true) {
                    if (CompareUtil.IsHangul(chCurrent) == false) {
                        ndCurrent = ndTmp;
                        ++nNextValue;
                    } else if (ndTmp.value == chCurrent) {
                        ndCurrent = ndTmp;
                        ++nNextValue;
                    }
                    else {
                        return isException ? -nRet : nRet;
                    }
                }
                else {
                    return isException ? -nRet : nRet;
                }
                continue;
            }
            else {
                ndTmp = ndCurrent;
                if (ndCurrent.isLeaf) {
                    isException = ndCurrent.isException;
                }
                if (ndCurrent.isLeaf) {
                    isAmbiguous = isCheckAmbiguous;
                    // The count includes skipped characters, so masking spans the whole disguised
                    // word.
                    nRet = nNextValue + 1;
                }
                ++nNextValue;
            }
        }
        return isException ? -nRet : nRet;
    }

    /// <summary>
    /// Masks count characters starting at start; the range must lie within text.
    /// </summary>
    private static string _Replace(string text, int start, int count) {
        Char[] chs = text.ToCharArray();
        for (int i = start, max = start + count; i < max; ++i) {
            chs[i] = chReplace;
        }
        return new string(chs);
    }

    /// <summary>
    /// The first passCount characters become '\0' and the rest chReplace. For start 0, count 4 and
    /// pass 1, the result is "\0***", and _ResizeWithoutNull then strips it to "***".
    /// </summary>
    private static string _Replace(string text, int start, int count, int passCount) {
        Char[] chs = text.ToCharArray();
        int nPassCount = passCount;
        for (int i = start, max = start + count; i < max; ++i) {
            if (0 < nPassCount--) {
                chs[i] = '\0';
            }
            else {
                chs[i] = chReplace;
            }
        }
        return new string(chs);
    }


    private static void _ResizeWithoutNull(ref string stringContainedNull) {
        stringContainedNull = stringContainedNull.Replace("\0", string.Empty);
    }

    /// <summary>
    /// Censored words load before exception words, which decides the exception flag on the nodes
    /// they share.
    /// </summary>
    public static void Load() {
        _LoadCSV("CensoredWords_KR", false);
        _LoadCSV("ExceptionWords_KR", true);
    }

    /// <summary>
    /// Splitting on '\r' and trimming a leading '\n' turns CRLF lines into single words; a file
    /// with LF-only line ends comes through as one entry. If the asset fails to load, the exception
    /// is swallowed, arrFilter stays null and nothing is added.
    /// </summary>
    private static void _LoadCSV(string csvPath, bool isException, char splitChar = '\r', char trimChar = '\n') {
        string[] arrFilter = null;
        try {
            TextAsset target = GResources.Load("Data/CSV/" + csvPath) as TextAsset;
            arrFilter = target.text.Split(splitChar);

            for (int i = 0, max = arrFilter.Length; i < max; ++i) {
                arrFilter[i] = arrFilter[i].TrimStart(trimChar);
            }

        }
        catch (Exception) {

        }

        if (arrFilter == null) {
            return;
        }

        for (int i = 0, max = arrFilter.Length; i < max; ++i) {
            AddFilter(arrFilter[i], isException);
        }
    }

}
