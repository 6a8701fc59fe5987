/*
 * Keeps animation name strings and a static set of CustomAvatarAnimationData fields, and maps
 * AnimationsInOrder values to those fields. Initialize loads five of the fields through the XNA
 * ContentManager from assets under the path prefix: Walk, Jump, SwimFreestyle, Throw and Punch.
 * GetCustomAAData then returns whatever the matching field holds, which is null for any field that
 * has not been assigned. All members are static, so the loaded data is shared by every caller, and
 * Initialize has to run before those five fields are used.
 */
using CustomAvatarAnimation;

namespace AvatarWrapper
{
    public class MyAnimations
    {
        /// <summary>
        /// Prepended directly to each asset name, so the trailing backslash is required to separate
        /// the folder from the file.
        /// </summary>
        public static string path = "Animations\\";

        //Built In: Capital
        //Custom: Lowercase
        //SkinnedModel: Lowercase + _model
        public static string strWalk = "Walk";
        public static string strRun = "Run";
        public static string strJump = "Jump";
        public static string strFall = "Fall";
        public static string strThrow = "Throw";
        public static string strPunch = "Punch";

        /// <summary>
        /// Lowercase, and unlike the names above it matches the fightForward field below.
        /// </summary>
        public static string strFight = "fightForward";
        
        /// <summary>
        /// Each field holds null until it is loaded or assigned.
        /// </summary>
        public static CustomAvatarAnimationData Faint;
        public static CustomAvatarAnimationData Jump;
        public static CustomAvatarAnimationData Kick;
        public static CustomAvatarAnimationData Punch;
        public static CustomAvatarAnimationData Walk;
        public static CustomAvatarAnimationData Run;
        public static CustomAvatarAnimationData Climb;
        public static CustomAvatarAnimationData Crawl;
        public static CustomAvatarAnimationData PickUp;
        public static CustomAvatarAnimationData Pull;
        public static CustomAvatarAnimationData Push;
        public static CustomAvatarAnimationData SitIdle;
        public static CustomAvatarAnimationData Steer;
        public static CustomAvatarAnimationData StrafeLeft;
        public static CustomAvatarAnimationData StrafeRight;
        public static CustomAvatarAnimationData SwimFreestyle;
        public static CustomAvatarAnimationData SwimUnderwater;
        public static CustomAvatarAnimationData SwingBat;
        public static CustomAvatarAnimationData SwingClub;
        public static CustomAvatarAnimationData SwingHammer;
        public static CustomAvatarAnimationData Throw;
        public static CustomAvatarAnimationData fightForward;

        /// <summary>
        /// Holds no state, since every member of this class is static.
        /// </summary>
        public MyAnimations() { }
        /// <summary>
        /// Content.Load throws if an asset cannot be found, which stops the loads that follow it.
        /// </summary>
        public static void Initialize(Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            Walk = Content.Load<CustomAvatarAnimationData>(path + "walk");
            Jump = Content.Load<CustomAvatarAnimationData>(path + "Jump");
            SwimFreestyle = Content.Load<CustomAvatarAnimationData>(path + "Swim Freestyle");
            Throw = Content.Load<CustomAvatarAnimationData>(path + "Throw");
            Punch = Content.Load<CustomAvatarAnimationData>(path + "Punch");
        }

        /// <summary>
        /// The default case returns null, and so does any case whose field is still unassigned;
        /// fightForward has no case here.
        /// </summary>
        public static CustomAvatarAnimationData GetCustomAAData(AnimationsInOrder anim)
        {
            switch (anim)
            {
                case AnimationsInOrder.Climb:
                    return Climb;
                case AnimationsInOrder.Crawl:
                    return Crawl;
                case AnimationsInOrder.Faint:
                    return Faint;
                case AnimationsInOrder.Jump:
                    return Jump;
                case AnimationsInOrder.Kick:
                    return Kick;
                case AnimationsInOrder.PickUp:
                    return PickUp;
                case AnimationsInOrder.Pull:
                    return Pull;
                case AnimationsInOrder.Push:
                    return Push;
                case AnimationsInOrder.Punch:
                    return Punch;
                case AnimationsInOrder.Run:
                    return Run;
                case AnimationsInOrder.SitIdle:
                    return SitIdle;
                case AnimationsInOrder.Steer:
                    return Steer;
                case AnimationsInOrder.StrafeLeft:
                    return StrafeLeft;
                case AnimationsInOrder.StrafeRight:
                    return StrafeRight;
                case AnimationsInOrder.SwimFreestyle:
                    return SwimFreestyle;
                case AnimationsInOrder.SwimUnderwater:
                    return SwimUnderwater;
                case AnimationsInOrder.SwingBat:
                    return SwingBat;
                case AnimationsInOrder.SwingClub:
                    return SwingClub;
                case AnimationsInOrder.SwingHammer:
                    return SwingHammer;
                case AnimationsInOrder.Throw:
                    return Throw;
                case AnimationsInOrder.Walk:
                    return Walk;
                default:
                    return null;
            }
        }
    }
}
