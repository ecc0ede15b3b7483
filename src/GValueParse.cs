using System;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// Text to value conversions shared by the tables, the web answers and the UI input.
/// </summary>
public static class GValueParse
{
    private static readonly string[] DATE_FORMATS = new string[]
    {
        "yyyy/MM/dd HH:mm:ss",
        "yyyy/MM/dd H:mm:ss",
        "yyyy-MM-dd HH:mm:ss",
        "yyyy-MM-dd H:mm:ss",
        "yyyy-MM-ddTHH:mm:ss",
        "yyyy/MM/dd HH:mm",
        "yyyy-MM-dd HH:mm",
        "yyyy/MM/dd",
        "yyyy-MM-dd",
    };

    // A zone written after the time: "(GMT+0900)", "GMT+09:00", "+0900" or "KST" (UTC+9).
    private static readonly Regex g_regexZone = new Regex(@"\s*\(?\s*(?:GMT|UTC)?\s*([+-])(\d{2}):?(\d{2})\s*\)?\s*$|\s+KST$", RegexOptions.Compiled);

    /// <summary>
    /// Whole number in invariant form; text that is not one (empty, "abc", "1.5") reads as 0.
    /// </summary>
    public static int IntParse(string value)
    {
        int nOut = 0;
        if (string.IsNullOrEmpty(value))
            return 0;

        if (int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out nOut))
            return nOut;

        return 0;
    }

    /// <summary>
    /// Reads the server's and the tables' date strings:
    /// "yyyy/MM/dd HH:mm:ss" (and the '-' form) as a wall-clock time with no zone,
    /// the same followed by a zone ("(GMT+0900)", "KST") converted to local time,
    /// and an HTTP Date header ("Tue, 07 Apr 2020 06:46:17 GMT") converted to local time.
    /// Empty text reads as DateTime.MinValue; text in no known form throws FormatException.
    /// </summary>
    public static DateTime DateParse(string value)
    {
        if (string.IsNullOrEmpty(value) || 0 == value.Trim().Length)
            return DateTime.MinValue;

        string strText = value.Trim();
        DateTime dtOut;

        Match match = g_regexZone.Match(strText);
        if (match.Success && 0 < match.Index)
        {
            string strTime = strText.Substring(0, match.Index).Trim();
            if (DateTime.TryParseExact(strTime, DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtOut))
            {
                TimeSpan offset = new TimeSpan(9, 0, 0);
                if (match.Groups[1].Success)
                {
                    offset = new TimeSpan(int.Parse(match.Groups[2].Value), int.Parse(match.Groups[3].Value), 0);
                    if ("-" == match.Groups[1].Value)
                        offset = offset.Negate();
                }
                return new DateTimeOffset(DateTime.SpecifyKind(dtOut, DateTimeKind.Unspecified), offset).LocalDateTime;
            }
        }

        if (DateTime.TryParseExact(strText, DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtOut))
            return dtOut;

        // RFC 1123 and other invariant forms; a zone in the text gives a local time.
        return DateTime.Parse(strText, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
    }

    /// <summary>
    /// Enum member by name (case-sensitive) or by number; an unknown name or an undefined number
    /// throws ArgumentException, which the callers catch.
    /// </summary>
    public static T EnumParse<T>(string value) where T : struct
    {
        if (null == value)
            throw new ArgumentNullException("value");

        T eOut = (T)Enum.Parse(typeof(T), value.Trim(), false);
        if (false == Enum.IsDefined(typeof(T), eOut))
            throw new ArgumentException(string.Format("{0} is not a member of {1}", value, typeof(T).Name));

        return eOut;
    }
}
