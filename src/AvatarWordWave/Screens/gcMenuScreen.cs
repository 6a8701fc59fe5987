/*
 * Runs the game's menu screen on top of the rink scene. Initialize loads the menu scene and two
 * panel scenes, each panel scene drawn by its own extra camera, and builds the menu lines.
 * Activity then stages the start: the first frames show a loading banner, the second call loads
 * the player avatars, and later frames wobble the highlight, track controllers joining or signing
 * in, scroll a credits banner, slide a right panel in or out and feed menu keys to ProcessMenu.
 * The panel shows career stats, awards, high scores, help pages or a purchase pitch, filled by
 * PanelUpdates and PanelUpdateStats from shared statistics. Leaving sets NextScreen and removes
 * the rendered avatars; Destroy removes the extra cameras.
 */
using System;
using System.Collections.Generic;

using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Lights;

using Highscores2;

using Microsoft.Xna.Framework.GamerServices;

namespace AvatarWordWave.Screens
{
    /// <summary>
    /// Registers Text as an extra known type for XmlSerializer whenever this class is serialized.
    /// </summary>
    [System.Xml.Serialization.XmlInclude(typeof(Text))]
    class gcMenuScreen : Screen
    {
        /// <summary>
        /// When false, Initialize loads the scenes and LoadAvatarsOnRink adds the crowd to the
        /// screen; when true, Initialize only adds the test avatars. Being static, the value
        /// carries into the next instance of this screen, and CrowdControl flips it with F1.
        /// </summary>
        static public bool setupCrowd = false;
        /// <summary>
        /// Cleared on the first Activity call that finds the Main menu current; static, so it stays
        /// false for every later instance.
        /// </summary>
        static public bool firstTime = true;

        /// <summary>
        /// Kinds of content the right panel can show. ProcessMenu picks one from the text of the
        /// highlighted menu item, and PanelUpdates sets up and draws it.
        /// </summary>
        enum Panels
        {
            None,
            Career,
            Awards,
            HallOfFame,
            Help,
            BuyNow
        }

        #region gcCarefullList

        /// <summary>
        /// The menu cursor sprite, looked up lazily on the first SelectionWobble call; GoToMatch
        /// checks it for null before stopping its spin.
        /// </summary>
        FlatRedBall.Sprite selector;
        /// <summary>
        /// Menu text currently highlighted and the one highlighted before it. GetMenuItemAtY moves
        /// the old value into prevText only when the cursor lands on a different item, and
        /// SelectionWobble rocks curText while holding prevText level.
        /// </summary>
        Text curText;
        Text prevText;
        /// <summary>
        /// Wobble amplitude in degrees. SelectionWobble scales it by 20 for the cursor flip speed
        /// (160 degrees a second), by 2 for the text rocking speed (16 degrees a second) and by 0.5
        /// for the text tilt limit (4 degrees).
        /// </summary>
        float maxWobble = 8;
        /// <summary>
        /// Raised by every successful GetMenuItemAtY lookup and cleared at the end of
        /// SelectionWobble, so each lookup restarts the flip and rocking from zero for exactly one
        /// frame.
        /// </summary>
        bool resetWobble = false;
        /// <summary>
        /// Time at which a storage reselect was requested from a statistics panel. Activity
        /// refreshes the tables once five seconds have passed and storage reports loaded, then
        /// resets it to 0, the value meaning no refresh is pending.
        /// </summary>
        double PanelUpdateStatsSoon = 0;

        /// <summary>
        /// Frame sequencing for Activity: secondFrame is raised on the second call and triggers
        /// LoadAvatarsOnRink once, after which thirdFrame stays true and enables the normal
        /// per-frame updates.
        /// </summary>
        bool secondFrame=false;
        bool thirdFrame = false;
        /// <summary>
        /// Set by the first GoToMatch call. While true, Activity skips the normal updates and calls
        /// GoToMatch again, and that second call performs the teardown and chooses the next screen.
        /// </summary>
        bool startMatchNextFrame = false;

        /// <summary>
        /// Moment the screen, and later its avatars, finished setting up; BannerUpdates only starts
        /// running two seconds after this.
        /// </summary>
        double timeStarted = 0;

        /// <summary>
        /// Resting Y of the title banner, around which BannerUpdates bobs it and to which GoToMatch
        /// returns it.
        /// </summary>
        float titleStartY;
        /// <summary>
        /// Phase in degrees of the title bob, advanced 360 per second and wrapped below 360, so one
        /// bob lasts one second. The Help and BuyNow button texts pulse on the same phase.
        /// </summary>
        float titleMoveY = 1;
        /// <summary>
        /// Amplitude of the title bob in units, also used as the pulse range of the Help and BuyNow
        /// button text scale.
        /// </summary>
        float titleMoveMax = 8;
        /// <summary>
        /// Phases in degrees for swaying the labels of slots 2 to 4 while those slots are AI; each
        /// advances at a rate picked at random every frame and wraps at 360.
        /// </summary>
        float nameMove2 = 1;
        float nameMove3 = 1;
        float nameMove4 = 1;
        /// <summary>
        /// Resting X of the labels for slots 2 to 4, read after the scene load. BannerUpdates
        /// offsets the labels from these and returns them here when a slot holds a human player.
        /// </summary>
        float name2bounced;
        float name3bounced;
        float name4bounced;
        /// <summary>
        /// Sway range of those labels: their offset from rest moves between half and all of this
        /// value, 20 to 40 units.
        /// </summary>
        float nameMaxBounce = 40;

        Text title;
        Text tagline;
        /// <summary>
        /// Right-hand panel sprite. Its content texts and images are attached to it so they slide
        /// with it, and three cameras follow its X to draw the scrolling tables beside it.
        /// </summary>
        FlatRedBall.Sprite rightpanel;
        bool showRightPanel = false;
        /// <summary>
        /// Resting X of the panel when shown; hidden means 750 units to the right of this value.
        /// </summary>
        float rightpanelX;

        /// <summary>
        /// Panel kind wanted now, and the kind PanelUpdates last set up. A difference makes
        /// PanelUpdates move the cameras, refill the tables and clear the previous content.
        /// </summary>
        Panels displayPanel = Panels.None;
        Panels lastPanel = Panels.None;

        /// <summary>
        /// Indexes into mSprites of the help controls image and the tutorial page image, both -1
        /// until the Help panel is first shown.
        /// </summary>
        int panel_controls = -1;
        int panel_tut = -1;

        LORDELIO.TutorialPage tutPage = LORDELIO.TutorialPage.None;

        /// <summary>
        /// Backing state for showCareer: the flag that its one-time gamertag search has run, and
        /// the cached career index.
        /// </summary>
        private bool _hasShownControllingPlayer = false;
        private int _showCareer = 0;

        /// <summary>
        /// Index into the career list of the career the Career and Awards panels show. The first
        /// read searches for a career whose gamertag equals player 0's name and keeps 0 when none
        /// matches. The setter wraps the value into range, so with 3 careers setting 3 gives 0 and
        /// setting -1 gives 2, letting PanelMovement step past either end.
        /// </summary>
        private int showCareer
        {
            get
            {
                if (!_hasShownControllingPlayer)
                {
                    _hasShownControllingPlayer = true;
                    for (int i = 0; i < LORDELIO.Statistics.Careers.Count; i++)
                    {
                        if (LORDELIO.GameData.Player[0].Name == LORDELIO.Statistics.Careers[i].gamertag)
                        {
                            _showCareer = i;
                            break;
                        }
                    }
                }
                return _showCareer;
            }
            set
            {
                while (value >= LORDELIO.Statistics.Careers.Count)
                {
                    value -= LORDELIO.Statistics.Careers.Count;
                }
                while (value < 0)
                {
                    value += LORDELIO.Statistics.Careers.Count;
                }
                _showCareer = value;
            }
        }

        /// <summary>
        /// Help page on show: 0 is the controls image and 1 through Tutorial.title.Count show
        /// tutorial page panelTab - 1, so with three titles the cycle runs 0, 1, 2, 3, 0.
        /// </summary>
        int panelTab = 0;
        /// <summary>
        /// Raised whenever panelTab moves so PanelUpdates loads the new tutorial text and image
        /// once, then cleared there.
        /// </summary>
        bool panelTabChanged = false;
        Text howToPlay;
        Text buyNow;
        Text buyNowT;
        /// <summary>
        /// Indexes into mSprites of the two button images shown beside buyNowT on the Help and
        /// BuyNow panels; -1 until either panel is first shown.
        /// </summary>
        int buyNowA = -1;
        int buyNowS = -1;
        /// <summary>
        /// Header, footer and column title texts of the statistics panels, found by name on the
        /// first visit to any statistics kind.
        /// </summary>
        Text rTop;
        Text rBottom;
        Text rGamertag;
        /// <summary>
        /// Indexes into mSprites of the stick hint images shown with the statistics footer; -1
        /// until a statistics kind is first shown.
        /// </summary>
        int rRButton = -1;
        int rLButton = -1;

        /// <summary>
        /// Destination rectangle sizes taken from the initial camera setup: rCamW1 is the left
        /// camera's width (190), rCamW2 the top camera's width (360), rCamH1 and rCamH2 the top and
        /// bottom heights (30 and 280), rCamL and rCamT the top camera's left and top edges (800
        /// and 300).
        /// </summary>
        float rCamL;
        float rCamT;
        float rCamW1;
        float rCamW2;
        float rCamH1;
        float rCamH2;

        /// <summary>
        /// Body of the BuyNow panel; its own line breaks stay, and InsertNewLines adds further
        /// breaks to fit the panel width.
        /// </summary>
        string BuyNowText = "Maximize your fun when you purchase\nAvatar Word Wave!\n\nFull Version features include:\n-Save Career statistics and highscores\n-Accumulate Experience and Level up\nto increase ability\n-Longer 2 minute periods allow for higher scores and better statistics\n-Earn Awards for accomplishments";

        /// <summary>
        /// Banner titles, paired by index with details. Entry 0 is the loading message shown during
        /// setup and again when a match starts; the credit rotation in BannerUpdates cycles from 1
        /// onward and never returns to 0.
        /// </summary>
        List<string> headers = new List<string>()
        {
            "...Loading...",
            "Avatar Word Wave",
            "by DraleLix",
            "Press Y To",
            "Game Engine",
            "3D Rendering",
            "Game Design",
            "Programming",
            "Graphics Artists",
            "Sound Engineering",
            "Special Thanks",
            "Special Thanks",
            "Highscore Code",
        };
        /// <summary>
        /// Taglines, one per header at the same index. Both lists must keep the same length,
        /// because BannerUpdates bounds the shared index by headers alone.
        /// </summary>
        List<string> details = new List<string>()
        {
            "Please Wait",
            "Champions Spell Correctly",
            "The Challenge Awaits",
            "Change Your Avatar",
            "FlatRedBall",
            "Sunburn Engine",
            "Dana Marsh",
            "Dana Marsh",
            "Dana Marsh, Lee Porter & Bluepine Art House",
            "Dana Marsh",
            "IGF Framework",
            "Redleaf Labs - portions Avatar code",
            "(c) 2010 Pat Lane",
        };
        /// <summary>
        /// Index of the credit on show and the time it last changed; menu input in Activity stays
        /// blocked until currentCredit first leaves 0.
        /// </summary>
        int currentCredit = 0;
        float lastCreditChange = 0;

        int helpscreen = 1;

        bool dialogOpen = false;
        bool startedInTrial;
        /// <summary>
        /// Time of the last accepted menu key; ProcessMenu and the cursor moves in Activity ignore
        /// presses within 0.1 seconds of it.
        /// </summary>
        double lastKeyPressed = 0;
        float timeToRepeat = 100;
        /// <summary>
        /// Y of the top and bottom menu lines, set by SetupScreen; cursor moves past either end
        /// wrap to the other.
        /// </summary>
        float maxMenuY=1000;
        float minMenuY=-1000;

        #region Camera
        /// <summary>
        /// Snapshot of the default camera's motion and orientation, taken by CameraChanges and
        /// written back by ResetCameraToOriginal.
        /// </summary>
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

        #region Gamer Setup
        /// <summary>
        /// Per player slot 0 to 3: the picture sprite, the name label and the texture the picture
        /// had after Initialize set its letter, kept to restore the slot when its player leaves.
        /// </summary>
        List<FlatRedBall.Sprite> gamerpic;
        List<Text> gamertag;
        List<Texture2D> orgPic;
        #endregion

        /// <summary>
        /// Extra cameras added in Initialize. Menu draws the menu layer over the world view; each
        /// RightPanel camera draws one layer of the panel scenes into its own slice of the screen.
        /// Destroy removes all four.
        /// </summary>
        FlatRedBall.Camera Menu;
        FlatRedBall.Camera RightPanelTopCam;
        FlatRedBall.Camera RightPanelBottomCam;
        FlatRedBall.Camera RightPanelLeftCam;

        /// <summary>
        /// Z of the shared fade sprite before this screen moved it, restored in Destroy.
        /// </summary>
        float fadeOrgZ;
        
        public gcMenuScreen()
            : base("gcMenuScreen")
        {
        }
        /// <summary>
        /// Builds the screen: marks whether player 0 still needs the tutorial, resets the frame
        /// flags, adds the four extra cameras, loads the scenes and prepares their sprites and
        /// texts, then builds the menu lines. The scene work only runs while setupCrowd is false.
        /// </summary>
        public override void Initialize(bool addToManagers)
        {

            LORDELIO.Tutorial.IsTutorial = LORDELIO.Statistics.NeedsTutorial(LORDELIO.GameData.Player[0].Name);
            
            secondFrame = false;
            thirdFrame = false;
            startMatchNextFrame = false;
            // Starts the two-second wait before BannerUpdates is allowed to run.
            timeStarted = TimeManager.CurrentTime;
            
            Menu = new FlatRedBall.Camera("menu");
            // Cameras[1] through Cameras[4] below address the cameras added here in order, which
            // holds only when the default camera is the list's single entry beforehand.
            SpriteManager.Cameras.Add(Menu);
            SpriteManager.Cameras[1].X = 0;
            SpriteManager.Cameras[1].Y = 0;
            SpriteManager.Cameras[1].Z = 40;
            SpriteManager.Cameras[1].FieldOfView = MathHelper.ToRadians(45f);
            SpriteManager.Cameras[1].Orthogonal = false;
            SpriteManager.Cameras[1].UsePixelCoordinates(false);
            // DrawsWorld false limits this camera to its own layer, so the menu is drawn over what
            // the default camera renders.
            SpriteManager.Cameras[1].DrawsWorld = false;
            
            RightPanelTopCam = new FlatRedBall.Camera("RightPanelTopCam");
            SpriteManager.Cameras.Add(RightPanelTopCam);
            SpriteManager.Cameras[2].X = -400;
            SpriteManager.Cameras[2].Y = 130;
            SpriteManager.Cameras[2].Z = 40;
            SpriteManager.Cameras[2].FieldOfView = MathHelper.ToRadians(45f);
            SpriteManager.Cameras[2].DrawsWorld = false;
            // Top strip of the panel: a 360 by 30 destination rectangle. It starts with
            // DrawsToScreen and DrawsCameraLayer off; PanelUpdates switches them on as the panel
            // slides in.
            SpriteManager.Cameras[2].LeftDestination = 800;
            SpriteManager.Cameras[2].RightDestination = 1160;
            SpriteManager.Cameras[2].TopDestination = 300;
            SpriteManager.Cameras[2].BottomDestination = 330;
            SpriteManager.Cameras[2].UsePixelCoordinates(false);
            SpriteManager.Cameras[2].DrawsToScreen = false;
            SpriteManager.Cameras[2].DrawsCameraLayer = false;

            RightPanelBottomCam = new FlatRedBall.Camera("RightPanelBottomCam");
            SpriteManager.Cameras.Add(RightPanelBottomCam);
            SpriteManager.Cameras[3].X = -400;
            SpriteManager.Cameras[3].Y = -40;
            SpriteManager.Cameras[3].Z = 40;
            SpriteManager.Cameras[3].FieldOfView = MathHelper.ToRadians(45f);
            SpriteManager.Cameras[3].DrawsWorld = false;
            // Body area below the top strip, 360 wide and 280 tall, sharing the top strip's left
            // and right edges.
            SpriteManager.Cameras[3].LeftDestination = 800;
            SpriteManager.Cameras[3].RightDestination = 1160;
            SpriteManager.Cameras[3].TopDestination = 330;
            SpriteManager.Cameras[3].BottomDestination = 610;
            SpriteManager.Cameras[3].UsePixelCoordinates(false);
            SpriteManager.Cameras[3].DrawsToScreen = false;
            SpriteManager.Cameras[3].DrawsCameraLayer = false;

            RightPanelLeftCam = new FlatRedBall.Camera("RightPanelLeftCam");
            SpriteManager.Cameras.Add(RightPanelLeftCam);
            SpriteManager.Cameras[4].X = -560;
            SpriteManager.Cameras[4].Y = -40;
            SpriteManager.Cameras[4].Z = 40;
            SpriteManager.Cameras[4].FieldOfView = MathHelper.ToRadians(45f);
            SpriteManager.Cameras[4].DrawsWorld = false;
            // Left column beside the body, 190 wide and the same height as the body, its right
            // edge meeting the other two cameras' left edge at 800.
            SpriteManager.Cameras[4].LeftDestination = 610;
            SpriteManager.Cameras[4].RightDestination = 800;
            SpriteManager.Cameras[4].TopDestination = 330;
            SpriteManager.Cameras[4].BottomDestination = 610;
            SpriteManager.Cameras[4].UsePixelCoordinates(false);
            SpriteManager.Cameras[4].DrawsToScreen = false;
            SpriteManager.Cameras[4].DrawsCameraLayer = false;
            // Sizes derived from the rectangles above: rCamH1 = 330 - 300 = 30, rCamH2 = 610 - 330
            // = 280, rCamW1 = 800 - 610 = 190, rCamW2 = 1160 - 800 = 360. PanelUpdates uses the
            // two widths to keep the cameras side by side while the panel moves.
            rCamL = SpriteManager.Cameras[2].LeftDestination;
            rCamT = SpriteManager.Cameras[2].TopDestination;
            rCamH1 = SpriteManager.Cameras[2].BottomDestination - SpriteManager.Cameras[2].TopDestination;
            rCamH2 = SpriteManager.Cameras[3].BottomDestination - SpriteManager.Cameras[3].TopDestination;
            rCamW1 = SpriteManager.Cameras[4].RightDestination - SpriteManager.Cameras[4].LeftDestination;
            rCamW2 = SpriteManager.Cameras[2].RightDestination - SpriteManager.Cameras[2].LeftDestination;

            LORDELIO.Rink.CameraChanges(false);

            if (!setupCrowd)
            {
                // The menu scene goes on the Menu camera's layer and the two panel scenes on the
                // top and bottom panel cameras, so each camera draws only its own part.
                LoadScene(@"Content\gcMenuScreen2.scnx", Menu.Layer);

                LoadScene(@"Content\HallScreen.scnx", RightPanelTopCam.Layer);
                LoadScene(@"Content\HallDetailsScreen.scnx", RightPanelBottomCam.Layer);

                // Moves the row label text and the three award templates onto the left camera's
                // layer, so they form the left column that scrolls only vertically with the body.
                TextManager.AddToLayer(mTexts.FindByName("gamertag0"), RightPanelLeftCam.Layer);

                SpriteManager.AddToLayer(mSprites.FindByName("awardG"), RightPanelLeftCam.Layer);
                SpriteManager.AddToLayer(mSprites.FindByName("awardS"), RightPanelLeftCam.Layer);
                SpriteManager.AddToLayer(mSprites.FindByName("awardB"), RightPanelLeftCam.Layer);

                // The shared fade sprite covers the menu fully opaque during loading;
                // LoadAvatarsOnRink later gives it a negative alpha rate so it fades away.
                SpriteManager.AddToLayer(AvatarWordWaveGame.fade, SpriteManager.Cameras[1].Layer);
                AvatarWordWaveGame.fade.Visible = true;
                AvatarWordWaveGame.fade.AlphaRate = 0f;
                AvatarWordWaveGame.fade.Alpha = 1f;
                AvatarWordWaveGame.fade.ScaleX = AvatarWordWaveGame.fadeScale;
                AvatarWordWaveGame.fade.ScaleY = AvatarWordWaveGame.fadeScale * 0.75f;
                fadeOrgZ = AvatarWordWaveGame.fade.Z;
                // Original Z is kept for Destroy before the fade is pulled to 0.1.
                AvatarWordWaveGame.fade.Z = 0.1f;

                float scaleX = 0;
                float scaleY = 0;
                Sprite tempSprite;

                // Each sprite's scale is read before the texture swap and written back after it,
                // so the sprite keeps the size it had in the scene file.
                tempSprite = mSprites.FindByName(LORDELIO.Strings.selector);
                scaleX = tempSprite.ScaleX;
                scaleY = tempSprite.ScaleY;
                tempSprite.Texture = LORDELIO.LetterModels.AsciiTexture[0];
                tempSprite.ScaleX = scaleX;
                tempSprite.ScaleY = scaleY;

                tempSprite = mSprites.FindByName("gamerpic1");
                scaleX = tempSprite.ScaleX;
                scaleY = tempSprite.ScaleY;
                // The four player picture slots get the letter textures indexed by the character
                // codes of 'a' to 'd'.
                tempSprite.Texture = LORDELIO.LetterModels.AsciiTexture[Convert.ToInt16('a')];
                tempSprite.ScaleX = scaleX;
                tempSprite.ScaleY = scaleY;

                tempSprite = mSprites.FindByName("gamerpic2");
                scaleX = tempSprite.ScaleX;
                scaleY = tempSprite.ScaleY;
                tempSprite.Texture = LORDELIO.LetterModels.AsciiTexture[Convert.ToInt16('b')];
                tempSprite.ScaleX = scaleX;
                tempSprite.ScaleY = scaleY;

                tempSprite = mSprites.FindByName("gamerpic3");
                scaleX = tempSprite.ScaleX;
                scaleY = tempSprite.ScaleY;
                tempSprite.Texture = LORDELIO.LetterModels.AsciiTexture[Convert.ToInt16('c')];
                tempSprite.ScaleX = scaleX;
                tempSprite.ScaleY = scaleY;

                tempSprite = mSprites.FindByName("gamerpic4");
                scaleX = tempSprite.ScaleX;
                scaleY = tempSprite.ScaleY;
                tempSprite.Texture = LORDELIO.LetterModels.AsciiTexture[Convert.ToInt16('d')];
                tempSprite.ScaleX = scaleX;
                tempSprite.ScaleY = scaleY;

                tempSprite = mSprites.FindByName("awardG");
                scaleX = tempSprite.ScaleX;
                scaleY = tempSprite.ScaleY;
                tempSprite.Texture = LORDELIO.LetterModels.awardG;
                tempSprite.ScaleX = scaleX;
                tempSprite.ScaleY = scaleY;

                tempSprite = mSprites.FindByName("awardS");
                scaleX = tempSprite.ScaleX;
                scaleY = tempSprite.ScaleY;
                tempSprite.Texture = LORDELIO.LetterModels.awardS;
                tempSprite.ScaleX = scaleX;
                tempSprite.ScaleY = scaleY;

                tempSprite = mSprites.FindByName("awardB");
                scaleX = tempSprite.ScaleX;
                scaleY = tempSprite.ScaleY;
                tempSprite.Texture = LORDELIO.LetterModels.awardB;
                tempSprite.ScaleX = scaleX;
                tempSprite.ScaleY = scaleY;

                // Collects the four slots in player order. orgPic is read after the letter
                // textures above were assigned, so those letters are what a slot shows again once
                // its player leaves or signs out.
                gamerpic = new List<FlatRedBall.Sprite>();
                gamertag = new List<Text>();
                orgPic = new List<Texture2D>();

                for (int i = 1; i <= 4; i++)
                {
                    gamerpic.Add(mSprites.FindByName("gamerpic" + i));
                    gamertag.Add(mTexts.FindByName("gamer" + i));
                    orgPic.Add(mSprites.FindByName("gamerpic" + i).Texture);
                }

                // Human slots show the gamer picture and name; AI slots show PRESS START. A failed
                // picture load is swallowed, leaving the letter texture in place while the name is
                // still set.
                for (int i = 0; i < 4; i++)
                {
                    if (LORDELIO.GameData.Player[i].playerType != LORDELIO.PlayerType.AI)
                    {
                        try
                        {
                            float s = gamerpic[i].ScaleX;
                            gamerpic[i].Texture = Texture2D.FromStream(FlatRedBallServices.GraphicsDevice, LORDELIO.GameData.Player[i].gamer.GetProfile().GetGamerPicture());
                            gamerpic[i].ScaleX = gamerpic[i].ScaleY = s;
                        }
                        catch
                        {
                        }
                        gamertag[i].DisplayText = LORDELIO.GameData.Player[i].Name;
                    }
                    else
                    {
                        gamertag[i].DisplayText = @"PRESS START";
                    }
                }
                // Resting X of the swaying labels, captured before BannerUpdates first moves them.
                name2bounced = gamertag[1].Position.X;
                name3bounced = gamertag[2].Position.X;
                name4bounced = gamertag[3].Position.X;

                startedInTrial = LORDELIO.GameData.IsTrialMode;

                // Loading banner: header and detail 0, with the tagline attached so it follows the
                // title's scroll and bob.
                title = mTexts.FindByName("Title");
                title.DisplayText = headers[0];
                titleStartY = title.Position.Y;
                tagline = mTexts.FindByName("TagLine");
                tagline.DisplayText = details[0];
                tagline.AttachTo(title, true);

                // The panel starts 750 units right of its resting place; BannerUpdates slides it
                // in once showRightPanel is set.
                rightpanel = mSprites.FindByName("rightpanel");
                rightpanelX = rightpanel.Position.X;
                rightpanel.Visible = true;
                rightpanel.Position.X = rightpanelX + 750;
                showRightPanel = false;
                SetupScreen();

                // Highlight bar beside the cursor. A ScaleX of 170 is half its width, so shifting
                // it right by that much puts its left edge on the cursor's centre. It is offset
                // one unit in Z, attached so it follows the cursor, and added to mSprites
                // alongside the scene's sprites.
                FlatRedBall.Sprite inbox = mSprites.FindByName(LORDELIO.Strings.selector);
                FlatRedBall.Sprite outbox = SpriteManager.AddSprite("Content\\highlight", "menu", Menu.Layer);
                outbox.Position = inbox.Position;
                outbox.ScaleX = 170;
                outbox.ScaleY = inbox.ScaleY;
                outbox.Position.X += outbox.ScaleX;
                inbox.X -= 0f;
                outbox.X -= 0f;
                outbox.Position.Z -= 1;
                outbox.AttachTo(inbox, true);
                mSprites.Add(outbox);
                // Every text now in mTexts, including the menu lines SetupScreen just cloned,
                // takes the Digital font with spacing widened by 30 percent; the tagline is then
                // switched to Arial at 16.
                for (int i = 0; i < mTexts.Count; i++)
                {
                    mTexts[i].Font = LORDELIO.MyFonts.FindByName("Digital");
                    mTexts[i].Spacing *= 1.3f;
                }
                mTexts.FindByName("TagLine").Font = LORDELIO.MyFonts.FindByName("Arial");
                mTexts.FindByName("TagLine").Scale = 16f;
                mTexts.FindByName("TagLine").Spacing = 16f;
            }
            else
            {
                // With setupCrowd set, only the test avatars are added; the scenes are not loaded.
                AvatarWrapper.AvatarCrowd.AddUniqueForTesting();
            }                        
            // Common to both paths: hides the letter pool, clears whichever guide screen is
            // recorded and reloads high scores when the statistics code finds it needed.
            LORDELIO.LetterPool.RemoveFromVisibility();
            LORDELIO.GuideState.ClearGuideScreen(LORDELIO.GuideState.curGuide);
            LORDELIO.Statistics.ReloadHighScoresIfNeeded();
            // Looks up the item under the cursor so curText is set and the first wobble starts.
            GetMenuItemAtY(mSprites.FindByName(LORDELIO.Strings.selector).Y);

            // Forces a full collection and waits for pending finalizers while still loading, so
            // the garbage left by setup is reclaimed before the first frame.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }
        /// <summary>
        /// Called once from Activity on the second frame. For each player it loads or re-shows the
        /// avatar, resets its match state, places it, tints its shadow, aim marker and label with
        /// the player colour and turns it toward the camera, drawing a frame after each so the
        /// loading banner grows. Afterward it moves the spotlights onto the avatars and starts the
        /// fade-out.
        /// </summary>
        private void LoadAvatarsOnRink()
        {
            // Restarts the two-second banner delay from the end of loading rather than from
            // Initialize.
            timeStarted = TimeManager.CurrentTime;
            if (!AvatarWrapper.AvatarCrowd.isInitialized)
            {
                // The crowd is initialised once across screen instances; whether it is added to
                // this screen follows setupCrowd.
                AvatarWrapper.AvatarCrowd.Initialize(11, 30);
            }
            if (!setupCrowd)
            {
                AvatarWrapper.AvatarCrowd.AddCrowdToScreen();
            }
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                if (LORDELIO.GameData.Player[i].avatar == null)
                {
                    LORDELIO.GameData.Player[i].LoadAvatar(SpriteManager.Camera, true, i);
                }
                else
                {
                    //if it exists, hide and then show again to trigger loading of visual things and scene graph
                    LORDELIO.GameData.Player[i].ShowAvatar(SpriteManager.Camera, false, i);
                    LORDELIO.GameData.Player[i].avatar.AddObjectsToManagers();
                }
                LORDELIO.GameData.Player[i].avatar.Position = Vector3.Zero;
                LORDELIO.GameData.Player[i].avatar.RotationY = MathHelper.ToRadians(180);
                LORDELIO.GameData.Player[i].avatar.useFRBupdate = true;
                // Rebuilds the avatar's attributes from the player's ranking and type, then
                // empties ammo and booster so the menu avatars start without them.
                LORDELIO.GameData.Player[i].avatar.LoadAttributes(LORDELIO.GameData.Player[i].ranking, true, LORDELIO.GameData.Player[i].playerType, 0);
                LORDELIO.GameData.Player[i].avatar.Reinitialize(i);
                LORDELIO.GameData.Player[i].avatar.UpdateBoostAmount(i);
                LORDELIO.GameData.Player[i].avatar.primaryAmmo = 0;
                LORDELIO.GameData.Player[i].avatar.booster = 0;
                LORDELIO.GameData.Player[i].avatar.secondaryAmmo = 0;
                // Drops any running animation loops before registering the stand, walk, jump,
                // fall, throw and punch clips anew.
                LORDELIO.GameData.Player[i].avatar.RemoveAllMultiAnimationsLoopsNow();
                LORDELIO.GameData.Player[i].avatar.StartAnimation(new AvatarWrapper.MultiCustomAnimation("stand", Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.Stand0, Microsoft.Xna.Framework.GamerServices.AvatarBone.Root, true), true, true);
                LORDELIO.GameData.Player[i].avatar.StartAnimation(new AvatarWrapper.MultiCustomAnimation(AvatarWrapper.MyAnimations.strWalk, AvatarWrapper.MyAnimations.Walk, Microsoft.Xna.Framework.GamerServices.AvatarBone.Root, true), true, false);
                LORDELIO.GameData.Player[i].avatar.StartAnimation(new AvatarWrapper.MultiCustomAnimation(AvatarWrapper.MyAnimations.strJump, AvatarWrapper.MyAnimations.Jump, Microsoft.Xna.Framework.GamerServices.AvatarBone.Root, false, 1, TimeSpan.FromMilliseconds(1)), true, false);
                LORDELIO.GameData.Player[i].avatar.StartAnimation(new AvatarWrapper.MultiCustomAnimation(AvatarWrapper.MyAnimations.strFall, AvatarWrapper.MyAnimations.SwimFreestyle, Microsoft.Xna.Framework.GamerServices.AvatarBone.Root, false), true, false);
                LORDELIO.GameData.Player[i].avatar.StartAnimation(new AvatarWrapper.MultiCustomAnimation(AvatarWrapper.MyAnimations.strThrow, AvatarWrapper.MyAnimations.Throw, Microsoft.Xna.Framework.GamerServices.AvatarBone.BackLower, false), true, false);
                LORDELIO.GameData.Player[i].avatar.StartAnimation(new AvatarWrapper.MultiCustomAnimation(AvatarWrapper.MyAnimations.strPunch, AvatarWrapper.MyAnimations.Punch, Microsoft.Xna.Framework.GamerServices.AvatarBone.BackLower, false), true, false);

                // Race state reset for a fresh start: not finished, lap 1, full distances, sector
                // 0 and an empty lap time list.
                LORDELIO.GameData.Player[i].avatar.finished = false;
                LORDELIO.GameData.Player[i].avatar.finishedTime = 0;
                // 3 * i / 3 is integer arithmetic and equals i, so player 2 stands at X = 4 + 1 =
                // 5 and Z = 0.55 + 2 = 2.55; each player is 0.5 further in X and 1 further in Z
                // than the one before.
                LORDELIO.GameData.Player[i].avatar.Position = new Vector3(4f + (float)i * 0.5f, 0, 0.55f + 3 * i / 3);
                LORDELIO.GameData.Player[i].avatar.lastInBounds = LORDELIO.GameData.Player[i].avatar.Position;
                LORDELIO.GameData.Player[i].avatar.RotationY = 0;
                LORDELIO.GameData.Player[i].avatar.curSpeed = 0;
                LORDELIO.GameData.Player[i].avatar.Braking = 0;
                LORDELIO.GameData.Player[i].avatar.crossedWrongWay = true;
                LORDELIO.GameData.Player[i].avatar.curLap = 1;
                LORDELIO.GameData.Player[i].avatar.distanceToGo = 1000;
                LORDELIO.GameData.Player[i].avatar.lapDistanceToGo = 250;
                LORDELIO.GameData.Player[i].avatar.lapFinishedTime = new List<double>();
                LORDELIO.GameData.Player[i].avatar.trackSector = 0;
                //used for shadow color and player number;
                LORDELIO.GameData.Player[i].avatar.shadow.ColorOperation = ColorOperation.Modulate;
                // Modulate tints the shadow texture with the player colour. The 90 degree X
                // rotation lays it flat, it sits 0.01 above the avatar's Y, and it stays hidden on
                // the menu.
                LORDELIO.GameData.Player[i].avatar.shadow.Red = LORDELIO.GameData.Player[i].color.R;
                LORDELIO.GameData.Player[i].avatar.shadow.Green = LORDELIO.GameData.Player[i].color.G;
                LORDELIO.GameData.Player[i].avatar.shadow.Blue = LORDELIO.GameData.Player[i].color.B;
                LORDELIO.GameData.Player[i].avatar.shadow.Position = LORDELIO.GameData.Player[i].avatar.Position;
                LORDELIO.GameData.Player[i].avatar.shadow.Position.Y += 0.01f;
                LORDELIO.GameData.Player[i].avatar.shadow.RotationX = MathHelper.ToRadians(90);
                LORDELIO.GameData.Player[i].avatar.shadow.Visible = false;
                //aim
                LORDELIO.GameData.Player[i].avatar.aim.ColorOperation = ColorOperation.Modulate2X;
                // Modulate2X tints the aim marker with the player colour at double strength; it
                // floats 2.5 bounding radii above the avatar.
                LORDELIO.GameData.Player[i].avatar.aim.Red = LORDELIO.GameData.Player[i].color.R;
                LORDELIO.GameData.Player[i].avatar.aim.Green = LORDELIO.GameData.Player[i].color.G;
                LORDELIO.GameData.Player[i].avatar.aim.Blue = LORDELIO.GameData.Player[i].color.B;
                LORDELIO.GameData.Player[i].avatar.aim.Position = LORDELIO.GameData.Player[i].avatar.Position;
                LORDELIO.GameData.Player[i].avatar.aim.Position.Y += (float)(LORDELIO.GameData.Player[i].avatar.boundingSphere.Radius * 2.5);
                LORDELIO.GameData.Player[i].avatar.SphereColor(new Color(LORDELIO.GameData.Player[i].color.R, LORDELIO.GameData.Player[i].color.G, LORDELIO.GameData.Player[i].color.B));
                //text
                Text temp = LORDELIO.GameData.Player[i].avatar.text;
                // The label shows the track sector, 0 here, stays hidden, and is attached without
                // taking the avatar's rotation, so it does not turn when the avatar turns to face
                // the camera.
                temp.Font = LORDELIO.MyFonts.FindByName(LORDELIO.Strings.Arial);
                temp.Scale = 0.5f;
                temp.Spacing = 0.5f;
                temp.Position = LORDELIO.GameData.Player[i].avatar.Position;
                temp.HorizontalAlignment = HorizontalAlignment.Center;
                temp.Y = 2.5f;
                temp.Visible = false;
                temp.Red = LORDELIO.GameData.Player[i].color.R;
                temp.Green = LORDELIO.GameData.Player[i].color.G;
                temp.Blue = LORDELIO.GameData.Player[i].color.B;
                temp.DisplayText = LORDELIO.GameData.Player[i].avatar.trackSector.ToString();
                temp.Name = i.ToString();
                temp.AttachTo(LORDELIO.GameData.Player[i].avatar, true);
                temp.ParentRotationChangesRotation = false;
            
                //used to record where the avatar should look
                Vector3 camPos = new Vector3(0.0f, 0.0f, 0.0f);
                camPos = SpriteManager.Camera.Position;
                //rotate the avatar to look at the camera
                LORDELIO.GameData.Player[i].avatar.SetCurrentRotation(camPos);

                // Grows the loading banner by a dot at each end and draws a frame at once, so
                // progress shows while this loop blocks; with four players "....Loading...."
                // becomes "........Loading........".
                title.DisplayText = "." + title.DisplayText + ".";
                FlatRedBallServices.Draw();
            }
            // The spotlights move onto the avatars placed above, then the opaque fade starts
            // clearing at 0.33 alpha per second, taking about three seconds.
            SetupSunburnLights(false);
            AvatarWordWaveGame.fade.AlphaRate = -0.33f;
        }
        /// <summary>
        /// Places the four player spotlights and the centre light, found by name in the SunBurn
        /// light manager. With resetForStartScreen the spotlights go to fixed corners at X plus or
        /// minus 8.5 with a 30 degree angle; otherwise each sits over its player's avatar with a 15
        /// degree angle. Every light keeps its own height, and lights with other names are left
        /// untouched.
        /// </summary>
        private void SetupSunburnLights(bool resetForStartScreen)
        {
            //query for the lights in the current scene
            List<BaseLight> lights = new List<BaseLight>();
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.LightManager.FindFast(lights);
            Vector3 tempLightPosition = new Vector3(0f, 0f, 0f);
            for (int i = 0; i < lights.Count; i++)
            {
                // Each named case casts to one light type, so a light carrying that name must be
                // of that type.
                switch (lights[i].Name)
                {
                    case "Player0":
                        SpotLight pSpot0 = (SpotLight)lights[i];
                        if (resetForStartScreen)
                        {
                            // The Floor terms for Player0 to Player3 evaluate to 0, 0, 1 and 1, so
                            // Z is -3.15 for the first two and -3.15 + 6.3 = 3.15 for the other
                            // two.
                            tempLightPosition = new Vector3(-8.5f, 0, -3.15f + 2.1f * 3 * (float)Math.Floor((double)0));
                            pSpot0.Angle = 30;
                        }
                        else
                        {
                            // Reads the avatars created by LoadAvatarsOnRink, so this mode needs
                            // them to exist.
                            tempLightPosition = LORDELIO.GameData.Player[0].avatar.Position;
                            pSpot0.Angle = 15;
                        }
                        // Keeps the light's current height whichever source supplied X and Z.
                        tempLightPosition.Y = pSpot0.Position.Y;
                        pSpot0.Position = tempLightPosition;
                        break;
                    case "Player1":
                        SpotLight pSpot1 = (SpotLight)lights[i];
                        if (resetForStartScreen)
                        {
                            tempLightPosition = new Vector3(8.5f, 0, -3.15f + 2.1f * 3 * (float)Math.Floor((double)0.5));
                            pSpot1.Angle = 30;
                        }
                        else
                        {
                            tempLightPosition = LORDELIO.GameData.Player[1].avatar.Position;
                            pSpot1.Angle = 15;
                        }
                        tempLightPosition.Y = pSpot1.Position.Y;
                        pSpot1.Position = tempLightPosition;
                        break;
                    case "Player2":
                        SpotLight pSpot2 = (SpotLight)lights[i];
                        if (resetForStartScreen)
                        {
                            tempLightPosition = new Vector3(-8.5f, 0, -3.15f + 2.1f * 3 * (float)Math.Floor((double)1));
                            pSpot2.Angle = 30;
                        }
                        else
                        {
                            tempLightPosition = LORDELIO.GameData.Player[2].avatar.Position;
                            pSpot2.Angle = 15;
                        }
                        tempLightPosition.Y = pSpot2.Position.Y;
                        pSpot2.Position = tempLightPosition;
                        break;
                    case "Player3":
                        SpotLight pSpot3 = (SpotLight)lights[i];
                        if (resetForStartScreen)
                        {
                            tempLightPosition = new Vector3(8.5f, 0, -3.15f + 2.1f * 3 * (float)Math.Floor((double)1.5));
                            pSpot3.Angle = 30;
                        }
                        else
                        {
                            tempLightPosition = LORDELIO.GameData.Player[3].avatar.Position;
                            pSpot3.Angle = 15;
                        }
                        tempLightPosition.Y = pSpot3.Position.Y;
                        pSpot3.Position = tempLightPosition;
                        break;
                    case "CenterLight":
                        PointLight centerLight = (PointLight)lights[i];
                        // The centre light returns to X 0, Z 0 in both modes, keeping its height.
                        tempLightPosition = new Vector3(0f, 0f, 0f);
                        tempLightPosition.Y = centerLight.Position.Y;
                        centerLight.Position = tempLightPosition;
                        break;
                }
            }
        }
        /// <summary>
        /// Builds the visible menu from the current menu definition. The scene's single text named
        /// Menu becomes the first item and each further item is a clone one menuLineSize lower;
        /// maxMenuY records the top line and minMenuY the lowest line added. Nothing changes when
        /// no menus exist or the current menu name is not found.
        /// </summary>
        private void SetupScreen()
        {
            /*
            * fill out the player count and navigation controls
            * fill out game selection names and steps. set highlighting on the current selection
            */
            LORDELIO.Menus currentMenu = null;
            if (LORDELIO.GameData.GameMenu.Menu.Count > 0)
            {
                int i = LORDELIO.GameData.GameMenu.FindMenuNumber(LORDELIO.GameData.CurrentMenu);
                if (i > -1)
                {
                    currentMenu = LORDELIO.GameData.GameMenu.Menu[i];
                }
            }

            if (currentMenu != null)
            {
                Text temp = mTexts.FindByName("Menu");
                temp.DisplayText = currentMenu.items[0].DisplayText;
                // Renaming the template to the item's own name means later lookups go by item
                // names, as the Sound lookups in ProcessMenu do.
                temp.Name = currentMenu.items[0].Name;
                temp.Red = 1;
                temp.Blue = 1;
                temp.Green = 1;
                temp.X -= 0;
                maxMenuY = temp.Y;
                int i;
                // Item i sits i lines below the first: with line size L and four items, the lines
                // are at Y, Y - L, Y - 2L and Y - 3L.
                for (i = 1; i < currentMenu.items.Count; i++)
                {
                    Text dyn = temp.Clone();
                    dyn.Y -= LORDELIO.GameData.menuLineSize * i;
                    dyn.DisplayText = currentMenu.items[i].DisplayText;
                    dyn.Name = currentMenu.items[i].Name;
                    // In trial mode the Competition menu greys every cloned item except the last
                    // to 0.75 colour and alpha; the first item, being the template, stays white.
                    if (LORDELIO.GameData.IsTrialMode && LORDELIO.GameData.CurrentMenu == "Competition" && i < currentMenu.items.Count - 1)
                    {
                        dyn.Red = .75f;
                        dyn.Green = .75f;
                        dyn.Blue = .75f;
                        dyn.Alpha = .75f;
                    }
                    // AddText puts the clone on the menu layer, and adding it to mTexts makes it
                    // visible to FindByName and GetMenuItemAtY.
                    mTexts.Add(TextManager.AddText(dyn, Menu.Layer));
                    minMenuY = dyn.Y;
                }
                // After the loop i equals the item count, so the extra BuyNow line lands one slot
                // below the last item and becomes the new bottom.
                if (LORDELIO.GameData.IsTrialMode)
                {
                    if (LORDELIO.GameData.CurrentMenu == "Main" || LORDELIO.GameData.CurrentMenu == "Competition")
                    {
                        Text dyn = temp.Clone();
                        dyn.Y -= LORDELIO.GameData.menuLineSize * i;
                        dyn.DisplayText = LORDELIO.Strings.BuyNow;
                        dyn.Name = LORDELIO.Strings.BuyNow;
                        mTexts.Add(TextManager.AddText(dyn, Menu.Layer));
                        minMenuY = dyn.Y;
                    }
                }
                // On the main menu the Sound line reports on for any volume above 0 and off
                // otherwise.
                if (LORDELIO.GameData.CurrentMenu == "Main")
                {
                    if (LORDELIO.GameData.SoundVolume > 0)
                    {
                        mTexts.FindByName(LORDELIO.Strings.Sound).DisplayText = LORDELIO.Strings.SoundFXon;
                    }
                    else
                    {
                        mTexts.FindByName(LORDELIO.Strings.Sound).DisplayText = LORDELIO.Strings.SoundFXoff;
                    }
                }
            }
        }
        /// <summary>
        /// Saves every motion and orientation value of the default camera into the mOld fields,
        /// then parks it at (0, 0, 40) with all motion zeroed, a 45 degree field of view and
        /// orthogonal projection. ResetCameraToOriginal reads the snapshot back, so this has to run
        /// first.
        /// </summary>
        private void CameraChanges()
        {
            mFieldOfView = FlatRedBall.SpriteManager.Camera.FieldOfView;
            mOrthogonal = SpriteManager.Camera.Orthogonal;

            mOldCameraPosition.X = SpriteManager.Camera.X;
            mOldCameraPosition.Y = SpriteManager.Camera.Y;
            mOldCameraPosition.Z = SpriteManager.Camera.Z;

            mOldCameraVelocity.X = SpriteManager.Camera.XVelocity;
            mOldCameraVelocity.Y = SpriteManager.Camera.YVelocity;
            mOldCameraVelocity.Z = SpriteManager.Camera.ZVelocity;

            mOldCameraRotation.X = SpriteManager.Camera.RotationX;
            mOldCameraRotation.Y = SpriteManager.Camera.RotationY;
            mOldCameraRotation.Z = SpriteManager.Camera.RotationZ;

            mOldCameraAcceleration.X = SpriteManager.Camera.XAcceleration;
            mOldCameraAcceleration.Y = SpriteManager.Camera.YAcceleration;
            mOldCameraAcceleration.Z = SpriteManager.Camera.ZAcceleration;

            mOldCameraRotVel.X = SpriteManager.Camera.RotationXVelocity;
            mOldCameraRotVel.Y = SpriteManager.Camera.RotationYVelocity;
            mOldCameraRotVel.Z = SpriteManager.Camera.RotationZVelocity;

            mOldCameraRelativePos.X = SpriteManager.Camera.RelativeX;
            mOldCameraRelativePos.Y = SpriteManager.Camera.RelativeY;
            mOldCameraRelativePos.Z = SpriteManager.Camera.RelativeZ;

            mOldCameraRelativeAccel.X = SpriteManager.Camera.RelativeXAcceleration;
            mOldCameraRelativeAccel.Y = SpriteManager.Camera.RelativeYAcceleration;
            mOldCameraRelativeAccel.Z = SpriteManager.Camera.RelativeZAcceleration;

            mOldCameraRelativeVel.X = SpriteManager.Camera.RelativeXVelocity;
            mOldCameraRelativeVel.Y = SpriteManager.Camera.RelativeYVelocity;
            mOldCameraRelativeVel.Z = SpriteManager.Camera.RelativeZVelocity;

            mOldCameraRelativeRot.X = SpriteManager.Camera.RelativeRotationX;
            mOldCameraRelativeRot.Y = SpriteManager.Camera.RelativeRotationY;
            mOldCameraRelativeRot.Z = SpriteManager.Camera.RelativeRotationZ;

            mOldCameraRelativeRotVel.X = SpriteManager.Camera.RelativeRotationXVelocity;
            mOldCameraRelativeRotVel.Y = SpriteManager.Camera.RelativeRotationYVelocity;
            mOldCameraRelativeRotVel.Z = SpriteManager.Camera.RelativeRotationZVelocity;


            SpriteManager.Camera.X = 0;
            SpriteManager.Camera.Y = 0;
            SpriteManager.Camera.Z = 40f;
            SpriteManager.Camera.XVelocity = 0f;
            SpriteManager.Camera.YVelocity = 0f;
            SpriteManager.Camera.ZVelocity = 0f;

            SpriteManager.Camera.RotationX = 0f;
            SpriteManager.Camera.RotationY = 0f;
            SpriteManager.Camera.RotationZ = 0f;

            SpriteManager.Camera.XAcceleration = 0f;
            SpriteManager.Camera.YAcceleration = 0f;
            SpriteManager.Camera.ZAcceleration = 0f;

            SpriteManager.Camera.RotationXVelocity = 0f;
            SpriteManager.Camera.RotationYVelocity = 0f;
            SpriteManager.Camera.RotationZVelocity = 0f;

            SpriteManager.Camera.RelativeX = 0f;
            SpriteManager.Camera.RelativeY = 0f;
            SpriteManager.Camera.RelativeZ = 0f;

            SpriteManager.Camera.RelativeXAcceleration = 0f;
            SpriteManager.Camera.RelativeYAcceleration = 0f;
            SpriteManager.Camera.RelativeZAcceleration = 0f;

            SpriteManager.Camera.RelativeXVelocity = 0f;
            SpriteManager.Camera.RelativeYVelocity = 0f;
            SpriteManager.Camera.RelativeZVelocity = 0f;

            SpriteManager.Camera.RelativeRotationX = 0f;
            SpriteManager.Camera.RelativeRotationY = 0f;
            SpriteManager.Camera.RelativeRotationZ = 0f;

            SpriteManager.Camera.RelativeRotationXVelocity = 0f;
            SpriteManager.Camera.RelativeRotationYVelocity = 0f;
            SpriteManager.Camera.RelativeRotationZVelocity = 0f;

            SpriteManager.Camera.FieldOfView = MathHelper.ToRadians(45f);
            SpriteManager.Camera.Orthogonal = true;
            SpriteManager.Camera.UsePixelCoordinates(false);
        }
        /// <summary>
        /// Writes back the snapshot CameraChanges took; until that has run the fields hold zeros.
        /// </summary>
        private void ResetCameraToOriginal()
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
        /// F1 toggles setupCrowd, which Initialize and LoadAvatarsOnRink of the next instance of
        /// this screen read.
        /// </summary>
        private void CrowdControl()
        {
            if (InputManager.Keyboard.KeyPushed(Keys.F1))
            {
                setupCrowd = !setupCrowd;
            }
        }
        /// <summary>
        /// Returns the display text of the first text whose Y equals y exactly, or an empty string,
        /// on which every Contains test in the callers fails. The cursor therefore has to sit
        /// exactly on a line's Y; it moves in menuLineSize steps, the spacing SetupScreen gives the
        /// lines. Each match also marks the item current for SelectionWobble and raises
        /// resetWobble, so repeated lookups of the same item restart the wobble.
        /// </summary>
        private string GetMenuItemAtY(float y)
        {
            foreach (Text item in mTexts)
            {
                if (y == item.Y)
                {
                    //wobble
                    if (curText != item)
                    {
                        prevText = curText;
                        curText = item;
                    }
                    resetWobble = true;
                    return item.DisplayText;
                }
            }
            return "";
        }
        private string GetMenuItemAtMouse()
        {
            foreach (Text item in mTexts)
            {
            }
            return "";
        }
        /// <summary>
        /// Acts on one menu key. Enter runs the highlighted item, Left and Right toggle sound or
        /// page the help, and Up and Down, called after Activity has already moved the cursor,
        /// choose the panel for the new item. Keys within 0.1 seconds of lastKeyPressed are
        /// dropped. Items are told apart by substring of their display text, tested in a fixed
        /// order where the first match wins.
        /// </summary>
        private void ProcessMenu(Keys key, bool getFromMouse)
        {
            if (TimeManager.CurrentTime > lastKeyPressed + .1)
            {
                switch (key)
                {
                    case Keys.Enter: //select menu item
                        string selectedMenuItem = "";
                        if (getFromMouse)
                        {
                            selectedMenuItem = GetMenuItemAtMouse();
                        }
                        else
                        {
                            selectedMenuItem = GetMenuItemAtY(mSprites.FindByName(LORDELIO.Strings.selector).Y);
                        }
                        // Items leading to player setup play confirmation sound 0 and leave
                        // through ActivityIsOver. The sound calls sit in try blocks so a failing
                        // sound does not stop the action.
                        if (selectedMenuItem.Contains(LORDELIO.Strings.Play_Now) || selectedMenuItem.Contains(LORDELIO.Strings.Accept_Options) || selectedMenuItem.Contains(LORDELIO.Strings.Player_Setup))
                        {
                            try
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.Sounds[0].Play();
                                }
                            }
                            catch { }
                            ActivityIsOver();
                        }
                        else if (selectedMenuItem.Contains(LORDELIO.Strings.Start_Match))
                        {
                            try
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.Sounds[0].Play();
                                }
                            }
                            catch { }
                            // First of the two GoToMatch calls; Activity makes the second one on
                            // the next frame.
                            GoToMatch();
                        }
                        else if (selectedMenuItem.Contains(LORDELIO.Strings.Editor))
                        {
                            GoToTrackEditor();
                        }
                        else if (selectedMenuItem.Contains(LORDELIO.Strings.Settings))
                        {
                            try
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.Sounds[0].Play();
                                }
                            }
                            catch { }
                            AnotherMenu(LORDELIO.Strings.Settings);
                        }
                        else if (selectedMenuItem.Contains(LORDELIO.Strings.How))
                        {
                            try
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.Sounds[0].Play();
                                }
                            }
                            catch { }
                            // Enter on the help item advances one page and wraps from the last
                            // tutorial page back to the controls page.
                            panelTab++;
                            if (panelTab > LORDELIO.Tutorial.title.Count)
                            {
                                panelTab = 0;
                            }
                            panelTabChanged = true;


                        }
                        else if (selectedMenuItem.Contains(LORDELIO.Strings.BuyNow))
                        {
                            // Opens the marketplace guide for the controlling player; Activity
                            // notices when it closes and reloads the menu if the game left trial
                            // mode.
                            LORDELIO.GuideState.RunGuideScreen(LORDELIO.GuideScreen.ShowMarketplace, LORDELIO.GameData.controllingPlayer);
                        }
                        else if (selectedMenuItem.Contains(LORDELIO.Strings.Change_AI))
                        {
                            try
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.Sounds[0].Play();
                                }
                            }
                            catch { }
                            RandomizeAIAvatars();
                        }
                        else if (selectedMenuItem.Contains(LORDELIO.Strings.Sound))
                        {
                            // Volume is handled as on or off: exactly 100 becomes 0, any other
                            // value becomes 100, with a confirmation sound only when turning on.
                            if (LORDELIO.GameData.SoundVolume == 100)
                            {
                                LORDELIO.GameData.SoundVolume = 0;
                                mTexts.FindByName(LORDELIO.Strings.Sound).DisplayText = LORDELIO.Strings.SoundFXoff;
                            }
                            else
                            {
                                LORDELIO.GameData.SoundVolume = 100;
                                mTexts.FindByName(LORDELIO.Strings.Sound).DisplayText = LORDELIO.Strings.SoundFXon;
                                try
                                {
                                    if (LORDELIO.GameData.SoundVolume > 0)
                                    {
                                        LORDELIO.GameSounds.Sounds[0].Play();
                                    }
                                }
                                catch { }
                                
                            }
                        }
                        else if (selectedMenuItem.Contains(LORDELIO.Strings.Exit) || selectedMenuItem.Contains(LORDELIO.Strings.Back_to_Main))
                        {
                            // Exit and Back both play sound 2 and step back through BackOneScreen,
                            // which quits the game from the main menu's Exit item.
                            try
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.Sounds[2].Play();
                                }
                            }
                            catch { }
                            BackOneScreen();
                        }
                        break;
                    // On the Sound line Left toggles the volume as Enter does, using sound 1; on
                    // the help line it pages backward, wrapping from the controls page to the last
                    // tutorial page.
                    case Keys.Left:
                        string moveMenuSettingLeft = GetMenuItemAtY(mSprites.FindByName(LORDELIO.Strings.selector).Y);
                        if (moveMenuSettingLeft.Contains(LORDELIO.Strings.Sound))
                        {
                            //sound volume
                            if (LORDELIO.GameData.SoundVolume == 100)
                            {
                                LORDELIO.GameData.SoundVolume = 0;
                                mTexts.FindByName(LORDELIO.Strings.Sound).DisplayText = LORDELIO.Strings.SoundFXoff;
                            }
                            else
                            {
                                LORDELIO.GameData.SoundVolume = 100;
                                mTexts.FindByName(LORDELIO.Strings.Sound).DisplayText = LORDELIO.Strings.SoundFXon;
                                try
                                {
                                    if (LORDELIO.GameData.SoundVolume > 0)
                                    {
                                        LORDELIO.GameSounds.Sounds[1].Play();
                                    }
                                }
                                catch { }
                            }
                        }
                        else if (moveMenuSettingLeft.Contains(LORDELIO.Strings.How))
                        {
                            try
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.Sounds[1].Play();
                                }
                            }
                            catch { }
                            panelTab--;
                            if (panelTab < 0)
                            {
                                panelTab = LORDELIO.Tutorial.title.Count;
                            }
                            panelTabChanged = true;
                        }
                        break;
                    // Mirror of Left: toggles sound, or pages forward and wraps past the last
                    // tutorial page back to the controls page.
                    case Keys.Right:
                        string moveMenuSettingRight = GetMenuItemAtY(mSprites.FindByName(LORDELIO.Strings.selector).Y);
                        if (moveMenuSettingRight.Contains(LORDELIO.Strings.Sound))
                        {
                            //sound volume
                            if (LORDELIO.GameData.SoundVolume == 100)
                            {
                                LORDELIO.GameData.SoundVolume = 0;
                                mTexts.FindByName(LORDELIO.Strings.Sound).DisplayText = LORDELIO.Strings.SoundFXoff;
                            }
                            else
                            {
                                LORDELIO.GameData.SoundVolume = 100;
                                mTexts.FindByName(LORDELIO.Strings.Sound).DisplayText = LORDELIO.Strings.SoundFXon;
                                try
                                {
                                    if (LORDELIO.GameData.SoundVolume > 0)
                                    {
                                        LORDELIO.GameSounds.Sounds[1].Play();
                                    }
                                }
                                catch { }
                            }
                        }
                        else if (moveMenuSettingRight.Contains(LORDELIO.Strings.How))
                        {
                            try
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.Sounds[1].Play();
                                }
                            }
                            catch { }
                            panelTab++;
                            if (panelTab > LORDELIO.Tutorial.title.Count)
                            {
                                panelTab = 0;
                            }
                            panelTabChanged = true;
                        }
                        break;
                    // The cursor has already moved when this runs, so the lookup finds the new
                    // item and sets the panel kind. Career refills at once; the other kinds fill
                    // when PanelUpdates sees the kind change. In trial mode the Exit line shows
                    // the BuyNow pitch.
                    case Keys.Up:
                    case Keys.Down:
                        string setDisplayPanel = GetMenuItemAtY(mSprites.FindByName(LORDELIO.Strings.selector).Y);
                        if (setDisplayPanel.Contains(LORDELIO.Strings.Career))
                        {
                            showRightPanel = true;
                            displayPanel = Panels.Career;
                            PanelUpdates();
                            PanelUpdateStats();
                        }
                        else if (setDisplayPanel.Contains(LORDELIO.Strings.Awards))
                        {
                            showRightPanel = true;
                            displayPanel = Panels.Awards;
                        }
                        else if (setDisplayPanel.Contains(LORDELIO.Strings.Hall))
                        {
                            showRightPanel = true;
                            displayPanel = Panels.HallOfFame;
                        }
                        else if (setDisplayPanel.Contains(LORDELIO.Strings.How))
                        {
                            showRightPanel = true;
                            displayPanel = Panels.Help;
                        }
                        else if (setDisplayPanel.Contains(LORDELIO.Strings.BuyNow))
                        {
                            showRightPanel = true;
                            displayPanel = Panels.BuyNow;
                        }
                        else if (setDisplayPanel.Contains(LORDELIO.Strings.Exit))
                        {
                            if(LORDELIO.GameData.IsTrialMode)
                            {
                                showRightPanel = true;
                                displayPanel = Panels.BuyNow;
                            }
                            else
                            {
                                showRightPanel = false;
                                displayPanel = Panels.None;
                            }
                        }
                        else
                        {
                            // Any other item hides the panel, and BannerUpdates slides it out.
                            showRightPanel = false;
                            displayPanel = Panels.None;
                        }

                        break;
                }
                // Stamped for every key that passed the delay, whether or not an item matched.
                lastKeyPressed = TimeManager.CurrentTime;
            }
        }
        /// <summary>
        /// Ends the screen with the track editor as the next screen.
        /// </summary>
        private void GoToTrackEditor()
        {
            IsActivityFinished = true;
            NextScreen = "AvatarWordWave.Screens.TrackEditorScreen";
            NextScreen = NextScreen;
        }
        /// <summary>
        /// Runs over two frames. The first call only prepares: it restores the loading banner,
        /// stops the cursor flip, switches off the panel cameras, makes the fade opaque and sets
        /// startMatchNextFrame. Activity then skips its normal work and calls again, and that call
        /// clears the avatars and chooses the next screen by game type, so one opaque frame is
        /// drawn before the teardown.
        /// </summary>
        private void GoToMatch()
        {
            if (!startMatchNextFrame)
            {
                startMatchNextFrame = true;
                title.DisplayText = headers[0];
                tagline.DisplayText = details[0];
                title.Position.X = 0;
                title.Position.Y = titleStartY;
                if (selector != null)
                {
                    selector.RotationXVelocity = 0;
                    selector.RotationX = 0;
                }
                RightPanelTopCam.DrawsToScreen = false;
                RightPanelTopCam.DrawsCameraLayer = false;
                RightPanelTopCam.DrawsWorld = false;
                RightPanelLeftCam.DrawsToScreen = false;
                RightPanelLeftCam.DrawsCameraLayer = false;
                RightPanelLeftCam.DrawsWorld = false;
                RightPanelBottomCam.DrawsToScreen = false;
                RightPanelBottomCam.DrawsCameraLayer = false;
                RightPanelBottomCam.DrawsWorld = false;

                AvatarWordWaveGame.fade.Visible = true;
                AvatarWordWaveGame.fade.Alpha = 1;
                AvatarWordWaveGame.fade.AlphaRate = 0;
                return;
            }
            // A pending tutorial is queued for display before the match.
            if (LORDELIO.Tutorial.IsTutorial)
            {
                LORDELIO.Tutorial.ShowNewTutorial();
            }
            // Round counting restarts at 1, and each player leaves the menu rink and resets for
            // the new match.
            LORDELIO.GameData.curRound = 1;
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                LORDELIO.GameData.Player[i].RemoveAvatarFromScreen();
                LORDELIO.GameData.Player[i].ResetForNewMatch();
            }
            // Removes every avatar still registered with the SunBurn avatar manager, walking the
            // found list from its end.
            List<Avatar> theAvatars = new List<Avatar>();
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.FindFast(theAvatars);
            if (theAvatars.Count > 0)
            {
                for (int i = theAvatars.Count - 1; i >= 0; i--)
                {
                    AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Remove(theAvatars[i]);
                }
            }
            IsActivityFinished = true;
            switch (LORDELIO.GameData.gameType)
            {
                // Local play goes to the rink with a random practice competition at the chosen
                // difficulty; the network types go to the network setup screen. Any other game
                // type only ends the activity and keeps NextScreen unchanged.
                case LORDELIO.GameType.Local:
                    LORDELIO.GameData.status = LORDELIO.GameStatus.PlayerSetup;
                    IsActivityFinished = true;
                    NextScreen = "AvatarWordWave.Screens.RinkScreen";

                    LORDELIO.Competition.MakeRandomPractice(LORDELIO.GameData.Difficulty);
                    break;
                case LORDELIO.GameType.Host_Network:
                case LORDELIO.GameType.Join_Network:
                case LORDELIO.GameType.Observe_Network:
                    LORDELIO.GameData.status = LORDELIO.GameStatus.NetworkSetup;
                    IsActivityFinished = true;
                    NextScreen = "AvatarWordWave.Screens.gcNetworkScreen";
                    break;
            }
            NextScreen = NextScreen;

        }
        /// <summary>
        /// Gives each AI slot a new random avatar and a name from GetFullNameUnique, which is
        /// passed the player count.
        /// </summary>
        private void RandomizeAIAvatars()
        {
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                if (LORDELIO.GameData.Player[i].playerType == LORDELIO.PlayerType.AI)
                {
                    LORDELIO.GameData.Player[i].RandomizeAvatar();
                    LORDELIO.GameData.Player[i].Name = LORDELIO.RandomNames.GetFullNameUnique(LORDELIO.GameData.Player.Count);
                }
            }
        }
        /// <summary>
        /// Reconciles the four controller ports with the player slots every frame. Ports asking to
        /// join get the first free slot as a local player, upgraded to a signed-in player when a
        /// gamer is signed in on that port; ports asking to quit turn their slot back to AI.
        /// Sign-out and sign-in events raised by the game object are applied to the slot holding
        /// that port, then reset to -1. Finally Y on an assigned pad rerolls that player's avatar.
        /// </summary>
        private void PlayerChanges()
        {
            bool wantsToJoin = false;
            bool wantsToQuit = false;
            bool[] wantsToJoinGame = AvatarWordWaveGame.PlayerWantsToJoinGame(out wantsToJoin);
            bool[] wantsToQuitGame = AvatarWordWaveGame.PlayerWantsToQuitGame(out wantsToQuit);

            if (wantsToJoin) //they are not signed in, but attempting to join
            {
                // Ports already holding a slot are dropped from the join list, so pressing start
                // again never takes a second slot.
                for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
                {
                    if (LORDELIO.GameData.Player[i].assignedIndex)
                        wantsToJoinGame[(int)LORDELIO.GameData.Player[i].pIndex] = false;
                }
                for (int i = 0; i < 4; i++)
                {
                    // Each joining port takes the first unassigned slot and stops there; with no
                    // free slot the press is ignored. For example, if port 0 holds slot 0 and port
                    // 2 joins, slot 1 gets port 2 and the default name Strings.Player[2].
                    if (wantsToJoinGame[i])
                    {
                        for (int j = 0; j < LORDELIO.GameData.Player.Count; j++)
                        {
                            if (!LORDELIO.GameData.Player[j].assignedIndex)
                            {
                                LORDELIO.GameData.Player[j].assignedIndex = true;
                                LORDELIO.GameData.Player[j].pIndex = (PlayerIndex)i;
                                LORDELIO.GameData.Player[j].Name = LORDELIO.Strings.Player[j + 1];
                                LORDELIO.GameData.Player[j].playerType = LORDELIO.PlayerType.Local;
                                LORDELIO.GameData.Player[j].assignedIndex = true;
                                gamertag[j].DisplayText = LORDELIO.GameData.Player[j].Name;
                                //add gamertag
                                try
                                {
                                    // Searches for a signed-in gamer on the new port, keeping the
                                    // last match. When one is found the slot takes the gamertag,
                                    // becomes a signed-in local player and registers its port in
                                    // usedControllers once; a plain local join leaves
                                    // usedControllers as it was.
                                    SignedInGamer tempGamer = null;
                                    for (int k = 0; k < SignedInGamer.SignedInGamers.Count; k++)
                                    {
                                        if (SignedInGamer.SignedInGamers[k].PlayerIndex == LORDELIO.GameData.Player[j].pIndex)
                                        {
                                            tempGamer = SignedInGamer.SignedInGamers[k];
                                        }
                                    }
                                    if (tempGamer != null)
                                    {
                                        LORDELIO.GameData.Player[j].Name = tempGamer.Gamertag;
                                        LORDELIO.GameData.Player[j].playerType = LORDELIO.PlayerType.SignedInLocal;
                                        LORDELIO.GameData.Player[j].pIndex = tempGamer.PlayerIndex;
                                        LORDELIO.GameData.Player[j].assignedIndex = true;
                                        if (!LORDELIO.ControllerInput.usedControllers.Contains((int)LORDELIO.GameData.Player[j].pIndex))
                                        {
                                            LORDELIO.ControllerInput.usedControllers.Add((int)LORDELIO.GameData.Player[j].pIndex);
                                        }
                                        try
                                        {
                                            LORDELIO.GameData.Player[j].gamer = tempGamer;
                                        }
                                        catch
                                        {
                                        }
                                        AvatarWordWaveGame.notPlayingNeedsUpdate = true;
                                        // The gamer picture replaces the slot's letter texture at
                                        // the same scale; a failure leaves the letter in place.
                                        try
                                        {
                                            float s = gamerpic[j].ScaleX;
                                            gamerpic[j].Texture = Texture2D.FromStream(FlatRedBallServices.GraphicsDevice, LORDELIO.GameData.Player[j].gamer.GetProfile().GetGamerPicture());
                                            gamerpic[j].ScaleX = gamerpic[j].ScaleY = s;
                                        }
                                        catch
                                        {
                                        }
                                        gamertag[j].DisplayText = LORDELIO.GameData.Player[j].Name;
                                    }
                                }
                                catch { }

                                // ChangeAvatar(true) runs for every joined slot, signed in or not.
                                LORDELIO.GameData.Player[j].ChangeAvatar(true);
                                break;
                            }
                        }
                    }
                }
            }
            // A quitting port's slot reverts to AI with a fresh unique name and PRESS START, frees
            // its port from usedControllers, drops its gamer and gets its original picture back
            // before ChangeAvatar(false).
            if (wantsToQuit)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (wantsToQuitGame[i])
                    {
                        for (int j = 0; j < LORDELIO.GameData.Player.Count; j++)
                        {
                            if (LORDELIO.GameData.Player[j].assignedIndex && i == (int)LORDELIO.GameData.Player[j].pIndex)
                            {
                                LORDELIO.GameData.Player[j].playerType = LORDELIO.PlayerType.AI;
                                LORDELIO.GameData.Player[j].assignedIndex = false;
                                LORDELIO.GameData.Player[j].Name = LORDELIO.RandomNames.GetFullNameUnique(LORDELIO.GameData.Player.Count);
                                gamertag[j].DisplayText = "PRESS START";
                                if (LORDELIO.ControllerInput.usedControllers.Contains((int)LORDELIO.GameData.Player[j].pIndex))
                                {
                                    LORDELIO.ControllerInput.usedControllers.Remove((int)LORDELIO.GameData.Player[j].pIndex);
                                }
                                LORDELIO.GameData.Player[j].gamer = null;
                                AvatarWordWaveGame.notPlayingNeedsUpdate = true;
                                float s = gamerpic[j].ScaleX;
                                gamerpic[j].Texture = orgPic[j];
                                gamerpic[j].ScaleX = gamerpic[j].ScaleY = s;
                                LORDELIO.GameData.Player[j].ChangeAvatar(false);
                                break;
                            }
                        }
                    }
                }
            }
            // A signed-out port keeps its slot: the slot becomes a plain local player with its
            // default name, shows PRESS START and gets its original picture back. The search keeps
            // the last matching slot, and the event resets to -1 whether or not a slot was found.
            if (AvatarWordWaveGame.signedOutAPlayer > -1)
            {
                int playerNumber = -1;
                for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
                {
                    if (LORDELIO.GameData.Player[i].assignedIndex && (int)LORDELIO.GameData.Player[i].pIndex == AvatarWordWaveGame.signedOutAPlayer)
                    {
                        playerNumber = i;
                    }
                }
                if (playerNumber > -1)
                {
                    LORDELIO.GameData.Player[playerNumber].gamer = null;
                    LORDELIO.GameData.Player[playerNumber].playerType = LORDELIO.PlayerType.Local;
                    LORDELIO.GameData.Player[playerNumber].Name = LORDELIO.Strings.Player[playerNumber + 1];
                    gamertag[playerNumber].DisplayText = "PRESS START";
                    LORDELIO.GameData.Player[playerNumber].ChangeAvatar(false);
                    float s = gamerpic[playerNumber].ScaleX;
                    gamerpic[playerNumber].Texture = orgPic[playerNumber];
                    gamerpic[playerNumber].ScaleX = gamerpic[playerNumber].ScaleY = s;
                }
                AvatarWordWaveGame.signedOutAPlayer = -1;
            }
            // A signed-in port upgrades its slot as the join path does. ChangeAvatar(true) sits
            // inside the picture try block, so it runs only when the picture loads without
            // throwing. The event resets afterward in every case.
            if (AvatarWordWaveGame.signedInPlayer > -1)
            {
                int playerNumber = -1;
                for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
                {
                    if (LORDELIO.GameData.Player[i].assignedIndex && (int)LORDELIO.GameData.Player[i].pIndex == AvatarWordWaveGame.signedInPlayer)
                    {
                        playerNumber = i;
                    }
                }
                if (playerNumber > -1)
                {
                    try
                    {
                        SignedInGamer tempGamer = null;
                        for (int k = 0; k < SignedInGamer.SignedInGamers.Count; k++)
                        {
                            if (SignedInGamer.SignedInGamers[k].PlayerIndex == LORDELIO.GameData.Player[playerNumber].pIndex)
                            {
                                tempGamer = SignedInGamer.SignedInGamers[k];
                            }
                        }
                        if (tempGamer != null)
                        {
                            LORDELIO.GameData.Player[playerNumber].Name = tempGamer.Gamertag;
                            LORDELIO.GameData.Player[playerNumber].playerType = LORDELIO.PlayerType.SignedInLocal;
                            LORDELIO.GameData.Player[playerNumber].pIndex = tempGamer.PlayerIndex;
                            LORDELIO.GameData.Player[playerNumber].assignedIndex = true;
                            if (!LORDELIO.ControllerInput.usedControllers.Contains((int)LORDELIO.GameData.Player[playerNumber].pIndex))
                            {
                                LORDELIO.ControllerInput.usedControllers.Add((int)LORDELIO.GameData.Player[playerNumber].pIndex);
                            }
                            try
                            {
                                LORDELIO.GameData.Player[playerNumber].gamer = tempGamer;
                            }
                            catch
                            {
                            }
                            AvatarWordWaveGame.notPlayingNeedsUpdate = true;
                            try
                            {
                                float s = gamerpic[playerNumber].ScaleX;
                                gamerpic[playerNumber].Texture = Texture2D.FromStream(FlatRedBallServices.GraphicsDevice, LORDELIO.GameData.Player[playerNumber].gamer.GetProfile().GetGamerPicture());
                                gamerpic[playerNumber].ScaleX = gamerpic[playerNumber].ScaleY = s;
                                LORDELIO.GameData.Player[playerNumber].ChangeAvatar(true);
                            }
                            catch
                            {
                            }
                            gamertag[playerNumber].DisplayText = LORDELIO.GameData.Player[playerNumber].Name;
                        }

                    }
                    catch { }
                }
                AvatarWordWaveGame.signedInPlayer = -1;
            }
            // Y on an assigned player's own pad gives that player a new random avatar.
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                if (LORDELIO.GameData.Player[i].assignedIndex && InputManager.Xbox360GamePads[(int)LORDELIO.GameData.Player[i].pIndex].ButtonPushed(Xbox360GamePad.Button.Y))
                {
                    LORDELIO.GameData.Player[i].RandomizeAvatar();
                }
            }
        }
        /// <summary>
        /// Leaves the menu after a play or setup item. From Competition or Options, or from Main
        /// outside local play, it initialises the players and heads to avatar setup or network
        /// setup, placing the signed-in controlling gamer in slot 0. From Main in local play, a
        /// signed-in controlling gamer switches to the Competition menu instead. Where a needed
        /// sign-in is missing, the sign-in guide opens and IsActivityFinished goes back to false so
        /// the screen stays.
        /// </summary>
        private void ActivityIsOver()
        {
            SignedInGamer checkForSignin = null;
            // Finds the gamer signed in on the controlling port; the lookup only happens when a
            // controller is in use.
            if (LORDELIO.GameData.usingController)
            {
                for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
                {
                    if (SignedInGamer.SignedInGamers[i].PlayerIndex == LORDELIO.GameData.controllingPlayer)
                    {
                        checkForSignin = SignedInGamer.SignedInGamers[i];
                    }
                }
            }
            bool setupPlayers = false;
            // Case labels must be constants, so these Strings members are compile-time constant
            // strings.
            switch (LORDELIO.GameData.CurrentMenu)
            {
                case LORDELIO.Strings.Competition:
                    setupPlayers = true;
                    break;
                case LORDELIO.Strings.Main:
                    IsActivityFinished = true;
                    // Main reloads this screen by default; the branches below may switch the menu
                    // or cancel the finish.
                    NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
                    if (LORDELIO.GameData.gameType != LORDELIO.GameType.Local)
                    {
                        setupPlayers = true;
                    }
                    else
                    {
                        if (checkForSignin != null)
                        {
                            LORDELIO.GameData.CurrentMenu = LORDELIO.Strings.Competition;
                            // Setting CurrentMenu and reinitialising GameMenu makes the reloaded
                            // screen build the Competition list.
                            LORDELIO.GameData.GameMenu.Initialize();
                        }
                        else
                        {
                            LORDELIO.GuideState.RunGuideScreen(LORDELIO.GuideScreen.ShowSignIn, LORDELIO.Controller.None);
                            // Records this screen as the source of the guide request; once the
                            // sign-in guide closes, Activity reloads the current menu.
                            LORDELIO.GuideState.lastChange = "gcMenuScreen";
                            IsActivityFinished = false;
                        }
                    }
                    break;
                case LORDELIO.Strings.Options:
                    setupPlayers = true;
                    break;
            }
            if (setupPlayers)
            {
                // Players are reinitialised for numPlayers before the next screen is chosen, so
                // slot 0 is filled in after that reset.
                LORDELIO.GameData.InitializePlayers(LORDELIO.GameData.numPlayers);
                switch (LORDELIO.GameData.gameType)
                {
                    case LORDELIO.GameType.Local:
                        LORDELIO.GameData.status = LORDELIO.GameStatus.PlayerSetup;
                        IsActivityFinished = true;
                        NextScreen = "AvatarWordWave.Screens.gcSetupAvatarScreen";
                        break;
                    case LORDELIO.GameType.Host_Network:
                    case LORDELIO.GameType.Join_Network:
                    case LORDELIO.GameType.Observe_Network:
                        LORDELIO.GameData.status = LORDELIO.GameStatus.NetworkSetup;
                        IsActivityFinished = true;
                        NextScreen = "AvatarWordWave.Screens.gcNetworkScreen";
                        break;
                }
                if (LORDELIO.GameData.usingController)
                {
                    if (checkForSignin != null)
                    {
                        LORDELIO.GameData.Player[0].gamer = checkForSignin;
                        LORDELIO.GameData.Player[0].Name = checkForSignin.Gamertag;
                        LORDELIO.GameData.Player[0].pIndex = checkForSignin.PlayerIndex;
                        LORDELIO.GameData.Player[0].assignedIndex = true;
                        LORDELIO.GameData.Player[0].playerType = LORDELIO.PlayerType.SignedInLocal;
                    }
                    else
                    {
                        LORDELIO.GuideState.RunGuideScreen(LORDELIO.GuideScreen.ShowSignIn, LORDELIO.Controller.None);
                        LORDELIO.GuideState.lastChange = "gcMenuScreen";
                        IsActivityFinished = false;
                    }
                }
            }
            // Avatar removal runs even when the finish was cancelled for sign-in; the menu reload
            // that follows the guide loads them again in the new instance.
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                LORDELIO.GameData.Player[i].RemoveAvatarFromScreen();
            }
            List<Avatar> theAvatars = new List<Avatar>();
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.FindFast(theAvatars);
            if (theAvatars.Count > 0)
            {
                for (int i = theAvatars.Count - 1; i >= 0; i--)
                {
                    AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Remove(theAvatars[i]);
                }
            }
            NextScreen = NextScreen;
        }
        /// <summary>
        /// Steps back one level. Competition, Options, Settings and How return to Main by reloading
        /// this screen. On Main, the Exit item quits the game and any other item puts the
        /// spotlights back in their start positions and moves to the start screen. The avatars are
        /// removed afterward in every case.
        /// </summary>
        private void BackOneScreen()
        {
            switch (LORDELIO.GameData.CurrentMenu)
            {
                case LORDELIO.Strings.Competition:
                    IsActivityFinished = true;
                    NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
                    LORDELIO.GameData.CurrentMenu = LORDELIO.Strings.Main;
                    NextScreen = NextScreen;
                    break;
                case LORDELIO.Strings.Options:
                    IsActivityFinished = true;
                    NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
                    LORDELIO.GameData.CurrentMenu = LORDELIO.Strings.Main;
                    NextScreen = NextScreen;
                    break;
                case LORDELIO.Strings.Settings:
                    IsActivityFinished = true;
                    NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
                    LORDELIO.GameData.CurrentMenu = LORDELIO.Strings.Main;
                    NextScreen = NextScreen;
                    break;
                case LORDELIO.Strings.How:
                    IsActivityFinished = true;
                    NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
                    LORDELIO.GameData.CurrentMenu = LORDELIO.Strings.Main;
                    NextScreen = NextScreen;
                    break;
                case LORDELIO.Strings.Main:
                    if (GetMenuItemAtY(mSprites.FindByName(LORDELIO.Strings.selector).Y).Contains(LORDELIO.Strings.Exit))
                    {
                        // Quits the game outright; nothing else in this method follows for this
                        // branch apart from the avatar removal below.
                        FlatRedBallServices.Game.Exit();
                    }
                    else
                    {
                        // Moves the spotlights back to the fixed corner positions before the start
                        // screen takes over.
                        SetupSunburnLights(true);
                        IsActivityFinished = true;
                        NextScreen = "AvatarWordWave.Screens.gcStartScreen";
                        LORDELIO.GameData.CurrentMenu = LORDELIO.Strings.Main;
                        NextScreen = NextScreen;
                    }
                    break;
            }
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                LORDELIO.GameData.Player[i].RemoveAvatarFromScreen();
            }
            List<Avatar> theAvatars = new List<Avatar>();
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.FindFast(theAvatars);
            if (theAvatars.Count > 0)
            {
                for (int i = theAvatars.Count - 1; i >= 0; i--)
                {
                    AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Remove(theAvatars[i]);
                }
            }
        }
        /// <summary>
        /// Reloads this screen showing menuToCall: sets CurrentMenu, reinitialises GameMenu and
        /// removes the avatars. NextScreen is assigned only for Competition, Settings and Main; any
        /// other name keeps whatever NextScreen already holds.
        /// </summary>
        private void AnotherMenu(string menuToCall)
        {
            switch (menuToCall)
            {
                case LORDELIO.Strings.Competition:
                    NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
                    break;
                case LORDELIO.Strings.Settings:
                    NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
                    break;
                case LORDELIO.Strings.Main:
                    NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
                    break;
            }
            IsActivityFinished = true;
            LORDELIO.GameData.CurrentMenu = menuToCall;
            LORDELIO.GameData.GameMenu.Initialize();
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                LORDELIO.GameData.Player[i].RemoveAvatarFromScreen();
            }
            List<Avatar> theAvatars = new List<Avatar>();
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.FindFast(theAvatars);
            if (theAvatars.Count > 0)
            {
                for (int i = theAvatars.Count - 1; i >= 0; i--)
                {
                    AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Remove(theAvatars[i]);
                }
            }
            NextScreen = NextScreen;
        }
        /// <summary>
        /// Per-frame animation of the title banner, the player labels, the credit rotation and the
        /// sliding panel, and keeps every avatar facing the camera. Activity calls it only from two
        /// seconds after timeStarted, so during that time the panel stays put and no credit
        /// changes.
        /// </summary>
        private void BannerUpdates()
        {

            // The title scrolls left at 100 units a second and bobs 8 units once a second; once it
            // is more than 1.8 of its ScaleX past -640 it reappears at the same margin past 640.
            title.Position.X -= 100 * TimeManager.SecondDifference;
            titleMoveY += 360 * TimeManager.SecondDifference;
            if (titleMoveY >= 360)
            {
                titleMoveY -= 360;
            }
            title.Position.Y = titleStartY + titleMoveMax * (float)Math.Sin(MathHelper.ToRadians(titleMoveY));
            if (title.Position.X < -640 - title.ScaleX * 1.8f)
            {
                title.Position.X = 640 + title.ScaleX * 1.8f;
            }

            // While slot 2 is AI its label sways right of rest. The phase moves 200 to 400 degrees
            // a second at a rate re-picked each frame, and the sine of half the phase runs 0 to 1
            // and back, so the offset stays between 20 and 40 units. A human slot sits at rest.
            if (LORDELIO.GameData.Player[1].playerType == LORDELIO.PlayerType.AI)
            {
                nameMove2 += FlatRedBallServices.Random.Next(20000, 40000) * .01f * TimeManager.SecondDifference;
                if (nameMove2 >= 360)
                {
                    nameMove2 -= 360;
                }
                gamertag[1].Position.X = name2bounced + nameMaxBounce * 0.5f + 0.5f * nameMaxBounce * (float)Math.Sin(MathHelper.ToRadians(nameMove2 * 0.5f));
            }
            else
            {
                gamertag[1].Position.X = name2bounced;
            }

            // Slots 3 and 4 sway the same way but to the left of rest, with rate ranges of 250 to
            // 450 and 150 to 350 degrees a second.
            if (LORDELIO.GameData.Player[2].playerType == LORDELIO.PlayerType.AI)
            {
                nameMove3 += FlatRedBallServices.Random.Next(25000, 45000) * .01f * TimeManager.SecondDifference;
                if (nameMove3 >= 360)
                {
                    nameMove3 -= 360;
                }
                gamertag[2].Position.X = name3bounced - nameMaxBounce * 0.5f - 0.5f * nameMaxBounce * (float)Math.Sin(MathHelper.ToRadians(nameMove3 * 0.5f));
            }
            else
            {
                gamertag[2].Position.X = name3bounced;
            }

            if (LORDELIO.GameData.Player[3].playerType == LORDELIO.PlayerType.AI)
            {
                nameMove4 += FlatRedBallServices.Random.Next(15000, 35000) * .01f * TimeManager.SecondDifference;
                if (nameMove4 >= 360)
                {
                    nameMove4 -= 360;
                }
                gamertag[3].Position.X = name4bounced - nameMaxBounce * 0.5f - 0.5f * nameMaxBounce * (float)Math.Sin(MathHelper.ToRadians(nameMove4 * 0.5f));
            }
            else
            {
                gamertag[3].Position.X = name4bounced;
            }

            // At most once every five seconds the credit advances, and only while the title,
            // padded by 1.1 of the wider of title and tagline ScaleX, lies fully between -640 and
            // 640; otherwise the check repeats next frame. The index wraps from the last entry to
            // 1, and the first change unblocks menu input in Activity.
            if (lastCreditChange < TimeManager.CurrentTime - 5)
            {

                float ruler = title.ScaleX;
                if (tagline.ScaleX > ruler)
                {
                    ruler = tagline.ScaleX;
                }
                if (title.Position.X > -640 + 1.1f * ruler && title.Position.X < 640 - 1.1f * ruler)
                {
                    currentCredit++;
                    if (currentCredit >= headers.Count)
                    {
                        currentCredit = 1;
                    }
                    lastCreditChange = (float)TimeManager.CurrentTime;
                    title.DisplayText = headers[currentCredit];
                    tagline.DisplayText = details[currentCredit];
                }
            }

            // Slides the panel 1000 units a second toward rest or toward 750 right of rest,
            // snapping to the end when a step would pass it; at 60 frames a second each step is
            // about 16.7 units, so a full slide takes about 0.75 seconds.
            if (showRightPanel)
            {
                if (rightpanel.Position.X > rightpanelX + 1000f * TimeManager.SecondDifference)
                {
                    rightpanel.Position.X -= 1000f * TimeManager.SecondDifference;
                }
                else
                {
                    rightpanel.Position.X = rightpanelX;
                }
            }
            else
            {
                if (rightpanel.Position.X < rightpanelX + 750f - 1000f * TimeManager.SecondDifference)
                {
                    rightpanel.Position.X += 1000f * TimeManager.SecondDifference;
                }
                else
                {
                    rightpanel.Position.X = rightpanelX + 750f;
                }
            }
            // Keeps each avatar turned toward the camera as the rink camera orbits.
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                LORDELIO.GameData.Player[i].avatar.SetCurrentRotation(SpriteManager.Camera.Position);
            }
        }
        /// <summary>
        /// Keeps the panel cameras and content in step with the sliding panel sprite. While hiding,
        /// the cameras follow the panel out and the at-rest items vanish as the slide begins. While
        /// shown, statistics kinds get camera positions, scroll limits and data on a kind change
        /// and scroll through PanelMovement; Help and BuyNow attach their texts and images and show
        /// their buttons once the panel rests.
        /// </summary>
        private void PanelUpdates()
        {

            if (!showRightPanel)
            {
                if (displayPanel == Panels.None && rightpanel.Visible)
                {
                    // The three cameras sit side by side from the panel's X: left edge = 640 + X -
                    // (190 + 360) / 2 = 365 + X. With X at 400 the left camera covers 765 to 955
                    // and the top and bottom cameras 955 to 1279 after the clamp. The clamps at
                    // 1277, 1278 and 1279 keep each rectangle at least one unit wide.
                    RightPanelLeftCam.LeftDestination = 640 + rightpanel.Position.X - (rCamW1 + rCamW2) / 2;
                    if (RightPanelLeftCam.LeftDestination > 1280 - 3)
                    {
                        RightPanelLeftCam.LeftDestination = 1280 - 3;
                    }
                    RightPanelLeftCam.RightDestination = RightPanelLeftCam.LeftDestination + rCamW1;
                    if (RightPanelLeftCam.RightDestination > 1280-2)
                    {
                        RightPanelLeftCam.RightDestination = 1280-2;
                    }
                    RightPanelTopCam.LeftDestination = RightPanelLeftCam.RightDestination;
                    RightPanelTopCam.RightDestination = RightPanelTopCam.LeftDestination + rCamW2;
                    if (RightPanelTopCam.RightDestination > 1280 - 1)
                    {
                        RightPanelTopCam.RightDestination = 1280 - 1;
                    }
                    RightPanelBottomCam.LeftDestination = RightPanelTopCam.LeftDestination;
                    RightPanelBottomCam.RightDestination = RightPanelTopCam.RightDestination;
                    // Once the left edge reaches its clamp the panel is off to the right and all
                    // three cameras stop drawing; otherwise only DrawsToScreen is switched back on
                    // here.
                    if (RightPanelLeftCam.LeftDestination >= 1280 - 3)
                    {
                        RightPanelLeftCam.DrawsToScreen = false;
                        RightPanelTopCam.DrawsToScreen = false;
                        RightPanelBottomCam.DrawsToScreen = false;
                        RightPanelTopCam.DrawsCameraLayer = false;
                        RightPanelBottomCam.DrawsCameraLayer = false;
                        RightPanelLeftCam.DrawsCameraLayer = false;
                    }
                    else
                    {
                        RightPanelLeftCam.DrawsToScreen = true;
                        RightPanelTopCam.DrawsToScreen = true;
                        RightPanelBottomCam.DrawsToScreen = true;
                    }
                    // The panel is within two frames' travel of rest only in the first frame or
                    // two after it starts leaving, since BannerUpdates has just moved it, so the
                    // at-rest items are hidden then while the rest slides out attached.
                    if (rightpanel.Position.X >= rightpanelX && rightpanel.Position.X <= rightpanelX + 2000f * TimeManager.SecondDifference)
                    {
                        ClearPanelImmediate();
                    }
                }
            }
            else
            {
                switch (displayPanel)
                {
                    case Panels.None:
                        // Detaches the panel's children once it is within 10 units of fully
                        // hidden.
                        if (rightpanel.Position.X >= rightpanelX + 740 && rightpanel.Children.Count > 0)
                        {
                            rightpanel.ClearRelationships();
                        }
                        break;
                    case Panels.Career:
                    case Panels.Awards:
                    case Panels.HallOfFame:
                        // Same side-by-side placement and clamps as the hiding branch, here also
                        // enabling the camera layers while the panel is on screen.
                        RightPanelLeftCam.LeftDestination = 640 + rightpanel.Position.X - (rCamW1 + rCamW2) / 2;
                        if (RightPanelLeftCam.LeftDestination > 1280 - 3)
                        {
                            RightPanelLeftCam.LeftDestination = 1280 - 3;
                        }
                        RightPanelLeftCam.RightDestination = RightPanelLeftCam.LeftDestination + rCamW1;
                        if (RightPanelLeftCam.RightDestination > 1280-2)
                        {
                            RightPanelLeftCam.RightDestination = 1280-2;
                        }
                        RightPanelTopCam.LeftDestination = RightPanelLeftCam.RightDestination;
                        RightPanelTopCam.RightDestination = RightPanelTopCam.LeftDestination + rCamW2;
                        if (RightPanelTopCam.RightDestination > 1280 - 1)
                        {
                            RightPanelTopCam.RightDestination = 1280 - 1;
                        }
                        RightPanelBottomCam.LeftDestination = RightPanelTopCam.LeftDestination;
                        RightPanelBottomCam.RightDestination = RightPanelTopCam.RightDestination;
                        if (RightPanelLeftCam.LeftDestination >= 1280 - 3)
                        {
                            RightPanelLeftCam.DrawsToScreen = false;
                            RightPanelTopCam.DrawsToScreen = false;
                            RightPanelBottomCam.DrawsToScreen = false;
                            RightPanelTopCam.DrawsCameraLayer = false;
                            RightPanelBottomCam.DrawsCameraLayer = false;
                            RightPanelLeftCam.DrawsCameraLayer = false;
                        }
                        else
                        {
                            RightPanelLeftCam.DrawsToScreen = true;
                            RightPanelTopCam.DrawsToScreen = true;
                            RightPanelBottomCam.DrawsToScreen = true;
                            RightPanelTopCam.DrawsCameraLayer = true;
                            RightPanelBottomCam.DrawsCameraLayer = true;
                            RightPanelLeftCam.DrawsCameraLayer = true;

                        }

                        // First visit to any statistics kind: finds and styles the header, footer,
                        // column title and stick hint sprites, attaching the header so it slides
                        // with the panel.
                        if (rTop == null)
                        {
                            rTop = mTexts.FindByName(LORDELIO.Strings.rCareer);
                            rTop.Position.X = rightpanel.Position.X;
                            rTop.HorizontalAlignment = HorizontalAlignment.Center;
                            rTop.VerticalAlignment = VerticalAlignment.Center;
                            rTop.Font = LORDELIO.MyFonts.FindByName(LORDELIO.Strings.Digital);
                            rTop.Scale = 18;
                            rTop.Spacing = 19;
                            rTop.NewLineDistance = 26;
                            switch (displayPanel)
                            {
                                case Panels.Career:
                                    rTop.DisplayText = LORDELIO.Statistics.Careers[0].gamertag;
                                    break;
                                case Panels.Awards:
                                    rTop.DisplayText = LORDELIO.Statistics.Careers[0].gamertag;
                                    break;
                                case Panels.HallOfFame:
                                    rTop.DisplayText = LORDELIO.Strings.Best_Scores;
                                    break;
                            }
                            rTop.AttachTo(rightpanel, true);
                            rBottom = mTexts.FindByName(LORDELIO.Strings.rDescription);
                            rBottom.Font = LORDELIO.MyFonts.FindByName(LORDELIO.Strings.Digital);
                            rBottom.Scale = 18;
                            rBottom.Spacing = 19;
                            rGamertag = mTexts.FindByName(LORDELIO.Strings.rGamertag);
                            rGamertag.Font = LORDELIO.MyFonts.FindByName(LORDELIO.Strings.Digital);
                            rLButton = mSprites.IndexOf(mSprites.FindByName(LORDELIO.Strings.rLStick));
                            rRButton = mSprites.IndexOf(mSprites.FindByName(LORDELIO.Strings.rRStick));
                        }
                        // After ClearPanel the header is hidden and detached; this brings it back
                        // and reattaches it at the panel's X. The footer, column title and stick
                        // hints appear only with the panel at rest and hide again as soon as it
                        // moves.
                        if (!rTop.Visible)
                        {
                            rTop.Visible = true;
                            if (rTop.Parent != rightpanel)
                            {
                                rTop.Position.X = rightpanel.Position.X;
                                rTop.AttachTo(rightpanel, true);
                            }
                        }
                        else if (rightpanel.Position.X == rightpanelX)
                        {
                            if (!rBottom.Visible)
                            {
                                rBottom.Visible = true;
                                rGamertag.Visible = true;
                                mSprites[rLButton].Visible = true;
                                mSprites[rRButton].Visible = true;

                            }
                        }
                        else
                        {//animate off
                            if (rBottom.Visible)
                            {
                                rBottom.Visible = false;
                                rGamertag.Visible = false;
                                mSprites[rLButton].Visible = false;
                                mSprites[rRButton].Visible = false;
                            }
                        }

                        // On a kind change the cameras jump to that kind's area of the panel
                        // scenes and get scroll limits: the top camera is fixed in Y so headers
                        // scroll only sideways, the left camera is fixed in X so labels scroll
                        // only vertically, and the bottom camera ranges over both.
                        if (lastPanel != displayPanel)
                        {
                            switch (displayPanel)
                            {
                                case Panels.Career:
                                    //camera setups
                                    RightPanelLeftCam.Position.X = -610;
                                    // Career and Hall of Fame share one area: the body scrolls
                                    // from X -340 to 590 and, for Career, from Y -60 down to -250.
                                    RightPanelLeftCam.Position.Y = -60;
                                    RightPanelTopCam.Position.X = -340;
                                    RightPanelTopCam.Position.Y = 130;
                                    RightPanelBottomCam.Position.X = -340;
                                    RightPanelBottomCam.Position.Y = -60;
                                    RightPanelTopCam.MaximumY = 130;
                                    RightPanelTopCam.MinimumY = 130;
                                    RightPanelTopCam.MinimumX = -340;
                                    RightPanelBottomCam.MinimumX = -340;
                                    RightPanelLeftCam.MaximumX = -610;
                                    RightPanelLeftCam.MinimumX = -610;
                                    RightPanelTopCam.MaximumX = 590;
                                    RightPanelBottomCam.MaximumX = 590;
                                    RightPanelLeftCam.MaximumY = -60;
                                    RightPanelBottomCam.MaximumY = -60;
                                    RightPanelBottomCam.MinimumY = -250;
                                    RightPanelLeftCam.MinimumY = RightPanelBottomCam.MinimumY;
                                    mTexts.FindByName(LORDELIO.Strings.gamertagT).DisplayText = string.Empty;
                                    rGamertag.DisplayText = LORDELIO.Strings.Statistics;
                                    rTop.DisplayText = LORDELIO.Statistics.Careers[0].gamertag;
                                    break;
                                case Panels.Awards:
                                    RightPanelTopCam.Position.X = 1060;
                                    RightPanelTopCam.Position.Y = 130;
                                    RightPanelBottomCam.Position.X = 1020;
                                    RightPanelBottomCam.Position.Y = -80;
                                    RightPanelLeftCam.Position.X = 760;
                                    RightPanelLeftCam.Position.Y = -80;
                                    RightPanelLeftCam.MaximumX = 760;
                                    RightPanelLeftCam.MinimumX = 760;
                                    RightPanelTopCam.MaximumY = 130;
                                    RightPanelTopCam.MinimumY = 130;
                                    RightPanelTopCam.MinimumX = 1060;
                                    RightPanelBottomCam.MinimumX = 1020;
                                    RightPanelTopCam.MaximumX = 1060;
                                    RightPanelBottomCam.MaximumX = 1020;
                                    RightPanelLeftCam.MaximumY = -80;
                                    RightPanelBottomCam.MaximumY = -80;
                                    // The awards area scrolls only vertically, from Y -80 down to
                                    // -1180, with every camera's X fixed.
                                    RightPanelLeftCam.MinimumY = -1180;
                                    RightPanelBottomCam.MinimumY = -1180;
                                    rTop.DisplayText = LORDELIO.Statistics.Careers[0].gamertag;
                                    rGamertag.DisplayText = string.Empty;
                                    break;
                                case Panels.HallOfFame:
                                    //camera setups
                                    RightPanelLeftCam.Position.X = -610;
                                    RightPanelLeftCam.Position.Y = -60;
                                    RightPanelTopCam.Position.X = -340;
                                    RightPanelTopCam.Position.Y = 130;
                                    RightPanelBottomCam.Position.X = -340;
                                    RightPanelBottomCam.Position.Y = -60;
                                    RightPanelTopCam.MaximumY = 130;
                                    RightPanelTopCam.MinimumY = 130;
                                    RightPanelLeftCam.MaximumX = -610;
                                    RightPanelLeftCam.MinimumX = -610;
                                    RightPanelTopCam.MinimumX = -340;
                                    RightPanelBottomCam.MinimumX = -340;
                                    RightPanelTopCam.MaximumX = 590;
                                    RightPanelBottomCam.MaximumX = 590;
                                    RightPanelLeftCam.MaximumY = -60;
                                    RightPanelBottomCam.MaximumY = -60;
                                    // Hall of Fame scroll depth grows 30 units per entry: with 9
                                    // entries MinimumY = -60 - 270 + 260 = -70, 10 units of
                                    // scrolling, and with 12 entries -160, 100 units; under 9
                                    // entries the table does not scroll.
                                    if (LORDELIO.Statistics.HighScores.Count < 9)
                                    {
                                        RightPanelBottomCam.MinimumY = -60;
                                    }
                                    else
                                    {
                                        RightPanelBottomCam.MinimumY = -60 - LORDELIO.Statistics.HighScores.Count * 30 + 260;
                                    }
                                    RightPanelLeftCam.MinimumY = RightPanelBottomCam.MinimumY;
                                    mTexts.FindByName(LORDELIO.Strings.gamertagT).DisplayText = string.Empty;
                                    rGamertag.DisplayText = LORDELIO.Strings.Gamertag;
                                    rTop.DisplayText = LORDELIO.Strings.Best_Scores;
                                    break;
                            }
                            // Fills the tables for the new kind once; PanelMovement refills them
                            // when the shown career changes.
                            PanelUpdateStats();
                        }
                        PanelMovement();
                        break;
                    case Panels.Help:
                        // First Help visit: caches the image indexes, shows the controls image and
                        // hides the tutorial image.
                        if (panel_controls == -1)
                        {
                            panel_controls = mSprites.IndexOf(mSprites.FindByName(LORDELIO.Strings.controls));
                            mSprites[panel_controls].Visible = true;
                            panel_tut = mSprites.IndexOf(mSprites.FindByName(LORDELIO.Strings.tut));
                            mSprites[panel_tut].Visible = false;
                        }
                        else if (mSprites[panel_controls].Visible)
                        {
                            // While the controls page shows, both images are kept attached to the
                            // panel; once the tab leaves 0 both are hidden so later frames fall
                            // through to the tutorial branches.
                            if (mSprites[panel_controls].Parent != rightpanel)
                            {
                                mSprites[panel_controls].Position = rightpanel.Position;
                                mSprites[panel_controls].AttachTo(rightpanel, true);
                            }
                            if (mSprites[panel_tut].Parent != rightpanel)
                            {
                                mSprites[panel_tut].Position.X = rightpanel.Position.X;
                                mSprites[panel_tut].AttachTo(rightpanel, true);
                            }
                            if (panelTab != 0)
                            {
                                mSprites[panel_controls].Visible = false;
                                mSprites[panel_tut].Visible = false;
                            }
                        }
                        else if (rightpanel.Position.X != rightpanelX)
                        {
                            // Panel moving while on a tutorial page: hides the page and returns to
                            // the controls image and tab 0, so the next visit opens on the
                            // controls.
                            if (howToPlay != null)
                            {
                                howToPlay.Visible = false;
                            }
                            if (panel_tut != -1)
                            {
                                mSprites[panel_tut].Visible = false;
                            }
                            mSprites[panel_controls].Visible = true;
                            panelTab = 0;
                        }
                        else
                        {
                            // First tutorial visit finds and styles the instruction text and the
                            // shared button text and images; later frames show and reattach the
                            // text and image after ClearPanel detached them.
                            if (howToPlay == null)
                            {
                                howToPlay = mTexts.FindByName(LORDELIO.Strings.rinstructions);
                                howToPlay.Position.X = rightpanel.Position.X;
                                howToPlay.HorizontalAlignment = HorizontalAlignment.Center;
                                howToPlay.VerticalAlignment = VerticalAlignment.Top;
                                howToPlay.Font = LORDELIO.MyFonts.FindByName(LORDELIO.Strings.Digital);
                                howToPlay.Scale = 18;
                                howToPlay.Spacing = 19;
                                howToPlay.NewLineDistance = 26;
                                howToPlay.DisplayText = LORDELIO.Tutorial.text[0];
                                howToPlay.AttachTo(rightpanel, true);

                                buyNowT = mTexts.FindByName(LORDELIO.Strings.rBuyNowT);
                                buyNowT.Font = LORDELIO.MyFonts.FindByName(LORDELIO.Strings.Digital);
                                buyNowT.Scale = 20;
                                buyNowT.Spacing = 21;
                                buyNowA = mSprites.IndexOf(mSprites.FindByName(LORDELIO.Strings.rBuyNowA));
                                buyNowS = mSprites.IndexOf(mSprites.FindByName(LORDELIO.Strings.rBuyNowS));
                            }
                            else
                            {
                                howToPlay.Visible = true;
                                mSprites[panel_tut].Visible = true;
                                if (howToPlay.Parent != rightpanel)
                                {
                                    howToPlay.Position.X = rightpanel.Position.X;
                                    howToPlay.AttachTo(rightpanel, true);
                                }
                                if (mSprites[panel_tut].Parent != rightpanel)
                                {
                                    mSprites[panel_tut].Position.X = rightpanel.Position.X;
                                    mSprites[panel_tut].AttachTo(rightpanel, true);
                                }
                            }
                            // Tab 0 swaps back to the controls image and hides the tutorial text,
                            // image and button.
                            if (panelTab == 0)
                            {
                                howToPlay.Visible = false;
                                mSprites[panel_controls].Visible = true;
                                mSprites[panel_tut].Visible = false;
                                buyNowT.Visible = false;
                                mSprites[buyNowA].Visible = false;
                                mSprites[buyNowS].Visible = false;
                                panelTab = 0;
                            }
                            else if (panelTabChanged)
                            {
                                // A tab change loads page panelTab - 1: its text and the visual
                                // chosen for it by visualToShow, drawn with inverted texture
                                // colour at a height scale of 64 and a width kept to the texture's
                                // ratio.
                                panelTabChanged = false;
                                howToPlay.DisplayText = LORDELIO.Tutorial.text[panelTab - 1];
                                mSprites[panel_tut].Visible = true;
                                mSprites[panel_tut].Texture = LORDELIO.Tutorial.visual[LORDELIO.Tutorial.visualToShow[panelTab - 1]];
                                mSprites[panel_tut].ColorOperation = ColorOperation.InverseTexture;
                                mSprites[panel_tut].ScaleY = 64;
                                mSprites[panel_tut].SetScaleXRatioToY();
                            }
                            else if (rightpanel.Position.X == rightpanelX)
                            {
                                //show button 2
                                if (!buyNowT.Visible)
                                {
                                    // With the panel at rest the start-tutorial button appears,
                                    // then pulses its scale between 9 and 25 on the title bob
                                    // phase, spacing staying one above scale.
                                    buyNowT.Visible = true;
                                    buyNowT.DisplayText = LORDELIO.Strings.StartTutorial;
                                    mSprites[buyNowA].Visible = true;
                                    mSprites[buyNowS].Visible = true;
                                }
                                else
                                {
                                    buyNowT.Scale = 17f + titleMoveMax * (float)Math.Sin(MathHelper.ToRadians(titleMoveY));
                                    buyNowT.Spacing = buyNowT.Scale + 1f;
                                }
                            }
                            else
                            {//animate off
                                if (buyNowT.Visible)
                                {
                                    buyNowT.Visible = false;
                                    mSprites[buyNowA].Visible = false;
                                    mSprites[buyNowS].Visible = false;
                                }
                            }

                        }
                        break;
                    case Panels.BuyNow:
                        // First BuyNow visit styles the pitch text 40 units above the panel centre
                        // and wraps it to 1.9 times the panel's ScaleX, 95 percent of its width
                        // since ScaleX is half the width. The button text and images are found
                        // here as well, as on the Help path.
                        if (buyNow == null)
                        {
                            buyNow = mTexts.FindByName(LORDELIO.Strings.rBuyNow);
                            buyNow.Position.X = rightpanel.Position.X;
                            buyNow.Position.Y = rightpanel.Position.Y + 40;
                            buyNow.HorizontalAlignment = HorizontalAlignment.Center;
                            buyNow.VerticalAlignment = VerticalAlignment.Center;
                            buyNow.Font = LORDELIO.MyFonts.FindByName(LORDELIO.Strings.Digital);
                            buyNow.Scale = 18;
                            buyNow.Spacing = 19;
                            buyNow.NewLineDistance = 26;
                            buyNow.DisplayText = BuyNowText;
                            buyNow.InsertNewLines(rightpanel.ScaleX * 1.9f);
                            buyNow.AttachTo(rightpanel, true);

                            buyNowT = mTexts.FindByName(LORDELIO.Strings.rBuyNowT);
                            buyNowT.Font = LORDELIO.MyFonts.FindByName(LORDELIO.Strings.Digital);
                            buyNowT.Scale = 20;
                            buyNowT.Spacing = 21;
                            buyNowA = mSprites.IndexOf(mSprites.FindByName(LORDELIO.Strings.rBuyNowA));
                            buyNowS = mSprites.IndexOf(mSprites.FindByName(LORDELIO.Strings.rBuyNowS));
                        }
                        // Shows the pitch again after ClearPanel, reattaching it when detached;
                        // the button then follows the same rest-or-moving rule as the tutorial
                        // button, pulsing between 10 and 26.
                        if (!buyNow.Visible)
                        {
                            buyNow.Visible = true;
                            if(buyNow.Parent != rightpanel)
                            {
                                buyNow.Position.X = rightpanel.Position.X;
                                buyNow.Position.Y = rightpanel.Position.Y + 40;
                                buyNow.AttachTo(rightpanel, true);
                            }
                        }
                        else if (rightpanel.Position.X == rightpanelX)
                        {
                            //show button 2
                            if (!buyNowT.Visible)
                            {
                                buyNowT.Visible = true;
                                buyNowT.DisplayText = LORDELIO.Strings.BuyNow;
                                mSprites[buyNowA].Visible = true;
                                mSprites[buyNowS].Visible = true;
                            }
                            else
                            {
                                buyNowT.Scale = 18f + titleMoveMax * (float)Math.Sin(MathHelper.ToRadians(titleMoveY));
                                buyNowT.Spacing = buyNowT.Scale + 1f;
                            }
                        }
                        else
                        {//animate off
                            if (buyNowT.Visible)
                            {
                                buyNowT.Visible = false;
                                mSprites[buyNowA].Visible = false;
                                mSprites[buyNowS].Visible = false;
                            }
                        }
                        break;
                }
                // ClearPanel runs after the new kind's first-frame setup in this same call, so its
                // items start hidden and detached and the Visible checks above bring them back
                // over the next frames, while the camera tracking re-enables the layers. lastPanel
                // only changes to a visible kind.
                if (lastPanel != displayPanel)
                {
                    if (displayPanel != Panels.None)
                    {
                        ClearPanel();
                        lastPanel = displayPanel;
                    }
                }
            }

        }
        /// <summary>
        /// Scrolls the statistics tables with the controlling pad's right stick and steps through
        /// careers with the left stick or D-pad. Each held frame adds 100 times the frame time to
        /// the bottom camera's speed, so after a second of holding it moves about 100 units a
        /// second; reversing restarts from one step. Vertical speed is shared with the left camera
        /// and horizontal with the top camera, keeping labels and headers aligned with the body.
        /// </summary>
        private void PanelMovement()
        {
            float panelSpeed = 100 * TimeManager.SecondDifference;
            if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].RightStick.AsDPadDown(Xbox360GamePad.DPadDirection.Down))
            {
                if (RightPanelBottomCam.Velocity.Y <= 0)
                {
                    RightPanelBottomCam.Velocity.Y -= panelSpeed;
                }
                else
                {
                    RightPanelBottomCam.Velocity.Y = -panelSpeed;
                }
                RightPanelLeftCam.Velocity.Y = RightPanelBottomCam.Velocity.Y;
            }
            else if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].RightStick.AsDPadDown(Xbox360GamePad.DPadDirection.Up))
            {
                if (RightPanelBottomCam.Velocity.Y >= 0)
                {
                    RightPanelBottomCam.Velocity.Y += panelSpeed;
                }
                else
                {
                    RightPanelBottomCam.Velocity.Y = panelSpeed;
                }
                RightPanelLeftCam.Velocity.Y = RightPanelBottomCam.Velocity.Y;
            }
            else if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].RightStick.AsDPadDown(Xbox360GamePad.DPadDirection.Left))
            {
                if (RightPanelBottomCam.Velocity.X <= 0)
                {
                    RightPanelBottomCam.Velocity.X -= panelSpeed;
                }
                else
                {
                    RightPanelBottomCam.Velocity.X = -panelSpeed;
                }
                RightPanelTopCam.Velocity.X = RightPanelBottomCam.Velocity.X;
            }
            else if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].RightStick.AsDPadDown(Xbox360GamePad.DPadDirection.Right))
            {
                if (RightPanelBottomCam.Velocity.X >= 0)
                {
                    RightPanelBottomCam.Velocity.X += panelSpeed;
                }
                else
                {
                    RightPanelBottomCam.Velocity.X = panelSpeed;
                }
                RightPanelTopCam.Velocity.X = RightPanelBottomCam.Velocity.X;
            }
            else
            {
                RightPanelBottomCam.Velocity.X = 0;
                RightPanelBottomCam.Velocity.Y = 0;
                RightPanelTopCam.Velocity = RightPanelBottomCam.Velocity;
                RightPanelLeftCam.Velocity = RightPanelBottomCam.Velocity;
            }
            // Left and right step showCareer, which wraps at either end, and refill the tables for
            // that career.
            if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].LeftStick.AsDPadPushed(Xbox360GamePad.DPadDirection.Right) || InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].ButtonPushed(Xbox360GamePad.Button.DPadRight))
            {
                showCareer++;
                PanelUpdateStats();
            }
            else if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].LeftStick.AsDPadPushed(Xbox360GamePad.DPadDirection.Left) || InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].ButtonPushed(Xbox360GamePad.Button.DPadLeft))
            {
                showCareer--;
                PanelUpdateStats();
            }
        }
        /// <summary>
        /// Fills the text columns of the current statistics kind, for the career at showCareer or
        /// for the high score list. Each column is a single text whose lines are built by
        /// appending, so every column needs the same number of lines to stay aligned row by row.
        /// </summary>
        private void PanelUpdateStats()
        {
            int s = showCareer;
            switch (displayPanel)
            {
                case Panels.Awards:
                    rTop.DisplayText = LORDELIO.Statistics.Careers[s].gamertag;
                    int earned = 0;
                    // Footer precedence, later assignments winning: refused storage over a storage
                    // error, a storage error over trial mode, trial mode over the normal text.
                    rBottom.DisplayText = LORDELIO.Strings.AwardsBottom;
                    if (LORDELIO.GameData.IsTrialMode)
                    {
                        rBottom.DisplayText = LORDELIO.Strings.AwardsTrial;
                    }
                    if (AvatarWordWaveGame.GamerRefusedStorage || !Storage.Instance.SafeToLoadOrSave)
                    {
                        if (AvatarWordWaveGame.GamerRefusedStorage)
                        {
                            rBottom.DisplayText = LORDELIO.Strings.StorageRefused;
                        }
                        else
                        {
                            rBottom.DisplayText = LORDELIO.Strings.StorageError;
                        }
                    }
                    // Each award pairs text name{i} with sprite award{i}. A missing sprite is made
                    // on the first visit from the gold, silver or bronze template texture by award
                    // type, 50 units left of the name on the left camera's layer, and added to
                    // mSprites so later calls reuse it. Earned awards draw at full alpha, the rest
                    // at 0.4.
                    Text tempText = null;
                    FlatRedBall.Sprite tempSprite = null;
                    for (int i = 0; i < LORDELIO.Awards.awardName.Length; i++)
                    {
                        tempText = mTexts.FindByName("name" + i);
                        tempText.DisplayText = LORDELIO.Awards.awardName[i];
                        tempSprite = mSprites.FindByName("award" + i);
                        if (tempSprite == null)
                        {
                            string spriteName = "awardG";
                            if (LORDELIO.Awards.awardType[i] == (int)LORDELIO.AwardType.Bronze)
                            {
                                spriteName = "awardB";
                            }
                            if (LORDELIO.Awards.awardType[i] == (int)LORDELIO.AwardType.Silver)
                            {
                                spriteName = "awardS";
                            }
                            tempSprite = SpriteManager.AddSprite(mSprites.FindByName(spriteName).Texture, RightPanelLeftCam.Layer);
                            tempSprite.ScaleX = 16;
                            tempSprite.ScaleY = 25;
                            tempSprite.Position.X = tempText.Position.X - 50;
                            tempSprite.Position.Y = tempText.Position.Y;
                            tempSprite.Name = "award" + i;
                            mSprites.Add(tempSprite);
                        }
                        if (LORDELIO.Statistics.Careers[s].AwardsEarned.earned[i])
                        {
                            earned++;
                            tempSprite.Alpha = 1;
                            tempText.Alpha = 1;
                        }
                        else
                        {
                            tempSprite.Alpha = .4f;
                            tempText.Alpha = .4f;
                        }
                    }
                    // Summary of the count gathered above, for example "3 of 12 awards earned".
                    mTexts.FindByName("awardT").DisplayText = earned + " of " + LORDELIO.Awards.awardName.Length + " awards earned";
                    break;
                case Panels.Career:
                    // Career footer shows level and games played unless trial mode or storage
                    // trouble replaces it.
                    rTop.DisplayText = LORDELIO.Statistics.Careers[s].gamertag;
                    rBottom.DisplayText = "Level: " + LORDELIO.Statistics.Careers[s].Level + "     Games Played: " + LORDELIO.Statistics.Careers[s].TotalGames;
                    if (LORDELIO.GameData.IsTrialMode)
                    {
                            rBottom.DisplayText = "  BUY NOW to save statistics!";
                    }
                    if (AvatarWordWaveGame.GamerRefusedStorage || !Storage.Instance.SafeToLoadOrSave)
                    {
                        if (AvatarWordWaveGame.GamerRefusedStorage)
                        {
                            rBottom.DisplayText = LORDELIO.Strings.StorageRefused;
                        }
                        else
                        {
                            rBottom.DisplayText = LORDELIO.Strings.StorageError;
                        }
                    }
                    //labels
                    mTexts.FindByName(LORDELIO.Strings.gamertag + 0).DisplayText = "";
                    // The label column gets fixed titles: five for the summary rows, then ten more
                    // starting with a Best: line.
                    mTexts.FindByName(LORDELIO.Strings.gamertag + 0).DisplayText = LORDELIO.Strings.Totals + "\n" + LORDELIO.Strings.Averages + "\n" + LORDELIO.Strings.Blue + "\n" + LORDELIO.Strings.Red + "\n" + LORDELIO.Strings.White + "\n";
                    mTexts.FindByName(LORDELIO.Strings.gamertag + 0).DisplayText += "Best: " + LORDELIO.Strings.EXP + "\n" + LORDELIO.Strings.Score + "\n"  + LORDELIO.Strings.Words + "\n" + LORDELIO.Strings.Letters + "\n" + LORDELIO.Strings.Length + "\n" + LORDELIO.Strings.Long_Words + "\n" + LORDELIO.Strings.Knockouts + "\n" + LORDELIO.Strings.Twirls + "\n" + LORDELIO.Strings.Defense + "\n" + LORDELIO.Strings.Word_Score;
                    //scores
                    mTexts.FindByName(LORDELIO.Strings.score + 0).DisplayText = "";
                    // Each column loop starts at -5, so rows -5 to -1 hold the career total, the
                    // average and the Blue, Red and White figures, followed by one row per best
                    // game; with 3 best games every column has 8 lines.
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.score + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.Score + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.score + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgScore + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.score + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.Score + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.score + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.Score + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.score + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.Score + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.score + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].Score + "\n";
                        }
                    }
                    //exp
                    mTexts.FindByName(LORDELIO.Strings.exp + 0).DisplayText = "";
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.exp + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.Experience + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.exp + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgExp + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.exp + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.BlueTotal + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.exp + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.RedTotal + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.exp + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.WhiteTotal + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.exp + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].Experience + "\n";
                        }
                    }
                    //ribbons
                    mTexts.FindByName(LORDELIO.Strings.rib + 0).DisplayText = "";
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.rib + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.RibbonsEarned.Total + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.rib + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgRibbonsEarned + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.rib + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.Total + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.rib + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.Total + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.rib + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.Total + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.rib + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].TotalRibbonPoints + "\n";
                        }
                    }
                    //words
                    mTexts.FindByName(LORDELIO.Strings.words + 0).DisplayText = "";
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.words + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.Words + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.words + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgWords + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.words + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.MostWords + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.words + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.MostWords + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.words + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.MostWords + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.words + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].Words + "\n";
                        }
                    }
                    //letters
                    mTexts.FindByName(LORDELIO.Strings.letters + 0).DisplayText = "";
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.letters + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.Letters + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.letters + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgLetters + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.letters + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.MostLetters + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.letters + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.MostLetters + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.letters + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.MostLetters + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.letters + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].Letters + "\n";
                        }
                    }
                    //length
                    mTexts.FindByName(LORDELIO.Strings.length + 0).DisplayText = "";
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.length + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.TotalWordLength + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.length + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgWordLength + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.length + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.TotalWordLength + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.length + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.TotalWordLength + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.length + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.TotalWordLength + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.length + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].TotalWordLength + "\n";
                        }
                    }
                    //7+
                    mTexts.FindByName(LORDELIO.Strings.seven + 0).DisplayText = "";
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.seven + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.LongWords + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.seven + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgLongWords + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.seven + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.LongestWord + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.seven + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.LongestWord + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.seven + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.LongestWord + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.seven + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].LongWords + "\n";
                        }
                    }
                    //knockouts
                    mTexts.FindByName(LORDELIO.Strings.knockouts + 0).DisplayText = "";
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.knockouts + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.Knockouts + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.knockouts + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgKnockouts + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.knockouts + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.Knockouts + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.knockouts + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.Knockouts + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.knockouts + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.Knockouts + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.knockouts + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].Knockouts + "\n";
                        }
                    }
                    //twirls
                    mTexts.FindByName(LORDELIO.Strings.twirls + 0).DisplayText = "";
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.twirls + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.Twirls + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.twirls + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgTwirls + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.twirls + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.Twirls + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.twirls + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.Twirls + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.twirls + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.Twirls + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.twirls + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].Twirls + "\n";
                        }
                    }
                    //defense
                    mTexts.FindByName(LORDELIO.Strings.defense + 0).DisplayText = "";
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.defense + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.Defense + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.defense + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgDefense + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.defense + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.Defense + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.defense + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.Defense + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.defense + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.Defense + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.defense + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].Defense + "\n";
                        }
                    }
                    //Best Word Score
                    mTexts.FindByName(LORDELIO.Strings.bestwordscore + 0).DisplayText = "";
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i == -5)
                        {
                            mTexts.FindByName(LORDELIO.Strings.bestwordscore + 0).DisplayText += LORDELIO.Statistics.Careers[s].Totals.BestWordScore + "\n";
                        }
                        if (i == -4)
                        {
                            mTexts.FindByName(LORDELIO.Strings.bestwordscore + 0).DisplayText += LORDELIO.Statistics.Careers[s].AvgBestWord + "\n";
                        }
                        if (i == -3)
                        {
                            mTexts.FindByName(LORDELIO.Strings.bestwordscore + 0).DisplayText += LORDELIO.Statistics.Careers[s].Blue.BestWordScore + "\n";
                        }
                        if (i == -2)
                        {
                            mTexts.FindByName(LORDELIO.Strings.bestwordscore + 0).DisplayText += LORDELIO.Statistics.Careers[s].Red.BestWordScore + "\n";
                        }
                        if (i == -1)
                        {
                            mTexts.FindByName(LORDELIO.Strings.bestwordscore + 0).DisplayText += LORDELIO.Statistics.Careers[s].White.BestWordScore + "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.bestwordscore + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].BestWordScore + "\n";
                        }
                    }
                    //Word
                    mTexts.FindByName(LORDELIO.Strings.bestword + 0).DisplayText = "";
                    // Each stored best word is an array of codes, each used as an index into
                    // Strings.Ascii to rebuild the text. The average and colour rows get dashes,
                    // and any failure, such as a word with no first element, writes a dashed line
                    // so the column keeps its row count.
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        try
                        {
                            string word = "";
                            if (i == -5)
                            {
                                word += LORDELIO.Strings.Ascii[(int)LORDELIO.Statistics.Careers[s].Totals.BestWord[0]];
                                for (int j = 1; j < LORDELIO.Statistics.Careers[s].Totals.BestWord.Length; j++)
                                {
                                    word += LORDELIO.Strings.Ascii[(int)LORDELIO.Statistics.Careers[s].Totals.BestWord[j]];
                                }
                                mTexts.FindByName(LORDELIO.Strings.bestword + 0).DisplayText += word + "\n";
                            }
                            if (i >= -4 && i < 0)
                            {
                                mTexts.FindByName(LORDELIO.Strings.bestword + 0).DisplayText += "-------" + "\n";
                            }
                            if (i >= 0)
                            {
                                word = "";
                                word += LORDELIO.Strings.Ascii[(int)LORDELIO.Statistics.Careers[s].BestGames[i].BestWord[0]];
                                for (int j = 1; j < LORDELIO.Statistics.Careers[s].BestGames[i].BestWord.Length; j++)
                                {
                                    word += LORDELIO.Strings.Ascii[(int)LORDELIO.Statistics.Careers[s].BestGames[i].BestWord[j]];
                                }
                                mTexts.FindByName(LORDELIO.Strings.bestword + 0).DisplayText += word + "\n";
                            }
                        }
                        catch
                        {
                            mTexts.FindByName(LORDELIO.Strings.bestword + 0).DisplayText += "-------" + "\n";
                        }
                    }
                    //date
                    mTexts.FindByName(LORDELIO.Strings.date + 0).DisplayText = "";
                    // Dates leave the five summary rows blank and then list each best game's
                    // timestamp.
                    for (int i = -5; i < LORDELIO.Statistics.Careers[s].BestGames.Count; i++)
                    {
                        if (i < 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.date + 0).DisplayText += "\n";
                        }
                        if (i >= 0)
                        {
                            mTexts.FindByName(LORDELIO.Strings.date + 0).DisplayText += LORDELIO.Statistics.Careers[s].BestGames[i].timestamp.ToString() + "\n";
                        }
                    }
                    break;
                case Panels.HallOfFame:
                    // High score columns hold one line per entry, in list order, with no summary
                    // rows.
                    rBottom.DisplayText = "";
                    if (LORDELIO.GameData.IsTrialMode)
                    {
                            rBottom.DisplayText = "  BUY NOW to start saving High scores!";
                    }
                    if (AvatarWordWaveGame.GamerRefusedStorage || !Storage.Instance.SafeToLoadOrSave)
                    {
                        if (AvatarWordWaveGame.GamerRefusedStorage)
                        {
                            rBottom.DisplayText = LORDELIO.Strings.StorageRefused;
                        }
                        else
                        {
                            rBottom.DisplayText = LORDELIO.Strings.StorageError;
                        }
                    }
                    //gamertag
                    mTexts.FindByName(LORDELIO.Strings.gamertag + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.gamertag + 0).DisplayText += LORDELIO.Statistics.HighScores[i].gamertag + "\n";
                    }
                    //scores
                    mTexts.FindByName(LORDELIO.Strings.score + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.score + 0).DisplayText += LORDELIO.Statistics.HighScores[i].Score + "\n";
                    }
                    //exp
                    mTexts.FindByName(LORDELIO.Strings.exp + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.exp + 0).DisplayText += LORDELIO.Statistics.HighScores[i].Experience + "\n";
                    }
                    //ribbons
                    mTexts.FindByName(LORDELIO.Strings.rib + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.rib + 0).DisplayText += LORDELIO.Statistics.HighScores[i].TotalRibbonPoints + "\n";
                    }
                    //words
                    mTexts.FindByName(LORDELIO.Strings.words + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.words + 0).DisplayText += LORDELIO.Statistics.HighScores[i].Words + "\n";
                    }
                    //letters
                    mTexts.FindByName(LORDELIO.Strings.letters + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.letters + 0).DisplayText += LORDELIO.Statistics.HighScores[i].Letters + "\n";
                    }
                    //length
                    mTexts.FindByName(LORDELIO.Strings.length + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.length + 0).DisplayText += LORDELIO.Statistics.HighScores[i].TotalWordLength + "\n";
                    }
                    //7+
                    mTexts.FindByName(LORDELIO.Strings.seven + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.seven + 0).DisplayText += LORDELIO.Statistics.HighScores[i].LongWords + "\n";
                    }
                    //knockouts
                    mTexts.FindByName(LORDELIO.Strings.knockouts + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.knockouts + 0).DisplayText += LORDELIO.Statistics.HighScores[i].Knockouts + "\n";
                    }
                    //twirls
                    mTexts.FindByName(LORDELIO.Strings.twirls + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.twirls + 0).DisplayText += LORDELIO.Statistics.HighScores[i].Twirls + "\n";
                    }
                    //defense
                    mTexts.FindByName(LORDELIO.Strings.defense + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.defense + 0).DisplayText += LORDELIO.Statistics.HighScores[i].Defense + "\n";
                    }
                    //Best Word Score
                    int bestWordHolder = -1;
                    // Tracks the first entry with the highest best word score above zero; ties
                    // keep the earlier entry, and all-zero scores leave no holder.
                    int holderscore = 0;
                    mTexts.FindByName(LORDELIO.Strings.bestwordscore + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        if (LORDELIO.Statistics.HighScores[i].BestWordScore > holderscore)
                        {
                            bestWordHolder = i;
                            holderscore = LORDELIO.Statistics.HighScores[i].BestWordScore;
                        }
                        mTexts.FindByName(LORDELIO.Strings.bestwordscore + 0).DisplayText += LORDELIO.Statistics.HighScores[i].BestWordScore + "\n";
                    }
                    //Word
                    mTexts.FindByName(LORDELIO.Strings.bestword + 0).DisplayText = "";
                    // The holder's word replaces the footer, overriding the trial and storage
                    // messages set above, in the form Best Word: WORD -score- gamertag.
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        try
                        {
                            string word = "";
                            word += LORDELIO.Strings.Ascii[(int)LORDELIO.Statistics.HighScores[i].BestWord[0]];
                            for (int j = 1; j < LORDELIO.Statistics.HighScores[i].BestWord.Length; j++)
                            {
                                word += LORDELIO.Strings.Ascii[(int)LORDELIO.Statistics.HighScores[i].BestWord[j]];
                            }
                            mTexts.FindByName(LORDELIO.Strings.bestword + 0).DisplayText += word + "\n";
                            if (bestWordHolder == i)
                            {
                                rBottom.DisplayText = "Best Word: " + word + " -" + LORDELIO.Statistics.HighScores[i].BestWordScore + "- " + LORDELIO.Statistics.HighScores[i].gamertag;
                            }
                        }
                        catch
                        {
                            mTexts.FindByName(LORDELIO.Strings.bestword + 0).DisplayText += "-------" + "\n";
                        }
                    }
                    //date
                    mTexts.FindByName(LORDELIO.Strings.date + 0).DisplayText = "";
                    for (int i = 0; i < LORDELIO.Statistics.HighScores.Count; i++)
                    {
                        mTexts.FindByName(LORDELIO.Strings.date + 0).DisplayText += LORDELIO.Statistics.HighScores[i].timestamp.ToString() + "\n";
                    }
                    
                    break;
            }
        }
        /// <summary>
        /// Hides every panel item created so far and detaches all children from the panel sprite,
        /// checking each cached reference or index first since each is set only on its kind's first
        /// visit. It also stops the three cameras drawing their layers; PanelUpdates turns them
        /// back on.
        /// </summary>
        private void ClearPanel()
        {
            rightpanel.ClearRelationships();
            if (panel_controls != -1)
            {
                mSprites[panel_controls].Visible = false;
            }

            if (panel_tut != -1)
            {
                mSprites[panel_tut].Visible = false;
            }

            if (howToPlay != null)
            {
                howToPlay.Visible = false;
            }

            if(buyNow != null)
            {
                buyNow.Visible = false;
            }

            if (buyNowT != null)
            {
                buyNowT.Visible = false;
            }
            if (buyNowA != -1)
            {
                mSprites[buyNowA].Visible = false;
            }
            if (buyNowS != -1)
            {
                mSprites[buyNowS].Visible = false;
            }
            if (rRButton != -1)
            {
                mSprites[rRButton].Visible = false;
            }
            if (rLButton != -1)
            {
                mSprites[rLButton].Visible = false;
            }
            if (rGamertag != null)
            {
                rGamertag.Visible = false;
            }
            if (rBottom != null)
            {
                rBottom.Visible = false;
            }
            if (rTop != null)
            {
                rTop.Visible = false;
            }
            RightPanelTopCam.DrawsCameraLayer = false;
            RightPanelBottomCam.DrawsCameraLayer = false;
            RightPanelLeftCam.DrawsCameraLayer = false;
        }
        /// <summary>
        /// Hides only the buttons, stick hints, footer and column title, the items shown solely at
        /// rest, leaving the header, body text and attachments to slide out with the panel.
        /// </summary>
        private void ClearPanelImmediate()
        {
            if (buyNowT != null)
            {
                buyNowT.Visible = false;
            }
            if (buyNowA != -1)
            {
                mSprites[buyNowA].Visible = false;
            }
            if (buyNowS != -1)
            {
                mSprites[buyNowS].Visible = false;
            }
            if (rRButton != -1)
            {
                mSprites[rRButton].Visible = false;
            }
            if (rLButton != -1)
            {
                mSprites[rLButton].Visible = false;
            }
           
            if (rBottom != null)
            {
                rBottom.Visible = false;
            }
            if (rGamertag != null)
            {
                rGamertag.Visible = false;
            }
        }
        /// <summary>
        /// Animates the highlight. After a lookup raised resetWobble, the cursor starts one full
        /// flip about X at 160 degrees a second, about 2.25 seconds a turn, and the current item
        /// starts rocking about Z at 16 degrees a second while the previous item is held level. The
        /// first call only caches the cursor.
        /// </summary>
        private void SelectionWobble()
        {
            if (selector == null)
            {
                selector = mSprites.FindByName(LORDELIO.Strings.selector);
            }
            else
            {
                // Stops the flip one frame's travel short of 360 degrees and snaps it to 0, so it
                // never carries into a second turn.
                if (selector.RotationX >= MathHelper.ToRadians(360f-maxWobble*20f*TimeManager.SecondDifference))
                {
                    selector.RotationX = 0;
                    selector.RotationXVelocity = 0;
                }
                if (resetWobble)
                {
                    selector.RotationX = 0;
                    selector.RotationXVelocity = MathHelper.ToRadians(maxWobble*20f);
                }
            }
            if (prevText != null)
            {
                prevText.RotationZ = 0;
                prevText.RotationZVelocity = 0;
            }
            if (curText != null)
            {
                if (resetWobble)
                {
                    curText.RotationZ = 0;
                    curText.RotationZVelocity = MathHelper.ToRadians(maxWobble*2f);
                }
                else
                {
                    // The rocking reverses beyond 4 degrees either way, so each 8 degree swing
                    // takes half a second. Angles below Pi count as tilt one way and above Pi as
                    // tilt the other, matching rotations kept between 0 and 2 Pi, so 356 degrees
                    // is the -4 limit.
                    if (curText.RotationZVelocity > 0 && curText.RotationZ < MathHelper.Pi && curText.RotationZ > MathHelper.ToRadians(maxWobble*.5f))
                    {
                        curText.RotationZVelocity = -curText.RotationZVelocity;
                    }
                    if (curText.RotationZVelocity < 0 && curText.RotationZ > MathHelper.Pi && curText.RotationZ < MathHelper.ToRadians(360-maxWobble*.5f))
                    {
                        curText.RotationZVelocity = -curText.RotationZVelocity;
                    }
                }
            }
            // Cleared here so a restart lasts one frame.
            resetWobble = false;
        }
        /// <summary>
        /// Per-frame driver. The first call only clears firstTime; the second adds a dot to the
        /// loading banner and loads the avatars; from the third on it runs the wobble, player
        /// changes, camera orbit, banner, panel, guide handling and menu input, unless a match
        /// start is pending, in which case it calls GoToMatch again instead. base.Activity runs
        /// last every frame.
        /// </summary>
        public override void Activity(bool firstTimeCalled)
        {
            if (firstTimeCalled)
            {
                if (firstTime && LORDELIO.GameData.CurrentMenu == LORDELIO.Strings.Main)
                {
                    try
                    {
                        firstTime = false;
                    }
                    catch
                    { }
                }
            }
            else if(!thirdFrame)
            {
                // thirdFrame is raised in this same call, so this branch runs only once.
                secondFrame = true;
                title.DisplayText = "." + title.DisplayText + ".";
            }

            if (secondFrame)
            {
                thirdFrame = true;
                secondFrame = false;
                LoadAvatarsOnRink();
            }
            if (startMatchNextFrame)
            {
                GoToMatch();
            }
            if (thirdFrame && !startMatchNextFrame)
            {
                SelectionWobble();
                PlayerChanges();
                // The rink camera orbits unless the SunBurn editor is attached.
                if (!Indiefreaks.Xna.Core.Application.SunBurn.Editor.EditorAttached)
                {
                    LORDELIO.Rink.OrbitCamera(true);
                }
                if (timeStarted < TimeManager.CurrentTime - 2)
                {
                    BannerUpdates();
                }
                PanelUpdates();
                // When the marketplace guide closes: if the game is no longer in trial mode the
                // menu reloads, saving statistics first unless the cursor is on Exit; if still in
                // trial only the guide record is cleared.
                if (!Guide.IsVisible && LORDELIO.GuideState.curGuide == LORDELIO.GuideScreen.ShowMarketplace)
                {
                    LORDELIO.GuideState.ClearGuideScreen(LORDELIO.GuideScreen.ShowMarketplace);
                    dialogOpen = false;
                    if (GetMenuItemAtY(mSprites.FindByName(LORDELIO.Strings.selector).Y).Contains(LORDELIO.Strings.Exit))
                    {
                        if (!Guide.IsTrialMode)
                        {
                            AnotherMenu(LORDELIO.GameData.CurrentMenu);
                        }
                    }
                    else
                    {
                        if (!Guide.IsTrialMode)
                        {
                            LORDELIO.Statistics.SaveStatistics(true);
                            AnotherMenu(LORDELIO.GameData.CurrentMenu);
                        }
                    }
                        
                }
                else if (!Guide.IsVisible)
                {
                    //guide was opened, check if we need to clear it
                    if (LORDELIO.GuideState.curGuide == LORDELIO.GuideScreen.ShowSignIn || LORDELIO.GuideState.curGuide == LORDELIO.GuideScreen.Unknown)
                    {
                        // With no dialog or credits screen up, a closed sign-in or unknown guide
                        // reloads the current menu, which is how a screen that cancelled its
                        // finish for sign-in rebuilds itself; otherwise only the record is
                        // cleared.
                        if (!DialogScreen.isUp && !CreditsScreen.isUp)
                        {
                            LORDELIO.GuideState.ClearGuideScreen(LORDELIO.GuideState.curGuide);
                            dialogOpen = false;
                            AnotherMenu(LORDELIO.GameData.CurrentMenu);
                        }
                        else
                        {
                            LORDELIO.GuideState.ClearGuideScreen(LORDELIO.GuideState.curGuide);
                        }
                    }
                }
                if (dialogOpen)
                {
                    if (!DialogScreen.isUp)
                    {
                        if (DialogScreen.Result == DlgResult.Yes)//this case can't happen since the marketplace owns control of the game while open
                        {
                            LORDELIO.GuideState.RunGuideScreen(LORDELIO.GuideScreen.ShowMarketplace, LORDELIO.GameData.controllingPlayer);
                        }
                        else
                        {
                            if (GetMenuItemAtY(mSprites.FindByName(LORDELIO.Strings.selector).Y).Contains(LORDELIO.Strings.Exit))
                            {
                                if (DialogScreen.Result != DlgResult.None)
                                {
                                    FlatRedBallServices.Game.Exit();
                                }
                                else
                                {
                                    dialogOpen = false;
                                }
                            }
                            else
                            {
                                dialogOpen = false;
                            }
                        }
                    }
                }
                else
                {
                    // Menu input waits for the first credit change in BannerUpdates, so nothing is
                    // selectable while the loading banner shows.
                    if (currentCredit > 0)
                    {
                        // Down moves the cursor one line and wraps from below the bottom line to
                        // the top, then lets ProcessMenu pick the panel. The 0.1 second check here
                        // matches ProcessMenu's, which still passes because lastKeyPressed is only
                        // stamped afterward. Up mirrors this, wrapping from above the top to the
                        // bottom.
                        if (InputManager.Keyboard.KeyPushed(Keys.Down) || LORDELIO.ControllerInput.IsEquivalentPressed(Keys.Down, LORDELIO.GameData.controllingPlayer))
                        {
                            if (TimeManager.CurrentTime > lastKeyPressed + .1)
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.RePlay(LORDELIO.MySounds.MenuUpDown);
                                }
                                FlatRedBall.Sprite cursor = mSprites.FindByName(LORDELIO.Strings.selector);
                                cursor.Y -= LORDELIO.GameData.menuLineSize;
                                if (mSprites.FindByName(LORDELIO.Strings.selector).Y < minMenuY)
                                {
                                    mSprites.FindByName(LORDELIO.Strings.selector).Y = maxMenuY;
                                }
                                ProcessMenu(Keys.Down, false);
                                lastKeyPressed = TimeManager.CurrentTime;
                            }
                        }
                        else if (InputManager.Keyboard.KeyPushed(Keys.Up) || LORDELIO.ControllerInput.IsEquivalentPressed(Keys.Up, LORDELIO.GameData.controllingPlayer))
                        {
                            if (TimeManager.CurrentTime > lastKeyPressed + .1)
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.RePlay(LORDELIO.MySounds.MenuUpDown);
                                }
                                FlatRedBall.Sprite cursor = mSprites.FindByName(LORDELIO.Strings.selector);
                                cursor.Y += LORDELIO.GameData.menuLineSize;
                                if (mSprites.FindByName(LORDELIO.Strings.selector).Y > maxMenuY)
                                {
                                    mSprites.FindByName(LORDELIO.Strings.selector).Y = minMenuY;
                                }
                                ProcessMenu(Keys.Up, false);
                                lastKeyPressed = TimeManager.CurrentTime;
                            }
                        }
                        else if (InputManager.Keyboard.KeyPushed(Keys.Enter) || LORDELIO.ControllerInput.IsEquivalentPressed(Keys.Enter, LORDELIO.GameData.controllingPlayer))
                        {
                            ProcessMenu(Keys.Enter, false);
                        }
                        else if (InputManager.Keyboard.KeyPushed(Keys.Left) || LORDELIO.ControllerInput.IsEquivalentPressed(Keys.Left, LORDELIO.GameData.controllingPlayer))
                        {
                            ProcessMenu(Keys.Left, false);
                        }
                        else if (InputManager.Keyboard.KeyPushed(Keys.Right) || LORDELIO.ControllerInput.IsEquivalentPressed(Keys.Right, LORDELIO.GameData.controllingPlayer))
                        {

                            ProcessMenu(Keys.Right, false);
                        }


                        else if (InputManager.Keyboard.KeyPushed(Keys.Escape) || LORDELIO.ControllerInput.IsEquivalentPressed(Keys.Escape, LORDELIO.GameData.controllingPlayer))
                        {
                            try
                            {
                                if (LORDELIO.GameData.SoundVolume > 0)
                                {
                                    LORDELIO.GameSounds.Sounds[2].Play();
                                }
                            }
                            catch { }
                            // Escape on the Help panel pages back instead of leaving, wrapping
                            // from the controls page to the last tutorial page.
                            if (showRightPanel && displayPanel == Panels.Help)
                            {
                                panelTab--;
                                if (panelTab < 0)
                                {
                                    panelTab = LORDELIO.Tutorial.title.Count;
                                }
                                panelTabChanged = true;
                            }
                            else
                            {
                                BackOneScreen();
                            }
                        }
                        else if (showRightPanel)
                        {
                            // With no menu key pressed, X acts on the panel on show: BuyNow opens
                            // the marketplace, Help starts a tutorial match through GoToMatch, and
                            // the statistics kinds retry storage.
                            switch (displayPanel)
                            {
                                case Panels.BuyNow:
                                    if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].ButtonPushed(Xbox360GamePad.Button.X))
                                    {
                                        LORDELIO.GuideState.RunGuideScreen(LORDELIO.GuideScreen.ShowMarketplace, LORDELIO.GameData.controllingPlayer);
                                    }
                                    break;
                                case Panels.Help:
                                    if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].ButtonPushed(Xbox360GamePad.Button.X))
                                    {
                                        try
                                        {
                                            if (LORDELIO.GameData.SoundVolume > 0)
                                            {
                                                LORDELIO.GameSounds.Sounds[0].Play();
                                            }
                                        }
                                        catch { }
                                        LORDELIO.Tutorial.IsTutorial = true;
                                        GoToMatch();
                                    }
                                    break;
                                case Panels.Awards:
                                case Panels.Career:
                                case Panels.HallOfFame:
                                    // Refreshes the tables five seconds after a storage reselect,
                                    // once storage reports loaded.
                                    if (PanelUpdateStatsSoon != 0 && Storage.Instance.HasLoaded)
                                    {
                                        if (FlatRedBall.TimeManager.CurrentTime > PanelUpdateStatsSoon+5)
                                        {
                                            PanelUpdateStatsSoon = 0;
                                            PanelUpdateStats();
                                        }
                                    }
                                    // X after a refused storage prompt retries: when StartLoading
                                    // returns false, the game is marked as waiting on a reload,
                                    // the time is noted for the refresh above and storage is
                                    // offered for selection again.
                                    if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.controllingPlayer].ButtonPushed(Xbox360GamePad.Button.X))
                                    {
                                        if(AvatarWordWaveGame.GamerRefusedStorage)
                                        {
                                            if (!Highscores2.Storage.Instance.StartLoading())
                                            {
                                                AvatarWordWaveGame.WaitingOnReload = true;
                                                PanelUpdateStatsSoon = FlatRedBall.TimeManager.CurrentTime;
                                                Highscores2.Storage.Instance.ReselectStorage();
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            base.Activity(firstTimeCalled);
        }
        private void KeyboardChanges(ref string stringToChange)
        {
            if (InputManager.Keyboard.KeyDown(Keys.Back) || InputManager.Keyboard.KeyDown(Keys.Delete))
            {
                timeToRepeat -= TimeManager.SecondDifference * 1000;
                if (timeToRepeat <= 0)
                {
                    if (stringToChange.Length > 0)
                    {
                        stringToChange = stringToChange.Remove(stringToChange.Length - 1, 1);
                    }
                    timeToRepeat = 100f;
                }
            }
            else
            {
                stringToChange += InputManager.Keyboard.GetStringTyped();
            }
        }
        /// <summary>
        /// Undoes what Initialize added: restores the fade to opaque at its original Z and removes
        /// it from the SpriteManager, stops the default camera's X drift, removes the crowd, the
        /// test avatars and the four extra cameras, then lets the base Screen clean up its own
        /// objects.
        /// </summary>
        public override void Destroy()
        {
            AvatarWordWaveGame.fade.AlphaRate = 0f;
            AvatarWordWaveGame.fade.Alpha = 1f;
            AvatarWordWaveGame.fade.Visible = true;
            AvatarWordWaveGame.fade.Z = fadeOrgZ;
            FlatRedBall.SpriteManager.RemoveSprite(AvatarWordWaveGame.fade);
            SpriteManager.Camera.XVelocity = 0;
            AvatarWrapper.AvatarCrowd.RemoveCrowdFromScreen();
            AvatarWrapper.AvatarCrowd.RemoveUniqueForTesting();
            SpriteManager.Cameras.Remove(Menu);
            SpriteManager.Cameras.Remove(RightPanelTopCam);
            SpriteManager.Cameras.Remove(RightPanelBottomCam);
            SpriteManager.Cameras.Remove(RightPanelLeftCam);
            base.Destroy();
        }
        #endregion
    }
}
