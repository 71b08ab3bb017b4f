// Stand-in for the cakeslice outline effect (asset not available here): toggleHighlight shows or
// hides the outline around this object's renderer; the state is kept for tests.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
        public bool IsHighlighted { get; private set; }

        public void toggleHighlight(bool on) { IsHighlighted = on; }
    }
}
