using System;
using System.Globalization;
using System.Text;

public static class StringFormater
{
    /// <summary>
    /// Platform player id to the user id sent to the server: its digits only, e.g. "g12345" gives "12345".
    /// </summary>
    public static string FormatStringToId(string text)
    {
        StringBuilder id = new StringBuilder();

        foreach (char character in text)
        {
            if (char.IsDigit(character))
            {
                id.Append(character);
            }
        }

        return id.ToString();
    }

    /// <summary>
    /// Always hours, minutes and seconds, e.g. 3725 gives "01:02:05" and 90000 gives "25:00:00".
    /// </summary>
    public static string FormatSecondsToCompleteTime(int seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(Math.Max(seconds, 0));
        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// Hours only when there are any, e.g. 3725 gives "1:02:05" and 125 gives "2:05".
    /// </summary>
    public static string FormatSeconds(int seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(Math.Max(seconds, 0));

        if (time.TotalHours >= 1)
        {
            return string.Format("{0}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        return string.Format("{0}:{1:D2}", time.Minutes, time.Seconds);
    }

    /// <summary>
    /// Whole number with a space every three digits, e.g. 1234567.4 gives "1 234 567".
    /// </summary>
    public static string NumberTousandSpaces(float number)
    {
        NumberFormatInfo format = new NumberFormatInfo();
        format.NumberGroupSeparator = " ";
        return Math.Floor(number).ToString("#,0", format);
    }
}
