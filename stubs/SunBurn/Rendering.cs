// Stand-in for SunBurn's SynapseGaming.LightingSystem.Rendering: scene objects, the SunBurn avatar and its manager.
// Nothing is drawn; the objects hold what the game sets on them.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Effects;

namespace SynapseGaming.LightingSystem.Rendering
{
    [System.Flags]
    public enum ObjectVisibility { None = 0, Visible = 1, NotReceivingShadows = 2, NotCastingShadows = 4 }

    public class RenderableMesh
    {
        public BaseMaterialEffect Effect;
    }

    public class SceneObject
    {
        public string Name;
        public Matrix World = Matrix.Identity;
        public ObjectVisibility Visibility = ObjectVisibility.Visible;
        public List<RenderableMesh> RenderableMeshes = new List<RenderableMesh> { new RenderableMesh { Effect = new BaseMaterialEffect() } };
    }

    public class Avatar
    {
        public string Name;
        public Matrix World = Matrix.Identity;
        public Matrix[] SkinBones = new Matrix[71];
        public AvatarExpression Expression;
        public Avatar(AvatarDescription description) { }
    }

    public class AvatarManager
    {
        readonly List<Avatar> avatars = new List<Avatar>();

        public float AmbientBlend;
        public float LightingIntensity;

        public AvatarManager(GraphicsDeviceManager graphics, SceneInterface scene) { }

        public void Submit(Avatar avatar) { if (!avatars.Contains(avatar)) avatars.Add(avatar); }

        public void Remove(Avatar avatar) { avatars.Remove(avatar); }

        /// <summary>Adds every submitted avatar to the list.</summary>
        public void FindFast(List<Avatar> found) { found.AddRange(avatars); }
    }
}
