using System.Collections.Generic;
using System.Text;

/// <summary>
/// Text fixes for languages the text renderer does not lay out itself.
/// </summary>
public static class Localization
{
    #region Public Methods

    /// <summary>
    /// Puts right-to-left text (Hebrew, Arabic) in the order a left-to-right renderer shows
    /// correctly: the runs of the line are reversed, and the characters inside each right-to-left
    /// run too, while left-to-right runs (Latin words, numbers) keep their own order.
    /// Text without right-to-left characters comes back unchanged.
    /// </summary>
    public static string FixRightToLeft(string text)
    {
        if (string.IsNullOrEmpty(text) || !HasRightToLeft(text))
        {
            return text;
        }

        bool[] isRightToLeft = ResolveDirections(text);
        List<string> runs = new List<string>();
        StringBuilder run = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            if (i > 0 && isRightToLeft[i] != isRightToLeft[i - 1])
            {
                runs.Add(Finish(run.ToString(), isRightToLeft[i - 1]));
                run.Length = 0;
            }
            run.Append(text[i]);
        }
        runs.Add(Finish(run.ToString(), isRightToLeft[text.Length - 1]));

        runs.Reverse();
        return string.Concat(runs);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Each character's direction. Letters and digits have their own; a space or punctuation mark
    /// goes left-to-right only between two left-to-right characters, else right-to-left.
    /// </summary>
    private static bool[] ResolveDirections(string text)
    {
        bool?[] strong = new bool?[text.Length];
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (IsRightToLeft(c))
            {
                strong[i] = true;
            }
            else if (char.IsLetterOrDigit(c))
            {
                strong[i] = false;
            }
        }

        bool[] result = new bool[text.Length];
        for (int i = 0; i < text.Length; i++)
        {
            if (strong[i].HasValue)
            {
                result[i] = strong[i].Value;
                continue;
            }
            bool? before = null;
            for (int j = i - 1; j >= 0 && !before.HasValue; j--)
            {
                before = strong[j];
            }
            bool? after = null;
            for (int j = i + 1; j < text.Length && !after.HasValue; j++)
            {
                after = strong[j];
            }
            result[i] = !(before == false && after == false);
        }
        return result;
    }

    private static string Finish(string run, bool isRightToLeft)
    {
        if (!isRightToLeft)
        {
            return run;
        }
        char[] chars = run.ToCharArray();
        System.Array.Reverse(chars);
        return new string(chars);
    }

    private static bool HasRightToLeft(string text)
    {
        foreach (char c in text)
        {
            if (IsRightToLeft(c))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Hebrew, Arabic, Syriac, Thaana and their presentation forms.
    /// </summary>
    private static bool IsRightToLeft(char c)
    {
        return (c >= '\u0590' && c <= '\u07BF')
            || (c >= '\uFB1D' && c <= '\uFDFF')
            || (c >= '\uFE70' && c <= '\uFEFF');
    }

    #endregion
}
