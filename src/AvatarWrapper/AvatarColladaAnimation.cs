using Microsoft.Xna.Framework;

namespace AvatarWrapper
{
    /// <summary>
    /// A Collada-exported avatar animation: for each bone, its rotation and translation in every frame.
    /// </summary>
    public class AvatarColladaAnimation
    {
        /// <summary>
        /// One bone's track. Both arrays are indexed by frame and, when loaded by the reader, hold
        /// FrameCount entries.
        /// </summary>
        public struct SFrame
        {
            public Vector3[] translation;
            public Quaternion[] rotation;
        }

        /// <summary>
        /// Indexed by bone.
        /// </summary>
        public SFrame[] Frames;
        public int FrameCount;

        public AvatarColladaAnimation(SFrame[] frames, int frameCount)
        {
            Frames = frames;
            FrameCount = frameCount;
        }
    }
}
