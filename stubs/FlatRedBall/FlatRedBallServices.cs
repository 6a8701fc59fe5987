// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): FlatRedBallServices (start-up, the
// per-frame Update and Draw, content loading), GraphicsOptions and TimeManager.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using FlatRedBall.Input;
using FlatRedBall.Instructions;
using FlatRedBall.Math.Geometry;
using FlatRedBall.Math.Splines;

namespace FlatRedBall
{
    public static class FlatRedBallServices
    {
        internal const string GlobalContentManager = "Global";
        static readonly Dictionary<string, Dictionary<string, Texture2D>> textures = new Dictionary<string, Dictionary<string, Texture2D>>();
        static ContentManager xnbContent;

        public static Random Random = new Random();
        public static Game Game { get; private set; }
        public static GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public static GraphicsOptions GraphicsOptions { get; } = new GraphicsOptions();

        public static void InitializeFlatRedBall(Game game, GraphicsDeviceManager graphics)
        {
            Game = game;
            GraphicsOptions.Graphics = graphics;
            GraphicsOptions.ResolutionWidth = graphics.PreferredBackBufferWidth;
            GraphicsOptions.ResolutionHeight = graphics.PreferredBackBufferHeight;
            xnbContent = new ContentManager(game.Services, AppContext.BaseDirectory);
            SpriteManager.Cameras.Clear();
            SpriteManager.Cameras.Add(new Camera(GlobalContentManager) { BackgroundColor = Color.Black });
        }

        // everything the engine moves by itself
        internal static List<PositionedObject> ManagedObjects()
        {
            List<PositionedObject> all = new List<PositionedObject>(SpriteManager.Cameras);
            all.AddRange(SpriteManager.AutomaticSprites);
            all.AddRange(TextManager.Texts);
            all.AddRange(ShapeManager.Spheres);
            return all;
        }

        public static void Update(GameTime gameTime)
        {
            TimeManager.Update(gameTime);
            InputManager.Update();
            AudioManager.Update();
            if (InstructionManager.IsEnginePaused) return;
            List<PositionedObject> managed = ManagedObjects();
            foreach (PositionedObject o in managed) o.TimedActivity(TimeManager.SecondDifference);
            foreach (PositionedObject o in managed) o.Instructions.ExecuteDue(TimeManager.CurrentTime);
            foreach (PositionedObject o in managed) o.ForceUpdateDependencies();
        }

        // per camera that draws to the screen: its world (free texts, then the SpriteManager layers), then its own layers
        public static void Draw()
        {
            GraphicsDevice device = GraphicsDevice;
            Viewport screen = device.Viewport;
            HashSet<Text> layered = new HashSet<Text>();
            foreach (Layer layer in SpriteManager.AllLayers()) layered.UnionWith(layer.Texts);
            List<Text> world = TextManager.Texts.FindAll(t => t.Layer == null && !layered.Contains(t));
            foreach (Camera camera in SpriteManager.Cameras.ToArray())
            {
                if (!camera.DrawsToScreen || camera.RightDestination <= camera.LeftDestination || camera.BottomDestination <= camera.TopDestination) continue;
                device.Viewport = camera.GetViewport();
                if (camera.BackgroundColor.A > 0) TextRenderer.Fill(device, camera.BackgroundColor);
                // each layer over the ones before it
                if (camera.DrawsWorld)
                {
                    TextRenderer.Draw(device, camera, world);
                    foreach (Layer layer in SpriteManager.Layers) TextRenderer.Draw(device, camera, layer.Texts);
                }
                if (camera.DrawsCameraLayer)
                    foreach (Layer layer in camera.Layers) TextRenderer.Draw(device, camera, layer.Texts);
            }
            device.Viewport = screen;
        }

        public static T Load<T>(string path) { return Load<T>(path, GlobalContentManager); }

        // Texture2D (a 1x1 transparent placeholder when there is no file), Scene (.scnx) and List<Spline>
        public static T Load<T>(string path, string contentManagerName)
        {
            if (typeof(T) == typeof(Texture2D)) return (T)(object)LoadTexture(path, contentManagerName ?? GlobalContentManager);
            string file = FindFile(path, "", ".scnx", ".splx", ".xml");
            if (file == null) throw new FileNotFoundException("no content file for " + path, path);
            if (typeof(T) == typeof(Scene)) return (T)(object)Scene.Read(file, contentManagerName);
            if (typeof(T) == typeof(List<Spline>)) return (T)(object)Spline.Read(file);
            throw new NotSupportedException("loading " + typeof(T).Name);
        }

        /// <summary>
        /// Only the textures cached by LoadTexture are disposed, since scenes and splines are never
        /// tracked, whereas FlatRedBall's Unload releases every asset loaded under that content
        /// manager name.
        /// </summary>
        public static void Unload(string contentManagerName)
        {
            if (!textures.TryGetValue(contentManagerName, out Dictionary<string, Texture2D> loaded)) return;
            foreach (Texture2D texture in loaded.Values) texture.Dispose();
            textures.Remove(contentManagerName);
        }

        static Texture2D LoadTexture(string path, string contentManagerName)
        {
            if (!textures.TryGetValue(contentManagerName, out Dictionary<string, Texture2D> loaded))
                textures[contentManagerName] = loaded = new Dictionary<string, Texture2D>();
            if (loaded.TryGetValue(path, out Texture2D texture)) return texture;
            string file = FindFile(path, "", ".png", ".jpg", ".bmp", ".xnb");
            if (file == null || Directory.Exists(file))
            {
                texture = new Texture2D(GraphicsDevice, 1, 1);
                texture.SetData(new[] { Color.Transparent });
            }
            else if (file.EndsWith(".xnb", StringComparison.OrdinalIgnoreCase))
                texture = xnbContent.Load<Texture2D>(Path.ChangeExtension(Path.GetRelativePath(AppContext.BaseDirectory, file), null));
            else texture = Texture2D.FromFile(GraphicsDevice, file);
            return loaded[path] = texture;
        }

        // the first existing file for a content path written with "\" (next to the program, then in the working
        // folder), as it is or with one of the extensions
        internal static string FindFile(string path, params string[] extensions)
        {
            string relative = path.Replace('\\', '/');
            foreach (string folder in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                foreach (string extension in extensions)
                {
                    string file = Path.Combine(folder, relative + extension);
                    if (File.Exists(file)) return file;
                }
            return null;
        }
    }

    public class GraphicsOptions
    {
        internal GraphicsDeviceManager Graphics;
        internal int ResolutionWidth = 800, ResolutionHeight = 600;

        // the back buffer's size; cameras that filled the old screen fill the new one
        public void SetResolution(int width, int height)
        {
            foreach (Camera camera in SpriteManager.Cameras)
            {
                if (camera.LeftDestination != 0 || camera.TopDestination != 0 || camera.RightDestination != ResolutionWidth || camera.BottomDestination != ResolutionHeight) continue;
                camera.RightDestination = width;
                camera.BottomDestination = height;
                if (camera.OrthogonalWidth == ResolutionWidth && camera.OrthogonalHeight == ResolutionHeight)
                {
                    camera.OrthogonalWidth = width;
                    camera.OrthogonalHeight = height;
                }
            }
            ResolutionWidth = width;
            ResolutionHeight = height;
            Graphics.PreferredBackBufferWidth = width;
            Graphics.PreferredBackBufferHeight = height;
            Graphics.ApplyChanges();
        }
    }

    // the engine's clock: it moves on by the game's elapsed time at each FlatRedBallServices.Update
    public static class TimeManager
    {
        public static double CurrentTime { get; private set; }
        public static float SecondDifference { get; private set; }
        // the game clock itself, which also runs while the engine is not updated
        public static double SystemCurrentTime { get; private set; }

        internal static void Update(GameTime gameTime)
        {
            SecondDifference = (float)gameTime.ElapsedGameTime.TotalSeconds;
            CurrentTime += SecondDifference;
            UpdateSystemTime(gameTime);
        }

        // each frame of the game (Indiefreaks' Application), also when the engine is not updated (a dialog is up)
        internal static void UpdateSystemTime(GameTime gameTime)
        {
            SystemCurrentTime = gameTime.TotalGameTime.TotalSeconds;
        }
    }
}
