// Stand-in for the Indiefreaks Game Framework's Indiefreaks.Xna.Core.Application: a MonoGame Game that runs the active
// GameState, loads the next one's layers (one content host per update) while the loading state runs, and draws a
// timed colour overlay for FadeIn/FadeOut. Its ContentManager gives a blank placeholder for an asset with no file.
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Camera;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Core
{
    public abstract class Application : Game
    {
        /// <summary>Seconds the loading state stays on after the next state has loaded (its fade-out runs meanwhile).</summary>
        const double LoadingCompleteDelay = 1;

        static Application instance;
        static SceneInterface sunBurn;
        static readonly InputManager input = new InputManager();
        static Color fadeColor;
        static float fadeFrom, fadeTo, fadeDuration, fadeElapsed;

        GameState active, next;
        LoadingGameState loading;
        List<IContentHost> toLoad;
        double completedFor = -1;
        SpriteBatch batch;
        Texture2D pixel;

        protected Application(string name, string contentFolder)
        {
            instance = this;
            GraphicsDeviceManager = new GraphicsDeviceManager(this);
            Content = new Stubs.PlaceholderContentManager(Services, contentFolder);
            Stubs.VirtualGamePads.Attach();
            Window.Title = name;
        }

        public GraphicsDeviceManager GraphicsDeviceManager { get; }

        /// <summary>The SunBurn scene shared by every GameState; InitializeSunBurn runs on the first use.</summary>
        public static SceneInterface SunBurn
        {
            get
            {
                if (sunBurn == null)
                {
                    sunBurn = new SceneInterface();
                    sunBurn.AddManager(new CameraManager());
                    instance.InitializeSunBurn();
                }
                return sunBurn;
            }
        }

        public static InputManager Input { get { return input; } }

        public GameState ActiveGameState { get { return active; } }

        protected abstract void InitializeSunBurn();

        /// <summary>SunBurn draws nothing here, so there is no rendering surface to make.</summary>
        protected void CreateRenderer(Renderers renderer) { }

        public void LoadGameState(GameState state) { LoadGameState(state, null); }

        /// <summary>Runs loadingState (if any) while state's layers load; then state becomes the active one.</summary>
        public void LoadGameState(GameState state, LoadingGameState loadingState)
        {
            next = state;
            loading = loadingState;
            toLoad = null;
            completedFor = -1;
            if (loadingState != null)
            {
                loadingState.Initialize();
                foreach (IContentHost host in loadingState.ContentHosts())
                    host.LoadContent(null, Content);
            }
        }

        public static void FadeIn(Color color, float duration) { StartFade(color, 1, 0, duration); }

        public static void FadeOut(Color color, float duration) { StartFade(color, 0, 1, duration); }

        static void StartFade(Color color, float from, float to, float duration)
        {
            fadeColor = color;
            fadeFrom = from;
            fadeTo = to;
            fadeDuration = duration;
            fadeElapsed = 0;
        }

        protected override void Update(GameTime gameTime)
        {
            Stubs.VirtualGamePads.Update();
            FlatRedBall.TimeManager.UpdateSystemTime(gameTime);
            base.Update(gameTime);
            fadeElapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
            SplashScreen.Shown(gameTime.ElapsedGameTime.TotalSeconds);
            if (next != null)
                StepLoading(gameTime.ElapsedGameTime.TotalSeconds);
            GameState running = loading ?? active;
            if (running != null)
                running.Update(gameTime);
        }

        void StepLoading(double seconds)
        {
            if (toLoad == null)
            {
                next.Initialize();
                toLoad = new List<IContentHost>(next.ContentHosts());
                return;
            }
            if (toLoad.Count > 0)
            {
                IContentHost host = toLoad[0];
                toLoad.RemoveAt(0);
                host.LoadContent(null, Content);
                return;
            }
            if (loading != null)
            {
                if (completedFor < 0)
                {
                    completedFor = 0;
                    loading.OnGameStateLoadingCompleted(this, EventArgs.Empty);
                    return;
                }
                completedFor += seconds;
                if (completedFor < LoadingCompleteDelay)
                    return;
            }
            active = next;
            next = null;
            loading = null;
            toLoad = null;
            active.OnLoadingCompleted();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            GameState shown = loading ?? active;
            if (shown != null)
                shown.Draw(gameTime);
            base.Draw(gameTime);
            DrawFade();
        }

        void DrawFade()
        {
            float alpha = fadeDuration > 0 ? MathHelper.Lerp(fadeFrom, fadeTo, MathHelper.Clamp(fadeElapsed / fadeDuration, 0, 1)) : fadeTo;
            if (alpha <= 0)
                return;
            if (batch == null)
            {
                batch = new SpriteBatch(GraphicsDevice);
                pixel = new Texture2D(GraphicsDevice, 1, 1);
                pixel.SetData(new[] { Color.White });
            }
            Viewport viewport = GraphicsDevice.Viewport;
            batch.Begin();
            batch.Draw(pixel, new Rectangle(0, 0, viewport.Width, viewport.Height), fadeColor * alpha);
            batch.End();
        }
    }
}
