// Stand-in for the maker's framework (RENNONEX.Core.SpriteBatchExt): Begin helpers that pass on
// to SpriteBatch.Begin.
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Core.SpriteBatchExt
{
    public static class SpriteBatchExtension
    {
        public static void Begin(SpriteBatch batch)
        {
            batch.Begin();
        }

        public static void Begin(SpriteBatch batch, SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState,
            DepthStencilState depthStencilState, RasterizerState rasterizerState)
        {
            batch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState);
        }
    }
}
