/*
 * Shows a PleaseWaitLayer while a loading game state runs. Initialize adds the layer and fades the
 * application in from black with a duration argument of 1. Once the base class has handled loading
 * completion, it fades back out to black.
 */
using AvatarWordWave.Layers;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;

namespace AvatarWordWave
{
    public class PleaseWaitGameState : LoadingGameState
    {
        public PleaseWaitGameState(string name, Application application)
            : base(name, application)
        {
        }

        public override void Initialize()
        {
            AddLayer(new PleaseWaitLayer());
            Application.FadeIn(Color.Black, 1);
        }

        protected override void OnGameStateLoadingCompleted(object sender, System.EventArgs e)
        {
            base.OnGameStateLoadingCompleted(sender, e);
            Application.FadeOut(Color.Black, 1);
        }
    }
}
