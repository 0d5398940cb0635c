/*
 * Base for parsed nodes; ParseLine reads child lines from nextLine and leaves it at the first line
 * not consumed.
 */
using System.Collections.Generic;

namespace VentureLibrary.Classes
{
    public abstract class GameNode
    {
        public abstract void ParseLine(List<string> lines, ref int nextLine);

    }
}
