/*
 * A rendering layer that joins content loading through IContentHost but loads and releases nothing
 * itself, and draws only what the base Layer draws.
 */
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework.Content;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;

namespace AvatarWordWave.Layers
{
    public class PleaseWaitLayer : Layer , IContentHost
    {
        float _rotation;
        
        #region IContentHost Members

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
           
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
            
        }

        #endregion
        
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
