// Stand-in for the Indiefreaks Game Framework's game states (Indiefreaks.Xna.Core): GameState, LoadingGameState and
// the content interfaces. A state holds layers; the Application initialises it, loads its layers and runs it.
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Core
{
    /// <summary>What content hosts get passed when they load (nothing of it is read here).</summary>
    public interface IContentCatalogue
    {
    }

    public interface IContentHost
    {
        void LoadContent(IContentCatalogue catalogue, ContentManager manager);
    }

    public class GameState
    {
        readonly List<Layer> layers = new List<Layer>();

        public GameState(string name, Application application) { Application = application; }

        public GameState(string name, Application application, int width, int height,
            DetailPreference effectDetail, DetailPreference postProcessingDetail)
            : this(name, application)
        {
        }

        public Application Application { get; }

        /// <summary>The SunBurn scene (one, shared by every state).</summary>
        public SceneInterface SunBurn { get { return Indiefreaks.Xna.Core.Application.SunBurn; } }

        public virtual void Initialize() { }

        public virtual void Update(GameTime gameTime) { }

        public virtual void Draw(GameTime gameTime)
        {
            foreach (Layer layer in layers)
                layer.Draw(gameTime);
        }

        public void AddLayer(Layer layer)
        {
            layer.GameState = this;
            layers.Add(layer);
            layer.Initialize();
        }

        internal IEnumerable<IContentHost> ContentHosts()
        {
            foreach (Layer layer in layers)
                if (layer is IContentHost host)
                    yield return host;
        }

        /// <summary>Called once the state has loaded and become the active one.</summary>
        protected internal virtual void OnLoadingCompleted() { }
    }

    public class LoadingGameState : GameState
    {
        public LoadingGameState(string name, Application application) : base(name, application) { }

        /// <summary>Called when the state being loaded has loaded all its layers' content.</summary>
        protected internal virtual void OnGameStateLoadingCompleted(object sender, EventArgs e) { }
    }
}
