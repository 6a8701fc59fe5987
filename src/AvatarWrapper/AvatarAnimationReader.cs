/*
 * Deserializes an avatar animation from compiled content: a frame count, a second count that only
 * gates the bone data, then, for each of the 71 bones, a key count followed by its matrices. Each
 * matrix is split into a rotation quaternion and a translation per frame. The per-bone arrays and
 * the frame count are handed to a new AvatarColladaAnimation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace AvatarWrapper
{
    /// <summary>
    /// Reads a Collada-exported animation into
    /// the AvatarColladaAnimation class.
    /// </summary>
    public class AvatarAnimationReader : ContentTypeReader<AvatarColladaAnimation>
    {
        // Number of bones used in the bind pose
        public const int BoneCount = 71;

        protected override AvatarColladaAnimation Read(ContentReader input,
                                               AvatarColladaAnimation existingInstance)
        {

            int FrameCount = input.ReadInt32();
            AvatarColladaAnimation.SFrame[] frames = new AvatarColladaAnimation.SFrame[BoneCount];
            Matrix localXfrm;

            // Fill in the empty frame array.
            int count = input.ReadInt32();
            // When this count is zero or negative, nothing more is read and every element of
            // frames stays null; otherwise its value is not used.
            if (count > 0)
            {
                for (int i = 0; i < frames.Length; i++)
                {
                    int readFrameCount = input.ReadInt32();  // number of keys for the bone
                    frames[i] = new AvatarColladaAnimation.SFrame();
                    frames[i].translation = new Vector3[FrameCount];
                    frames[i].rotation = new Quaternion[FrameCount];
                    for (int j = 0; j < FrameCount; j++)
                    {
                        // Bones with fewer keys than FrameCount are padded with identity rotation
                        // and zero translation: FrameCount 30 with 10 keys fills frames 10 to 29
                        // with rest values.
                        if (j < readFrameCount)
                        {
                            // Only the rotation and translation are kept; any scale in the matrix
                            // is dropped.
                            localXfrm = input.ReadMatrix();
                            frames[i].rotation[j] = Quaternion.CreateFromRotationMatrix(localXfrm);
                            frames[i].translation[j] = localXfrm.Translation;
                        }
                        else
                        {
                            frames[i].rotation[j] = Quaternion.Identity;
                            frames[i].translation[j] = Vector3.Zero;
                        }
                    }
                }
            }

            return new AvatarColladaAnimation(frames, FrameCount);
        }
    }
}
