using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using AvatarWordWave;
#if USE_SUNBURN
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
#endif

namespace LORDELIO
{
    class obstruction
    {
        public obstruction()
        {
        }
    }
}
