using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using FlatRedBall;

using Microsoft.Xna.Framework;

#if USE_SUNBURN
using SynapseGaming.LightingSystem.Core;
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
