// Stand-in for the SpriteSheet runtime: a texture with numbered source rectangles. The content
// manager in WidgetManager.cs loads it.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        private readonly List<Rectangle> rectangles;

        public SpriteSheet(Texture2D texture, List<Rectangle> rectangles)
        {
            Texture = texture;
            this.rectangles = rectangles;
        }

        public Texture2D Texture { get; private set; }

        public Rectangle SourceRectangle(int index)
        {
            return rectangles[index];
        }
    }
}
