/*
 * Shows a splash image from a loaded scene for about four seconds, then hands off to the start
 * screen. Initialize saves the camera's position, motion, rotation and projection settings into
 * the fields, zeroes them, and sets a perspective camera at Z 40; Destroy writes the saved values
 * back. On its first call Activity adds two alpha instructions that fade the sprite in and then
 * out, and it ends the screen once four seconds have passed since StartTime. Any accepted key or
 * gamepad button moves both the instructions and StartTime three seconds earlier, so the fade and
 * the timer stay in step.
 */
namespace AvatarWordWave.Screens
{
    using Microsoft.Xna.Framework;
    using FlatRedBall;
    using FlatRedBall.Input;
    using FlatRedBall.Instructions;
    
    using FlatRedBall.Math;
    using FlatRedBall.Graphics;
    using Microsoft.Xna.Framework.Graphics;
    
    internal class FrbSplashScreen : Screen
    {
        /// <summary>
        /// Camera state captured in Initialize and restored by ResetCameraToOriginal; each vector
        /// holds the X, Y and Z parts of one camera property.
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
        
        /// <summary>
        /// Projection settings saved alongside the vectors, because the splash switches the camera
        /// to a perspective view.
        /// </summary>
        float mFieldOfView;
        bool mOrthogonal;
        
        /// <summary>
        /// The first sprite of the loaded scene; the fade instructions act on it and Destroy
        /// removes it.
        /// </summary>
        Sprite mSplash;
        
        /// <summary>
        /// Static, so the name written by ActivityIsOver is shared by all instances before it is
        /// copied to the base Screen's NextScreen.
        /// </summary>
        public static string NextScreen;
        
        /// <summary>
        /// Reference time for the four-second limit. It is reset on the first Activity call and
        /// pulled back three seconds for each accepted input.
        /// </summary>
        public double StartTime;
        
        public FrbSplashScreen()
            : base("FrbSplashScreen")
        {
        }
        
        public override void Initialize(bool addToManagers)
        {
            // The scene must hold at least one sprite, because mSprites[0] is read near the end of
            // this method.
            this.LoadScene(@"Content\FrbSplashScreen.scnx", this.mLayer);
            // Set the time for the splash screen beginning.
            this.StartTime = FlatRedBall.TimeManager.CurrentTime;
            // All saving has to finish before the zeroing below, or the restore in Destroy would
            // bring back zeros.
            this.mFieldOfView = FlatRedBall.SpriteManager.Camera.FieldOfView;
            this.mOrthogonal = FlatRedBall.SpriteManager.Camera.Orthogonal;
            mOldCameraPosition.X = FlatRedBall.SpriteManager.Camera.X;
            mOldCameraPosition.Y = FlatRedBall.SpriteManager.Camera.Y;
            mOldCameraPosition.Z = FlatRedBall.SpriteManager.Camera.Z;
            mOldCameraVelocity.X = FlatRedBall.SpriteManager.Camera.XVelocity;
            mOldCameraVelocity.Y = FlatRedBall.SpriteManager.Camera.YVelocity;
            mOldCameraVelocity.Z = FlatRedBall.SpriteManager.Camera.ZVelocity;
            mOldCameraRotation.X = FlatRedBall.SpriteManager.Camera.RotationX;
            mOldCameraRotation.Y = FlatRedBall.SpriteManager.Camera.RotationY;
            mOldCameraRotation.Z = FlatRedBall.SpriteManager.Camera.RotationZ;
            mOldCameraAcceleration.X = FlatRedBall.SpriteManager.Camera.XAcceleration;
            mOldCameraAcceleration.Y = FlatRedBall.SpriteManager.Camera.YAcceleration;
            mOldCameraAcceleration.Z = FlatRedBall.SpriteManager.Camera.ZAcceleration;
            mOldCameraRotVel.X = FlatRedBall.SpriteManager.Camera.RotationXVelocity;
            mOldCameraRotVel.Y = FlatRedBall.SpriteManager.Camera.RotationYVelocity;
            mOldCameraRotVel.Z = FlatRedBall.SpriteManager.Camera.RotationZVelocity;
            mOldCameraRelativePos.X = FlatRedBall.SpriteManager.Camera.RelativeX;
            mOldCameraRelativePos.Y = FlatRedBall.SpriteManager.Camera.RelativeY;
            mOldCameraRelativePos.Z = FlatRedBall.SpriteManager.Camera.RelativeZ;
            mOldCameraRelativeAccel.X = FlatRedBall.SpriteManager.Camera.RelativeXAcceleration;
            mOldCameraRelativeAccel.Y = FlatRedBall.SpriteManager.Camera.RelativeYAcceleration;
            mOldCameraRelativeAccel.Z = FlatRedBall.SpriteManager.Camera.RelativeZAcceleration;
            mOldCameraRelativeVel.X = FlatRedBall.SpriteManager.Camera.RelativeXVelocity;
            mOldCameraRelativeVel.Y = FlatRedBall.SpriteManager.Camera.RelativeYVelocity;
            mOldCameraRelativeVel.Z = FlatRedBall.SpriteManager.Camera.RelativeZVelocity;
            mOldCameraRelativeRot.X = FlatRedBall.SpriteManager.Camera.RelativeRotationX;
            mOldCameraRelativeRot.Y = FlatRedBall.SpriteManager.Camera.RelativeRotationY;
            mOldCameraRelativeRot.Z = FlatRedBall.SpriteManager.Camera.RelativeRotationZ;
            mOldCameraRelativeRotVel.X = FlatRedBall.SpriteManager.Camera.RelativeRotationXVelocity;
            mOldCameraRelativeRotVel.Y = FlatRedBall.SpriteManager.Camera.RelativeRotationYVelocity;
            mOldCameraRelativeRotVel.Z = FlatRedBall.SpriteManager.Camera.RelativeRotationZVelocity;
            // The original camera state is saved above and is set back when we move to the next screen.
            FlatRedBall.SpriteManager.Camera.X = 0;
            FlatRedBall.SpriteManager.Camera.Y = 0;
            FlatRedBall.SpriteManager.Camera.Z = 40;
            FlatRedBall.SpriteManager.Camera.XVelocity = 0;
            FlatRedBall.SpriteManager.Camera.YVelocity = 0;
            FlatRedBall.SpriteManager.Camera.ZVelocity = 0;
            FlatRedBall.SpriteManager.Camera.RotationX = 0;
            FlatRedBall.SpriteManager.Camera.RotationY = 0;
            FlatRedBall.SpriteManager.Camera.RotationZ = 0;
            FlatRedBall.SpriteManager.Camera.XAcceleration = 0;
            FlatRedBall.SpriteManager.Camera.YAcceleration = 0;
            FlatRedBall.SpriteManager.Camera.ZAcceleration = 0;
            FlatRedBall.SpriteManager.Camera.RotationXVelocity = 0;
            FlatRedBall.SpriteManager.Camera.RotationYVelocity = 0;
            FlatRedBall.SpriteManager.Camera.RotationZVelocity = 0;
            FlatRedBall.SpriteManager.Camera.RelativeX = 0;
            FlatRedBall.SpriteManager.Camera.RelativeY = 0;
            FlatRedBall.SpriteManager.Camera.RelativeZ = 0;
            FlatRedBall.SpriteManager.Camera.RelativeXAcceleration = 0;
            FlatRedBall.SpriteManager.Camera.RelativeYAcceleration = 0;
            FlatRedBall.SpriteManager.Camera.RelativeZAcceleration = 0;
            FlatRedBall.SpriteManager.Camera.RelativeXVelocity = 0;
            FlatRedBall.SpriteManager.Camera.RelativeYVelocity = 0;
            FlatRedBall.SpriteManager.Camera.RelativeZVelocity = 0;
            FlatRedBall.SpriteManager.Camera.RelativeRotationX = 0;
            FlatRedBall.SpriteManager.Camera.RelativeRotationY = 0;
            FlatRedBall.SpriteManager.Camera.RelativeRotationZ = 0;
            FlatRedBall.SpriteManager.Camera.RelativeRotationXVelocity = 0;
            FlatRedBall.SpriteManager.Camera.RelativeRotationYVelocity = 0;
            FlatRedBall.SpriteManager.Camera.RelativeRotationZVelocity = 0;
            // Use a perspective camera for the splash screen.
            FlatRedBall.SpriteManager.Camera.FieldOfView = (float)System.Math.PI / 4.0f;
            FlatRedBall.SpriteManager.Camera.Orthogonal = false;
            FlatRedBall.SpriteManager.Camera.UsePixelCoordinates(false);
            this.mSplash = this.mSprites[0];
            // Scale the splash to half of its texture size.
            this.mSplash.ScaleX = mSplash.Texture.Width / 2;
            this.mSplash.ScaleY = mSplash.Texture.Height / 2;
        }
        
        /// <summary>
        /// Writes back the values saved in Initialize, including field of view and Orthogonal; it
        /// is called from Destroy.
        /// </summary>
        private void ResetCameraToOriginal()
        {
            FlatRedBall.SpriteManager.Camera.X = mOldCameraPosition.X;
            FlatRedBall.SpriteManager.Camera.Y = mOldCameraPosition.Y;
            FlatRedBall.SpriteManager.Camera.Z = mOldCameraPosition.Z;
            FlatRedBall.SpriteManager.Camera.XVelocity = mOldCameraVelocity.X;
            FlatRedBall.SpriteManager.Camera.YVelocity = mOldCameraVelocity.Y;
            FlatRedBall.SpriteManager.Camera.ZVelocity = mOldCameraVelocity.Z;
            FlatRedBall.SpriteManager.Camera.RotationX = mOldCameraRotation.X;
            FlatRedBall.SpriteManager.Camera.RotationY = mOldCameraRotation.Y;
            FlatRedBall.SpriteManager.Camera.RotationZ = mOldCameraRotation.Z;
            FlatRedBall.SpriteManager.Camera.XAcceleration = mOldCameraAcceleration.X;
            FlatRedBall.SpriteManager.Camera.YAcceleration = mOldCameraAcceleration.Y;
            FlatRedBall.SpriteManager.Camera.ZAcceleration = mOldCameraAcceleration.Z;
            FlatRedBall.SpriteManager.Camera.RotationXVelocity = mOldCameraRotVel.X;
            FlatRedBall.SpriteManager.Camera.RotationYVelocity = mOldCameraRotVel.Y;
            FlatRedBall.SpriteManager.Camera.RotationZVelocity = mOldCameraRotVel.Z;
            FlatRedBall.SpriteManager.Camera.RelativeX = mOldCameraRelativePos.X;
            FlatRedBall.SpriteManager.Camera.RelativeY = mOldCameraRelativePos.Y;
            FlatRedBall.SpriteManager.Camera.RelativeZ = mOldCameraRelativePos.Z;
            FlatRedBall.SpriteManager.Camera.RelativeXAcceleration = mOldCameraRelativeAccel.X;
            FlatRedBall.SpriteManager.Camera.RelativeYAcceleration = mOldCameraRelativeAccel.Y;
            FlatRedBall.SpriteManager.Camera.RelativeZAcceleration = mOldCameraRelativeAccel.Z;
            FlatRedBall.SpriteManager.Camera.RelativeXVelocity = mOldCameraRelativeVel.X;
            FlatRedBall.SpriteManager.Camera.RelativeYVelocity = mOldCameraRelativeVel.Y;
            FlatRedBall.SpriteManager.Camera.RelativeZVelocity = mOldCameraRelativeVel.Z;
            FlatRedBall.SpriteManager.Camera.RelativeRotationX = mOldCameraRelativeRot.X;
            FlatRedBall.SpriteManager.Camera.RelativeRotationY = mOldCameraRelativeRot.Y;
            FlatRedBall.SpriteManager.Camera.RelativeRotationZ = mOldCameraRelativeRot.Z;
            FlatRedBall.SpriteManager.Camera.RelativeRotationXVelocity = mOldCameraRelativeRotVel.X;
            FlatRedBall.SpriteManager.Camera.RelativeRotationYVelocity = mOldCameraRelativeRotVel.Y;
            FlatRedBall.SpriteManager.Camera.RelativeRotationZVelocity = mOldCameraRelativeRotVel.Z;
            FlatRedBall.SpriteManager.Camera.FieldOfView = this.mFieldOfView;
            FlatRedBall.SpriteManager.Camera.Orthogonal = this.mOrthogonal;
        }
        
        /// <summary>
        /// Checks every gamepad and returns true at the first one with A, B, X, Y or Start pushed;
        /// other buttons are ignored.
        /// </summary>
        private bool AnyXbox360ButtonsPushed()
        {
            int i; 
            for (i = 0; i < InputManager.Xbox360GamePads.Length; i++)
            {
                if (InputManager.Xbox360GamePads[i].ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.A) || 
                    InputManager.Xbox360GamePads[i].ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.B) ||
                    InputManager.Xbox360GamePads[i].ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.X) ||
                    InputManager.Xbox360GamePads[i].ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.Y) ||
                    InputManager.Xbox360GamePads[i].ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.Start))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Only Enter, Escape and Space count as skip input.
        /// </summary>
        private bool AnyKeysPushed()
        {
            if (InputManager.Keyboard.KeyPushed(Microsoft.Xna.Framework.Input.Keys.Enter) ||
                InputManager.Keyboard.KeyPushed(Microsoft.Xna.Framework.Input.Keys.Escape) ||
                InputManager.Keyboard.KeyPushed(Microsoft.Xna.Framework.Input.Keys.Space))
            {
                return true;
            }
            return false;
        }
        
        private bool AnyMouseButtonsPushed()
        {
            // Mouse should not force the next screen because a touchscreen
            // device will read as a mouse push even if the user doesn't want
            // to move to the next screen.
            return false;
        }
        
        /// <summary>
        /// After the four seconds are up, this runs on each later Activity call until the screen is
        /// swapped, writing the same values each time.
        /// </summary>
        private void ActivityIsOver()
        {
            this.IsActivityFinished = true;
            FrbSplashScreen.NextScreen = "AvatarWordWave.Screens.gcStartScreen";
            base.NextScreen = FrbSplashScreen.NextScreen;
        }
        
        /// <summary>
        /// The base call runs first, so the managers update before this frame's timing and input
        /// checks.
        /// </summary>
        public override void Activity(bool firstTimeCalled)
        {
            // Call the base activity which takes care of
            // updating the managers (Sprites, Physics, etc.)
            base.Activity(firstTimeCalled);
            // StartTime is set again here because time may pass between Initialize and the first
            // Activity. The end check is skipped on this first call.
            if (firstTimeCalled)
            {
                this.StartTime = FlatRedBall.TimeManager.CurrentTime;
                // Start the instructions.  We will fade in for 2 seconds,
                // then fade out, and after 4 seconds switch to a new screen.
                this.mSplash.Instructions.Add(new FlatRedBall.Instructions.Instruction<FlatRedBall.Sprite, float>(this.mSplash, "AlphaRate", .5f, FlatRedBall.TimeManager.CurrentTime));
                this.mSplash.Instructions.Add(new FlatRedBall.Instructions.Instruction<FlatRedBall.Sprite, float>(this.mSplash, "AlphaRate", -.5f, FlatRedBall.TimeManager.CurrentTime + 2));
            }
            else
            {
                // Example: with StartTime 10 the screen ends on the first call at or after time
                // 14. A press at time 11 pulls StartTime back to 7, so the screen ends on the next
                // call. Each further press takes off another 3 seconds.
                if (FlatRedBall.TimeManager.CurrentTime >= this.StartTime + 4)
                {
                    this.ActivityIsOver();
                }
            }
            // Check for user input and move to the next screen early
            // if input is detected.
            if (this.AnyMouseButtonsPushed() || this.AnyKeysPushed() || this.AnyXbox360ButtonsPushed())
            {
                // Shift the instructions by 3 seconds.
                this.mSplash.Instructions.ShiftTime(-3.0);
                // Shift the screen's StartTime variable by 3 seconds to match
                this.StartTime = this.StartTime - 3.0f;
            }
        }
        
        /// <summary>
        /// Restoring the camera here means the settings from Initialize last only as long as this
        /// screen does.
        /// </summary>
        public override void Destroy()
        {
            // Let's take our splash image out of the
            // engine so we don't have it hanging around
            // in our sprite manager.
            FlatRedBall.SpriteManager.RemoveSprite(this.mSplash);
            // Put the camera back where it was.
            this.ResetCameraToOriginal();
            // Let the Screen class do all of its own destroying business.
            base.Destroy();
        }
    }
}
