// Stand-in for SunBurn's SynapseGaming.LightingSystem.Lights: the scene's named lights and their manager, and the
// light-map manager (which has nothing to do here since nothing is drawn).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Lights
{
    public class BaseLight
    {
        public string Name;
    }

    public class PointLight : BaseLight
    {
        public Vector3 Position;
    }

    public class SpotLight : PointLight
    {
        public float Angle;
    }

    public class LightManager
    {
        readonly List<BaseLight> lights = new List<BaseLight>();

        public void Submit(BaseLight light) { lights.Add(light); }

        public bool Find<T>(string name, out T light) where T : BaseLight
        {
            foreach (BaseLight l in lights)
                if (l.Name == name && l is T t) { light = t; return true; }
            light = null;
            return false;
        }

        /// <summary>Adds every light of the scene to the list.</summary>
        public void FindFast(List<BaseLight> found) { found.AddRange(lights); }
    }

    public class LightMapManager
    {
        public LightMapManager(GraphicsDeviceManager graphics, SceneInterface scene) { }
    }
}
