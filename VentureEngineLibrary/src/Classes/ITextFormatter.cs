/*
 * Declares how text is formatted using named variables and links, or stripped of formatting.
 */
using System.Collections.Generic;

namespace VentureLibrary.Classes
{
    public interface ITextFormatter
    {
        string GetFormattedText(string text, Dictionary<string, Variable> variables, Dictionary<string, Link> links);

        string GetUnformattedText(string text);
    }
}
