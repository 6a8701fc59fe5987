/*
 * A SunBurn scene layer constructed with "Content" and "Scenes/Scene". Initialize runs the base
 * setup and then turns off the engine's console and statistics overlays. LoadContent runs the base
 * load, gives the active camera the "Environment/Environment" scene environment, and then
 * initializes the letter pool.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Camera;
using Microsoft.Xna.Framework.Content;

namespace AvatarWordWave.Layers
{
    public class ArenaSceneLayer : SunBurnLayer
    {
        public ArenaSceneLayer()
            : base("Content", "Scenes/Scene")
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            GameState.SunBurn.ShowConsole = false;
            GameState.SunBurn.ShowStatistics = false;
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            base.LoadContent(catalogue, manager);

            GameState.SunBurn.GetManager<CameraManager>(true).ActiveCamera.SceneEnvironment = Repository.Load<SynapseGaming.LightingSystem.Core.SceneEnvironment>("Environment/Environment");

            LORDELIO.LetterPool.Initialize(0.34f, 12);
        }
    }
}
