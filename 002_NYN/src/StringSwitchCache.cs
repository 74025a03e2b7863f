/*
 * Shared static string-to-int lookup table, null until something assigns it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

class StringSwitchCache
{
    internal static Dictionary<string, int> Lookup;
}
