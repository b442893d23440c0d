// Stands in for the outline library's camera effect (the rest of the vendored cakeslice): the effect
// draws outlines, which nothing does here, so it only keeps the set that Outline registers.
using System.Collections.Generic;
using UnityEngine;

namespace cakeslice
{
    public class OutlineEffect : MonoBehaviour
    {
        public readonly HashSet<Outline> outlines = new HashSet<Outline>();

        public void AddOutline(Outline outline)
        {
            outlines.Add(outline);
        }

        public void RemoveOutline(Outline outline)
        {
            outlines.Remove(outline);
        }
    }
}
