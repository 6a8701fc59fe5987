// Stand-in for SunBurn's SynapseGaming.LightingSystem.Effects.BaseMaterialEffect: holds the diffuse map only.
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Effects
{
    public class BaseMaterialEffect
    {
        public Texture2D DiffuseMapTexture;

        public BaseMaterialEffect Clone() { return (BaseMaterialEffect)MemberwiseClone(); }
    }
}
