using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AvatarWordWave.Screens
{
    public enum DlgResult { Cancel, No, Yes, Start, None };

    public enum DialogType { Dialog, Ribbon, Stats ,Tutorial}

    public enum AsyncLoadingState
    {
        NotStarted,
        LoadingScreen,
        Done
    }

}
