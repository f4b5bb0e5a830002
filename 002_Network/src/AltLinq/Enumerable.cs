using System.Collections;
using System.Collections.Generic;

namespace AltLinq
{
    /// <summary>
    /// The namespace the game's files import for their query operators; the build imports
    /// System.Linq in every file (Game.csproj), which serves those calls. Cast is called by name.
    /// </summary>
    public static class Enumerable
    {
        public static IEnumerable<TResult> Cast<TResult>(IEnumerable _Source)
        {
            return System.Linq.Enumerable.Cast<TResult>(_Source);
        }
    }
}
