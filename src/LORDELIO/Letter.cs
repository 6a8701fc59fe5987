/*
 * Places one 3D letter pickup in the scene and drives its life cycle: showing it with fresh random
 * motion, hiding it when captured and reporting when it may respawn. Each frame BounceAndTwist
 * bobs the letter between one and three radii of height, spins it on all three axes and rebuilds
 * its world matrix, while Update rebuilds the matrix without moving it. Center, Scale and the
 * bounding sphere are kept in step by the property setters, and the sphere is what the two
 * CollidesWith overloads test. The static GetFromFrequency draws a weighted random character code
 * for new letters.
 */
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Rendering;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Model;

namespace LORDELIO
{
    public class Letter
    {
        /// <summary>
        /// World position of the letter; Center reads and writes it and copies it into the sphere's
        /// center each time.
        /// </summary>
        private Vector3 Position = Vector3.Zero;
        /// <summary>
        /// Movement per second that BounceAndTwist adds to Center; it is backed by _velocity, not
        /// by the velocity field below.
        /// </summary>
        public Vector3 Velocity {
            get { return _velocity; }
            set { _velocity = value; }
        }
        private float _scale = 1;

        private double timeToStay = 5;
        private float alphaRate = 1;

        /// <summary>
        /// Copied into curVelocity when the letter is disabled; it does not feed the motion in
        /// BounceAndTwist.
        /// </summary>
        private Vector3 velocity = Vector3.Up * 2;
        private Vector3 startPos = Vector3.Zero;
        private float strength = 1;
        
        private Vector3 _velocity = Vector3.Zero;
        private Vector3 curVelocity = Vector3.Zero;

        public int trackSector;

        /// <summary>
        /// Index into LetterModels.AsciiTexture for the letter's current image; set by the
        /// constructor and UpdateTexture.
        /// </summary>
        private int charNum;
        public int LetterNum => charNum;
        private SceneObject visualSB;
        private double lastUpdated;
        /// <summary>
        /// Collision bounds, a struct held by value: its radius is 1.5 times the current scale and
        /// its center follows Center.
        /// </summary>
        private BoundingSphere sphere;
        public BoundingSphere bSphere => sphere;
        public PowerUpType type;
        private bool isUsed;
        public bool IsUsed => isUsed;
        private bool _enabled;
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            // Showing the letter resets its spin, picks new random speeds and moves it back to
            // startPos; hiding it records the capture time that timeToRespawn counts from.
            set
            {
                if (value)//shown
                {
                    // isUsed is only ever set to true here, so IsUsed stays true once the letter
                    // has been shown.
                    isUsed = value;
                    visualSB.Visibility = ObjectVisibility.Visible | ObjectVisibility.NotReceivingShadows | ObjectVisibility.NotCastingShadows;
                    // Reapplying the current scale changes the world matrix by a net factor of 1
                    // but sets sphere.Radius to 1.5 times the scale.
                    Scale = _scale;

                    RotationX = MathHelper.PiOver2;
                    curVelocity = Vector3.Zero;
                    // Random.Next(100, 250) * .01 gives an upward speed from 1.00 to 2.49 units
                    // per second.
                    Velocity = new Vector3(0, FlatRedBallServices.Random.Next(100, 250) * .01f, 0);
                    // Each spin rate comes out between 0.20 and 0.49 radians per second, always
                    // positive, which BounceAndTwist relies on by wrapping only past 2π.
                    RotationXVelocity = FlatRedBallServices.Random.Next(20, 50) * .01f;
                    RotationYVelocity = FlatRedBallServices.Random.Next(20, 50) * .01f;
                    RotationZVelocity = FlatRedBallServices.Random.Next(20, 50) * .01f;
                    Center = startPos;
                }
                else
                {
                    curVelocity = velocity;
                    // timeToRespawn is this time plus timeToStay, five seconds by default.
                    lastCaptureAt = FlatRedBall.TimeManager.CurrentTime;
                    visualSB.Visibility = ObjectVisibility.None;
                }
                _enabled = value;
            }
        }

        private double lastCaptureAt;
        public Vector3 Center
        {
            get
            {
                sphere.Center = Position;
                return Position;
            }
            set
            {
                Position = value;
                sphere.Center = value;
                // Every set also moves startPos, including the per-frame sets in BounceAndTwist,
                // so re-enabling places the letter at its last set center.
                startPos = value;
            }
        }
        public float Radius => sphere.Radius;
        public float Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                // The old scale is first undone by multiplying by 100 / _scale and then the new
                // one applied with value / 100, for a net factor of value / _scale; for example a
                // change from 1 to 2 multiplies by 100 and then by 0.02, which doubles. A zero old
                // scale skips the undo step.
                if (_scale != 0)
                    visualSB.World *= Matrix.CreateScale(100 / _scale);
                visualSB.World *= Matrix.CreateScale(value / 100);
                _scale = value;
                // With a scale of 2 the radius becomes 3.
                sphere.Radius = _scale * 1.5f;
            }
        }

        BaseMaterialEffect bEffect;

        float RotationX;
        float RotationY;
        float RotationZ;

        float RotationXVelocity;
        float RotationYVelocity;
        float RotationZVelocity;

        /// <summary>
        /// Only meaningful after the letter has been hidden at least once, because lastCaptureAt is
        /// set only in the Enabled setter's hide branch.
        /// </summary>
        public double timeToRespawn => lastCaptureAt + timeToStay;

        /// <summary>
        /// Leaves visualSB and bEffect null, so Enabled, Scale, UpdateTexture and Update need a
        /// letter built by the other constructor.
        /// </summary>
        public Letter() { }
        public Letter(SceneObject obj, float scale, bool visible, int LetterNum)
        {
            visualSB = obj;
            // The mesh's effect is replaced by its clone before bEffect is taken from it, so the
            // texture set in UpdateTexture goes to this letter's own copy.
            visualSB.RenderableMeshes[0].Effect = visualSB.RenderableMeshes[0].Effect.Clone();

            if (visible)
                visualSB.Visibility = ObjectVisibility.Visible | ObjectVisibility.NotReceivingShadows | ObjectVisibility.NotCastingShadows;
            else
                visualSB.Visibility = ObjectVisibility.None;

            charNum = LetterNum;
            bEffect = (BaseMaterialEffect)visualSB.RenderableMeshes[0].Effect;
            // bEffect must be assigned on the line before this, since UpdateTexture writes the
            // texture through it.
            UpdateTexture(LetterNum);

            // The sphere is reset before Enabled and Scale run, because both write its radius and
            // center and a later reset would wipe them.
            sphere = new BoundingSphere();

            // Runs the show or hide branch of the setter, so a visible letter gets random motion
            // and a hidden one gets a capture time of now.
            Enabled = visible;
            // _scale is still 1 here, so the undo step multiplies by 100 before the requested
            // scale is applied.
            Scale = scale;

            RotationZ = MathHelper.Pi;
        }

        //parent methods
        public void SetLightingType(PositionedModel.LightingType lightingType)
        {
        }
        public void UpdateLayer(Layer layer)
        {
        }
        public void AttachTo(PositionedObject pObject)
        {
        }
        /// <summary>
        /// Alters the current collectible's texture
        /// </summary>
        /// <param name="LetterNum">the image to set the letter to</param>
        public void UpdateTexture(int LetterNum)
        {
            charNum = LetterNum;
            // lastUpdated records when the image last changed; nothing in this class reads it.
            lastUpdated = TimeManager.CurrentTime;
            bEffect.DiffuseMapTexture = LetterModels.AsciiTexture[LetterNum];
        }
        public void BounceAndTwist()
        {
            // Keeps the letter between Radius and three times Radius in height: at scale 1 the
            // radius is 1.5, so Y stays within 1.5 to 4.5 and velocity flips at either edge.
            if(Center.Y > Radius * 3)
            {
                Center = new Vector3(Center.X, Radius * 3, Center.Z);
                Velocity = -Velocity;
            }
            else if (Center.Y < Radius)
            {
                Center = new Vector3(Center.X, Radius, Center.Z);
                Velocity = -Velocity;
            }

            RotationX += RotationXVelocity * TimeManager.SecondDifference;
            RotationY += RotationYVelocity * TimeManager.SecondDifference;
            RotationZ += RotationZVelocity * TimeManager.SecondDifference;
            // Each angle is pulled back by one full turn once it passes 2π; the positive spin
            // rates mean no check below zero is needed.
            if (RotationX >= MathHelper.Pi*2)
                RotationX -= MathHelper.Pi*2;
            if (RotationY >= MathHelper.Pi*2)
                RotationY -= MathHelper.Pi*2;
            if (RotationZ >= MathHelper.Pi*2)
                RotationZ -= MathHelper.Pi*2;

            Center += Velocity * TimeManager.SecondDifference;
            // The size swells with height, clamped to a factor of 0.7 to 1.3; at Scale 1 and Y of
            // 3 this gives 0.01 * 1.3 = 0.013.
            var scale = Scale / 100 * MathHelper.Clamp(Center.Y, .7f, 1.3f);
            // The matrix is rebuilt from scratch each frame, scale then yaw-pitch-roll then
            // translation, which discards any factor the Scale setter multiplied in.
            visualSB.World = Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(RotationY, RotationX, RotationZ) * Matrix.CreateTranslation(Position);
        }
        public void Update()
        {
            // Same matrix as BounceAndTwist but without the height-based size change or any
            // movement.
            visualSB.World = Matrix.CreateScale(Scale / 100) * Matrix.CreateFromYawPitchRoll(RotationY, RotationX, RotationZ) * Matrix.CreateTranslation(Position);
        }

        /// <summary>
        /// Determines if bSphere is within currSphere
        /// </summary>
        /// <param name="bSphere">sphere to check if we're colliding with</param>
        /// <returns>true if the spheres collides</returns>
        public bool CollidesWith(BoundingSphere bSphere)
        {
            // Any result other than Disjoint, so either overlap or full containment, counts as a
            // hit.
            if (sphere.Contains(bSphere) == ContainmentType.Disjoint)
                return false;
            else
                return true;
        }
        public bool CollidesWith(Vector3 pos, float radius)
        {
            // Spheres that only touch, with distance equal to the summed radii, count as
            // colliding.
            if ((Vector3.Distance(sphere.Center, pos) <= sphere.Radius + radius))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Removes the letter's visual from the scene's object manager
        /// </summary>
        public void RemoveVisualFromManagers()
        {
            AvatarWordWave.AvatarWordWaveGame.instance.ActiveGameState.SunBurn.ObjectManager.
                Remove(visualSB);
        }

        /// <summary>
        /// Random.Next(FREQUENCY_TOTAL) yields 0 to 10898 inclusive.
        /// </summary>
        const int FREQUENCY_TOTAL = 10899;//0 -> 10899;
        public static char GetFromFrequency()
        {
            //e:1202, t:910, a:812, o:768, i: 731, n:695, s:628, r:602, h:592, d:432, l:398, u:288,
            //c:271, m:261, f:230, y:211, w:209, g:203, p:182, b:149, v:111, k:69, x:17, q:11, j:10,
            //z:8, 200 blanks, 200 a, 400 e, 400 i, 400 n, 400 o, 400 r

            var num = FlatRedBallServices.Random.Next(FREQUENCY_TOTAL);
            // Each branch compares against a running total of the weights before it: 'e' takes 0
            // to 1201, 't' 1202 to 2111, and the letters together end at 10000; the five
            // non-letter codes then take 10000 to 10199, 10200 to 10399, 10400 to 10799, 10800 to
            // 10849 and 10850 to 10898.
            if (num < 1202)
                return 'e';
            else if (num < 1202 + 910)
                return 't';
            else if (num < 1202 + 910 + 812)
                return 'a';
            else if (num < 1202 + 910 + 812 + 768)
                return 'o';
            else if (num < 1202 + 910 + 812 + 768 + 731)
                return 'i';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695)
                return 'n';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628)
                return 's';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602)
                return 'r';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592)
                return 'h';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432)
                return 'd';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398)
                return 'l';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288)
                return 'u';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271)
                return 'c';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261)
                return 'm';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230)
                return 'f';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211)
                return 'y';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209)
                return 'w';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203)
                return 'g';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182)
                return 'p';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149)
                return 'b';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149 + 111)
                return 'v';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149 + 111 + 69)
                return 'k';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149 + 111 + 69 + 17)
                return 'x';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149 + 111 + 69 + 17 + 11)
                return 'q';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149 + 111 + 69 + 17 + 11 + 10)
                return 'j';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149 + 111 + 69 + 17 + 11 + 10 + 8)
                return 'z';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149 + 111 + 69 + 17 + 11 + 10 + 8 + 200)
                return '\0';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149 + 111 + 69 + 17 + 11 + 10 + 8 + 200 + 200)
                return '\u0001';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149 + 111 + 69 + 17 + 11 + 10 + 8 + 200 + 200 + 400)
                return '\u0002';
            else if (num < 1202 + 910 + 812 + 768 + 731 + 695 + 628 + 602 + 592 + 432 + 398 + 288 + 271 + 261 + 230 + 211 + 209 + 203 + 182 + 149 + 111 + 69 + 17 + 11 + 10 + 8 + 200 + 200 + 400 + 50)
                return '\u0003';
            else
                return '\u0004';
        }
    }
}
