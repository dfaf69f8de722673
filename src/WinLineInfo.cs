using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace Fruitizer.Reels
{
    /// <summary>
    /// The win-line info panel over the reels, loaded on demand.
    /// </summary>
    public class WinLineInfo : TextureWidget
    {
        public WinLineInfo(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            TextureName = "Games/Fruitizer/Textures/winlineinfo";
            ManualLoading = true;
            Position = new Vector2(69, 46);
        }
    }
}
