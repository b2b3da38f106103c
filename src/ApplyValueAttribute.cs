/*
 * Marks a field, possibly several times, with a button label, a method name and call arguments;
 * NicifyMethodName turns an identifier into space-separated words for display.
 */
using System.Linq;
using System;
using System.Text;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ApplyValueAttribute : PropertyAttribute
{
    public string methodName;
    public object[] parameters;
    public string buttonText = "Apply";

    public ApplyValueAttribute(string buttonText, string methodName, params object[] parameters)
    {
        this.buttonText = buttonText;
        this.methodName = methodName;
        this.parameters = parameters;
    }

    /// <summary>
    /// Puts a space before an uppercase letter or before the first digit of a digit run, unless the
    /// source character before it is a space or underscore, and turns underscores into spaces;
    /// "ResetTo2D_Pos" becomes "Reset To 2 D Pos".
    /// </summary>
    public string NicifyMethodName(string s)
    {
        if (string.IsNullOrEmpty(s))
            return string.Empty;

        var sb = new StringBuilder(s.Length * 2);
        sb.Append(s[0]);

        for (int i = 1; i < s.Length; i++)
        {
            var c = s[i];
            var prev = s[i - 1];

            if (c == '_')
            {
                sb.Append(' ');
                continue;
            }

            if ((char.IsUpper(c) && prev != ' ' && prev != '_') ||
                (char.IsNumber(c) && prev != ' ' && prev != '_' && !char.IsNumber(prev)))
                sb.Append(' ');

            sb.Append(c);
        }

        return sb.ToString();
    }
}
