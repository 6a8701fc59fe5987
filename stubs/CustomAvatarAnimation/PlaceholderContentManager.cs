// Stand-in support for the game's content loads (the art and the custom avatar animations are missing): a
// MonoGame ContentManager that gives a blank placeholder for an asset that has no file.
using System;
using System.Collections.Generic;
using System.IO;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Stubs
{
    /// <summary>Loads an asset's .xnb when there is one; otherwise a CustomAvatarAnimationData is a blank clip of
    /// one second and a Texture2D is 1x1 transparent. Asset names may use '\' as separator.</summary>
    public class PlaceholderContentManager : ContentManager
    {
        readonly Dictionary<string, object> placeholders = new Dictionary<string, object>();

        public PlaceholderContentManager(IServiceProvider serviceProvider, string rootDirectory)
            : base(serviceProvider, rootDirectory) { }

        public override T Load<T>(string assetName)
        {
            string name = assetName.Replace('\\', '/');
            if (File.Exists(Path.Combine(AppContext.BaseDirectory, RootDirectory, name + ".xnb")))
                return base.Load<T>(name);

            object placeholder;
            if (!placeholders.TryGetValue(name, out placeholder))
            {
                if (typeof(T) == typeof(CustomAvatarAnimationData))
                    placeholder = CustomAvatarAnimationData.Blank(Path.GetFileName(name));
                else if (typeof(T) == typeof(Texture2D))
                {
                    GraphicsDevice device = ((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
                    Texture2D texture = new Texture2D(device, 1, 1);
                    texture.SetData(new[] { Color.Transparent });
                    placeholder = texture;
                }
                else
                    return base.Load<T>(name);
                placeholders[name] = placeholder;
            }
            return (T)placeholder;
        }

        public override void Unload()
        {
            foreach (object placeholder in placeholders.Values)
                (placeholder as IDisposable)?.Dispose();
            placeholders.Clear();
            base.Unload();
        }
    }
}
