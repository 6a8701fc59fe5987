/*
 * Shows a modal popup on its own camera layer: a text dialog with Yes/No labels, a tutorial page,
 * a per-player statistics table or a ribbon board, chosen by the static dlgType before Initialize
 * runs. Callers set the static Text, additionalTexts, Yes, No, Camera, use3D and dlgType, then
 * read Result and isUp. Initialize loads the scene and fills in texts and sprites. Activity polls
 * one gamepad each frame, fills stats or ribbons once after each Initialize, and acts on fresh
 * button presses. ActivityIsOver shows the next queued text, swaps a tutorial page for its real
 * view by reinitializing, or closes the screen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Graphics;
using Microsoft.Xna.Framework.Input;


namespace AvatarWordWave.Screens
{
    class DialogScreen : Screen
    {
        /// <summary>
        /// Hold the caller's Yes/No labels while a tutorial page replaces them with "Continue" and
        /// "Skip Tutorial". ActivityIsOver writes them back before it reinitializes into the real
        /// view.
        /// </summary>
        private string orgYes = "YES";
        private string orgNo = "NO";

        /// <summary>
        /// Set by Initialize only when a tutorial page was shown in place of the Ribbon or Stats
        /// view. ActivityIsOver checks them to load the real view once the tutorial is dismissed,
        /// and clears them.
        /// </summary>
        public bool ShowRibbonTutorial = false;
        public bool ShowStatsTutorial = false;
        /// <summary>
        /// controlsOrgZ is the Z that howToPlay had when Initialize ran, and hiding the overlay
        /// puts it back there. newZ is 0.1 above the highest text Z in the loaded scene and is used
        /// while the overlay is shown.
        /// </summary>
        private float controlsOrgZ = 0;
        private float newZ = 0;
        private bool NoTogglesSound = false;

        /// <summary>
        /// Index of the ribbon kind and the period that ribbonWinner currently marks. Both start at
        /// -1: the first timed step raises curRibbon to 0, and UpdateRibbonWinners turns curPeriod
        /// -1 into the last period, so browsing starts at the most recent period.
        /// </summary>
        private int curRibbon = -1;
        private int curPeriod = -1;
        /// <summary>
        /// The ribbon board advances on its own once SystemCurrentTime reaches lastRibbonChange
        /// plus 5. Every manual step resets lastRibbonChange, so the automatic step always waits a
        /// full interval after the last change.
        /// </summary>
        private double lastRibbonChange = 0;
        private double ribbonChangeTime = 5;
        /// <summary>
        /// Enlarged marker sprite created by UpdateRibbons. It stays at X 1500 until
        /// UpdateRibbonWinners moves it over a blue ribbon.
        /// </summary>
        private Sprite ribbonWinner;

        /// <summary>
        /// Static state is the interface with callers and outlives each screen instance. Initialize
        /// reads these values, and ActivityIsOver and the X toggle overwrite Text and dlgType.
        /// </summary>
        public static string Text = "";
        /// <summary>
        /// Queue of follow-up pages. Each Yes, No, Back or Start press shows and removes the first
        /// entry instead of closing, until the list is empty.
        /// </summary>
        public static List<string> additionalTexts = new List<string>();
        public static string Yes = "YES";
        public static string No = "NO";
        public static string Sound = "Sound is OFF";
        /// <summary>
        /// Initialize resets this to Cancel. The press that ends the screen sets it last.
        /// </summary>
        public static DlgResult Result = DlgResult.Cancel;
        /// <summary>
        /// Index into SpriteManager.Cameras. The popup layer is added to that camera and removed
        /// from it again.
        /// </summary>
        public static int Camera = 0;
        /// <summary>
        /// True from Initialize until the final close in ActivityIsOver.
        /// </summary>
        public static bool isUp = false;
        /// <summary>
        /// Activity clears this at the start of every frame.
        /// </summary>
        public static bool WantsFRBupdate = false;
        public static bool use3D = false;
        /// <summary>
        /// Chooses the scene Initialize loads. Initialize may change Ribbon or Stats to Tutorial,
        /// and the X toggle and ActivityIsOver switch it between Ribbon and Stats.
        /// </summary>
        public static DialogType dlgType = DialogType.Dialog;
        public static bool betweenPeriods = false;
        /// <summary>
        /// The default PlayerIndex value is PlayerIndex.One, so the first controller is polled
        /// unless a caller assigns another.
        /// </summary>
        public static PlayerIndex controller = new PlayerIndex();

        /// <summary>
        /// Clears the text queue and restores the default message and labels. Sound, Result, Camera
        /// and dlgType are left as they are.
        /// </summary>
        public static void ResetTexts()
        {
            DialogScreen.additionalTexts.Clear();
            DialogScreen.Text = "";
            DialogScreen.Yes = "YES";
            DialogScreen.No = "NO";
        }

        /// <summary>
        /// A new layer is created on the chosen camera on every Initialize. The scene, the added
        /// ribbon sprites and howToPlay all go on it, and it is removed from the camera before a
        /// reinitialize or on the final close.
        /// </summary>
        private Layer popupLayer;

        private Vector3 mOldCameraPosition;
        private Vector3 mOldCameraVelocity;
        private Vector3 mOldCameraRotation;
        private Vector3 mOldCameraAcceleration;
        private Vector3 mOldCameraRotVel;
        private Vector3 mOldCameraRelativePos;
        private Vector3 mOldCameraRelativeAccel;
        private Vector3 mOldCameraRelativeVel;
        private Vector3 mOldCameraRelativeRot;
        private Vector3 mOldCameraRelativeRotVel;
        private float mFieldOfView;
        private bool mOrthogonal;

        /// <summary>
        /// Edge-detection pairs. The was-flags start true, so a button already held when the popup
        /// opens does not count as a press on the first frame: it must be released and pressed
        /// again.
        /// </summary>
        bool wasYesDown = true;
        bool wasNoDown = true;
        bool wasCancelDown = true;
        bool wasStartDown = true;
        bool wasXdown = true;
        bool wasYdown = true;
        bool isYesDown = true;
        bool isNoDown = true;
        bool isCancelDown = true;
        bool isStartDown = true;
        bool isXdown = true;
        bool isYdown = true;
        bool isOtherDown = true;

        /// <summary>
        /// The same edge detection for left and right steps on the ribbon board, fed by the left
        /// stick or the D-pad.
        /// </summary>
        bool wasLeftDown = true;
        bool isLeftDown = true;
        bool wasRightDown = true;
        bool isRightDown = true;
        double thumbstickMoveTime = .7;
        /// <summary>
        /// The left stick counts as left or right only when |X| reaches 0.5. For example, X 0.6
        /// counts as right and X 0.4 counts as nothing unless the D-pad is pressed.
        /// </summary>
        float thumbstickDeadZone = .5f;
        double lastThumbstickMovement = 0;

        public static string NextScreen = null;
        public double StartTime = 0;
        
        /// <summary>
        /// Set at the end of Initialize so that the first Activity after each Initialize fills the
        /// stats or ribbon board exactly once.
        /// </summary>
        private bool runUpdate = false;

        public DialogScreen()
            :
            base("DialogScreen")
        {
        }

        /// <summary>
        /// Called by the framework and again from ActivityIsOver and the X toggle. Each of those
        /// callers first unloads the scene and removes the old layer, so every call builds a new
        /// layer.
        /// </summary>
        public override void Initialize(bool addToManagers)
        {
            // Saved so that hiding the overlay returns howToPlay to the depth it had before the
            // popup.
            controlsOrgZ = AvatarWordWaveGame.howToPlay.Position.Z;
            popupLayer = SpriteManager.Cameras[DialogScreen.Camera].AddLayer();

            switch( DialogScreen.dlgType)
            {
                case DialogType.Dialog:
                case DialogType.Tutorial:
                    if (DialogScreen.use3D == false)
                    {
                        LoadScene("Content\\DialogScreen.scnx", popupLayer);
                    }
                    else
                    {
                        LoadScene("Content\\DialogScreen3D.scnx", popupLayer);
                    }
                    break;
                case DialogType.Ribbon:
                    // The first time the Ribbon view is reached in tutorial mode, the page is
                    // marked shown so it appears only once. The labels are swapped, and the plain
                    // dialog scene is loaded with the title, trigger text and body joined by
                    // newlines.
                    if(LORDELIO.Tutorial.IsTutorial && LORDELIO.Tutorial.shown[(int)LORDELIO.TutorialPage.RibbonScreen] == false)
                    {
                        LORDELIO.Tutorial.shown[(int)LORDELIO.TutorialPage.RibbonScreen] = true;
                        ShowRibbonTutorial = true;
                        orgYes = DialogScreen.Yes;
                        DialogScreen.Yes = "Continue";
                        orgNo = DialogScreen.No;
                        DialogScreen.No = "Skip Tutorial";
                        // Because dlgType is now Tutorial, the ribbon texture and gamer picture
                        // setup below, which looks sprites up by name, is skipped for this page.
                        DialogScreen.dlgType = DialogType.Tutorial;
                        DialogScreen.Text = LORDELIO.Tutorial.title[(int)LORDELIO.TutorialPage.RibbonScreen] + "\n" + LORDELIO.Tutorial.triggerText[(int)LORDELIO.TutorialPage.RibbonScreen] + "\n" + LORDELIO.Tutorial.text[(int)LORDELIO.TutorialPage.RibbonScreen];
                        LoadScene("Content\\DialogScreen.scnx", popupLayer);
                    }
                    else
                    {
                        LoadScene("Content\\RibbonScreen.scnx", popupLayer);
                    }
                    break;
                case DialogType.Stats:
                    // Same substitution as the Ribbon case, for the Stats tutorial page.
                    if(LORDELIO.Tutorial.IsTutorial && LORDELIO.Tutorial.shown[(int)LORDELIO.TutorialPage.StatsScreen] == false)
                    {
                        LORDELIO.Tutorial.shown[(int)LORDELIO.TutorialPage.StatsScreen] = true;
                        ShowStatsTutorial = true;
                        orgYes = DialogScreen.Yes;
                        DialogScreen.Yes = "Continue";
                        orgNo = DialogScreen.No;
                        DialogScreen.No = "Skip Tutorial";
                        DialogScreen.dlgType = DialogType.Tutorial;
                        DialogScreen.Text = LORDELIO.Tutorial.title[(int)LORDELIO.TutorialPage.StatsScreen] + "\n" +LORDELIO.Tutorial.triggerText[(int)LORDELIO.TutorialPage.StatsScreen]+ "\n" +LORDELIO.Tutorial.text[(int)LORDELIO.TutorialPage.StatsScreen];
                        LoadScene("Content\\DialogScreen.scnx", popupLayer);
                    }
                    else
                    {
                        LoadScene("Content\\StatsScreen.scnx", popupLayer);
                    }
                    break;
            }
            
            // Scale and rotation are read before each texture swap and written back after it, so
            // every ribbon template keeps the size and angle from the scene file whatever the
            // texture assignment does to them.
            if (DialogScreen.dlgType == DialogType.Ribbon || DialogScreen.dlgType == DialogType.Stats)
            {
                float sx = 0f, sy = 0f, orientation = 0f;
                Sprite tempsprite;

                tempsprite = this.mSprites.FindByName("ribbonR");
                sx = tempsprite.ScaleX;
                sy = tempsprite.ScaleY;
                orientation = tempsprite.RotationZ;
                tempsprite.Texture = LORDELIO.LetterModels.ribbonR;
                tempsprite.ScaleX = sx;
                tempsprite.ScaleY = sy;
                tempsprite.RotationZ = orientation;


                tempsprite = this.mSprites.FindByName("ribbonB");
                sx = tempsprite.ScaleX;
                sy = tempsprite.ScaleY;
                orientation = tempsprite.RotationZ;
                tempsprite.Texture = LORDELIO.LetterModels.ribbonB;
                tempsprite.ScaleX = sx;
                tempsprite.ScaleY = sy;
                tempsprite.RotationZ = orientation;

                tempsprite = this.mSprites.FindByName("ribbonW");
                sx = tempsprite.ScaleX;
                sy = tempsprite.ScaleY;
                orientation = tempsprite.RotationZ;
                tempsprite.Texture = LORDELIO.LetterModels.ribbonW;
                tempsprite.ScaleX = sx;
                tempsprite.ScaleY = sy;
                tempsprite.RotationZ = orientation;
            }
            ///
            // dialogText
            ///
            Text text = this.mTexts.FindByName("dialogText");
            // dialogText, dialogYes and dialogNo are used without a null check, so every scene
            // loaded above must contain texts with those names. The message is wrapped with
            // InsertNewLines(800) before its scale and spacing are set.
            text.Font = LORDELIO.MyFonts.FindByName("Digital");
            text.DisplayText = DialogScreen.Text;
            text.InsertNewLines(800);
            text.Scale = 24;
            text.Spacing = 25;
            text.NewLineDistance = 28;
            ///
            //dialogYes
            ///
            text = this.mTexts.FindByName("dialogYes");
            text.DisplayText = DialogScreen.Yes;
            text.Font = LORDELIO.MyFonts.FindByName("Digital");
            text.Scale = 24;
            text.Spacing = 23;
            text.NewLineDistance = 28;
            ///
            //dialogNo
            ///
            text = this.mTexts.FindByName("dialogNo");
            text.DisplayText = DialogScreen.No;
            text.Font = LORDELIO.MyFonts.FindByName("Digital");
            text.Scale = 24;
            text.Spacing = 23;
            text.NewLineDistance = 28;

            // Reset on every Initialize, so a reinitialize after a tutorial page or the X toggle
            // starts again from Cancel.
            DialogScreen.Result = DlgResult.Cancel;
            DialogScreen.isUp = true;
            
            if( DialogScreen.No.Contains("Sound"))
            {
                NoTogglesSound = true;
            }
            // toggleSound is optional here. When the scene has it, it shows the current static
            // Sound string, which the Y button updates.
            text = this.mTexts.FindByName("toggleSound");
            if (text != null)
            {
                text.DisplayText = Sound;
            }
            
            // Copies texture and tint from the first four HUD entries onto gamerS0 to gamerS3. All
            // four take gamerS0's scale so the pictures line up at one size. This needs four HUD
            // entries and all four sprites in the scene.
            if (DialogScreen.dlgType == DialogType.Ribbon || DialogScreen.dlgType == DialogType.Stats)
            {
                Sprite[] gamerPics = new Sprite[] {
                    this.mSprites.FindByName("gamerS0"),
                    this.mSprites.FindByName("gamerS1"),
                    this.mSprites.FindByName("gamerS2"),
                    this.mSprites.FindByName("gamerS3") };
                float sx = gamerPics[0].ScaleX;
                float sy = gamerPics[0].ScaleY;
                for (int i = 0; i < gamerPics.Length; i++)
                {
                    gamerPics[i].Texture = LORDELIO.HUD.individual[i].gamerPic.Texture;
                    gamerPics[i].Red = LORDELIO.HUD.individual[i].gamerPic.Red;
                    gamerPics[i].Green = LORDELIO.HUD.individual[i].gamerPic.Green;
                    gamerPics[i].Blue = LORDELIO.HUD.individual[i].gamerPic.Blue;
                    gamerPics[i].ColorOperation = LORDELIO.HUD.individual[i].gamerPic.ColorOperation;
                    gamerPics[i].ScaleX = sx;
                    gamerPics[i].ScaleY = sy;
                }
            }

            this.runUpdate = true;
            // Finds the largest text Z and adds 0.1. For example, texts at Z 0, 0.5 and 1 give
            // newZ 1.1. This reads mTexts[0], so the scene needs at least one text.
            newZ = this.mTexts[0].Z;
            for (int i = 0; i < this.mTexts.Count; i++)
            {
                if (this.mTexts[i].Z > newZ)
                    newZ = this.mTexts[i].Z;
            }
            newZ += .1f;

            // howToPlay is put on the popup layer so it draws with the dialog. Activity then shows
            // or hides it every frame.
            SpriteManager.AddToLayer(AvatarWordWaveGame.howToPlay, popupLayer);

            // Blocks until a full collection and all pending finalizers have finished after the
            // scene load.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Reads the controller once per frame into the is-flags: A is yes, B is no, Y toggles
        /// sound, Back cancels, Start, and X switches views. Activity compares these flags with the
        /// was-flags to find new presses.
        /// </summary>
        private void UpdateStates()
        {
            GamePadState curPad = GamePad.GetState(controller);

            if (curPad.IsButtonDown(Buttons.A) == true)
            {
                isYesDown = true;
            }
            else
            {
                isYesDown = false;
            }

            if (curPad.IsButtonDown(Buttons.B) == true)
            {
                isNoDown = true;
            }
            else
            {
                isNoDown = false;
            }

            if (curPad.IsButtonDown(Buttons.Y) == true)
            {
                isYdown = true;
            }
            else
            {
                isYdown = false;
            }

            if (curPad.IsButtonDown(Buttons.Back) == true)
            {
                isCancelDown = true;
            }
            else
            {
                isCancelDown = false;
            }

            if (curPad.IsButtonDown(Buttons.Start) == true)
            {
                isStartDown = true;
            }
            else
            {
                isStartDown = false;
            }

            if (curPad.IsButtonDown(Buttons.X) == true)
            {
                isXdown = true;
            }
            else
            {
                isXdown = false;
            }

            // Holding any trigger or shoulder button sets isOtherDown, which keeps the howToPlay
            // overlay visible only while the button is held.
            if (curPad.IsButtonDown(Buttons.LeftTrigger) == true ||
                curPad.IsButtonDown(Buttons.LeftShoulder) == true ||
                curPad.IsButtonDown(Buttons.RightTrigger) == true ||
                curPad.IsButtonDown(Buttons.RightShoulder) == true)
            {
                isOtherDown = true;
            }
            else
            {
                isOtherDown = false;
            }



            GamePadThumbSticks sticks = curPad.ThumbSticks;
            // lastThumbstickMovement is refreshed on every frame that left or right is held, not
            // only on a new press.
            if( sticks.Left.X >= this.thumbstickDeadZone || curPad.IsButtonDown(Buttons.DPadRight))
            {
                this.lastThumbstickMovement = FlatRedBall.TimeManager.SystemCurrentTime;
                this.isRightDown = true;
            }
            else
            {
                this.isRightDown = false;
            }

            if (curPad.ThumbSticks.Left.X <= -this.thumbstickDeadZone || curPad.IsButtonDown(Buttons.DPadLeft))
            {
                this.lastThumbstickMovement = FlatRedBall.TimeManager.SystemCurrentTime;
                this.isLeftDown = true;
            }
            else
            {
                this.isLeftDown = false;
            }
        }



        /// <summary>
        /// Called once after Initialize for the Stats view. For each player index i it fills the
        /// optional texts named by stat plus index, such as exp0 or words2, and skips names the
        /// scene lacks. Each value is looked up in Strings.doubleDigits by the stat itself, so
        /// every stat must lie inside that table's range.
        /// </summary>
        private void UpdateStats()
        {
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                Text text;
                
                text = this.mTexts.FindByName("exp" + i);
                if (text != null)
                {
                    text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[i].avatar.GameStat.Experience];
                }

                text = this.mTexts.FindByName("words" + i);
                if (text != null)
                {
                    text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[i].avatar.GameStat.Words];
                }

                text = this.mTexts.FindByName("letters" + i);
                if (text != null)
                {
                    text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[i].avatar.GameStat.Letters];
                }

                text = this.mTexts.FindByName("seven" + i);
                if (text != null)
                {
                    text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[i].avatar.GameStat.LongWords];
                }

                text = this.mTexts.FindByName("length" + i);
                if (text != null)
                {
                    text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[i].avatar.GameStat.TotalWordLength];
                }

                text = this.mTexts.FindByName("knockouts" + i);
                if (text != null)
                {
                    text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[i].avatar.GameStat.Knockouts];
                }

                text = this.mTexts.FindByName("twirls" + i);
                if (text != null)
                {
                    text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[i].avatar.GameStat.Twirls];
                }

                text = this.mTexts.FindByName("defense" + i);
                if (text != null)
                {
                    text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[i].avatar.GameStat.Defense];
                }

                text = this.mTexts.FindByName("bestwordscore" + i);
                if (text != null)
                {
                    text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[i].avatar.GameStat.BestWordScore];
                }


                text = this.mTexts.FindByName("rib" + i);
                if (text != null)
                {
                    text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[i].avatar.GameStat.TotalRibbonPoints];
                }

                text = this.mTexts.FindByName("bestword" + i);
                if (text != null)
                {
                    // The best word is built by mapping each element through Strings.Ascii and
                    // appending the results. A null BestWord shows seven dashes.
                    if (LORDELIO.GameData.Player[i].avatar.GameStat.BestWord != null)
                    {
                        text.DisplayText = LORDELIO.Strings.Ascii[LORDELIO.GameData.Player[i].avatar.GameStat.BestWord[0]];
                        for (int x = 1; x < LORDELIO.GameData.Player[i].avatar.GameStat.BestWord.Length; x++)
                        {
                            text.DisplayText += LORDELIO.Strings.Ascii[LORDELIO.GameData.Player[i].avatar.GameStat.BestWord[x]];
                        }
                    }
                    else
                    {
                        text.DisplayText = "-------";
                    }
                }
            }
        }
        /// <summary>
        /// Slot layout for the ribbon board. STARTX and STARTY give each player's row start and row
        /// Y, and PERX gives each period's X offset. A ribbon lands at STARTX[p] + PERX[period] +
        /// kind * 25. For example, player 1, period 2, kind 3 gives -358 + 515 + 75 = 232, at Y
        /// 15.5.
        /// </summary>
        private List<float> STARTX = new List<float>();
        private List<float> STARTY = new List<float>();
        private List<float> PERX = new List<float>();
        /// <summary>
        /// Clears the lists before refilling them, so repeated calls always leave four row entries
        /// and three period entries. The ribbon methods call it lazily when STARTX has fewer than
        /// two entries.
        /// </summary>
        private void FillRibbonLocations()
        {
            STARTX.Clear();
            STARTY.Clear();
            STARTX.Add(-375);
            STARTX.Add(-358);
            STARTX.Add(-365);
            STARTX.Add(-347);
            STARTY.Add(80);
            STARTY.Add(15.5f);
            STARTY.Add(-48.1f);
            STARTY.Add(-111.2f);
            PERX.Clear();
            PERX.Add(0);
            PERX.Add(265);
            PERX.Add(515);
        }

        /// <summary>
        /// Called once after Initialize for the Ribbon view. It writes each player's total ribbon
        /// points into score0 to score3 and adds one sprite for every ribbon earned in the periods
        /// played so far. It then creates ribbonWinner out of view for UpdateRibbonWinners to move.
        /// </summary>
        private void UpdateRibbons()
        {
            
            if(STARTX.Count < 2)
            {
                FillRibbonLocations();
            }
            
            Text text;

            text = this.mTexts.FindByName("score0");
            if (text != null)
            {
                text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[0].avatar.GameStat.TotalRibbonPoints];
            }
            text = this.mTexts.FindByName("score1");
            if (text != null)
            {
                text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[1].avatar.GameStat.TotalRibbonPoints];
            }
            text = this.mTexts.FindByName("score2");
            if (text != null)
            {
                text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[2].avatar.GameStat.TotalRibbonPoints];
            }
            text = this.mTexts.FindByName("score3");
            if (text != null)
            {
                text.DisplayText = LORDELIO.Strings.doubleDigits[LORDELIO.GameData.Player[3].avatar.GameStat.TotalRibbonPoints];
            }


            // Horizontal distance between neighbouring ribbon kinds within one period.
            float PERRIBBON = 25;
            // The clones serve only as templates: their fields are copied into each new sprite,
            // and their Z is set to 1 first.
            Sprite ribbonR = this.mSprites.FindByName("ribbonR").Clone<Sprite>();
            Sprite ribbonW = this.mSprites.FindByName("ribbonW").Clone<Sprite>();
            Sprite ribbonB = this.mSprites.FindByName("ribbonB").Clone<Sprite>();

            ribbonR.Z = 1;
            ribbonR.ForceUpdateDependencies();
            ribbonW.Z = 1;
            ribbonW.ForceUpdateDependencies();
            ribbonB.Z = 1;
            ribbonB.ForceUpdateDependencies();
             
            // Loops over periods 0 to curRound - 1, the nine ribbon kinds cast to RibbonName, and
            // every player. PERX has three entries, so curRound must not exceed 3.
            for (int a = 0; a < LORDELIO.GameData.curRound; a++)
            {
                for (int b = 0; b < 9; b++)
                {
                    for (int p = 0; p < LORDELIO.GameData.Player.Count; p++)
                    {
                        int numPointsforRibbon;
                        
                        numPointsforRibbon = LORDELIO.GameData.Player[p].avatar.GameStat.Period[a].RibbonsEarned.GetRibbonPoints((LORDELIO.RibbonName)b);
                        // Points map to colour: 3 adds a blue sprite, 2 red and 1 white. Any other
                        // value, including 0, adds nothing.
                        switch (numPointsforRibbon)
                        {
                            case 3:
                                Sprite newBlue = SpriteManager.AddSprite(ribbonB.Texture, popupLayer);
                                this.mSprites.Add(newBlue);
                                // After CopyFieldsTo, rotation and scale are set explicitly from
                                // the template and the position is replaced by the slot position.
                                // Each sprite is added to mSprites as well as to the popup layer.
                                ribbonB.CopyFieldsTo(newBlue);
                                newBlue.RotationZ = ribbonB.RotationZ;
                                newBlue.ScaleX = ribbonB.ScaleX;
                                newBlue.ScaleY = ribbonB.ScaleY;
                                newBlue.X = STARTX[p] + PERX[a] + b * PERRIBBON;
                                newBlue.Y = STARTY[p];
                                break;
                            case 2:
                                Sprite newRed = SpriteManager.AddSprite(ribbonR.Texture, popupLayer);
                                this.mSprites.Add(newRed);
                                ribbonR.CopyFieldsTo(newRed);
                                newRed.RotationZ = ribbonR.RotationZ;
                                newRed.ScaleX = ribbonR.ScaleX;
                                newRed.ScaleY = ribbonR.ScaleY;
                                newRed.X = STARTX[p] + PERX[a] + b * PERRIBBON;
                                newRed.Y = STARTY[p];
                                break;
                            case 1:
                                Sprite newWhite = SpriteManager.AddSprite(ribbonW.Texture, popupLayer);
                                this.mSprites.Add(newWhite);
                                ribbonW.CopyFieldsTo(newWhite);
                                newWhite.RotationZ = ribbonW.RotationZ;
                                newWhite.ScaleX = ribbonW.ScaleX;
                                newWhite.ScaleY = ribbonW.ScaleY;
                                newWhite.X = STARTX[p] + PERX[a] + b * PERRIBBON;
                                newWhite.Y = STARTY[p];
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // The marker is a clone of the blue template with the ribbonWin texture, scaled 1.4
            // times and placed 0.11 higher in Z. X 1500 keeps it out of view until the first
            // highlight, and resetting lastRibbonChange gives a full interval before the first
            // automatic step.
            ribbonWinner = this.mSprites.FindByName("ribbonB").Clone<Sprite>();
            ribbonWinner.Texture = LORDELIO.LetterModels.ribbonWin;
            ribbonWinner.Visible = true;
            ribbonWinner.Name = "ribbonWinner";
            ribbonWinner.RotationZ = ribbonB.RotationZ;
            ribbonWinner.ScaleX = ribbonB.ScaleX * 1.4f;
            ribbonWinner.ScaleY = ribbonB.ScaleY * 1.4f;
            ribbonWinner.Z = ribbonWinner.Z + .11f;
            ribbonWinner.X = 1500;
            SpriteManager.AddToLayer(ribbonWinner, popupLayer);
            lastRibbonChange = FlatRedBall.TimeManager.SystemCurrentTime;
        }

        /// <summary>
        /// Wraps curPeriod and curRibbon into range, then finds the first player holding 3 points
        /// for that ribbon kind in that period. It moves ribbonWinner onto that slot and writes
        /// "ribbon: player - value" into dialogText. If no player has 3 points, the marker and text
        /// stay as they were.
        /// </summary>
        private void UpdateRibbonWinners()
        {
            float PERRIBBON = 25;
            if (STARTX.Count < 2)
            {
                FillRibbonLocations();
            }
            // Last period to browse. With curRound 2, the result is 0 while the race is unfinished
            // and 1 once it is finished. With curRound 1 it is 0 either way, and with curRound 0
            // it is -1.
            int lastRound = LORDELIO.GameData.curRound - 1;
            if(lastRound > 0 && LORDELIO.Race.raceFinished == false)
            {
                lastRound -= 1;
            }
            // Periods wrap both ways: stepping past lastRound goes to 0, and stepping below 0 goes
            // to lastRound. When lastRound is -1, curPeriod is forced to -1 and the range test
            // below shows nothing.
            if (curPeriod > lastRound)
            {
                curPeriod = 0;
            }
            if (curPeriod < 0)
            {
                curPeriod = lastRound;
            }
            
            if(lastRound < 0)
            {
                curPeriod = lastRound;
            }
            int i = curPeriod;
            // Only periods 0 to 2 are drawn, matching the three PERX entries.
            if( i >= 0 && i <= 2)
            {
                // Same wrap for the ribbon kind, within the length of Ribbons.RibbonName.
                if (curRibbon >= LORDELIO.Ribbons.RibbonName.Length)
                {
                    curRibbon = 0;
                }
                if (curRibbon < 0)
                {
                    curRibbon = LORDELIO.Ribbons.RibbonName.Length - 1;
                }
                int j = curRibbon;
                {
                    for (int p = 0; p < LORDELIO.GameData.Player.Count; p++)
                    {
                        if (LORDELIO.GameData.Player[p].avatar.GameStat.Period[i].RibbonsEarned.GetRibbonPoints(
                            (LORDELIO.RibbonName)j) == 3)
                        {
                            this.ribbonWinner.Visible = true;
                            this.ribbonWinner.X = STARTX[p] + PERX[i] + j * PERRIBBON;
                            this.ribbonWinner.Y = STARTY[p];
                            this.ribbonWinner.ForceUpdateDependencies();
                            this.mTexts.FindByName("dialogText").DisplayText = (LORDELIO.Ribbons.RibbonName[curRibbon] + ": " + LORDELIO.GameData.Player[p].Name + " - ");
                            // Appends the period stat that matches the ribbon kind. LongestWord
                            // reads avatar.LongestWord[i] instead of a Period field, and a kind
                            // not listed gets nothing after the dash.
                            switch ((LORDELIO.RibbonName)j)
                            {
                                default:
                                    break;
                                case LORDELIO.RibbonName.BestWordScore:
                                    this.mTexts.FindByName("dialogText").DisplayText += LORDELIO.GameData.Player[p].avatar.GameStat.Period[i].BestWordScore;
                                    break;
                                case LORDELIO.RibbonName.Defense:
                                    this.mTexts.FindByName("dialogText").DisplayText += LORDELIO.GameData.Player[p].avatar.GameStat.Period[i].Defense;
                                    break;
                                case LORDELIO.RibbonName.Knockouts:
                                    this.mTexts.FindByName("dialogText").DisplayText += LORDELIO.GameData.Player[p].avatar.GameStat.Period[i].Knockouts;
                                    break;
                                case LORDELIO.RibbonName.LongestWord:
                                    this.mTexts.FindByName("dialogText").DisplayText += LORDELIO.GameData.Player[p].avatar.LongestWord[i];
                                    break;
                                case LORDELIO.RibbonName.MostLetters:
                                    this.mTexts.FindByName("dialogText").DisplayText += LORDELIO.GameData.Player[p].avatar.GameStat.Period[i].Letters;
                                    break;
                                case LORDELIO.RibbonName.MostWords:
                                    this.mTexts.FindByName("dialogText").DisplayText += LORDELIO.GameData.Player[p].avatar.GameStat.Period[i].Words;
                                    break;
                                case LORDELIO.RibbonName.Score:
                                    this.mTexts.FindByName("dialogText").DisplayText += LORDELIO.GameData.Player[p].avatar.GameStat.Period[i].Score;
                                    break;
                                case LORDELIO.RibbonName.TotalWordLength:
                                    this.mTexts.FindByName("dialogText").DisplayText += LORDELIO.GameData.Player[p].avatar.GameStat.Period[i].TotalWordLength;
                                    break;
                                case LORDELIO.RibbonName.Twirls:
                                    this.mTexts.FindByName("dialogText").DisplayText += LORDELIO.GameData.Player[p].avatar.GameStat.Period[i].Twirls;
                                    break;
                            }
                            // Stops at the first player with a blue ribbon, so only one winner is
                            // marked per step.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when Yes, No, Back or Start is pressed. The overlay is hidden and returned to its
        /// saved depth before one of three outcomes: show the next queued page, replace a tutorial
        /// page with its real view, or close.
        /// </summary>
        private void ActivityIsOver()
        {
            AvatarWordWaveGame.howToPlay.Position.Z = controlsOrgZ;
            AvatarWordWaveGame.howToPlay.AlphaRate = 0.0f;
            AvatarWordWaveGame.howToPlay.Alpha = 1;
            AvatarWordWaveGame.howToPlay.Visible = false;
            if (DialogScreen.additionalTexts.Count > 0)
            {
                // The next page reuses the loaded scene, so the labels and layout stay the same.
                // Result keeps the value from this press, and IsActivityFinished stays false.
                DialogScreen.Text = DialogScreen.additionalTexts[0];
                DialogScreen.additionalTexts.RemoveAt(0);
                this.mTexts.FindByName("dialogText").DisplayText = DialogScreen.Text;
                this.IsActivityFinished = false;
            }
            else if(ShowRibbonTutorial || ShowStatsTutorial)
            {
                // A tutorial page is dismissed by any of the four buttons. The page is already
                // marked shown, so Initialize now loads the real Ribbon or Stats scene. Initialize
                // also resets Result to Cancel, so pressing Skip Tutorial leaves Cancel, not No.
                UnloadScene();
                if (ShowStatsTutorial)
                {
                    ShowStatsTutorial = false;
                    DialogScreen.dlgType = DialogType.Stats;
                    DialogScreen.Text = "Match Statistics";
                }
                else
                {
                    ShowRibbonTutorial = false;
                    DialogScreen.dlgType = DialogType.Ribbon;
                    DialogScreen.Text = "Ribbons Earned";
                }

                // The labels are restored before Initialize reads them.
                DialogScreen.Yes = orgYes;
                DialogScreen.No = orgNo;
                SpriteManager.Cameras[DialogScreen.Camera].RemoveLayer(popupLayer);
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                Initialize(true);
            }
            else
            {
                // Final close: the layer leaves the camera, the framework sees IsActivityFinished,
                // and isUp tells callers the popup is gone.
                SpriteManager.Cameras[DialogScreen.Camera].RemoveLayer(popupLayer);
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                this.IsActivityFinished = true;
                DialogScreen.isUp = false;
            }
        }

        /// <summary>
        /// Per frame: poll the pad, fill or auto-advance the board, handle navigation, the overlay
        /// and the close buttons, then sound and the view switch. Copying the is-flags into the
        /// was-flags at the very end is what makes each press count in one frame only.
        /// </summary>
        public override void Activity(bool firstTimeCalled)
        {
            base.Activity(firstTimeCalled);
            DialogScreen.WantsFRBupdate = false;
            UpdateStates();
            if(this.runUpdate)
            {
                // On the first frame after Initialize only the fill runs, because of the else
                // below, so the timed advance starts on a later frame.
                this.runUpdate = false;
                if(DialogScreen.dlgType == DialogType.Stats)
                {
                    this.UpdateStats();
                }
                if (DialogScreen.dlgType == DialogType.Ribbon)
                {
                    this.UpdateRibbons();
                }
            }
            else if (DialogScreen.dlgType == DialogType.Ribbon && FlatRedBall.TimeManager.SystemCurrentTime >= lastRibbonChange + ribbonChangeTime)
            {
                // Timed step: moves to the next ribbon kind. After the last kind it wraps to 0 and
                // moves to the next period, which UpdateRibbonWinners wraps past the last one.
                lastRibbonChange = FlatRedBall.TimeManager.SystemCurrentTime;
                    curRibbon++;
                    if (curRibbon >= LORDELIO.Ribbons.RibbonName.Length)
                    {
                        curRibbon = 0;
                        curPeriod++;
                    }
                    this.UpdateRibbonWinners();
            }
            
            if(DialogScreen.dlgType == DialogType.Ribbon)
            {
                // A right press steps forward like the timer. A left press steps back, wrapping to
                // the last kind of the previous period. Both reset the timer.
                if (this.isRightDown && this.wasRightDown == false)
                {
                    lastRibbonChange = FlatRedBall.TimeManager.SystemCurrentTime;
                    curRibbon++;
                    if (curRibbon >= LORDELIO.Ribbons.RibbonName.Length)
                    {
                        curRibbon = 0;
                        curPeriod++;
                    }
                    this.UpdateRibbonWinners();
                }
                else if (this.isLeftDown && this.wasLeftDown == false)
                {
                    lastRibbonChange = FlatRedBall.TimeManager.SystemCurrentTime;
                    curRibbon--;
                    if (curRibbon < 0)
                    {
                        curRibbon = LORDELIO.Ribbons.RibbonName.Length - 1;
                        curPeriod--;
                    }
                    this.UpdateRibbonWinners();
                }
            }
            // Set every frame. While a trigger or shoulder is held, the overlay is raised to newZ,
            // made opaque and shown. Otherwise it is put back at controlsOrgZ and hidden.
            if (isOtherDown)
            {
                AvatarWordWaveGame.howToPlay.Position.Z = newZ;
                AvatarWordWaveGame.howToPlay.AlphaRate = 0.0f;
                AvatarWordWaveGame.howToPlay.Alpha = 1;
                AvatarWordWaveGame.howToPlay.Visible = true;
            }
            else
            {
                AvatarWordWaveGame.howToPlay.Position.Z = controlsOrgZ;
                AvatarWordWaveGame.howToPlay.AlphaRate = 0.0f;
                AvatarWordWaveGame.howToPlay.Alpha = 1;
                AvatarWordWaveGame.howToPlay.Visible = false;
            }
            // Only one closing button is handled per frame, in the order Yes, No, Cancel, Start.
            // For example, A and B pressed in the same frame give Yes.
            if (isYesDown && wasYesDown == false)
            {
                DialogScreen.Result = DlgResult.Yes;
                this.ActivityIsOver();
            }
            else if (isNoDown && wasNoDown == false)
            {
                
                DialogScreen.Result = DlgResult.No;
                this.ActivityIsOver();
            }
            else if (isCancelDown && wasCancelDown == false)
            {
                DialogScreen.Result = DlgResult.Cancel;
                this.ActivityIsOver();
            }
            else if (isStartDown && wasStartDown == false)
            {
                DialogScreen.Result = DlgResult.Start;
                this.ActivityIsOver();
            }
            // Y toggles SoundVolume: any value below 100 becomes 100, and 100 or more becomes 0.
            // The static Sound text carries the state into later dialogs, and the scene must
            // contain toggleSound here.
            if (isYdown && wasYdown == false)
            {
                if (LORDELIO.GameData.SoundVolume < 100)
                {
                    LORDELIO.GameData.SoundVolume = 100;
                    DialogScreen.Sound = "Sound is ON";
                }
                else
                {
                    LORDELIO.GameData.SoundVolume = 0;
                    DialogScreen.Sound = "Sound is OFF";
                }
                this.mTexts.FindByName("toggleSound").DisplayText = Sound;
            }
            // X swaps between the Ribbon and Stats views. The scene and marker are removed, the
            // type and heading are flipped, and Initialize runs on a new layer. In tutorial mode,
            // the first visit to a view can show its tutorial page first.
            if (isXdown && wasXdown == false)
            {
                if( DialogScreen.dlgType == DialogType.Ribbon || DialogScreen.dlgType == DialogType.Stats)
                {
                    this.UnloadScene();
                    if(DialogScreen.dlgType == DialogType.Ribbon)
                    {
                        DialogScreen.dlgType = DialogType.Stats;
                        DialogScreen.Text = "Match Statistics";
                    }
                    else
                    {
                        DialogScreen.dlgType = DialogType.Ribbon;
                        DialogScreen.Text = "Ribbons Earned";
                    }



                    SpriteManager.RemoveSprite(ribbonWinner);

                    SpriteManager.Cameras[DialogScreen.Camera].RemoveLayer(popupLayer);
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    Initialize(true);
                }
            }

            // Saved last, after every handler above has compared against the previous frame's
            // values.
            this.wasYesDown = isYesDown;
            this.wasNoDown = isNoDown;
            this.wasCancelDown = isCancelDown;
            this.wasStartDown = isStartDown;
            this.wasXdown = isXdown;
            this.wasYdown = isYdown;
            this.wasLeftDown = this.isLeftDown;
            this.wasRightDown = this.isRightDown;
        }

        /// <summary>
        /// ribbonWinner exists only once a Ribbon view has been filled, so its removal sits in a
        /// try that ignores any exception. base.Destroy runs regardless.
        /// </summary>
        public override void Destroy()
        {
            try
            {
                SpriteManager.RemoveSprite(ribbonWinner);
            }
            catch
            {
            }
            base.Destroy();
        }
    }
}
