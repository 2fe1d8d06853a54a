// Stand-in for the game engine's images (Texture, Texture2D, Sprite): sizes and decoded pixels, no rendering.
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] pixels;

        internal Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// Decodes PNG/JPEG bytes; like the engine, bytes that are not an image give an 8x8 placeholder.
        internal static Texture2D Decode(byte[] bytes, string name)
        {
            Texture2D t;
            try
            {
                var img = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
                t = new Texture2D(img.Width, img.Height);
                t.pixels = img.Data;
            }
            catch
            {
                t = new Texture2D(8, 8);
            }
            t.name = name;
            return t;
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
    }
}
