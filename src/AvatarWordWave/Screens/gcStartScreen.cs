/*
 * Runs the title screen shown while the arena scene loads. Initialize adds a second camera that
 * draws no world. It puts the shared fade sprite and one letter sprite per non-space character of
 * the title and subtitle on that camera's layer, and starts loading high-score storage. Each
 * Activity frame bobs the title letters on a sine wave and spins the "loading" letters until
 * ArenaSceneGameState.ArenaLoaded turns true; then the title appears, the subtitle hides and the
 * fade starts fading out. After that, SetupPlayer fills player 0 and hands off to gcMenuScreen,
 * and Destroy undoes the layer changes and removes camera 1.
 */
using System;
using FlatRedBall.Input;
using FlatRedBall.Math;
using LORDELIO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using FlatRedBall;

namespace AvatarWordWave.Screens
{
    class gcStartScreen : Screen
    {
        /// <summary>
        /// Phase of the title wave in degrees, kept in the range 0 to 360 by Activity.
        /// </summary>
        float bounce = 0;
        /// <summary>
        /// Set only when the sign-in guide has been opened. From then on Activity calls SetupPlayer
        /// every frame without waiting for a button, and SetupPlayer skips its first-call setup.
        /// </summary>
        bool alreadyRanSignin= false;

        #region Variables To Restore Camera Settings

        Vector3 mOldCameraPosition;
        Vector3 mOldCameraVelocity;
        Vector3 mOldCameraRotation;
        Vector3 mOldCameraAcceleration;
        Vector3 mOldCameraRotVel;
        Vector3 mOldCameraRelativePos;
        Vector3 mOldCameraRelativeAccel;
        Vector3 mOldCameraRelativeVel;
        Vector3 mOldCameraRelativeRot;
        Vector3 mOldCameraRelativeRotVel;
        float mFieldOfView;
        bool mOrthogonal;
        #endregion

        Sprite mSplash;
        public static String NextScreen = null;
        public double StartTime = 0;
        /// <summary>
        /// Z of the shared fade sprite before LoadTitle moved it to -1, written back in Destroy.
        /// </summary>
        float fadeOrgZ = 0;
        /// <summary>
        /// Holds 14 sprites, one per letter of "avatar word wave"; Activity indexes 0 to 13
        /// directly.
        /// </summary>
        PositionedObjectList<Sprite> title = new PositionedObjectList<Sprite>();
        /// <summary>
        /// Holds 12 sprites for "still  loading", the last 7 of which spell "loading" and are the
        /// ones Activity spins.
        /// </summary>
        PositionedObjectList<Sprite> subtitle = new PositionedObjectList<Sprite>();

        /// <summary>
        /// Latched true on the first frame ArenaLoaded is seen, so the reveal branch in Activity
        /// runs once and button polling starts after it.
        /// </summary>
        bool ArenaFinishedLoading = false;

        public gcStartScreen()
            : base("gcStartScreen")
        {
        }

        public override void Initialize(bool addToManagers)
        {
            
            // The code addresses the new camera as index 1, which holds only if the default camera
            // is the single one already in the list; Destroy removes index 1 too.
            SpriteManager.Cameras.Add(new Camera("menu"));
            SpriteManager.Cameras[1].X = 0;
            SpriteManager.Cameras[1].Y = 0;
            SpriteManager.Cameras[1].Z = 40;
            SpriteManager.Cameras[1].FieldOfView = (float)(System.Math.PI / 4.0);
            SpriteManager.Cameras[1].Orthogonal = false;
            SpriteManager.Cameras[1].UsePixelCoordinates(false); ;
            // Draws only its layer over a transparent background without clearing depth, so the
            // letters overlay whatever the main camera renders.
            SpriteManager.Cameras[1].DrawsWorld = false;
            SpriteManager.Cameras[1].BackgroundColor = Color.Transparent;
            SpriteManager.Cameras[1].ClearsDepthBuffer = false;

            LoadTitle();
            StartTime = FlatRedBall.TimeManager.CurrentTime;
            Rink.Initialize(false);
            // Storage loading is skipped once the gamer has refused storage; a false return from
            // StartLoading leads to asking for a storage device again.
            if (!AvatarWordWaveGame.GamerRefusedStorage)
            {
                if (Highscores2.Storage.Instance.StartLoading() == false)
                {
                    Highscores2.Storage.Instance.ReselectStorage();
                }
            }
            
        }

        /// <summary>
        /// Copies the saved mOld fields back into every motion, rotation and projection property of
        /// the main camera.
        /// </summary>
        void ResetCameraToOriginal()
        {
            SpriteManager.Camera.X = mOldCameraPosition.X;
            SpriteManager.Camera.Y = mOldCameraPosition.Y;
            SpriteManager.Camera.Z = mOldCameraPosition.Z;
            SpriteManager.Camera.XVelocity = mOldCameraVelocity.X;
            SpriteManager.Camera.YVelocity = mOldCameraVelocity.Y;
            SpriteManager.Camera.ZVelocity = mOldCameraVelocity.Z;
            SpriteManager.Camera.RotationX = mOldCameraRotation.X;
            SpriteManager.Camera.RotationY = mOldCameraRotation.Y;
            SpriteManager.Camera.RotationZ = mOldCameraRotation.Z;
            SpriteManager.Camera.XAcceleration = mOldCameraAcceleration.X;
            SpriteManager.Camera.YAcceleration = mOldCameraAcceleration.Y;
            SpriteManager.Camera.ZAcceleration = mOldCameraAcceleration.Z;
            SpriteManager.Camera.RotationXVelocity = mOldCameraRotVel.X;
            SpriteManager.Camera.RotationYVelocity = mOldCameraRotVel.Y;
            SpriteManager.Camera.RotationZVelocity = mOldCameraRotVel.Z;
            SpriteManager.Camera.RelativeX = mOldCameraRelativePos.X;
            SpriteManager.Camera.RelativeY = mOldCameraRelativePos.Y;
            SpriteManager.Camera.RelativeZ = mOldCameraRelativePos.Z;
            SpriteManager.Camera.RelativeXAcceleration = mOldCameraRelativeAccel.X;
            SpriteManager.Camera.RelativeYAcceleration = mOldCameraRelativeAccel.Y;
            SpriteManager.Camera.RelativeZAcceleration = mOldCameraRelativeAccel.Z;
            SpriteManager.Camera.RelativeXVelocity = mOldCameraRelativeVel.X;
            SpriteManager.Camera.RelativeYVelocity = mOldCameraRelativeVel.Y;
            SpriteManager.Camera.RelativeZVelocity = mOldCameraRelativeVel.Z;
            SpriteManager.Camera.RelativeRotationX = mOldCameraRelativeRot.X;
            SpriteManager.Camera.RelativeRotationY = mOldCameraRelativeRot.Y;
            SpriteManager.Camera.RelativeRotationZ = mOldCameraRelativeRot.Z;
            SpriteManager.Camera.RelativeRotationXVelocity = mOldCameraRelativeRotVel.X;
            SpriteManager.Camera.RelativeRotationYVelocity = mOldCameraRelativeRotVel.Y;
            SpriteManager.Camera.RelativeRotationZVelocity = mOldCameraRelativeRotVel.Z;
            SpriteManager.Camera.FieldOfView = mFieldOfView;
            SpriteManager.Camera.Orthogonal = mOrthogonal;
        }

        /// <summary>
        /// Returns true on the first pad where A, B, X, Y or Start was pushed this frame, so any
        /// connected pad can start the game.
        /// </summary>
        bool AnyXbox360ButtonsPushed()
        {
            for (int i = 0; i < InputManager.Xbox360GamePads.Length; i++)
            {
                if (InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.A) ||
                    (InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.B)) ||
                    (InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.X)) ||
                    (InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.Y)) ||
                    (InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.Start)))
                {
                    return true;
                }
            }
            return false;
        }

        bool AnyKeysPushed()
        {
            if (InputManager.Keyboard.KeyPushed(Keys.Enter) ||
                InputManager.Keyboard.KeyPushed(Keys.Escape) ||
                InputManager.Keyboard.KeyPushed(Keys.Space))
            {
                return true;
            }
            return false;
        }

        bool AnyMouseButtonsPushed()
        {
            return false;
        }
        void LoadTitle()
        {
            // The fade sprite moves onto the menu layer at Z -1, in front of the letters at their
            // own Z of -1 only by draw order; Destroy restores its Z.
            SpriteManager.AddToLayer(AvatarWordWaveGame.fade, SpriteManager.Cameras[1].Layer);
            AvatarWordWaveGame.fade.Visible = true;
            AvatarWordWaveGame.fade.ScaleX = AvatarWordWaveGame.fadeScale;
            AvatarWordWaveGame.fade.ScaleY = AvatarWordWaveGame.fadeScale * 0.75f;
            fadeOrgZ = AvatarWordWaveGame.fade.Z;
            AvatarWordWaveGame.fade.Z = -1;

            String Title = "avatar word wave";
            String Subtitle = "still  loading";
            
            Vector3 sPos = new Vector3(-524, 150, -1);
            // Letters advance by string index, so each space leaves a gap: n = 15 gives X = -524 +
            // 70 * 15 = 526.
            for (int n = 0; n < Title.Length; n++)
            {
                if (Title[n] != ' ')
                {
                    // Converting the char gives its character code ('a' becomes 97), which indexes
                    // the letter texture table.
                    Sprite l = SpriteManager.AddSprite(LetterModels.AsciiTexture[Convert.ToInt16(Title[n])], SpriteManager.Cameras[1].Layer);
                    l.Position = sPos;
                    l.X += 70 * n;
                    l.ScaleX = 30; l.ScaleY = 40;
                    // Title letters stay hidden until ChangeSubTitle reveals them once the arena
                    // has loaded.
                    l.Visible = false;
                    title.Add(l);
                }

            }
            sPos.X = -189; sPos.Y = -260;
            for (int n = 0; n < Subtitle.Length; n++)
            {
                if (Subtitle[n] != ' ')
                {
                    Sprite l = SpriteManager.AddSprite(LetterModels.AsciiTexture[Convert.ToInt16(Subtitle[n])], SpriteManager.Cameras[1].Layer);
                    l.Position = sPos;
                    l.X += 52 * n;
                    l.ScaleX = 21; l.ScaleY = 28;
                    subtitle.Add(l);
                }

            }


        }

        void ChangeSubTitle()
        {
            // With an empty string, i < Subtitle.Length never holds, so every subtitle sprite is
            // hidden and no texture is swapped.
            String Subtitle = "";
            for (int i = 0; i < title.Count; i++)
            {
                title[i].Visible = true;
            }
            for (int i = 0; i < subtitle.Count; i++)
            {
                if (i < Subtitle.Length)
                {
                    subtitle[i].Texture = LetterModels.AsciiTexture[Convert.ToInt16(Subtitle[i])];
                }
                else
                    subtitle[i].Visible = false;
            }
            // A negative alpha rate makes the fade sprite lose alpha over time, revealing the
            // scene behind.
            AvatarWordWaveGame.fade.AlphaRate = -1;

        }
        
        void SetupPlayer()
        {
            
            // Only the first call resets usingController and lets ControllerInput pick the
            // controlling player.
            if (alreadyRanSignin == false)
            {
                GameData.usingController = false;
                ControllerInput.SetControllingPlayer(true);
            }
            // If usingController is still false, nothing here sets IsActivityFinished, so the
            // screen waits for another button press.
            if (GameData.usingController)
            {
                IsActivityFinished = true;
                if (alreadyRanSignin == false)
                {
                    GameData.numPlayers = 4;
                    GameData.InitializePlayers(GameData.numPlayers);
                    GameData.Player[0].assignedIndex = true;
                }

                SignedInGamer mPlayer = null;
                // Keeps the last signed-in gamer whose pad matches the controlling player, or null
                // if none does.
                for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
                {
                    if (SignedInGamer.SignedInGamers[i].PlayerIndex == GameData.controllingPlayer)
                    {
                        mPlayer = SignedInGamer.SignedInGamers[i];
                    }
                }
                if (mPlayer != null)
                {
                    GameData.Player[0].gamer = mPlayer;
                    GameData.Player[0].Name = mPlayer.Gamertag;
                    GameData.Player[0].pIndex = mPlayer.PlayerIndex;
                    GameData.Player[0].playerType = PlayerType.SignedInLocal;
                }
                else 
                {
                    // The first miss opens the sign-in guide and holds the screen; a later miss,
                    // on the following per-frame call, falls back to a local "Player1" with no
                    // gamer.
                    if (alreadyRanSignin == false)
                    {
                        alreadyRanSignin = true;
                        GuideState.RunGuideScreen(LORDELIO.GuideScreen.ShowSignIn, LORDELIO.Controller.None,null);
                        LORDELIO.GuideState.lastChange = "gcStartScreen";
                        IsActivityFinished = false;
                    }else{
                        GameData.Player[0].Name = "Player1";
                        GameData.Player[0].gamer = null;
                        GameData.Player[0].pIndex = GameData.controllingPlayer;
                        GameData.Player[0].playerType = PlayerType.Local;
                    }
                }
            }


            // Reached with IsActivityFinished true either when a gamer was found or after the
            // local fallback.
            if (IsActivityFinished)
            {
                if (GameData.SoundVolume > 0)
                {
                    GameSounds.Sounds[0].Play();
                }
                ActivityIsOver();
            }
        }
        /// <summary>
        /// The static NextScreen hides the base member of the same name, so both are written to
        /// point at the menu screen.
        /// </summary>
        void ActivityIsOver()
        {
            gcMenuScreen.firstTime = true;
            LORDELIO.GuideState.ClearGuideScreen(LORDELIO.GuideState.curGuide);
            IsActivityFinished = true;
            NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
            base.NextScreen = NextScreen;
        }

        public override void Activity(bool firstTimeCalled)
        {
            if (firstTimeCalled)
            {
                StartTime = FlatRedBall.TimeManager.CurrentTime;
                try
                {
                    if (GameData.SoundVolume > 0)
                    {
                        // PlayedIntro is static, so the intro sound plays once per run even if
                        // this screen is shown again; any exception from playback is swallowed.
                        if (!MySounds.PlayedIntro)
                        {
                            MySounds.PlayedIntro = true;
                            GameSounds.Sounds[11].Play();
                        }
                    }
                }
                catch { }
            }
            
            if (!Indiefreaks.Xna.Core.Application.SunBurn.Editor.EditorAttached)
            {
                Rink.OrbitCamera(true);
            }
                // The phase advances 200 to about 400 degrees per second, picked anew each frame;
                // at 1/60 s per frame that is about 3.3 to 6.7 degrees.
                bounce += FlatRedBallServices.Random.Next(20000, 40000) * 0.01f * TimeManager.SecondDifference;
            
            
            if (bounce >= 360)
                bounce -= 360;

            float rad = MathHelper.ToRadians(bounce);
            for (int i = 0; i < 14; i++)
            {
                // Each letter lags the previous one by a quarter turn, so letters 0, 4, 8 and 12
                // move together and Y stays between 130 and 170.
                title[i].Y = 150 + 20 * (float)System.Math.Sin(rad + (float)i / 4.0f *(float)System.Math.PI*2);
            }

            if (ArenaFinishedLoading)
            {
                for (int y = 0; y < LetterPool.Letters.Count; y++)
                {
                    LetterPool.Letters[y].BounceAndTwist();
                }
            }
            else
                if (ArenaSceneGameState.ArenaLoaded)
                {
                    ChangeSubTitle();
                    LetterPool.UpdateForStartScreen();
                    // Runs over indices 5 to 11, stopping the "loading" letters that were spun
                    // below.
                    for (int t = subtitle.Count - 7; t < subtitle.Count; t++)
                    {
                        subtitle[t].RotationZVelocity = 0;
                        subtitle[t].RotationZ = 0;
                    }

                    ArenaFinishedLoading = true;
                }
                else
                {
                    // Staggers the spin start by 0.1 s per letter: index 5 starts 0.5 s after
                    // StartTime and index 11 at 1.1 s.
                    for (double t = subtitle.Count - 7; t < subtitle.Count; t++)
                    {
                        if (TimeManager.CurrentTime >= StartTime + t * 0.1)
                        {
                            subtitle[(int)t].RotationZVelocity = -5;
                        }
                    }

                }

            if (ArenaFinishedLoading)
            {
                // Before sign-in has been tried, a gamepad button press is needed to call
                // SetupPlayer; afterwards it runs every frame.
                if (alreadyRanSignin == false)
                {
                    if (AnyXbox360ButtonsPushed())
                    {
                        SetupPlayer();
                    }
                }else
                {
                    SetupPlayer();
                }
            }

            base.Activity(firstTimeCalled);
        }

        public override void Destroy()
        {

            // The fade sprite's Z is restored before it leaves the menu layer, since the sprite is
            // shared with the rest of the game.
            AvatarWordWaveGame.fade.Z = fadeOrgZ;
            SpriteManager.RemoveSprite(AvatarWordWaveGame.fade);
            SpriteManager.RemoveSpriteList(title);
            SpriteManager.RemoveSpriteList(subtitle);

            SpriteManager.Cameras.Remove(SpriteManager.Cameras[1]);
            
            base.Destroy();
        }

    }
}
