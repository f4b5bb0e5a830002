// The packet files import Depracated; ExtensionXElement, in the global namespace, names Occurs
// without importing it, so the namespace is imported for every file.
global using Depracated;

namespace Depracated
{
    /// <summary>
    /// How many times a node may occur in a reply; Min and Max are both inclusive.
    /// </summary>
    public class Occurs
    {
        public Occurs(int _Min, int _Max)
        {
            Min = _Min;
            Max = _Max;
        }

        public int Min { get; private set; }
        public int Max { get; private set; }
    }
}
