// Stand-in for UnityEngine.Font and UnityEngine.FontStyle: a named font asset (no glyphs).
namespace UnityEngine
{
    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
