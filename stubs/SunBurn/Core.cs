// Stand-in for SunBurn's SynapseGaming.LightingSystem.Core (scene interface, preferences, content repository,
// splash screen). It keeps the scene's objects, lights and avatars in lists; it renders nothing.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Core
{
    public enum DetailPreference { Off, Low, Medium, High }

    public static class LightingSystemPreferences
    {
        public static DetailPreference EffectDetail = DetailPreference.High;
        public static DetailPreference PostProcessingDetail = DetailPreference.High;
    }

    public class SceneInterface
    {
        readonly List<object> managers = new List<object>();

        public ObjectManager ObjectManager { get; } = new ObjectManager();
        public LightManager LightManager { get; } = new LightManager();
        public AvatarManager AvatarManager { get { return GetManager<AvatarManager>(false); } }
        public LightingSystemEditor Editor { get { return GetManager<LightingSystemEditor>(false); } }
        public bool ShowConsole { get; set; }
        public bool ShowStatistics { get; set; }

        public void AddManager(object manager) { managers.Add(manager); }

        /// <summary>The first added manager of type T; null when there is none unless required.</summary>
        public T GetManager<T>(bool required) where T : class
        {
            foreach (object m in managers)
                if (m is T t)
                    return t;
            if (required)
                throw new InvalidOperationException("No manager of type " + typeof(T).Name);
            return null;
        }
    }

    public class ObjectManager
    {
        readonly List<SceneObject> objects = new List<SceneObject>();

        public void Submit(SceneObject obj) { objects.Add(obj); }

        public void Remove(SceneObject obj) { objects.Remove(obj); }

        public bool Find<T>(string name, out T obj) where T : SceneObject
        {
            foreach (SceneObject o in objects)
                if (o.Name == name && o is T t) { obj = t; return true; }
            obj = null;
            return false;
        }
    }

    /// <summary>The scene's environment settings; nothing of them is read, so it is blank.</summary>
    public class SceneEnvironment
    {
    }

    /// <summary>Loads assets from the content folder; an asset without a file gives a blank placeholder.</summary>
    public class ContentRepository
    {
        readonly ContentManager content;

        public ContentRepository(ContentManager content) { this.content = content; }

        public T Load<T>(string name)
        {
            try { return content.Load<T>(name); }
            catch (ContentLoadException) { return Activator.CreateInstance<T>(); }
        }
    }

    /// <summary>SunBurn's splash: shows nothing and counts as complete after a short fixed display.</summary>
    public static class SplashScreen
    {
        const double DisplaySeconds = 2.5;
        static double shown = -1;

        internal static void Begin() { shown = 0; }

        /// <summary>The display counts the game's clock (the application tells it each update).</summary>
        internal static void Shown(double seconds) { if (shown >= 0) shown += seconds; }

        public static bool DisplayComplete
        {
            get { return shown >= DisplaySeconds; }
        }
    }
}
