// Stand-in for the avatar part of Microsoft.Xna.Framework.GamerServices (Xbox 360 avatars): descriptions are
// random, the renderer draws nothing, and a preset animation only runs its clock over its Length.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType { Female, Male }

    public enum AvatarAnimationPreset
    {
        Celebrate, Clap, FemaleAngry, FemaleConfused, FemaleCry, FemaleIdleCheckNails, FemaleIdleFixShoe,
        FemaleIdleGlance, FemaleIdleLookAround, FemaleIdleShiftWeight, FemaleLaugh, FemaleShocked, FemaleYawn,
        MaleAngry, MaleConfused, MaleCry, MaleIdleCheckHand, MaleIdleLookAround, MaleIdleShiftWeight,
        MaleIdleStretch, MaleLaugh, MaleSurprised, MaleYawn,
        Stand0, Stand1, Stand2, Stand3, Stand4, Stand5, Stand6, Stand7, Wave
    }

    /// <summary>The 71 bones of an avatar, each after its parent (see AvatarRenderer.ParentBones).</summary>
    public enum AvatarBone
    {
        Root, BackLower, LegLeft, LegRight, BackUpper, KneeLeft, KneeRight, LegLeftTwist, LegRightTwist,
        CollarLeft, CollarRight, Neck, AnkleLeft, AnkleRight, KneeLeftTwist, KneeRightTwist,
        ShoulderLeft, ShoulderRight, Head, BallLeft, BallRight, ShoulderLeftTwist, ShoulderRightTwist,
        ElbowLeft, ElbowRight, FaceJaw, ToeLeft, ToeRight, ElbowLeftTwist, ElbowRightTwist,
        WristLeft, WristRight, HandLeft, HandRight, SpecialLeft, SpecialRight, PropLeft, PropRight,
        FingerIndexLeft, FingerMiddleLeft, FingerRingLeft, FingerSmallLeft, ThumbLeft,
        FingerIndexRight, FingerMiddleRight, FingerRingRight, FingerSmallRight, ThumbRight,
        FingerIndex2Left, FingerMiddle2Left, FingerRing2Left, FingerSmall2Left, Thumb2Left,
        FingerIndex2Right, FingerMiddle2Right, FingerRing2Right, FingerSmall2Right, Thumb2Right,
        FingerIndex3Left, FingerMiddle3Left, FingerRing3Left, FingerSmall3Left, Thumb3Left,
        FingerIndex3Right, FingerMiddle3Right, FingerRing3Right, FingerSmall3Right, Thumb3Right,
        HeadTop, BackSpecial, NeckSpecial
    }

    public struct AvatarExpression
    {
    }

    public interface IAvatarAnimation
    {
        ReadOnlyCollection<Matrix> BoneTransforms { get; }
        AvatarExpression Expression { get; }
        TimeSpan CurrentPosition { get; set; }
        TimeSpan Length { get; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }

    public class AvatarDescription
    {

        AvatarDescription(AvatarBodyType bodyType) { BodyType = bodyType; }

        public AvatarBodyType BodyType { get; private set; }
        /// <summary>
        /// This is always true here, whereas XNA reports false for a description that holds no
        /// valid avatar.
        /// </summary>
        public bool IsValid { get { return true; } }

        public static AvatarDescription CreateRandom()
        {
            return CreateRandom(FlatRedBall.FlatRedBallServices.Random.Next(2) == 0 ? AvatarBodyType.Female : AvatarBodyType.Male);
        }

        public static AvatarDescription CreateRandom(AvatarBodyType bodyType)
        {
            return new AvatarDescription(bodyType);
        }

        /// <summary>No gamer's avatar can be fetched here: the result is a random avatar.</summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            // The gamer is ignored and the call is over at once: the callback runs on the calling
            // thread before this method returns, whereas XNA fetches the avatar in the background.
            IAsyncResult result = new CompletedResult(state, CreateRandom());
            if (callback != null) callback(result);
            return result;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return (AvatarDescription)((CompletedResult)result).Value;
        }
    }

    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;

        // parent of each AvatarBone, in enum order
        static readonly AvatarBone[] parents =
        {
            AvatarBone.Root, AvatarBone.Root, AvatarBone.BackLower, AvatarBone.BackLower, AvatarBone.BackLower,
            AvatarBone.LegLeft, AvatarBone.LegRight, AvatarBone.LegLeft, AvatarBone.LegRight,
            AvatarBone.BackUpper, AvatarBone.BackUpper, AvatarBone.BackUpper,
            AvatarBone.KneeLeft, AvatarBone.KneeRight, AvatarBone.KneeLeft, AvatarBone.KneeRight,
            AvatarBone.CollarLeft, AvatarBone.CollarRight, AvatarBone.Neck,
            AvatarBone.AnkleLeft, AvatarBone.AnkleRight, AvatarBone.ShoulderLeft, AvatarBone.ShoulderRight,
            AvatarBone.ShoulderLeft, AvatarBone.ShoulderRight, AvatarBone.Head, AvatarBone.BallLeft, AvatarBone.BallRight,
            AvatarBone.ElbowLeft, AvatarBone.ElbowRight, AvatarBone.ElbowLeft, AvatarBone.ElbowRight,
            AvatarBone.WristLeft, AvatarBone.WristRight, AvatarBone.HandLeft, AvatarBone.HandRight,
            AvatarBone.HandLeft, AvatarBone.HandRight,
            AvatarBone.HandLeft, AvatarBone.HandLeft, AvatarBone.HandLeft, AvatarBone.HandLeft, AvatarBone.HandLeft,
            AvatarBone.HandRight, AvatarBone.HandRight, AvatarBone.HandRight, AvatarBone.HandRight, AvatarBone.HandRight,
            AvatarBone.FingerIndexLeft, AvatarBone.FingerMiddleLeft, AvatarBone.FingerRingLeft, AvatarBone.FingerSmallLeft, AvatarBone.ThumbLeft,
            AvatarBone.FingerIndexRight, AvatarBone.FingerMiddleRight, AvatarBone.FingerRingRight, AvatarBone.FingerSmallRight, AvatarBone.ThumbRight,
            AvatarBone.FingerIndex2Left, AvatarBone.FingerMiddle2Left, AvatarBone.FingerRing2Left, AvatarBone.FingerSmall2Left, AvatarBone.Thumb2Left,
            AvatarBone.FingerIndex2Right, AvatarBone.FingerMiddle2Right, AvatarBone.FingerRing2Right, AvatarBone.FingerSmall2Right, AvatarBone.Thumb2Right,
            AvatarBone.Head, AvatarBone.BackUpper, AvatarBone.Neck
        };

        static readonly ReadOnlyCollection<int> parentBones =
            new ReadOnlyCollection<int>(parents.Select((p, i) => i == 0 ? -1 : (int)p).ToList());
        /// <summary>
        /// Every bone's bind pose is the identity here, unlike XNA, which gives each bone's rest
        /// transform from the loaded avatar.
        /// </summary>
        static readonly ReadOnlyCollection<Matrix> bindPose =
            new ReadOnlyCollection<Matrix>(Enumerable.Repeat(Matrix.Identity, BoneCount).ToList());

        public AvatarRenderer(AvatarDescription description) : this(description, true) { }
        /// <summary>
        /// Both arguments are ignored here, whereas XNA's renderer loads the described avatar and
        /// can show a loading effect until it is ready.
        /// </summary>
        public AvatarRenderer(AvatarDescription description, bool useLoadingEffect) { }

        public ReadOnlyCollection<int> ParentBones { get { return parentBones; } }
        public ReadOnlyCollection<Matrix> BindPose { get { return bindPose; } }
        public Matrix World { get; set; } = Matrix.Identity;
        public Matrix View { get; set; } = Matrix.Identity;
        public Matrix Projection { get; set; } = Matrix.Identity;

        /// <summary>Avatars have no art here: nothing is drawn.</summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression) { }

        public void Dispose() { }
    }

    public class AvatarAnimation : IAvatarAnimation
    {
        static readonly ReadOnlyCollection<Matrix> identity =
            new ReadOnlyCollection<Matrix>(Enumerable.Repeat(Matrix.Identity, AvatarRenderer.BoneCount).ToList());

        TimeSpan position;

        /// <summary>
        /// The preset is ignored, so every clip is the same here: identity bone transforms and an
        /// empty expression.
        /// </summary>
        public AvatarAnimation(AvatarAnimationPreset preset) { }

        /// <summary>The preset clips have no data here; each lasts three seconds.</summary>
        public TimeSpan Length { get { return TimeSpan.FromSeconds(3); } }

        public TimeSpan CurrentPosition
        {
            get { return position; }
            set { position = value < TimeSpan.Zero ? TimeSpan.Zero : value > Length ? Length : value; }
        }

        public ReadOnlyCollection<Matrix> BoneTransforms { get { return identity; } }
        public AvatarExpression Expression { get { return new AvatarExpression(); } }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan next = position + elapsedAnimationTime;
            if (loop)
                position = TimeSpan.FromTicks(((next.Ticks % Length.Ticks) + Length.Ticks) % Length.Ticks);
            else
                CurrentPosition = next;
        }
    }
}
