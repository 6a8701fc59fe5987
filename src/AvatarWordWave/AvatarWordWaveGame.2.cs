using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using FlatRedBall;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

using System.Xml.Serialization;

using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using FlatRedBall;
using FlatRedBall.Instructions;
using FlatRedBall.Input;
using Microsoft.Xna.Framework.GamerServices;

using Microsoft.Xna.Framework.Net;
using Highscores2;
using Indiefreaks.Xna.GameFramework;
using AvatarCustomAnimation;
using LORDELIO;

#if USE_SUNBURN
using SynapseGaming.LightingSystem.Base;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Effects.Passes;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Input;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Physics;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Shadows;
using SynapseGaming.LightingSystem.UNITY;
using SynapseGaming.LightingSystem.Utilities;
using SynapseGaming.LightingSystem.Editor.Intrinsics;
using SynapseGaming.LightingSystem.Editor.State;
using SynapseGaming.LightingSystem.Editor.Summaries;
using SynapseGaming.LightingSystem.Editor.Gizmos;
using SynapseGaming.LightingSystem.Editor.Panels;
using SynapseGaming.LightingSystem.Editor.Culling;
using SynapseGaming.LightingSystem.Editor.Utilities;
using SynapseGaming.LightingSystem.Serialization;
#endif

namespace AvatarWordWave
{
    public class IntroductionGameState : GameState
    {
        double finished;
        double waited = 2;

        public IntroductionGameState(AvatarWordWaveGame application)
            : base("Introduction", application)
        {

        }

        public override void Initialize()
        {
            AddLayer(new SunBurnSplashScreen(true));
        }

        public override void Draw(GameTime gameTime)
        {
            
        }

        public override void Update(GameTime gameTime)
        {
            if (SplashScreen.DisplayComplete && finished == 0)
                finished = TimeManager.CurrentTime;
            if(SplashScreen.DisplayComplete && TimeManager.CurrentTime >= finished + waited)
                Application.LoadGameState(new ArenaSceneGameState(Application), new PleaseWaitGameState("Please Wait", Application));
        }
    }
}
