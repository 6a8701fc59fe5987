/*
 * Builds and drives one player's quarter-screen HUD. The constructor loads a per-player copy of
 * the HUD scene, places it in one of four screen corners and looks up every sprite and text it
 * later changes. Each frame, Update redraws the score, energy, booster and ammo icons from
 * GameData.Player[pNum].avatar and advances the award banner timer. Once Race.startedRace is set,
 * Update also feeds either the AI or that player's gamepad into the PlayerLetters word builder. A
 * submitted word goes through SubmittedWord, which multiplies the score, spends ammo, updates the
 * round's stats and queues awards that AwardUpdates then shows one at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Input;
using FlatRedBall.Math.Geometry;

namespace LORDELIO
{
    /// <summary>
    /// Per-frame reads go through GameData.Player[pNum], while the constructor reads only the
    /// player passed to it, so num is expected to be that player's index in GameData.Player.
    /// </summary>
    public class IndividualHUD
    {
        /// <summary>
        /// Award banner timing state: while lastAwardFinish is greater than lastAwardStart no
        /// banner is showing. Starting a banner stamps lastAwardStart with the current time and
        /// hiding it stamps lastAwardFinish, and the initial 0 and 1 make the HUD begin idle.
        /// </summary>
        double lastAwardStart = 0;
        double lastAwardFinish = 1;
        Sprite awardG;
        Sprite awardS;
        Sprite awardB;
        Sprite awardBack;
        Text awardT;
        /// <summary>
        /// Queued Award values stored as ints; they index Awards.awardName and Awards.awardType,
        /// and AwardUpdates takes them from the front, oldest first.
        /// </summary>
        List<int> awardQueue = new List<int>();
        /// <summary>
        /// Shown instead of the award name while GameData.IsTrialMode is set.
        /// </summary>
        string awardTrial = "Buy Now for Award";

        int pNum = -1;

        /// <summary>
        /// Read from the scene's background sprite, so it follows wherever the attached scene has
        /// been moved.
        /// </summary>
        public Vector3 Center
        {
            get
            {
                return (background.Position);
            }
        }

        public void SetCenter(Camera cam, Vector3 center)
        {
        }
        /// <summary>
        /// Per-player copy of the HUD scene, added to the camera's layer and attached to the Circle
        /// created in the constructor.
        /// </summary>
        protected Scene hud;
        /// <summary>
        /// The scene must contain every sprite and text name looked up below, and the HUD and
        /// LetterModels textures must already be loaded, because each found object is modified
        /// straight away.
        /// </summary>
        public IndividualHUD(Camera cam, int num, Players player)
        {
            pNum = num;
            Circle main = new Circle();            
            hud = FlatRedBallServices.Load<Scene>(@"Content\HUD.scnx", "Player" + num.ToString());
            hud.AddToManagers(cam.Layer);
            // Attaching with relative positions kept lets the switch below move the whole HUD by
            // setting only main.Position.
            hud.AttachTo(main, true);
            // Players 0 and 1 sit on the top row (y 306) and 2 and 3 on the bottom row (y -206),
            // with even numbers on the left (x -544) and odd on the right (x 44); any other num
            // leaves main where new Circle() put it.
            switch (num)
            {
                case 0:
                    main.Position = new Vector3(-544, 306, 0);
                    break;
                
                case 1:
                    main.Position = new Vector3(44, 306, 0);
                    break;
                
                case 2:
                    main.Position = new Vector3(-544, -206, 0);
                    break;
                
                case 3:
                    main.Position = new Vector3(44, -206, 0);
                    break;

            }
            Letters = new PlayerLetters(num, hud);

            background = hud.Sprites.FindByName("background");
            energy = hud.Sprites.FindByName("energy");
            // The bar starts full and green: a ScaleX of 40 and green 1 are what Update produces
            // for a health of 100.
            energy.Texture = HUD.bar;
            energy.ScaleX = 40.0f;
            energy.ScaleY = 10.0f;
            energy.ColorOperation = ColorOperation.Color;

            energy.Red = 0.0f;
            energy.Blue = 0.0f;
            energy.Green = 1.0f;

            // Slot i is shown when the avatar holds more than i boosters, so these five sprites
            // display at most five.
            booster = new List<Sprite>(3);
            booster.Add(hud.Sprites.FindByName("booster1"));
            booster.Add(hud.Sprites.FindByName("booster2"));
            booster.Add(hud.Sprites.FindByName("booster3"));
            booster.Add(hud.Sprites.FindByName("booster4"));
            booster.Add(hud.Sprites.FindByName("booster5"));
            foreach (Sprite b in booster)
            {
                b.Texture = HUD.booster;
                b.ScaleX = b.ScaleY = 15;
                b.Visible = false;
            }

            // Index 4 of this list also serves as the pulsing combo marker that Update and
            // SubmittedWord animate.
            primaryAmmo = new List<Sprite>(3);
            primaryAmmo.Add(hud.Sprites.FindByName("primary1"));
            primaryAmmo.Add(hud.Sprites.FindByName("primary2"));
            primaryAmmo.Add(hud.Sprites.FindByName("primary3"));
            primaryAmmo.Add(hud.Sprites.FindByName("primary4"));
            primaryAmmo.Add(hud.Sprites.FindByName("primary5"));
            foreach (Sprite p in primaryAmmo)
            {
                p.Texture = HUD.primaryAmmo;
                p.ScaleX = p.ScaleY = 10;
                p.Visible = false;
            }

            // Index 4 here is the secondary combo marker, animated like primaryAmmo[4] but over
            // the shorter 5-second window.
            secondaryAmmo = new List<Sprite>(3);
            secondaryAmmo.Add(hud.Sprites.FindByName("secondary1"));
            secondaryAmmo.Add(hud.Sprites.FindByName("secondary2"));
            secondaryAmmo.Add(hud.Sprites.FindByName("secondary3"));
            secondaryAmmo.Add(hud.Sprites.FindByName("secondary4"));
            secondaryAmmo.Add(hud.Sprites.FindByName("secondary5"));
            foreach (Sprite s in secondaryAmmo)
            {
                s.Texture = HUD.secondaryAmmo;
                s.ScaleX = s.ScaleY = 10;
                s.Visible = false;
            }

            // Every scene text gets the Arial font before the individual texts are looked up
            // below.
            foreach (Text t in hud.Texts)
            {
                t.Font = MyFonts.FindByName("Arial");
            }
            score = hud.Texts.FindByName("score");
            hud.Texts.FindByName("name").DisplayText = player.Name;
            // Strings.doubleDigits is indexed by the level, so the level must lie within that
            // table.
            hud.Texts.FindByName("level").DisplayText = Strings.doubleDigits[player.Level];
            gamerPic = hud.Sprites.FindByName("gamerpic");

            
            // Without a gamer, or when the profile picture cannot be read, the slot becomes the
            // plain bar texture tinted with the player's colour; both paths end at the same
            // 32-unit scale.
            if (player.gamer != null)
            {
                try
                {
                    // The stream is disposed as soon as the texture has been created from it.
                    using (System.IO.Stream picture = player.gamer.GetProfile().GetGamerPicture())
                        gamerPic.Texture = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(FlatRedBallServices.GraphicsDevice, picture);
                }
                catch
                {
                    gamerPic.Texture = HUD.bar;
                    gamerPic.ColorOperation = ColorOperation.Color;
                    gamerPic.Red = player.color.R;
                    gamerPic.Blue = player.color.B;
                    gamerPic.Green = player.color.G;
                }
            }
            else
            {
                gamerPic.Texture = HUD.bar;
                gamerPic.ColorOperation = ColorOperation.Color;
                gamerPic.Red = player.color.R;
                gamerPic.Blue = player.color.B;
                gamerPic.Green = player.color.G;
            }
            gamerPic.ScaleX = gamerPic.ScaleY = 32;

            // Top-row players (0 and 1) use the banner and medal sprites whose names end in B or
            // bottom, and bottom-row players use those ending in T or top.
            if (pNum < 2)
            {
                awardT = hud.Texts.FindByName("awardB");
                awardBack = hud.Sprites.FindByName("digitalbannerB");

                awardG = hud.Sprites.FindByName("awardGbottom");
                awardS = hud.Sprites.FindByName("awardSbottom");
                awardB = hud.Sprites.FindByName("awardBbottom");
            }

            else
            {
                awardT = hud.Texts.FindByName("awardT");
                awardBack = hud.Sprites.FindByName("digitalbannerT");

                awardG = hud.Sprites.FindByName("awardGtop");
                awardS = hud.Sprites.FindByName("awardStop");
                awardB = hud.Sprites.FindByName("awardBtop"); 
            }

            // Each scale is read before the texture swap and written back afterwards, so the medal
            // sizes set in the scene survive whatever the Texture assignment does to them.
            float w = 0;
            float h = 0;
            w = awardB.ScaleX;
            h = awardB.ScaleY;
            awardB.Texture = LetterModels.awardB;
            awardB.ScaleX = w;
            awardB.ScaleY = h;

            w = awardS.ScaleX;
            h = awardS.ScaleY;
            awardS.Texture = LetterModels.awardS;
            awardS.ScaleX = w;
            awardS.ScaleY = h;

            w = awardG.ScaleX;
            h = awardG.ScaleY;
            awardG.Texture = LetterModels.awardG;
            awardG.ScaleX = w;
            awardG.ScaleY = h;

        }

        /// <summary>
        /// Numbers 0 to 4 are power-up pickups that are handled here and return true. Larger
        /// numbers are letters passed to PlayerLetters, and its result says whether the letter was
        /// taken. Every accepted pickup adds one to the current round's Letters stat.
        /// </summary>
        public bool PickUpLetter(int charNum)
        {
            bool retVal = false;
            // Negative numbers also take this branch: they match no case but are still counted and
            // return true.
            if (charNum <= 4)
            {
                switch (charNum)
                {
                    case 0:
                        GameData.Player[pNum].avatar.AddPowerUp(PowerUpType.Boost);
                        if (GameData.SoundVolume > 0)
                        {
                            GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.pickupBooster);
                        }
                        break;
                    case 1:
                        GameData.Player[pNum].avatar.AddPowerUp(PowerUpType.PrimaryAmmo);
                        if (GameData.SoundVolume > 0)
                        {
                            GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.pickupPrimary);
                        }
                        break;
                    case 2:
                        GameData.Player[pNum].avatar.AddPowerUp(PowerUpType.SecondaryAmmo);
                        if (GameData.SoundVolume > 0)
                        {
                            GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.pickupSecondary);
                        }
                        break;
                    case 3:
                        // Pickup 3 fires a word wave with fixed arguments; SubmittedWord makes the
                        // same call with values derived from the word.
                        GameData.Player[pNum].avatar.ExecuteWordWave(3.0f, 0.5f);
                        break;
                    case 4:
                        GameData.Player[pNum].avatar.FallDown(pNum);
                        break;
                }
                // Period is indexed by curRound - 1, so rounds are numbered from 1.
                GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].Letters++;
                // Only player 0 triggers this tutorial page, and only until Tutorial.shown marks
                // it as seen.
                if (Tutorial.IsTutorial && pNum == 0 && !Tutorial.shown[(int)TutorialPage.PowerUps])
                {
                    Tutorial.needToShow.Add(TutorialPage.PowerUps);
                }
                return true;
            } 

            retVal = Letters.PickUpLetter(charNum);
            if (retVal)
            {
                GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].Letters++;
                // The ready sound plays only for human players.
                if (GameData.SoundVolume > 0 && GameData.Player[pNum].playerType != PlayerType.AI)
                {
                    GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.Ready);
                 }
            }
            
            return retVal;
        }
        /// <summary>
        /// Passes -1 to discard every letter and 1 to discard one; the LeftShoulder button and a
        /// negative word score use the same single-letter call.
        /// </summary>
        public void LoseLetter(bool allLetters)
        {
            if (allLetters)
            {
                Letters.DiscardLetters(-1);
            }
            else
            {
                Letters.DiscardLetters(1);
            }
        }

        Sprite background;
        Sprite energy;
        Text score;
        public Sprite gamerPic;
        List<Sprite> booster;
        List<Sprite> primaryAmmo;
        List<Sprite> secondaryAmmo;
        PlayerLetters Letters; 

        /// <summary>
        /// Award timing runs first, so banners advance even before the race starts; reading input
        /// or running the AI happens only once Race.startedRace is true.
        /// </summary>
        public void Update(double displayTime)
        {
            AwardUpdates();
            score.DisplayText = Strings.doubleDigits[GameData.Player[pNum].avatar.score];
                // A health of 100 gives a bar 40 wide, fully green with no red, matching the
                // constructor's start; lower health shortens the bar toward 20 and shifts its
                // colour from green to red.
                energy.ScaleX = (GameData.Player[pNum].avatar.health / 100) * 20 + 20;
                energy.Red = (100 - GameData.Player[pNum].avatar.health) / 100;
                energy.Green = GameData.Player[pNum].avatar.health / 100;
            for(int i=0;i<booster.Count;i++)
            {
                // Booster is floored before the comparison, so a fractional value such as 2.7
                // shows two icons (slots 0 and 1).
                if(Math.Floor((double)GameData.Player[pNum].avatar.booster)>i)
                {
                    booster[i].Visible = true;
                }
                else
                {
                    booster[i].Visible = false;
                }
            }

            for (int i = 0; i < primaryAmmo.Count; i++)
            {
                if (GameData.Player[pNum].avatar.primaryAmmo > i)
                {
                    primaryAmmo[i].Visible = true;
                }
                else
                {
                    primaryAmmo[i].Visible = false;
                }
            }

            for (int i = 0; i < secondaryAmmo.Count; i++)
            {
                if (GameData.Player[pNum].avatar.secondaryAmmo > i)
                {
                    secondaryAmmo[i].Visible = true;
                }
                else
                {
                    secondaryAmmo[i].Visible = false;
                }
            }

            // While TimeSinceLastWord is under 10, the window that gives a 3x multiplier in
            // SubmittedWord, the fifth primary icon is forced visible and fades at 0.04 alpha per
            // second. It also pulses: its scale velocity turns negative above twice the first
            // icon's scale and positive below that scale, so it bounces between one and two times
            // that size.
            if (Letters.TimeSinceLastWord < 10)
            {
                primaryAmmo[4].Visible = true;
                primaryAmmo[4].AlphaRate = -.04f;
                if (primaryAmmo[4].ScaleX > (primaryAmmo[0].ScaleX * 2))
                {
                    primaryAmmo[4].ScaleXVelocity = -5;
                    primaryAmmo[4].ScaleYVelocity = -5;
                }
                else if (primaryAmmo[4].ScaleX < primaryAmmo[0].ScaleX)
                {
                    primaryAmmo[4].ScaleXVelocity = 5;
                    primaryAmmo[4].ScaleYVelocity = 5;
                }
            }
            else if (Letters.TimeSinceLastWord < 11)
            {
                primaryAmmo[4].AlphaRate = 0;
                primaryAmmo[4].Alpha = 1;
                primaryAmmo[4].ScaleXVelocity = 0;
                primaryAmmo[4].ScaleYVelocity = 0;
                primaryAmmo[4].ScaleX = primaryAmmo[0].ScaleX;
                primaryAmmo[4].ScaleY = primaryAmmo[0].ScaleY;
            }
            // The same pulse runs for the secondary icon over the 5-second window that gives the
            // 5x multiplier, fading twice as fast.
            if (Letters.TimeSinceLastWord < 5)
            {
                secondaryAmmo[4].Visible = true;
                secondaryAmmo[4].AlphaRate = -.08f;
                if (secondaryAmmo[4].ScaleX > (secondaryAmmo[0].ScaleX * 2))
                {
                    secondaryAmmo[4].ScaleXVelocity = -5;
                    secondaryAmmo[4].ScaleYVelocity = -5;
                }
                else if (secondaryAmmo[4].ScaleX < secondaryAmmo[0].ScaleX)
                {
                    secondaryAmmo[4].ScaleXVelocity = 5;
                    secondaryAmmo[4].ScaleYVelocity = 5;
                }
            }
            else if (Letters.TimeSinceLastWord < 6)
            {
                secondaryAmmo[4].AlphaRate = 0;
                secondaryAmmo[4].Alpha = 1;
                secondaryAmmo[4].ScaleXVelocity = 0;
                secondaryAmmo[4].ScaleYVelocity = 0;
                secondaryAmmo[4].ScaleX = secondaryAmmo[0].ScaleX;
                secondaryAmmo[4].ScaleY = secondaryAmmo[0].ScaleY;
            }

            if (Race.startedRace)
            {
                if (GameData.Player[pNum].playerType == PlayerType.AI)
                {
                    // The AI acts once (10 - Throw) * 0.1 seconds have passed since
                    // Letters.lastTimeMoved; a Throw of 7 gives 0.3 seconds. When Letters.AI
                    // returns true, the word goes through the same SubmittedWord path as a
                    // human's.
                    if (TimeManager.CurrentTime >= ((10 - GameData.Player[pNum].avatar.Throw) * 0.1) + Letters.lastTimeMoved)
                    {
                        if (Letters.AI())
                        {
                            SubmittedWord();
                        }
                    }
                }
                else
                {
                    // The right stick acts as a D-pad with repeat timings of .3 and .15 seconds:
                    // left and right move the highlight, and up and down cycle letters. X toggles
                    // the selection, LeftTrigger submits and LeftShoulder discards one letter.
                    if (InputManager.Xbox360GamePads[(int)GameData.Player[pNum].pIndex].RightStick.AsDPadPushedRepeatRate(FlatRedBall.Input.Xbox360GamePad.DPadDirection.Right, .3, .15))
                    {
                        Letters.MoveHighlight(1);
                    }

                    if (InputManager.Xbox360GamePads[(int)GameData.Player[pNum].pIndex].RightStick.AsDPadPushedRepeatRate(FlatRedBall.Input.Xbox360GamePad.DPadDirection.Left, .3, .15))
                    {
                        Letters.MoveHighlight(-1);
                    }

                    if (InputManager.Xbox360GamePads[(int)GameData.Player[pNum].pIndex].ButtonPushed(Xbox360GamePad.Button.X))
                    {
                        Letters.ToggleSelected();
                    }

                    if (InputManager.Xbox360GamePads[(int)GameData.Player[pNum].pIndex].RightStick.AsDPadPushedRepeatRate(FlatRedBall.Input.Xbox360GamePad.DPadDirection.Up, .3, .15))
                    {
                        Letters.CycleLetters(true);
                    }

                    if (InputManager.Xbox360GamePads[(int)GameData.Player[pNum].pIndex].RightStick.AsDPadPushedRepeatRate(FlatRedBall.Input.Xbox360GamePad.DPadDirection.Down, .3, .15))
                    {
                        Letters.CycleLetters(false);
                    }

                    if (InputManager.Xbox360GamePads[(int)GameData.Player[pNum].pIndex].ButtonPushed(Xbox360GamePad.Button.LeftTrigger))
                    {
                        SubmittedWord();
                    }

                    if (InputManager.Xbox360GamePads[(int)GameData.Player[pNum].pIndex].ButtonPushed(Xbox360GamePad.Button.LeftShoulder))
                    {
                        Letters.DiscardLetters(1);
                    }
                }
            }
        }

        /// <summary>
        /// Each award runs through three steps. A banner starts when none is showing, the last one
        /// finished more than 2 seconds ago and the queue is not empty; it starts fading once it is
        /// more than 4 seconds old and is hidden after 6 seconds. Example: a banner starting at t =
        /// 10 fades after 14 and hides after 16, and the next queued award can start after 18.
        /// </summary>
        private void AwardUpdates()
        {
            if (lastAwardFinish > lastAwardStart && lastAwardFinish < TimeManager.CurrentTime - 2 && awardQueue.Count > 0)
            {
                awardT.DisplayText = Awards.awardName[awardQueue[0]];
                if (GameData.IsTrialMode)
                { awardT.DisplayText = awardTrial; }
                awardT.Visible = true;
                awardT.Alpha = 0;
                awardT.AlphaRate = 10;

                awardBack.Visible = true;
                awardBack.Alpha = 0;
                awardBack.AlphaRate = 20;

                // Only the medal matching the award's type fades in and spins; any other type
                // value shows just the text and banner.
                switch (Awards.awardType[awardQueue[0]])
                {
                    case (int)AwardType.Bronze:       
                        awardB.Visible = true;
                        awardB.Alpha = 0;
                        awardB.AlphaRate = 15;
                        awardB.RelativeRotationXVelocity = 5;
                        break;
                    case (int)AwardType.Silver:                       
                        awardS.Visible = true;
                        awardS.Alpha = 0;
                        awardS.AlphaRate = 15;
                        awardS.RelativeRotationXVelocity = 5;
                        break;
                    case (int)AwardType.Gold:
                        awardG.Visible = true;
                        awardG.Alpha = 0;
                        awardG.AlphaRate = 15;
                        awardG.RelativeRotationXVelocity = 5;
                        break;

                }
                // Moving lastAwardStart past lastAwardFinish enters the showing state, which
                // blocks the start branch until the banner is hidden.
                lastAwardStart = TimeManager.CurrentTime;
                awardQueue.RemoveAt(0);
                if (GameData.SoundVolume > 0)
                {
                    GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.BestLap);
                }
            }
            if (lastAwardStart > lastAwardFinish && lastAwardStart < TimeManager.CurrentTime-4)
            {
                // The AlphaRate check makes the fade-out run only once, because after
                // awardT.AlphaRate is set to -10 this branch is skipped on later frames.
                if (awardT.AlphaRate > 0)
                {
                    if (Tutorial.IsTutorial && pNum == 0 && !Tutorial.shown[(int)TutorialPage.Awards1])
                    {
                        Tutorial.needToShow.Add(TutorialPage.Awards1);
                    }
                    awardT.AlphaRate = -10;
                    awardS.AlphaRate = -10;
                    awardS.RelativeRotationXVelocity = -awardS.RelativeRotationXVelocity;
                    awardG.AlphaRate = -10;
                    awardG.RelativeRotationXVelocity = -awardG.RelativeRotationXVelocity;
                    awardB.AlphaRate = -10;
                    awardB.RelativeRotationXVelocity = -awardB.RelativeRotationXVelocity;
                    awardBack.AlphaRate = -10;
                }
            }
            // After 6 seconds everything is hidden and lastAwardFinish is stamped, returning to
            // the idle state from which the 2-second gap is measured.
            if (lastAwardStart > lastAwardFinish && lastAwardStart < TimeManager.CurrentTime - 6)
            {
                awardT.Visible = false;
                awardBack.Visible = false;

                awardG.Visible = false;
                awardS.Visible = false;
                awardB.Visible = false;
                lastAwardFinish = TimeManager.CurrentTime;
            }
        }

        /// <summary>
        /// Nothing is filtered here; SubmittedWord queues an award only when SetAward returns true
        /// for it.
        /// </summary>
        public void AddToAwardQueue(Award awardEarned)
        {
            awardQueue.Add((int)awardEarned);
        }

        /// <summary>
        /// The multiplier starts at 1, becomes 3 when the previous word was under 10 seconds ago,
        /// and becomes 5 under 5 seconds, which also marks a tsunami. A scoring word then adds 2 if
        /// it spends a secondary ammo and 1 if it spends a primary ammo. Example: a 4-point word 3
        /// seconds after the last, with both ammo types, scores 4 * (5 + 2 + 1) = 32.
        /// </summary>
        private void SubmittedWord()
        {
            bool tsunami = false;
            int mult = 1;
            if (Letters.TimeSinceLastWord < 10)
            {
                mult = 3;
            }
            if (Letters.TimeSinceLastWord < 5)
            {
                mult = 5;
                tsunami = true;
            }
            // A positive result scores; a negative one discards a letter with a hit sound; zero
            // changes nothing.
            int wordScore = Letters.SubmitWord();
            if (wordScore > 0)
            {
                if (GameData.Player[pNum].avatar.secondaryAmmo > 0)
                {
                    mult += 2;
                    GameData.Player[pNum].avatar.secondaryAmmo--;
                }
                if (GameData.Player[pNum].avatar.primaryAmmo > 0)
                {
                    mult++;
                    GameData.Player[pNum].avatar.primaryAmmo--;
                }
                wordScore = wordScore * mult;
                GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].Score += wordScore;
                GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].Words++;
                // Experience is 1 per word plus 1 for each letter beyond four, so a six-letter
                // word earns 3.
                GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].Experience++;
                GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].TotalWordLength += Letters.LastWordLength;
                if (Letters.LastWordLength >= 5)
                {
                    GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].LongWords++;
                    GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].Experience += (Letters.LastWordLength - 4);
                }
                if (wordScore > GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].BestWordScore)
                {
                    GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].BestWordScore = wordScore;
                    GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound - 1].BestWord =Letters.LastWord;
                }
                if (Letters.LastWordLength > GameData.Player[pNum].avatar.LongestWord[GameData.curRound - 1])
                {
                    GameData.Player[pNum].avatar.LongestWord[GameData.curRound - 1] = Letters.LastWordLength;
                }

                GameData.Player[pNum].avatar.AddPowerUp(PowerUpType.Boost);

                // The second argument falls as the score rises. Clamping the score to 10..80 keeps
                // it between 0.45 and 0.10; a score of 32 gives (100 - 32) * .005 = 0.34.
                GameData.Player[pNum].avatar.ExecuteWordWave(Letters.LastWordLength, (100-MathHelper.Clamp(wordScore, 10, 80))*.005f);

                if (GameData.SoundVolume > 0 && GameData.Player[pNum].playerType != PlayerType.AI)
                {
                    if (tsunami)
                    {
                        GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.CrowdClapCheer);
                    }
                    else
                    {
                        GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.CrowdCheer);
                    }
                }

                if (Tutorial.IsTutorial && pNum != 0 && !Tutorial.shown[(int)TutorialPage.WordWave])
                {
                    Tutorial.needToShow.Add(TutorialPage.WordWave);
                }
                // Any word shorter than four letters clears this round's No3 flag.
                if (Letters.LastWordLength < 4)
                {
                    GameData.Player[pNum].avatar.No3[GameData.curRound-1] = false;
                }
                // Each award is queued and its experience added only when SetAward returns true
                // for it.
                if (Letters.LastWordLength == 4 && GameData.Player[pNum].avatar.Awarded.SetAward(Award.FourLetterWord, true))
                {
                    AddToAwardQueue(Award.FourLetterWord);
                    GameData.Player[pNum].avatar.GameStat.AddToExperienceForAward(GameData.Player[pNum].Level, GameData.Player[pNum].Experience, GameData.curRound-1);
                }
                if (Letters.LastWordLength == 5 && GameData.Player[pNum].avatar.Awarded.SetAward(Award.FiveLetterWord, true))
                {
                    AddToAwardQueue(Award.FiveLetterWord);
                    GameData.Player[pNum].avatar.GameStat.AddToExperienceForAward(GameData.Player[pNum].Level, GameData.Player[pNum].Experience, GameData.curRound - 1);
                }
                if (Letters.LastWordLength == 6 && GameData.Player[pNum].avatar.Awarded.SetAward(Award.SixLetterWord, true))
                {
                    AddToAwardQueue(Award.SixLetterWord);
                    GameData.Player[pNum].avatar.GameStat.AddToExperienceForAward(GameData.Player[pNum].Level, GameData.Player[pNum].Experience, GameData.curRound - 1);
                }
                if (Letters.LastWordLength == 7 && GameData.Player[pNum].avatar.Awarded.SetAward(Award.SevenLetterWord, true))
                {
                    AddToAwardQueue(Award.SevenLetterWord);
                    GameData.Player[pNum].avatar.GameStat.AddToExperienceForAward(GameData.Player[pNum].Level, GameData.Player[pNum].Experience, GameData.curRound - 1);
                }
                // WaveMaker is checked when the round's Words count is exactly 7, that is, on the
                // seventh word of the round.
                if (GameData.Player[pNum].avatar.GameStat.Period[GameData.curRound-1].Words == 7 && GameData.Player[pNum].avatar.Awarded.SetAward(Award.WaveMaker, true))
                {
                    AddToAwardQueue(Award.WaveMaker);
                    GameData.Player[pNum].avatar.GameStat.AddToExperienceForAward(GameData.Player[pNum].Level, GameData.Player[pNum].Experience, GameData.curRound - 1);
                }
                if (tsunami)
                {
                    GameData.Player[pNum].avatar.tsunami[GameData.curRound - 1] = true;
                    if (GameData.Player[pNum].avatar.Awarded.SetAward(Award.WaveWhirlwind, true))
                    {
                        AddToAwardQueue(Award.WaveWhirlwind);
                        GameData.Player[pNum].avatar.GameStat.AddToExperienceForAward(GameData.Player[pNum].Level, GameData.Player[pNum].Experience, GameData.curRound - 1);
                    }
                    // TsunamiMaker needs the tsunami flag in rounds 0, 1 and 2 of the array and is
                    // checked only in round 3.
                    if (GameData.curRound == 3 && 
                        GameData.Player[pNum].avatar.tsunami[0] && 
                        GameData.Player[pNum].avatar.tsunami[1] && 
                        GameData.Player[pNum].avatar.tsunami[2] && 
                        GameData.Player[pNum].avatar.Awarded.SetAward(Award.TsunamiMaker, true))
                    {
                        AddToAwardQueue(Award.TsunamiMaker);
                        GameData.Player[pNum].avatar.GameStat.AddToExperienceForAward(GameData.Player[pNum].Level, GameData.Player[pNum].Experience, GameData.curRound - 1);
                    }
                }
                // The current word was already counted in this round's LongWords above, so the
                // round-3 check passes when the two earlier rounds each have a long word.
                if (Letters.LastWordLength >= 5 &&
                    GameData.curRound == 3 &&
                    GameData.Player[pNum].avatar.GameStat.Period[0].LongWords > 0 &&
                    GameData.Player[pNum].avatar.GameStat.Period[1].LongWords > 0 &&
                    GameData.Player[pNum].avatar.GameStat.Period[2].LongWords > 0 &&
                    GameData.Player[pNum].avatar.Awarded.SetAward(Award.WordlyWise, true))
                {
                    AddToAwardQueue(Award.WordlyWise);
                    GameData.Player[pNum].avatar.GameStat.AddToExperienceForAward(GameData.Player[pNum].Level, GameData.Player[pNum].Experience, GameData.curRound - 1);
                }
                // Both combo pulses restart from normal size and full alpha, growing, so the
                // Update windows after this word animate from a fresh start.
                primaryAmmo[4].AlphaRate = -.04f;
                primaryAmmo[4].Alpha = 1;
                primaryAmmo[4].ScaleXVelocity = 5;
                primaryAmmo[4].ScaleYVelocity = 5;
                primaryAmmo[4].ScaleX = primaryAmmo[0].ScaleX;
                primaryAmmo[4].ScaleY = primaryAmmo[0].ScaleY;

                secondaryAmmo[4].AlphaRate = -.08f;
                secondaryAmmo[4].Alpha = 1;
                secondaryAmmo[4].ScaleXVelocity = 5;
                secondaryAmmo[4].ScaleYVelocity = 5;
                secondaryAmmo[4].ScaleX = secondaryAmmo[0].ScaleX;
                secondaryAmmo[4].ScaleY = secondaryAmmo[0].ScaleY;

                // An AI's own word adjusts only its own speed; a human's word adjusts every AI
                // player.
                if (GameData.Player[pNum].playerType == PlayerType.AI)
                {
                    GameData.Player[pNum].avatar.AdjustWordSpeed();
                }
                else
                {
                    for (int i = 0; i < GameData.Player.Count; i++)
                    {
                        if (GameData.Player[i].playerType == PlayerType.AI)
                        {
                            GameData.Player[i].avatar.AdjustWordSpeed();
                        }
                    }
                }
            }
            else
            {
                if (wordScore < 0)
                {
                    Letters.DiscardLetters(1);
                    if (GameData.SoundVolume > 0)
                    {
                        GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.Hit);
                    }
                }
            }

        }
    }
}
