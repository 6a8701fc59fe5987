/*
 * Wraps one avatar animation, either a built-in preset or custom keyframe data, together with its
 * blend timing, playback speed factor and the set of bones it drives. Type decides which playback
 * object is filled in: built-in animations use AvatarAnimation or, when AvatarAW.IsPC is true,
 * AvatarAW.AvatarPCAnimation, while custom ones use a CustomAvatarAnimationPlayer. Every position
 * query and seek switches first on Type and then on the platform to reach that object. Initialize
 * fills the static ParentBones table on first use, and FindInfluencedBones walks it to collect the
 * top bone and its descendants. The Restart overloads clear the end and blend state and seek back
 * to the start so one instance can be reused.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using CustomAvatarAnimation;

namespace AvatarWrapper
{
    public class MultiCustomAnimation
    {
        public string Name;        
        public bool enabled;

        /// <summary>
        /// Divides the results of SecondsLeftInAnimation and SecondsLeftToPercentage when
        /// adjustment is requested, so a value of 2 halves the reported time and zero makes those
        /// results infinite or NaN.
        /// </summary>
        public double speedFactor = 1;

        /// <summary>
        /// Every Restart sets this back to zero; FixBlendTotal can set it equal to blendTotal
        /// instead.
        /// </summary>
        public TimeSpan blendCurrent = TimeSpan.Zero;
        /// <summary>
        /// The 333 ms default that the two-argument Restart copies back into blendTotal; the other
        /// Restart overloads take an explicit total instead.
        /// </summary>
        TimeSpan blendOriginal = TimeSpan.FromMilliseconds(333);
        /// <summary>
        /// Constructors without a BlendTotal argument pass this field's current value, which is
        /// still the 333 ms initializer because field initializers run before the constructor body.
        /// </summary>
        public TimeSpan blendTotal = TimeSpan.FromMilliseconds(333);

        /// <summary>
        /// Only filled for Type Custom; Animation or AnimationPC is filled for BuiltIn, and
        /// whichever does not match Type stays null.
        /// </summary>
        public CustomAvatarAnimationData customAvatarData;
        public CustomAvatarAnimationPlayer customAvatarPlayer;
        public AvatarAnimation Animation;
        public AvatarAW.AvatarPCAnimation AnimationPC;
        public AvatarAW.AnimationType Type;

        /// <summary>
        /// Publically exposed list of influenced bones.
        /// </summary>
        public List<int> InfluencedBones;

        /// <summary>
        /// Sets the origin for the animation.
        /// </summary>
        public AvatarBone topBone;

        public bool isLoopAnimation;
        
        /// <summary>
        /// Sets whether the avatar should end the Animation.
        /// </summary>
        public bool endBlend = false;
        /// <summary>
        /// Once ended, dont end it again.
        /// </summary>
        public bool alreadyStartedEndNow = false;

        /// <summary>
        /// The parent bone indices shared by all animations.
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyCollection<int> ParentBones;

        #region Restarts (so that they can be reused

        /// <summary>
        /// Keeps the current top bone and influenced bones, resets speed to 1 and the blend total
        /// to the 333 ms default, then seeks to the start.
        /// </summary>
        public void Restart(bool enable, bool loopAnimation){
            isLoopAnimation = loopAnimation;
            enabled = enable;
            endBlend = false;
            alreadyStartedEndNow = false;
            speedFactor = 1;
            blendCurrent = TimeSpan.Zero;
            blendTotal = blendOriginal;
            SetPercentageTo(0);
        }
        /// <summary>
        /// Recomputes InfluencedBones from the static ParentBones, which must already be set by an
        /// earlier Initialize or InitializeParentBones, otherwise FindInfluencedBones throws on the
        /// null table.
        /// </summary>
        public void Restart(bool enable, AvatarBone TopBone, bool LoopAnimation, double _speedFactor, TimeSpan BlendTotal)
        {
            enabled = enable;
            endBlend = false;
            alreadyStartedEndNow = false;
            speedFactor = _speedFactor;
            blendCurrent = TimeSpan.Zero;
            InfluencedBones = FindInfluencedBones(TopBone, ParentBones);
            topBone = TopBone;
            isLoopAnimation = LoopAnimation;
            blendTotal = BlendTotal;
            SetPercentageTo(0);
        }
        /// <summary>
        /// Same reset as the overload above but keeps the existing top bone and influenced bones.
        /// </summary>
        public void Restart(bool enable, bool LoopAnimation, double _speedFactor, TimeSpan BlendTotal)
        {
            enabled = enable;
            endBlend = false;
            alreadyStartedEndNow = false;
            speedFactor = _speedFactor;
            blendCurrent = TimeSpan.Zero;
            isLoopAnimation = LoopAnimation;
            blendTotal = BlendTotal;
            SetPercentageTo(0);
        }
        #endregion

        #region Constructors
        public MultiCustomAnimation() { }
        public MultiCustomAnimation(string name, AvatarAnimationPreset avatarPreset, AvatarBone TopBone, bool LoopAnimation, TimeSpan BlendTotal) { Initialize(name, avatarPreset, TopBone, LoopAnimation, BlendTotal); }
        public MultiCustomAnimation(string name, AvatarAnimationPreset avatarPreset, AvatarBone TopBone, bool LoopAnimation) { Initialize(name, avatarPreset, TopBone, LoopAnimation, blendTotal); }
        /// <summary>
        /// Sets up a built-in preset; speedFactor is left as it is, and the position is not reset
        /// here.
        /// </summary>
        public void Initialize(string name, AvatarAnimationPreset avatarPreset, AvatarBone TopBone, bool LoopAnimation, TimeSpan BlendTotal)
        {
            this.Name = name;
            
            this.Type = AvatarAW.AnimationType.BuiltIn;

            // Only one of Animation and AnimationPC is created, and every accessor below repeats
            // this IsPC check to pick the same one.
            if (!AvatarAW.IsPC)
            {
                this.Animation = new AvatarAnimation(avatarPreset);
            }
            else
            {
                this.AnimationPC = new AvatarAW.AvatarPCAnimation(avatarPreset);
            }


            // The table is static, so it is built once and then shared by every instance.
            if (ParentBones == null)
            {
                InitializeParentBones();
            }

            this.InfluencedBones = FindInfluencedBones(TopBone, ParentBones);
            this.topBone = TopBone;

            this.isLoopAnimation = LoopAnimation;

            this.blendTotal = BlendTotal;
        }

        /// <summary>
        /// Creates a MultiAnimation with a custom animation.
        /// </summary>
        /// <param name="name">Your name for the animation.</param>        
        /// <param name="avatarData">The CustomAvatarAnimationData file, defined in XNA's Content Manager.</param>
        /// <param name="TopBone">The origin bone.</param>
        /// <param name="LoopAnimation">Should the animation loop.</param>
        public MultiCustomAnimation(string name, CustomAvatarAnimationData avatarData, AvatarBone TopBone, bool LoopAnimation, double _speedFactor) { Initialize(name, avatarData, TopBone, LoopAnimation, _speedFactor, blendTotal); }
        public MultiCustomAnimation(string name, CustomAvatarAnimationData avatarData, AvatarBone TopBone, bool LoopAnimation, double _speedFactor, TimeSpan BlendTotal) { Initialize(name, avatarData, TopBone, LoopAnimation, _speedFactor, BlendTotal); }
        public MultiCustomAnimation(string name, CustomAvatarAnimationData avatarData, AvatarBone TopBone, bool LoopAnimation) { Initialize(name, avatarData, TopBone, LoopAnimation, speedFactor, blendTotal); }
        /// <summary>
        /// Builds a player from the data's name, length, keyframes and expression keyframes; a null
        /// avatarData throws when its Name is read.
        /// </summary>
        public void Initialize(string name, CustomAvatarAnimationData avatarData, AvatarBone TopBone, bool LoopAnimation, double _speedFactor, TimeSpan BlendTotal)
        {
            this.speedFactor = _speedFactor;
            this.Name = name;
            this.Type = AvatarAW.AnimationType.Custom;
            this.customAvatarData = avatarData;
            this.customAvatarPlayer = new CustomAvatarAnimationPlayer(avatarData.Name, avatarData.Length, avatarData.Keyframes, avatarData.ExpressionKeyframes);
            if (ParentBones == null)
            {
                InitializeParentBones();
            }

            this.InfluencedBones = FindInfluencedBones(TopBone, ParentBones);
            this.topBone = TopBone;

            this.isLoopAnimation = LoopAnimation;
            this.blendTotal = BlendTotal;
        }
        #endregion
        /// <summary>
        /// Initializes the parent bones for use in the animations.
        /// </summary>
        public static void InitializeParentBones()
        {
            // The random description only serves to get a renderer whose ParentBones table is
            // kept; the renderer itself is not stored.
            AvatarDescription avatarDescription = AvatarDescription.CreateRandom();
            AvatarRenderer avatarRenderer = new AvatarRenderer(avatarDescription);
            ParentBones = avatarRenderer.ParentBones;
        }

        /// <summary>
        /// With currentAlso set, both values become equal, so 500 gives a blendTotal and
        /// blendCurrent of 500 ms each.
        /// </summary>
        public void FixBlendTotal(int milliseconds, bool currentAlso = false)
        {
            this.blendTotal = TimeSpan.FromMilliseconds(milliseconds);
            if(currentAlso == true)this.blendCurrent = TimeSpan.FromMilliseconds(milliseconds);
        }
        /// <summary>
        /// Jumps the playback position to the end once; the flag blocks repeat calls until a
        /// Restart clears it.
        /// </summary>
        public void EndAnimationNow()
        {
            if (!alreadyStartedEndNow)
            {
                switch (this.Type)
                {
                    case AvatarAW.AnimationType.BuiltIn:
                        if (!AvatarAW.IsPC)
                            this.Animation.CurrentPosition = this.Animation.Length;
                        else
                            this.AnimationPC.CurrentPosition = AvatarAW.GetLengthOfCurrentAnimation(this.AnimationPC.AnimationPreset);
                        break;
                    case AvatarAW.AnimationType.Custom:
                        this.customAvatarPlayer.CurrentPosition = this.customAvatarPlayer.Length;
                        break;
                }
                alreadyStartedEndNow = true;
            }            
        }

        /// <summary>
        /// For example, a length of 4 s and a position of 1 s give 3 s, or 1.5 s when adjusted with
        /// a speedFactor of 2; an unmatched Type leaves 0.
        /// </summary>
        public double SecondsLeftInAnimation(bool adjustForSpeedFactor)
        {
            double secondsLeft = 0;
            switch (this.Type)
            {
                case AvatarAW.AnimationType.BuiltIn:
                    if (!AvatarAW.IsPC)
                        secondsLeft = this.Animation.Length.TotalSeconds - this.Animation.CurrentPosition.TotalSeconds;
                    else
                        secondsLeft = AvatarAW.GetLengthOfCurrentAnimation(this.AnimationPC.AnimationPreset).TotalSeconds - this.AnimationPC.CurrentPosition.TotalSeconds;
                    break;
                case AvatarAW.AnimationType.Custom:
                    secondsLeft = this.customAvatarPlayer.Length.TotalSeconds - this.customAvatarPlayer.CurrentPosition.TotalSeconds;
                    break;
            }
            if (adjustForSpeedFactor) secondsLeft /= speedFactor;

            return secondsLeft;
        }
        /// <summary>
        /// Percent is a fraction of the length, so length 4 s, percent 0.5 and position 1 s give 1
        /// s; the result is negative once the position is past that point.
        /// </summary>
        public double SecondsLeftToPercentage(double percent, bool adjustForSpeedFactor = true)
        {
            double secondsLeft = 0;
            switch (this.Type)
            {
                case AvatarAW.AnimationType.BuiltIn:
                    if (!AvatarAW.IsPC)
                        secondsLeft = this.Animation.Length.TotalSeconds * percent - this.Animation.CurrentPosition.TotalSeconds;
                    else
                        secondsLeft = AvatarAW.GetLengthOfCurrentAnimation(this.AnimationPC.AnimationPreset).TotalSeconds * percent - this.AnimationPC.CurrentPosition.TotalSeconds;
                    break;
                case AvatarAW.AnimationType.Custom:
                    secondsLeft = this.customAvatarPlayer.Length.TotalSeconds * percent - this.customAvatarPlayer.CurrentPosition.TotalSeconds;
                    break;
            }
            if (adjustForSpeedFactor) secondsLeft /= speedFactor;

            return secondsLeft;
        }
        public TimeSpan CurrentPosition()
        {
            switch (this.Type)
            {
                case AvatarAW.AnimationType.BuiltIn:
                    if (!AvatarAW.IsPC)
                        return this.Animation.CurrentPosition;
                    else
                        return this.AnimationPC.CurrentPosition;
                case AvatarAW.AnimationType.Custom:
                    return this.customAvatarPlayer.CurrentPosition;
                // An unmatched Type reports a position of zero.
                default:
                    return TimeSpan.Zero;
            }
        }
        /// <summary>
        /// Position divided by length, so 1 s into a 4 s animation gives 0.25; a zero length yields
        /// NaN or infinity, and an unmatched Type gives 0.
        /// </summary>
        public double CurrentPercentage()
        {
            switch (this.Type)
            {
                case AvatarAW.AnimationType.BuiltIn:
                    if (!AvatarAW.IsPC)
                        return this.Animation.CurrentPosition.TotalMilliseconds / this.Animation.Length.TotalMilliseconds;
                    else
                        return this.AnimationPC.CurrentPosition.TotalMilliseconds / AvatarAW.GetLengthOfCurrentAnimation(AnimationPC.AnimationPreset).TotalMilliseconds;
                case AvatarAW.AnimationType.Custom:
                    return this.customAvatarPlayer.CurrentPosition.TotalMilliseconds / this.customAvatarPlayer.Length.TotalMilliseconds;

            }
            return 0;

        }
        /// <summary>
        /// sets the animation to a percentage between 0->1
        /// </summary>
        public void SetPercentageTo(double percent)
        {
            // The fraction is not clamped, so values outside 0 to 1 are passed straight on as
            // positions; 0.25 of a 4000 ms animation seeks to 1000 ms.
            switch (this.Type)
            {
                case AvatarAW.AnimationType.BuiltIn:
                    if (!AvatarAW.IsPC)
                        this.Animation.CurrentPosition = TimeSpan.FromMilliseconds(this.Animation.Length.TotalMilliseconds * percent);
                    else
                        this.AnimationPC.CurrentPosition = TimeSpan.FromMilliseconds(AvatarAW.GetLengthOfCurrentAnimation(this.AnimationPC.AnimationPreset).TotalMilliseconds * percent);
                    break;
                case AvatarAW.AnimationType.Custom:
                    this.customAvatarPlayer.CurrentPosition = TimeSpan.FromMilliseconds(this.customAvatarPlayer.Length.TotalMilliseconds * percent);
                    break;

            }
        }

        /// <summary>
        /// Finds the bones that are influenced by moving one certain bone.
        /// <br></br>
        /// For example, the avatarBone.Spine would influence every bone after it.
        /// </summary>
        /// <param name="avatarBone">The bone at the top of the hierarchy.</param>
        /// <returns>The AvatarBone index, and all of it's influenced bones.</returns>
        static public List<int> FindInfluencedBones(AvatarBone avatarBone, System.Collections.ObjectModel.ReadOnlyCollection<int> parentBones)
        {
            List<int> parentBoneList = new List<int>();
            // The top bone itself is always the first entry.
            parentBoneList.Add((int)avatarBone);
            // One forward pass only catches a bone whose parent index was already added, so
            // parents must come before children in the table; with parents -1, 0, 1, 0 and top
            // bone 1, bone 2 is added and bone 3 is not, giving 1, 2.
            for (int i = parentBoneList[0] + 1; i < parentBones.Count; i++)
            {
                if (parentBoneList.Contains(parentBones[i]))
                    parentBoneList.Add(i);
            }
            return parentBoneList;
        }
    }
}
