/*
 * Runs the startup splash sequence as a FlatRedBall screen. Initialize loads the splash scene,
 * saves the shared camera's state, and then fixes the camera in place. Activity is a
 * frame-by-frame state machine that moves through four stages: the first splash, a second group of
 * sprites, the introduction game state, and an animated "loading" title. Each stage begins after a
 * timeout or a gamepad button press. The double timestamps record when each stage began, and a
 * value of zero means that stage has not started. Destroy removes the sprites this screen created
 * and writes the saved camera state back.
 */
using System;
using FlatRedBall;
using FlatRedBall.Math;
using Microsoft.Xna.Framework;
using FlatRedBall.Input;
using FlatRedBall.Instructions;

namespace AvatarWordWave.Screens
{
    class gcSplashScreen : Screen
    {
        #region Restoration to Camera's Original Settings
        
        /// <summary>
        /// Snapshot of the shared SpriteManager.Camera, taken in Initialize before the screen
        /// changes it and written back by ResetCameraToOriginal from Destroy.
        /// </summary>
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
        #endregion
        /// <summary>
        /// The first sprite in the scene. It serves as the full-screen splash, and LoadTitle later
        /// gives it a new texture for the title stage.
        /// </summary>
        FlatRedBall.Sprite mSplash;
        
        /// <summary>
        /// Set once the introduction game state has been requested, so that it is loaded only once.
        /// </summary>
        bool sunburnSplashLoaded = false;
        /// <summary>
        /// Stage start times in TimeManager seconds. StartFRB and StartTitle stay at zero until
        /// their stage begins, and Activity tests that zero to decide whether a stage still has to
        /// run.
        /// </summary>
        public double StartTime = 0;
        public double StartSunburn = 0;
        public double StartFRB = 0;
        public double StartTitle = 0;
        /// <summary>
        /// Letter sprites created by LoadTitle. They are kept here so that Destroy can remove them
        /// together.
        /// </summary>
        PositionedObjectList<Sprite> title = new PositionedObjectList<Sprite>();
        /// <summary>
        /// Set when the title stage starts. It stops the title from being loaded again on later
        /// frames.
        /// </summary>
        bool sunburnSplashFinished = false;
        public gcSplashScreen()
            : base("gcSplashScreen")
        {
        }

        public override void Initialize(bool addToManagers)
        {
            // The rest of the screen indexes mSprites 0 through 3, so the scene has to provide at
            // least four sprites in that order.
            LoadScene("Content\\gcSplashScreen.scnx", // Screen Scene File
                              mLayer);
            // Activity resets this on its first call, so the timing of the stages counts from the
            // first frame of activity.
            StartTime = TimeManager.CurrentTime;

            #region Saving Camera's Original Settings
            
            mFieldOfView = SpriteManager.Camera.FieldOfView;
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
            #endregion

            #region Changing Camera's Settings To Those Specified In The Camera Tab

			// Puts the camera at the origin, 40 units out on Z, and zeroes every motion term so
			// that nothing drifts during the splash.
			SpriteManager.Camera.X  = 0;
			SpriteManager.Camera.Y = 0;
            SpriteManager.Camera.Z = 40;
			SpriteManager.Camera.XVelocity = 0;
			SpriteManager.Camera.YVelocity = 0;
			SpriteManager.Camera.ZVelocity = 0;

			SpriteManager.Camera.RotationX = 0;
			SpriteManager.Camera.RotationY = 0;
			SpriteManager.Camera.RotationZ = 0;

			SpriteManager.Camera.XAcceleration = 0;
			SpriteManager.Camera.YAcceleration = 0;
			SpriteManager.Camera.ZAcceleration = 0;

			SpriteManager.Camera.RotationXVelocity = 0;
			SpriteManager.Camera.RotationYVelocity = 0;
			SpriteManager.Camera.RotationZVelocity = 0;
                            
			SpriteManager.Camera.RelativeX = 0;
			SpriteManager.Camera.RelativeY = 0;
			SpriteManager.Camera.RelativeZ = 0;

			SpriteManager.Camera.RelativeXAcceleration = 0;
			SpriteManager.Camera.RelativeYAcceleration = 0;
			SpriteManager.Camera.RelativeZAcceleration = 0;

			SpriteManager.Camera.RelativeXVelocity = 0;
			SpriteManager.Camera.RelativeYVelocity = 0;
			SpriteManager.Camera.RelativeZVelocity = 0;

			SpriteManager.Camera.RelativeRotationX = 0;
			SpriteManager.Camera.RelativeRotationY = 0;
			SpriteManager.Camera.RelativeRotationZ = 0;

			SpriteManager.Camera.RelativeRotationXVelocity = 0;
			SpriteManager.Camera.RelativeRotationYVelocity = 0;
			SpriteManager.Camera.RelativeRotationZVelocity = 0;
            
            // PiOver4 is a 45 degree field of view. The transparent background and the depth
            // buffer left uncleared let whatever was drawn before show through.
            SpriteManager.Camera.FieldOfView = MathHelper.PiOver4;            
            SpriteManager.Camera.UsePixelCoordinates(false);
            SpriteManager.Camera.ClearsDepthBuffer = false;
            SpriteManager.Camera.BackgroundColor = Color.Transparent;
            #endregion
            
            
                            
            			mSplash = mSprites[0];

			// A FlatRedBall sprite's Scale is half of its size. With the camera's orthogonal width
			// of 800, for example, ScaleX becomes 400 and the splash spans the whole 800-unit
			// width.
			mSplash.ScaleX = SpriteManager.Camera.OrthogonalWidth / 2f;
			mSplash.ScaleY = SpriteManager.Camera.OrthogonalHeight / 2f;
			mSplash.Y = 0;
			mSplash.X = 0;
			// At Z -10 the splash sits 50 units from the camera at Z 40.
			mSplash.Z = -10;
            // Sprites 2 and 3 start invisible through alpha 0. They fade in only at the second
            // stage.
            mSprites[2].Alpha =
            mSprites[3].Alpha = 0;
        }

        #region Restore Camera's Original Settings Method

        /// <summary>
        /// Writes back every value saved in Initialize, including field of view and the orthogonal
        /// flag.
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
        #endregion
        
        #region Any Input Methods

        /// <summary>
        /// Checks every connected gamepad slot and returns true as soon as any pad reports a fresh
        /// push of A, B, X, Y or Start on this frame.
        /// </summary>
        private bool AnyXbox360ButtonsPushed()
        {
            for (int i = 0; i < InputManager.Xbox360GamePads.Length; i++)
            {
				if(InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.A) ||
					InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.B) ||
					InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.X) ||
					InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.Y) ||
					InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.Start))
                {
                    return true;
                }
            }
            return false;

        }// End of AnyXbox360ButtonsPushed method    


        /// <summary>
        /// Returns true when Enter, Escape or Space was pushed on this frame.
        /// </summary>
        private bool AnyKeysPushed()
        {

            if (InputManager.Keyboard.KeyPushed(Microsoft.Xna.Framework.Input.Keys.Enter) ||
                InputManager.Keyboard.KeyPushed(Microsoft.Xna.Framework.Input.Keys.Escape) ||
                InputManager.Keyboard.KeyPushed(Microsoft.Xna.Framework.Input.Keys.Space) )
            {
                return true;
            }

            return false;
        }// End of AnyKeysPushed method


        private bool AnyMouseButtonsPushed()
        {

            return false;
        }// End of AnyMouseButtonsPushed method
        #endregion

        
        /// <summary>
        /// Builds the title stage. It swaps the splash to the game's fade texture at a 4:3 scale,
        /// then creates one letter sprite for each non-space character of the line.
        /// </summary>
        void LoadTitle()
        {
            string Line = "loading";
            mSplash.Texture = AvatarWordWaveGame.fade.Texture;
            mSplash.ScaleX = AvatarWordWaveGame.fadeScale;
            mSplash.ScaleY = AvatarWordWaveGame.fadeScale * 0.75f;
            Vector3 Position = new Vector3(-524,150,-1);
            // The constructor values are overwritten here, so the letters start at (175, -260,
            // -1).
            Position.X = 175;
            Position.Y = -260;
            for (int j = 0; j < Line.Length; j++)
            {
                if (Line[j] != ' ')
                {
                    Sprite s;
                    // Each character's UTF-16 code indexes the ASCII texture table, so 'l' picks
                    // entry 108.
                    s = SpriteManager.AddSprite(LORDELIO.LetterModels.AsciiTexture[Convert.ToInt16(Line[j])], this.mLayer);
                    s.Position = Position;
                    // Letters step 52 units right. With ScaleX 21 each letter is 42 wide, which
                    // leaves a 10-unit gap: letter 0 sits at X 175 and letter 6 at X 487.
                    s.X += 52 * j;
                    s.ScaleX = 21;
                    s.ScaleY = 28;
                    s.Alpha = .5f;
                    // Letters start half transparent and grow more opaque at 0.7 per second.
                    s.AlphaRate = .7f;
                    title.Add(s);
                }
            }
        }
        /// <summary>
        /// Ends the screen and names the start screen as the one the screen manager moves to next.
        /// </summary>
        void ActivityIsOver()
        {
            IsActivityFinished = true;
            NextScreen = "AvatarWordWave.Screens.gcStartScreen";
            NextScreen = NextScreen;
        }
        public override void Activity(bool firstTimeCalled)
        {
            base.Activity(firstTimeCalled);
            // On the first frame only, the splash fades in at 0.5 per second and both it and
            // sprite 1 begin fading out 2.5 seconds later. At that rate a full fade takes two
            // seconds.
            if (firstTimeCalled)
            {
                StartTime = TimeManager.CurrentTime;
                mSplash.Instructions.Add(new Instruction<Sprite, float>(mSplash, "AlphaRate", (float).5, TimeManager.CurrentTime + 0));
                mSplash.Instructions.Add(new Instruction<Sprite, float>(mSplash, "AlphaRate", (float)-.5, TimeManager.CurrentTime + 2.5));
                mSprites[1].Instructions.Add(new Instruction<Sprite, float>(mSprites[1], "AlphaRate", (float)-.5, TimeManager.CurrentTime + 2.5));
                return;
            }
            // Stage two begins after 4 seconds or on a button press. The StartFRB check lets it
            // run only once.
            if (AnyXbox360ButtonsPushed() || TimeManager.CurrentTime >= StartTime + 4)
            {
                if (StartFRB == 0)
                {
                    StartFRB = TimeManager.CurrentTime;
                    mSprites[1].Visible = false;
                    mSprites[2].Visible = true;
                    mSprites[3].Visible = true;
                    mSplash.Visible = true;
                    mSplash.AlphaRate = .5f;
                    mSprites[2].AlphaRate = (float).5;
                    mSprites[3].AlphaRate = (float).5;
                    // All three sprites are set to start fading out 3.5 seconds into stage two.
                    mSplash.Instructions.Add(new Instruction<Sprite, float>(mSplash, "AlphaRate", (float)-.5, TimeManager.CurrentTime + 3.5));
                    mSprites[2].Instructions.Add(new Instruction<Sprite, float>(mSprites[2], "AlphaRate", (float)-.5, TimeManager.CurrentTime + 3.5));
                    mSprites[3].Instructions.Add(new Instruction<Sprite, float>(mSprites[3], "AlphaRate", (float)-.5, TimeManager.CurrentTime + 3.5));
                    return;
                }

            }

            // When StartFRB is still zero, StartFRB + 5 is only 5 seconds of total game time. The
            // inner StartFRB > 0 test keeps this stage from starting before stage two.
            if ((AnyXbox360ButtonsPushed()) || TimeManager.CurrentTime >= StartFRB + 5)
            {
                if (StartFRB > 0 && !sunburnSplashLoaded)
                {
                    // Fades the stage-two sprites out at 0.8 per second while the introduction
                    // game state is loaded on top.
                    mSprites[2].AlphaRate = (float)-.8;
                    mSprites[3].AlphaRate = (float)-.8;
                    mSplash.AlphaRate = (float)-.8;
                    sunburnSplashLoaded = true;
                    StartSunburn = TimeManager.CurrentTime;
                    // Because each stage returns right after it starts, at most one stage
                    // transition happens per frame.
                    AvatarWordWaveGame.instance.LoadGameState(new IntroductionGameState(AvatarWordWaveGame.instance));
                    return;
                }
            }
            if (!sunburnSplashFinished && sunburnSplashLoaded)
            {
                // && binds tighter than ||, so this fires either when 4 seconds have passed since
                // the introduction started or at once on a button press.
                if (StartTitle == 0 && TimeManager.CurrentTime > StartSunburn + 4 || AnyXbox360ButtonsPushed())
                {
                    sunburnSplashFinished = true;
                    LoadTitle();
                    mSplash.Alpha = (float).8;
                    mSplash.AlphaRate = (float).8;
                    mSplash.Visible = true;
                    StartTitle = TimeManager.CurrentTime;
                    return;
                }
            }
            if (StartTitle > 0)
            {
                // Keeps the title backdrop from fading: if anything lowers its alpha or sets a
                // negative rate, it is pushed back to 0.8 and rising.
                if (mSplash.Alpha < .8f || mSplash.AlphaRate < 0)
                {
                    mSplash.Alpha = (float).8;
                    mSplash.AlphaRate = (float).8;
                }
                // Letter i starts spinning (i+2) tenths of a second into the title stage. For
                // "loading", the first letter starts at 0.2 s and the seventh at 0.8 s.
                for (double i = 0; i < title.Count; i++)
                    {
                        if (TimeManager.CurrentTime >= StartTitle + ((i+2)*.1))
                        {
                            title[(int)i].RotationZVelocity = -5;
                        }
                    }
                // The screen ends 4 seconds after the title stage began.
                if (TimeManager.CurrentTime >= StartTitle + 4 && sunburnSplashFinished)
                {
                    ActivityIsOver();
                }
            }
        }        

        /// <summary>
        /// Removes this screen's sprites and restores the camera before the base class tears down
        /// the rest of the screen.
        /// </summary>
        public override void Destroy()
        {
            SpriteManager.RemoveSprite(mSplash);
            SpriteManager.RemoveSpriteList(title);
            
            
            ResetCameraToOriginal();
            
            base.Destroy();
        }
        
    }
}
