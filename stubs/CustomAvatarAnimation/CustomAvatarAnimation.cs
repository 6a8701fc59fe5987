// Stand-in for CustomAvatarAnimation (Microsoft's Custom Avatar Animation sample): clip data made of bone and
// expression keyframes, and a player that steps through them over the clip's Length.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    public class AvatarKeyFrame
    {
        public AvatarKeyFrame(TimeSpan time, int bone, Matrix transform) { Time = time; Bone = bone; Transform = transform; }

        public TimeSpan Time { get; private set; }
        public int Bone { get; private set; }
        public Matrix Transform { get; private set; }
    }

    public class AvatarExpressionKeyFrame
    {
        public AvatarExpressionKeyFrame(TimeSpan time, AvatarExpression expression) { Time = time; Expression = expression; }

        public TimeSpan Time { get; private set; }
        public AvatarExpression Expression { get; private set; }
    }

    public class CustomAvatarAnimationData
    {
        public CustomAvatarAnimationData(string name, TimeSpan length, List<AvatarKeyFrame> keyframes,
            List<AvatarExpressionKeyFrame> expressionKeyframes)
        {
            Name = name;
            Length = length;
            Keyframes = keyframes;
            ExpressionKeyframes = expressionKeyframes;
        }

        /// <summary>A clip with no keyframes, one second long (what a clip whose file is missing loads as).</summary>
        public static CustomAvatarAnimationData Blank(string name)
        {
            return new CustomAvatarAnimationData(name, TimeSpan.FromSeconds(1), new List<AvatarKeyFrame>(),
                new List<AvatarExpressionKeyFrame>());
        }

        public string Name { get; private set; }
        public TimeSpan Length { get; private set; }
        public List<AvatarKeyFrame> Keyframes { get; private set; }
        public List<AvatarExpressionKeyFrame> ExpressionKeyframes { get; private set; }
    }

    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        readonly List<AvatarKeyFrame> keyframes;
        readonly List<AvatarExpressionKeyFrame> expressionKeyframes;
        readonly Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];
        TimeSpan position;
        int nextKeyframe, nextExpressionKeyframe;
        AvatarExpression expression;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<AvatarKeyFrame> keyframes,
            List<AvatarExpressionKeyFrame> expressionKeyframes)
        {
            Length = length;
            this.keyframes = (keyframes ?? new List<AvatarKeyFrame>()).OrderBy(k => k.Time).ToList();
            this.expressionKeyframes = (expressionKeyframes ?? new List<AvatarExpressionKeyFrame>()).OrderBy(k => k.Time).ToList();
            BoneTransforms = new ReadOnlyCollection<Matrix>(bones);
            Rewind();
        }

        public TimeSpan Length { get; private set; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get; private set; }
        public AvatarExpression Expression { get { return expression; } }

        /// <summary>Setting the position plays the keyframes again from the start up to it.</summary>
        public TimeSpan CurrentPosition
        {
            get { return position; }
            set
            {
                Rewind();
                position = value < TimeSpan.Zero ? TimeSpan.Zero : value > Length ? Length : value;
                Apply();
            }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan next = position + elapsedAnimationTime;
            if (next >= Length && loop && Length > TimeSpan.Zero)
            {
                position = Length;      // play out the end of the clip, then start over
                Apply();
                Rewind();
                next = TimeSpan.FromTicks(next.Ticks % Length.Ticks);
            }
            position = next > Length ? Length : next;
            Apply();
        }

        void Rewind()
        {
            position = TimeSpan.Zero;
            nextKeyframe = nextExpressionKeyframe = 0;
            for (int i = 0; i < bones.Length; i++)
                bones[i] = Matrix.Identity;
            expression = new AvatarExpression();
        }

        // applies every keyframe not yet applied whose time has come
        void Apply()
        {
            for (; nextKeyframe < keyframes.Count && keyframes[nextKeyframe].Time <= position; nextKeyframe++)
                bones[keyframes[nextKeyframe].Bone] = keyframes[nextKeyframe].Transform;
            for (; nextExpressionKeyframe < expressionKeyframes.Count && expressionKeyframes[nextExpressionKeyframe].Time <= position; nextExpressionKeyframe++)
                expression = expressionKeyframes[nextExpressionKeyframe].Expression;
        }
    }
}
