/*
 * Sets up the game's engines and services once, then runs each frame through a pause check that
 * decides whether gameplay updates at all. Initialize starts FlatRedBall, audio, fonts, avatars
 * and high-score storage, and launches the splash screen only after base.Initialize. Update works
 * out pauseGame from focus, an open dialog or an unplugged controller. It runs FlatRedBall, player
 * avatars and the screen manager only while the system Guide is hidden, and otherwise hands Guide
 * open and close changes to GuideState. Static fields carry shared state that screens read: the
 * pause flag, sign-in indices, idle gamertags and storage flags.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Audio;
using Highscores2;
using LORDELIO;
using AvatarWrapper;
using AvatarWordWave.Screens;
using Indiefreaks.Xna.Rendering;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

namespace AvatarWordWave
{
    public class AvatarWordWaveGame : Indiefreaks.Xna.Core.Application
    {
        /// <summary>
        /// Assigned in the constructor, so it is only valid once the game object exists.
        /// </summary>
        public static AvatarWordWaveGame instance;
        public static Vector3 lookAt;
        /// <summary>
        /// Reset to false at the top of every Update and then set again from the pause checks, so
        /// its value holds for a single frame. AvatarCrowdBatch.Update reads it to skip crowd work.
        /// </summary>
        public static bool pauseGame = false;
        static int drawfps = 60;
        static int updatefps = 60;
        /// <summary>
        /// Stores DateTime ticks (100-nanosecond units) as a double, which is why the FPS code
        /// scales the difference by 1e-7 to get seconds.
        /// </summary>
        static double LastRealTimeUpdate = DateTime.Now.Ticks;
        static double LastRealTimeDraw = DateTime.Now.Ticks;
        public static bool showFPS = false;
		public static FlatRedBall.Sprite fade;
		public static float fadeScale = 864f;

		public static FlatRedBall.Sprite howToPlay;

        /// <summary>
        /// One slot per controller index 0–3. A slot holds the gamertag of a signed-in profile that
        /// is not among GameData.Player, or an empty string.
        /// </summary>
        public static List<string> notPlaying = new List<string>(4) { "", "", "", "" };
        public static bool notPlayingNeedsUpdate;

        private bool checkedForButtonMapNeeded;

        public static int DrawFPS { get { return drawfps; } }
        public static int UpdateFPS { get { return updatefps; } }



        #region Xna Game derived

        public AvatarWordWaveGame()
            : base("AvatarWordWave", "Content")
        {
            Content.RootDirectory = "Content";

			// With vertical sync off and a variable time step, Update and Draw are not capped, so
			// the FPS counters measure the real rate between calls.
			GraphicsDeviceManager.SynchronizeWithVerticalRetrace = false;

            base.IsFixedTimeStep = false;

            instance = this;
        }

        protected override void Initialize()
        {
            Renderer.UseRenderTargets = false;

            FlatRedBallServices.InitializeFlatRedBall(this, GraphicsDeviceManager);
            

			FlatRedBallServices.GraphicsOptions.SetResolution(1280, 720);
            Components.Add(GuideState.Initialize(this));
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
            LetterModels.Initialize('a', 'z');
            AudioManager.Initialize("Content\\Sounds.xgs", "Content\\Wave Bank.xwb", "Content\\Sound Bank.xsb");
            GameSounds.Initialize();
            AudioManager.SoundListener.AttachTo(SpriteManager.Camera, true);

            MyFonts.Initialize(); 
            Strings.Initialize();
            Spelling.Initialize();
            AvatarAW.Initialize(GraphicsDevice, Content);
			MyAnimations.Initialize(Content);

			// The sprite is created through the SpriteManager to load its texture, hidden, and
			// then removed so it is not drawn. The static field keeps it for screens to add back
			// later.
			fade = FlatRedBall.SpriteManager.AddSprite("Content\\fade");
			fade.ScaleX = 512f;
			fade.ScaleY = 512f;
			fade.Visible = false;
			FlatRedBall.SpriteManager.RemoveSprite(fade);

			howToPlay = FlatRedBall.SpriteManager.AddSprite("Content\\controls");
			howToPlay.ScaleX = 512f;
			howToPlay.ScaleY = 512f;
			howToPlay.Visible = false;
			FlatRedBall.SpriteManager.RemoveSprite(howToPlay);

            // The Highscore.Storage object must be attached to your main game, but it is likely
            // that you'll want to reference it in your screens next:
            Highscores2.Storage st = Highscores2.Storage.Attach(this, false);
            st.HighscoresChanged += HighscoresChanged;
            st.LoadComplete += new EventHandler(st_LoadComplete);
            st.NewHighscoreFound += new Highscores2.HighscoreEventHandler(st_NewHighscoreFound);
            st.SaveComplete += new EventHandler(st_SaveComplete);
            st.UserRefusedStorage += new EventHandler(st_UserRefusedStorage);

            base.Initialize();

			// Started after base.Initialize, so the GuideState component and the storage handlers
			// above are already in place when the first screen runs.
			AvatarWordWave.Screens.ScreenManager.Start(typeof(AvatarWordWave.Screens.gcSplashScreen).FullName);
        }

        protected override void InitializeSunBurn()
        {
            // First set all the preferences
            LightingSystemPreferences.EffectDetail = DetailPreference.High;
            LightingSystemPreferences.PostProcessingDetail = DetailPreference.High;

            // Then add all of the engine services
            SunBurn.AddManager(new LightMapManager(GraphicsDeviceManager, SunBurn));
            SunBurn.AddManager(new LightingSystemEditor(GraphicsDeviceManager, SunBurn));
            SunBurn.AddManager(new AvatarManager(GraphicsDeviceManager, SunBurn));
            SunBurn.AvatarManager.AmbientBlend = 0.85f;
            SunBurn.AvatarManager.LightingIntensity = 2.25f;

            // And then create an optimized rendering surface that's compatible with SunBurn
            CreateRenderer(Renderers.Optimized);
        }

        #region HighScore Callback Functions

        private void st_StorageDeviceNeeded(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clearing WaitingOnReload stops any code that polls it from waiting on a load that will
        /// not come.
        /// </summary>
        private void st_UserRefusedStorage(object sender, EventArgs e)
        {
            GamerRefusedStorage = true;
            WaitingOnReload = false;
        }

        private void st_SaveComplete(object sender, EventArgs e)
        {
            GamerRefusedStorage = false;
        }

        private void st_NewHighscoreFound(object sender, HighscoreEventArgs e)
        {
        }

        /// <summary>
        /// Both flags are cleared before Statistics.LoadStatistics runs, so the statistics are read
        /// only after storage has loaded.
        /// </summary>
        private void st_LoadComplete(object sender, EventArgs e)
        {
            GamerRefusedStorage = false;
            WaitingOnReload = false;
			Statistics.LoadStatistics();
        }
        #endregion



        public void HighscoresChanged(object sender, EventArgs e)
        {
        }

        #endregion

        #region Guide Becomes Invisible
        /// <summary>
        /// -1 means no sign-in or sign-out event. Update resets both to -1 after an unpaused frame
        /// with the Guide hidden, so screens see an event during one ScreenManager.Activity pass.
        /// </summary>
        public static int signedOutAPlayer = -1;
        public static int signedInPlayer = -1;

        /// <summary>
        /// Reports the controller index only when the signed-out gamertag matches a player of type
        /// SignedInLocal. Any other sign-out leaves -1.
        /// </summary>
        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            signedOutAPlayer = -1;

            // see if it was one of our players
            if (GameData.Player != null)
            {
                for (int i = 0; i < GameData.Player.Count; i++)
                {
                    if (GameData.Player[i].playerType == PlayerType.SignedInLocal && GameData.Player[i].Name == e.Gamer.Gamertag)
                    {
                        signedOutAPlayer = (int)e.Gamer.PlayerIndex;
                    }
                }
            }
        }

        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            signedInPlayer = (int)e.Gamer.PlayerIndex;
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Turned off on every frame after base.Update. Input in this class is read through
            // FlatRedBall's InputManager instead.
            Indiefreaks.Xna.Core.Application.Input.Enabled = false;

            // FPS Calculator
            if (showFPS)
            {
                double FPSTimeDifference = DateTime.Now.Ticks - LastRealTimeUpdate;
                // Example: 200,000 ticks between calls is 0.02 s, and 1 / 0.02 gives 50 FPS. The
                // result is truncated to an int.
                updatefps = (int)(1 / (FPSTimeDifference * (1e-7)));
                LastRealTimeUpdate = (double)DateTime.Now.Ticks;
            }

            // check to see if game is Inactive
            pauseGame = false;
            // While a dialog is up the game counts as paused, but the screen manager still runs so
            // the dialog can respond. FlatRedBall updates only when the dialog asks for it.
            if (!IsActive || DialogScreen.isUp)
            {
                pauseGame = true;
                if (DialogScreen.isUp)
                {
                    ScreenManager.Activity();

                    if (DialogScreen.WantsFRBupdate)
                    {
                        FlatRedBall.FlatRedBallServices.Update(gameTime);
                    }
                }
            }
            else // check to see if a controller is no longer plugged in
            {
                // Only controllers listed in ControllerInput.usedControllers are checked. The
                // first disconnected one pauses the game.
                foreach (int i in ControllerInput.usedControllers)
                {
                    if (!GamePad.GetState((PlayerIndex)i).IsConnected)
                    {
                        pauseGame = true;
                        break;
                    }
                }
            }

            // A full frame needs the Guide hidden now and at GuideState's last check, and no
            // pause. The two branches below handle the Guide closing and opening.
            if (!Guide.IsVisible && !GuideState.wasVisible && !pauseGame)
            {
                if (GameData.status == GameStatus.PlayerSetup && notPlayingNeedsUpdate)
                {
                    // The list is rebuilt only during player setup and only when flagged. For
                    // example, if controller 2 is signed in as a profile not in GameData.Player,
                    // slot 2 gets its gamertag and the other slots are cleared.
                    for (int i = 0; i < 4; i++)
                    {
                        notPlaying[i] = "";
                        // Any exception while reading the signed-in gamer is swallowed, so that
                        // slot stays an empty string.
                        try
                        {
                            SignedInGamer local = Gamer.SignedInGamers[i];
                            if (local != null)
                            {
                                bool add = true;
                                for (int j = 0; j < 4; j++)
                                {
                                    // The Count check keeps j inside GameData.Player when fewer
                                    // than four players exist.
                                    if (GameData.Player.Count > j && GameData.Player[j] != null && GameData.Player[j].Name == local.Gamertag)
                                    {
                                        add = false;
                                    }
                                }
                                if (add)
                                {
                                    notPlaying[i] = local.Gamertag;
                                }
                            }
                        }
                        catch { }
                    }
                    notPlayingNeedsUpdate = false;
                }

                FlatRedBall.FlatRedBallServices.Update(gameTime);

                // update avatars
                if (GameData.Player != null)
                {
                    for (int i = 0; i < GameData.Player.Count; i++)
                    {
                        if (GameData.Player[i].avatar != null)
                        {
                            GameData.Player[i].avatar.Update();
                        }
                    }
                }

                ScreenManager.Activity();

                // Cleared only after the screens have had this frame to react to the event.
                signedInPlayer = -1;
                signedOutAPlayer = -1;
            }
            // check to see if just turned off for re-initialization
            else if (!Guide.IsVisible && GuideState.wasVisible)
            {
                // The Guide has just closed, so GuideState finishes whatever Guide screen it was
                // tracking.
                GuideState.EndCurrentGuideScreen();
            }
            else if (Guide.IsVisible && !GuideState.wasVisible)
            {
                // The Guide opened without GuideState starting it, so it is recorded as an unknown
                // Guide screen with no controller.
                GuideState.RunGuideScreen(GuideScreen.Unknown, Controller.None, null);
            }
        }

        /// <summary>
        /// Gets a list of gamers that wish to join an active game.
        /// </summary>
        public static bool[] PlayerWantsToJoinGame(out bool someoneJoined)
        {
            // Indexed by controller (0–3). ButtonPushed reports only a press on this frame, so
            // holding Start does not repeat the join.
            bool[] playersThatWantToJoin = new bool[4];
            someoneJoined = false;
            for (int i = 0; i < 4; i++)
            {
                if (FlatRedBall.Input.InputManager.Xbox360GamePads[i].ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.Start))
                {
                    playersThatWantToJoin[i] = true;
                    someoneJoined = true;
                }
            }
            return playersThatWantToJoin;
        }

        /// <summary>
        /// Gets a list of gamers that wish to quit an active game.
        /// </summary>
        public static bool[] PlayerWantsToQuitGame(out bool someoneQuit)
        {
            bool[] playersThatWantToQuit = new bool[4];
            someoneQuit = false;
            for (int i = 0; i < 4; i++)
            {
                // The controlling player's Back press is excluded, so that controller can never be
                // reported as quitting here.
                if (FlatRedBall.Input.InputManager.Xbox360GamePads[i].ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.Back) && i != (int)GameData.controllingPlayer)
                {
                    playersThatWantToQuit[i] = true;
                    someoneQuit = true;
                }
            }
            return playersThatWantToQuit;
        }

        /// <summary>
        /// Set by the storage callbacks above. A successful save or load clears the refusal.
        /// </summary>
        public static bool GamerRefusedStorage = false;
        public static bool WaitingOnReload = false;

        #endregion Guide Becomes Invisible

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // FPS Calculator
            if (showFPS)
            {
                double FPSTimeDifference = DateTime.Now.Ticks - LastRealTimeDraw;
                drawfps = (int)(1 / (FPSTimeDifference * (1e-7)));
                LastRealTimeDraw = (double)DateTime.Now.Ticks;
            }

            // FlatRedBall drawing is skipped while the SunBurn editor is attached.
            if (Indiefreaks.Xna.Core.Application.SunBurn.Editor.EditorAttached == false)
                FlatRedBallServices.Draw();

            // revert back to flat red ball's main viewport
            GraphicsDeviceManager.GraphicsDevice.Viewport = SpriteManager.Camera.GetViewport();
        }
    }
}
