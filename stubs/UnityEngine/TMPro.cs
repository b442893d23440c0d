// Stands in for TextMesh Pro (TMPro): text components that keep their text and colours.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct VertexGradient
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;

        public VertexGradient(Color color) { topLeft = topRight = bottomLeft = bottomRight = color; }
    }

    public class TMP_Text : Graphic
    {
        public string text = "";
        public VertexGradient colorGradient = new VertexGradient(Color.white);

        public float alpha { get { return color.a; } set { color.a = value; } }

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshPro : TMP_Text { }
}
