// Stand-in for the Indiefreaks Game Framework's Indiefreaks.Xna.Rendering: layers of a GameState, the SunBurn scene
// layer (reads its scene from a plain XML layout under Content/) and the SunBurn splash layer.
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Rendering
{
    public enum Renderers { Optimized }

    public class Layer
    {
        public GameState GameState { get; internal set; }

        public virtual void Initialize() { }

        public virtual void Draw(GameTime gameTime) { }
    }

    /// <summary>Shows nothing; SunBurn's SplashScreen counts its display from this layer's start.</summary>
    public class SunBurnSplashScreen : Layer
    {
        public SunBurnSplashScreen(bool skippable) { }

        public override void Initialize() { SplashScreen.Begin(); }
    }

    /// <summary>
    /// Loads the scene file &lt;content root&gt;/&lt;scenePath&gt;.xml into the state's SunBurn scene: a root element holding
    /// &lt;SceneObject Name X Y Z/&gt;, &lt;PointLight Name X Y Z/&gt; and &lt;SpotLight Name X Y Z Angle/&gt; elements.
    /// A missing file gives an empty scene.
    /// </summary>
    public class SunBurnLayer : Layer, IContentHost
    {
        readonly string scenePath;

        public SunBurnLayer(string repositoryFolder, string scenePath) { this.scenePath = scenePath; }

        public ContentRepository Repository { get; private set; }

        public virtual void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            Repository = new ContentRepository(manager);
            XDocument scene;
            try
            {
                using (Stream stream = TitleContainer.OpenStream(Path.Combine(manager.RootDirectory, scenePath + ".xml")))
                    scene = XDocument.Load(stream);
            }
            catch (IOException) { return; }
            foreach (XElement e in scene.Root.Elements())
            {
                string name = (string)e.Attribute("Name");
                Vector3 position = new Vector3(Number(e, "X"), Number(e, "Y"), Number(e, "Z"));
                switch (e.Name.LocalName)
                {
                    case "SceneObject":
                        GameState.SunBurn.ObjectManager.Submit(new SceneObject { Name = name, World = Matrix.CreateTranslation(position) });
                        break;
                    case "PointLight":
                        GameState.SunBurn.LightManager.Submit(new PointLight { Name = name, Position = position });
                        break;
                    case "SpotLight":
                        GameState.SunBurn.LightManager.Submit(new SpotLight { Name = name, Position = position, Angle = Number(e, "Angle") });
                        break;
                }
            }
        }

        static float Number(XElement e, string attribute)
        {
            string value = (string)e.Attribute(attribute);
            return value == null ? 0 : float.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
