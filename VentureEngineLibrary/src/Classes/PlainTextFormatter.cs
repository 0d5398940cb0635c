/*
 * Turns page text with *TOKEN* markers into plain text. Variables and links become their values
 * and display text, style markers are dropped, *NL* becomes a newline and *BREAK* a dash rule.
 * WordWrap then breaks long lines at NumberOfColumns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VentureLibrary;

namespace VentureLibrary.Classes
{
  public class PlainTextFormatter : ITextFormatter
  {
    /// <summary>
    /// Wrap width in characters used by WordWrap.
    /// </summary>
    public int NumberOfColumns { get; set; }

    public PlainTextFormatter()
    {
    }

    public string GetFormattedText(string text, Dictionary<string,Variable> variables, Dictionary<string, Link> links)
    {
      var pText = text;
      foreach (Variable variable in variables.Values)
      {
        pText = pText.Replace("*" + variable.Name + "*", variable.Value);
      }
      foreach (Link link in links.Values)
      {
        pText = pText.Replace("*LINK"+link.Id+"*", link.DisplayText);
      }
      pText = pText.Replace("*BOLD_ON*", "");
      pText = pText.Replace("*BOLD_OFF*", "");
      pText = pText.Replace("*ITALIC_ON*", "");
      pText = pText.Replace("*ITALIC_OFF*", "");
      pText = pText.Replace("*NL*", Environment.NewLine);
      pText = pText.Replace("*BREAK*", "          -----------");
      return WordWrap(pText);
    }

    public string GetUnformattedText(string text)
    {
      // Splits on '*', drops the colour names and joins the rest, so every asterisk is removed;
      // "a*RED*b" becomes "ab".
      var parts = text.Split(new char[] { '*' });
        var fString = "";
        bool addedSpan = false;
        foreach (var part in parts)
        {
        switch (part)
        {
            case "RED":
                addedSpan = true;
                break;
            case "GREEN":
                addedSpan = true;
                break;
            case "BLUE":
                addedSpan = true;
                break;
            case "CYAN":
                addedSpan = true;
                break;
            case "YELLOW":
                addedSpan = true;
                break;
            case "MAGENTA":
                addedSpan = true;
                break;
            case "GRAY":
                addedSpan = true;
                break;
            default:
                fString += part;
                if (addedSpan)
                    {
                        addedSpan = false;
                    }
                break;
        }

        }
        return fString;
    }

    public string WordWrap(string text)
    {
      // Each newline-separated line is wrapped on its own, and a line shorter than the width is
      // kept untouched.
      var lines = new List<string>(text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None));

      var list = new List<string>();
      foreach (string s in lines)
      {
        int index = 0;
        var trimChars = new[] { ' ', '\r', '\n', '\t' };
        if (s.Length < NumberOfColumns)
        {
          list.Add(s);
          continue;
        }

        do
        {
          // Cuts just after the last space or punctuation at or before index plus width. With
          // width 10, "hello world again" breaks after the space at 5 to give "hello", then
          // "world"; the last 5 characters then fit and give "again".
          int newIndex = index + NumberOfColumns > s.Length ? s.Length:
             s.LastIndexOfAny(new[] { ' ', ',', '.', '?', '!', ':', ';', '-', '\n', '\r', '\t' }, Math.Min(s.Length - 1, index + NumberOfColumns)) + 1;
          // If the nearest break lies before the window start, or there is none (-1 plus 1 is 0),
          // the line is cut hard at the width.
          if (newIndex <= index) newIndex = Math.Min(index + NumberOfColumns, s.Length);
          list.Add(s.Substring(index, newIndex - index).Trim(trimChars));
          index = newIndex;
        }
        while (index < s.Length);

      }

      return String.Join(Environment.NewLine, list);
    }

     
  }
}
