// Stand-in for VRTK's highlighters (library not available here): Highlight tints every renderer's
// material under the object, Unhighlight gives the original colours back; state is kept for tests.
using System.Collections.Generic;
using UnityEngine;

namespace VRTK.Highlighters
{
    public abstract class VRTK_BaseHighlighter : MonoBehaviour
    {
        public Color highlightColor = Color.yellow;
        public bool IsHighlighted { get; protected set; }

        public virtual void Initialise() { }
        public abstract void Highlight(Color? color = null);
        public abstract void Unhighlight();
    }

    public class VRTK_MaterialColorSwapHighlighter : VRTK_BaseHighlighter
    {
        readonly Dictionary<Renderer, Color> original = new Dictionary<Renderer, Color>();

        public override void Highlight(Color? color = null)
        {
            if (color.HasValue) highlightColor = color.Value;
            foreach (var r in GetComponentsInChildren<Renderer>(true))
            {
                // Reading material gives each renderer its own copy, which Unhighlight keeps, only
                // restoring the colour; VRTK swaps in highlight materials and restores the
                // originals.
                var m = r.material;
                if (m == null) continue;
                if (!original.ContainsKey(r)) original[r] = m.color;
                m.color = highlightColor;
            }
            IsHighlighted = true;
        }

        public override void Unhighlight()
        {
            foreach (var kv in original)
            {
                if (kv.Key != null && kv.Key.material != null) kv.Key.material.color = kv.Value;
            }
            original.Clear();
            IsHighlighted = false;
        }
    }
}
