/*
 * Poses an avatar each frame and keeps its collision spheres on the posed bones. Update advances
 * the base clip and copies its bone transforms into skinBones. Then each enabled layer, in list
 * order, advances at its own speed, fades its weight in or out, and overrides or blends the bones
 * it influences. The result becomes avatar-space bone matrices through the renderer's bind pose
 * and parent bones, and those matrices place the spheres. skinBones and the expression go both to
 * the SunBurn avatar and to the AvatarRenderer that Draw uses, which exist only after Description
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;

namespace AvatarWrapper
{
    /// <summary>
    /// An avatar as a FlatRedBall object: a base animation with named layers (MultiCustomAnimation)
    /// over it, collision spheres that follow the bones, and the SunBurn avatar that shows it.
    /// </summary>
    public class AvatarAW : PositionedObject
    {
        public enum AnimationType { BuiltIn, Custom }

        /// <summary>
        /// Built-in animations on the PC, where the console's AvatarAnimation is not played: keeps the clip's time only.
        /// </summary>
        public class AvatarPCAnimation : IAvatarAnimation
        {
            /// <summary>
            /// This list is built once and shared by every PC clip: BoneCount identity matrices, so
            /// on the PC a built-in clip leaves each bone at its bind pose.
            /// </summary>
            static ReadOnlyCollection<Matrix> identityBones;

            public AvatarAnimationPreset AnimationPreset;
            public TimeSpan CurrentPosition { get; set; }
            public TimeSpan Length { get { return GetLengthOfCurrentAnimation(AnimationPreset); } }
            public AvatarExpression Expression { get { return new AvatarExpression(); } }
            public ReadOnlyCollection<Matrix> BoneTransforms
            {
                get
                {
                    if (identityBones == null)
                    {
                        Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];
                        for (int i = 0; i < bones.Length; i++)
                            bones[i] = Matrix.Identity;
                        identityBones = new ReadOnlyCollection<Matrix>(bones);
                    }
                    return identityBones;
                }
            }

            public AvatarPCAnimation(AvatarAnimationPreset preset)
            {
                AnimationPreset = preset;
            }

            public void Update(TimeSpan elapsed, bool loop)
            {
                TimeSpan length = Length;
                CurrentPosition += elapsed;
                if (CurrentPosition >= length)
                    CurrentPosition = (loop && length > TimeSpan.Zero) ? TimeSpan.FromTicks(CurrentPosition.Ticks % length.Ticks) : length;
            }
        }

        public static bool IsPC = true;

        /// <summary>
        /// Lengths are cached per preset, so an AvatarAnimation is built only the first time a
        /// preset's length is asked for.
        /// </summary>
        static Dictionary<AvatarAnimationPreset, TimeSpan> presetLengths = new Dictionary<AvatarAnimationPreset, TimeSpan>();

        public static void Initialize(GraphicsDevice graphicsDevice, ContentManager content)
        {
            // Parent bones are set up only once, however many times Initialize is called.
            if (MultiCustomAnimation.ParentBones == null)
                MultiCustomAnimation.InitializeParentBones();
        }

        public static TimeSpan GetLengthOfCurrentAnimation(AvatarAnimationPreset preset)
        {
            TimeSpan length;
            if (!presetLengths.TryGetValue(preset, out length))
            {
                length = new AvatarAnimation(preset).Length;
                presetLengths[preset] = length;
            }
            return length;
        }

        AvatarDescription description;
        AvatarRenderer renderer;
        Matrix view, projection;
        public SynapseGaming.LightingSystem.Rendering.Avatar avatarSB;
        public bool useFRBupdate;

        MultiCustomAnimation baseAnimation;
        List<MultiCustomAnimation> layers = new List<MultiCustomAnimation>();
        /// <summary>
        /// skinBones holds each bone's animated transform relative to its bind pose, as sent to the
        /// renderers. bonesInAvatar holds the composed avatar-space matrices that
        /// GetBonePositionInWorld reads.
        /// </summary>
        Matrix[] skinBones = new Matrix[AvatarRenderer.BoneCount];
        Matrix[] bonesInAvatar = new Matrix[AvatarRenderer.BoneCount];
        AvatarExpression expression;

        public float Scale = 1.0f;
        public BoundingSphere boundingSphere, torso, Head, LeftFoot, RightFoot, LeftHand, RightHand;
        public FlatRedBall.Math.Geometry.Sphere frbSphere;

        public BoundingSphere Torso { get { return torso; } }

        public Matrix World
        {
            // XNA multiplies row vectors, so a point is scaled first, then rotated, then moved to
            // Position.
            get { return Matrix.CreateScale(Scale) * RotationMatrix * Matrix.CreateTranslation(Position); }
        }

        public AvatarDescription Description
        {
            get { return description; }
            set
            {
                description = value;
                if (renderer != null)
                    renderer.Dispose();
                renderer = new AvatarRenderer(value);
                avatarSB = new SynapseGaming.LightingSystem.Rendering.Avatar(value);
            }
        }

        public void AvatarInitializer(AvatarDescription desc, Matrix View, Matrix Projection)
        {
            Scale = 1.0f;
            // Only the main sphere's radius is set again in Update. The torso keeps half the
            // scale, and the head, feet and hands keep a tenth of it, as set here.
            boundingSphere.Radius = 0.9f * Scale;
            torso.Radius = Scale / 2.0f;
            Head.Radius = LeftFoot.Radius = RightFoot.Radius = LeftHand.Radius = RightHand.Radius = Scale / 10.0f;
            for (int i = 0; i < skinBones.Length; i++)
                skinBones[i] = bonesInAvatar[i] = Matrix.Identity;
            AvatarReinitializer(desc, View, Projection);
        }

        public void AvatarReinitializer(AvatarDescription desc, Matrix View, Matrix Projection)
        {
            view = View;
            projection = Projection;
            Description = desc;
        }

        #region Animations
        public void StartAnimation(AvatarAnimationPreset preset, bool loop)
        {
            // Each call replaces the base animation outright, with no blend from the previous one.
            baseAnimation = new MultiCustomAnimation("base", preset, AvatarBone.Root, loop);
            baseAnimation.enabled = true;
        }

        public void StartAnimation(MultiCustomAnimation animation, bool replaceSameName, bool playNow)
        {
            // Layers are matched by name. An existing layer is kept unless replaceSameName is
            // true. A replacement goes to the end of the list, where Update applies it after the
            // others, so it wins over them.
            int existing = layers.FindIndex(m => m.Name == animation.Name);
            if (existing >= 0 && !replaceSameName)
                return;
            if (existing >= 0)
                layers.RemoveAt(existing);
            layers.Add(animation);
            animation.enabled = playNow;
            // Clearing endBlend makes Update fade the layer in from its blendCurrent rather than
            // out.
            animation.endBlend = false;
        }

        /// <summary>
        /// The named layer while it plays; null once it has ended or is stopping.
        /// </summary>
        public MultiCustomAnimation MultiAnimationExists(string name)
        {
            foreach (MultiCustomAnimation layer in layers)
                if (layer.Name == name && layer.enabled && !layer.endBlend)
                    return layer;
            return null;
        }

        public void RestartAnimation(string name, bool loop)
        {
            // Finds the first layer with this name, whether or not it is playing; an unknown name
            // does nothing.
            MultiCustomAnimation layer = layers.Find(m => m.Name == name);
            if (layer != null)
                layer.Restart(true, loop);
        }

        public void RestartAnimation(string name, bool loop, double speedFactor)
        {
            MultiCustomAnimation layer = layers.Find(m => m.Name == name);
            if (layer != null)
            {
                layer.Restart(true, loop);
                layer.speedFactor = speedFactor;
            }
        }

        public void StopMultiAnimationLoopNow(string name)
        {
            // This only flags the layers. Update then fades each one out over blendCurrent and
            // disables it, and the layer stays in the list so it can be restarted.
            foreach (MultiCustomAnimation layer in layers)
                if (layer.Name == name && layer.enabled)
                    layer.endBlend = true;
        }

        public void StopAllMultiAnimationLoopsNow()
        {
            foreach (MultiCustomAnimation layer in layers)
                if (layer.enabled)
                    layer.endBlend = true;
        }

        public void RemoveAllMultiAnimationsLoopsNow()
        {
            // Drops the layers at once with no fade, so the next Update poses only the base.
            layers.Clear();
        }

        /// <summary>
        /// Seeks the base animation.
        /// </summary>
        public void SetPercentageTo(double percent)
        {
            if (baseAnimation != null)
                baseAnimation.SetPercentageTo(percent);
        }

        static IAvatarAnimation Clip(MultiCustomAnimation m)
        {
            if (m.Type == AnimationType.Custom)
                return m.customAvatarPlayer;
            // Custom clips play the same on both platforms. Built-in ones use the console's
            // AvatarAnimation only when IsPC is false.
            return IsPC ? m.AnimationPC : m.Animation;
        }

        static Matrix Blend(Matrix from, Matrix to, float amount)
        {
            Vector3 s1, s2, t1, t2;
            Quaternion r1, r2;
            // Scale and translation are interpolated linearly and rotation by slerp: amount 0
            // gives from, and 1 gives to.
            from.Decompose(out s1, out r1, out t1);
            to.Decompose(out s2, out r2, out t2);
            return Matrix.CreateScale(Vector3.Lerp(s1, s2, amount)) * Matrix.CreateFromQuaternion(Quaternion.Slerp(r1, r2, amount))
                * Matrix.CreateTranslation(Vector3.Lerp(t1, t2, amount));
        }
        #endregion

        public void Update()
        {
            // Uses either FlatRedBall's frame time or, when useFRBupdate is false, a fixed step of
            // 1/60 s.
            Update(useFRBupdate ? TimeManager.SecondDifference : 1 / 60.0f);
        }

        public void Update(float seconds)
        {
            IAvatarAnimation clip = baseAnimation == null ? null : Clip(baseAnimation);
            if (clip != null)
                clip.Update(TimeSpan.FromSeconds(seconds), baseAnimation.isLoopAnimation);
            for (int i = 0; i < skinBones.Length; i++)
                skinBones[i] = clip == null ? Matrix.Identity : clip.BoneTransforms[i];
            expression = clip == null ? new AvatarExpression() : clip.Expression;

            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            foreach (MultiCustomAnimation layer in layers)
            {
                clip = Clip(layer);
                if (!layer.enabled || clip == null)
                    continue;
                // Layer time is scaled: a speedFactor of 2 at 1/60 s advances the clip 1/30 s. A
                // negative factor is held at zero, so the clip never runs backwards.
                clip.Update(TimeSpan.FromSeconds(Math.Max(0, seconds * layer.speedFactor)), layer.isLoopAnimation);
                // A non-looping layer starts fading out once it reaches its end.
                if (!layer.isLoopAnimation && layer.CurrentPercentage() >= 1)
                    layer.endBlend = true;

                if (layer.endBlend)
                {
                    // Fades use unscaled time, so a layer's speed does not change how long its
                    // fade takes.
                    layer.blendCurrent -= elapsed;
                    if (layer.blendCurrent <= TimeSpan.Zero)
                    {
                        layer.blendCurrent = TimeSpan.Zero;
                        layer.enabled = false;
                        // Skipping here keeps a layer that has just faded out from touching the
                        // bones this frame.
                        continue;
                    }
                }
                else if (layer.blendCurrent < layer.blendTotal)
                {
                    layer.blendCurrent += elapsed;
                    if (layer.blendCurrent > layer.blendTotal)
                        layer.blendCurrent = layer.blendTotal;
                }

                // Example: a blendTotal of 0.5 s and a blendCurrent of 0.25 s give a weight of
                // 0.5, half way from the pose so far to this layer's pose. A zero blendTotal means
                // full weight at once.
                float weight = layer.blendTotal <= TimeSpan.Zero ? 1 : (float)(layer.blendCurrent.TotalSeconds / layer.blendTotal.TotalSeconds);
                foreach (int b in layer.InfluencedBones)
                    skinBones[b] = weight >= 1 ? clip.BoneTransforms[b] : Blend(skinBones[b], clip.BoneTransforms[b], weight);
                // The expression comes from the last layer at half weight or more, or else from
                // the base clip.
                if (weight >= 0.5f)
                    expression = clip.Expression;
            }

            // bones in the avatar's own space: each bone's animated transform over its bind pose, under its parent
            if (renderer != null)
            {
                ReadOnlyCollection<Matrix> bindPose = renderer.BindPose;
                ReadOnlyCollection<int> parentBones = renderer.ParentBones;
                for (int i = 0; i < bonesInAvatar.Length; i++)
                {
                    Matrix local = skinBones[i] * bindPose[i];
                    // Reading bonesInAvatar[parent] relies on each bone's parent having a smaller
                    // index, so the parent is already composed this frame.
                    bonesInAvatar[i] = parentBones[i] < 0 ? local : local * bonesInAvatar[parentBones[i]];
                }
            }

            Matrix world = World;
            // The main sphere sits 0.9 units above the model's origin and is moved, turned and
            // scaled with World.
            boundingSphere.Center = Vector3.Transform(new Vector3(0, 0.9f, 0), world);
            boundingSphere.Radius = 0.9f * Scale;
            // The torso sphere is centred half way between the lower back and the neck.
            torso.Center = (GetBonePositionInWorld(AvatarBone.BackLower) + GetBonePositionInWorld(AvatarBone.Neck)) / 2;
            Head.Center = GetBonePositionInWorld(AvatarBone.Head);
            LeftFoot.Center = GetBonePositionInWorld(AvatarBone.AnkleLeft);
            RightFoot.Center = GetBonePositionInWorld(AvatarBone.AnkleRight);
            LeftHand.Center = GetBonePositionInWorld(AvatarBone.HandLeft);
            RightHand.Center = GetBonePositionInWorld(AvatarBone.HandRight);
            if (frbSphere != null)
                frbSphere.Position = Position;

            if (avatarSB != null)
            {
                avatarSB.World = world;
                for (int i = 0; i < skinBones.Length; i++)
                    avatarSB.SkinBones[i] = skinBones[i];
                avatarSB.Expression = expression;
            }
        }

        public Vector3 GetBonePositionInWorld(AvatarBone bone)
        {
            // Combines the bone matrices from the last Update with the current World.
            return Vector3.Transform(bonesInAvatar[(int)bone].Translation, World);
        }

        public virtual void Draw()
        {
            if (renderer == null)
                return;
            renderer.World = World;
            renderer.View = view;
            renderer.Projection = projection;
            // Draws with the skinBones and expression from the last Update.
            renderer.Draw(skinBones, expression);
        }

        public void Draw(Camera camera)
        {
            // The camera's matrices are kept, so a later Draw() with no camera reuses them.
            view = camera.View;
            projection = camera.Projection;
            Draw();
        }
    }
}
