/*
 * Turns page text with *TOKEN* markers into HTML. Variable and link tokens are replaced first,
 * then bold, italic and newline markers, and last ProcessLineColours turns colour names between
 * asterisks into spans. GetUnformattedText strips markup back to plain text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VentureLibrary;

namespace VentureLibrary.Classes
{
  public class HTMLFormatter : ITextFormatter
  {
    /// <summary>
    /// Stylesheet whose redtext to graytext classes match the spans produced by ProcessLineColours.
    /// </summary>
    public static string CssStyles { get; set; } = @"

h1 {
  font-size: 100px;
}

h2 {
  font-size: 80px;
}

p {
  font-size: 50px;
}

body {
    font-family: Arial, Helvetica, sans-serif;
    padding-left:50px;
    padding-right:50px;
}

.center {
    text-align: center;
width=100%;
}

.redtext {
    color: red;
}

.greentext {
    color: green;
}

.bluetext {
    color: blue;
}

.cyantext {
    color: cyan;
}

.yellowtext {
    color: yellow;
}

.magentatext {
    color: magenta;
}

.graytext {
    color: gray;
}

a#button:link, a#button:visited {
    background-color: olivedrab;
    color: white;
    padding-top: 50px;
    padding-bottom: 50px;
    text-align: center;
    font-size: 50px;
    text-decoration: none;
    display:inline-block;
    width:100%;
    height:100%;
}

a#button:hover, a#button:active {
    background-color: darkolivegreen;
}

* {
   -webkit-user-select: none;
}

";

    public HTMLFormatter()
    {
    }

    public string GetFormattedText(string text, Dictionary<string,Variable> variables, Dictionary<string, Link> links)
    {
      var pText = text;
      foreach (Variable variable in variables.Values)
      {
        // For example, a variable named gold is written in the text as *gold*.
        string pattern = "*" + variable.Name + "*";
        Trace.WriteLine("Variable:" + pattern);
        pText = pText.Replace(pattern, variable.Value);
      }
      foreach (Link link in links.Values)
      {
        string pattern = "*LINK" + link.Id + "*";
        Trace.WriteLine("Link:" + pattern);
        // The href "LINK"+Id matches the keys in CurrentPage.Links, so the value can be passed to
        // GameEngine.LinkVisited.
        pText = pText.Replace(pattern, "<a href=\"LINK"+link.Id+"\" >" + link.DisplayText + "</a>");
      }
      pText = " <p>" + pText + "</p>";
      pText = pText.Replace("*BOLD_ON*", "<strong>");
      pText = pText.Replace("*BOLD_OFF*", "</strong>");
      pText = pText.Replace("*ITALIC_ON*", "<em>");
      pText = pText.Replace("*ITALIC_OFF*", "</em>");
      // Each *NL* becomes two breaks, giving a blank line.
      pText = pText.Replace("*NL*", "<br /><br />");
      // Colours are handled last, after all other tokens are gone, because ProcessLineColours
      // treats every remaining asterisk as a separator.
      return ProcessLineColours(pText);
    }

    /// <summary>
    /// Splits on '*' and drops every asterisk. A colour name opens a span that closes after the
    /// next non-colour segment, so "a*RED*b*c" gives "a", then a red span around "b", then "c".
    /// Unrecognised names between asterisks are kept as plain text.
    /// </summary>
    private string ProcessLineColours(string line)
    {
      var parts = line.Split(new char[] { '*' });
      var fString = "";
      bool addedSpan = false;
      foreach (var part in parts)
        {
        switch (part)
        {
            case "RED":
                fString += "<span class=\"redtext\">";
                addedSpan = true;
                break;
            case "GREEN":
                fString += "<span class=\"greentext\">";
                addedSpan = true;
                break;
            case "BLUE":
                fString += "<span class=\"bluetext\">";
                addedSpan = true;
                break;
            case "CYAN":
                fString += "<span class=\"cyantext\">";
                addedSpan = true;
                break;
            case "YELLOW":
                fString += "<span class=\"yellowtext\">";
                addedSpan = true;
                break;
            case "MAGENTA":
                fString += "<span class=\"magentatext\">";
                addedSpan = true;
                break;
            case "GRAY":
                fString += "<span class=\"graytext\">";
                addedSpan = true;
                break;
            default:
                fString += part;
                if (addedSpan)
                    {
                        fString += "</Span>";
                        addedSpan = false;
                    }
                break;
        }

      }
      return fString;
    }

    public string GetUnformattedText(string text)
    {
      // HtmlAgilityPack parses the markup, and InnerText returns the text content without tags.
      HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
      doc.LoadHtml(text);
      return doc.DocumentNode.InnerText;

    }
  }
}
