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

using Highscores2;
using LORDELIO;

#if USE_SUNBURN
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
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
