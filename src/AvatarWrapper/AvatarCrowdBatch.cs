/*
 * Holds one batch of crowd avatars in one of two modes, fixed at construction. Imposter mode fills
 * random unused crowd spots with imposters. Unique mode creates random full avatars, each with
 * copies. Only the list for the chosen mode is created, so the other list stays null, and most
 * members check useImposters before touching either one. Update and Draw read and change shared
 * state in the static AvatarCrowd class. Unique mode also reacts to debug input from gamepad 0,
 * while MoveUnique reads the keyboard.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarWrapper
{
    class AvatarCrowdBatch : FlatRedBall.Math.Spatial.IPositionable, FlatRedBall.IUpdateable
    {
        public List<AvatarCrowdUnique> Unique;
        public List<AvatarCrowdImposter> Imposter;
        private int UniqueCrowd;
        private int CopyPerUnique;
		public bool useImposters;

		/// <summary>
		/// Checks only the list for the active mode, so the null list of the other mode is never
		/// read.
		/// </summary>
		public bool isInitialized
		{
			get
			{
				if (useImposters)
				{
					if (Imposter.Count > 0)
					{
						return true;
					}
					return false;
				}
				else
				if (Unique.Count > 0)
				{
					return true;
				}
				return false;
			}
		}
        /// <summary>
        /// Debug sphere that shows the first unique avatar's bounds, used by the testing methods
        /// and MoveUnique.
        /// </summary>
        FlatRedBall.Math.Geometry.Sphere sphere = new FlatRedBall.Math.Geometry.Sphere();

		public AvatarCrowdBatch(int numUnique, int numCopies, bool imposters)
		{
			if (imposters)
			{
				useImposters = true;
				InitializeImposters(numUnique, numCopies);
			}
			else
			{
				useImposters = false;
				InitializeUnique(numUnique, numCopies);
			}
		}

		/// <summary>
		/// Creates numUnique × numCopies imposters, for example 3 × 4 = 12. Each imposter takes a
		/// free crowd spot from AvatarCrowd.
		/// </summary>
		public void InitializeImposters(int numUnique, int numCopies)
        {
			Imposter = new List<AvatarCrowdImposter>();

            UniqueCrowd = numUnique;
            CopyPerUnique = numCopies;
            for (int u = 0; u < UniqueCrowd; u++)
            {
                for(int c = 0; c < CopyPerUnique;c++)
                {
                    Vector3 position = Vector3.Zero;
						int toPlace =  AvatarCrowd.GetRandomUnusedPosition();
						// The spot index packs the column in the hundreds and the row in the last
						// two digits. For example, 1234 gives row 34 and column 12.
						int row = toPlace % 100;
						int col = (int)Math.Floor((toPlace * 0.01f));
						position = AvatarCrowd.AddAtPosition(row, col);
                    // The last argument is true when the chosen column's Z is exactly 0.
                    AvatarCrowdImposter crowd = new AvatarCrowdImposter(u, position, (AvatarCrowd.crowdCol[col].Z == 0f) );
                    Imposter.Add(crowd);
                }
            }
        }

		public void InitializeUnique(int numUnique, int numCopies)
		{
			Unique = new List<AvatarCrowdUnique>();

			UniqueCrowd = numUnique;
			CopyPerUnique = numCopies;
			for (int u = 0; u < UniqueCrowd; u++)
			{
				// The animation preset is the enum value u + 6, so u = 0 uses value 6. The copy
				// count and the offset u − 3 are passed through to each unique avatar.
				AvatarCrowdUnique auNew = new AvatarCrowdUnique(AvatarDescription.CreateRandom(), (AvatarAnimationPreset)(u + 6), CopyPerUnique, u - 3);
				Unique.Add(auNew);
			}
		}

        /// <summary>
        /// Requires at least one unique avatar, because it reads Unique[0].
        /// </summary>
        public void AddUniqueForTesting()
        {
            sphere = FlatRedBall.Math.Geometry.ShapeManager.AddSphere();
            sphere.Position = Unique[0].boundingSphere.Center;
            sphere.Radius = Unique[0].boundingSphere.Radius;
        }

        public void RemoveUniqueForTesting()
        {
            // Exceptions from removing the sphere are ignored.
            try
            {
                FlatRedBall.Math.Geometry.ShapeManager.Remove(sphere);
            }
            catch
            {
            }

        }

        public void AddCrowd()
        {
			if (!useImposters)
			{
				return;
			}
            for (int i = 0; i < Imposter.Count; i++)
            {
                Imposter[i].AddToSpriteManager();
            }
        }

        public void RemoveCrowd()
        {
            try
            {
				if (useImposters)
				{
					// Exceptions thrown while destroying imposters are swallowed, which leaves the
					// rest of the list in place.
					for (int i = Imposter.Count - 1; i >= 0; i--)
					{
						Imposter[i].Destroy();
					}
				}
            }
            catch 
            { 
            }
        }

        /// <summary>
        /// Moves the first unique avatar with debug keys. Only the first held key in the order I,
        /// K, J, L, O, U applies. Speed is 3 units per second, so a 0.02 s frame moves 0.06 units.
        /// </summary>
        public void MoveUnique()
        {
            Vector3 pos = Unique[0].GetPosition(0);
            float speed = 3;
            bool moved = true;
            if (FlatRedBall.Input.InputManager.Keyboard.KeyDown(Microsoft.Xna.Framework.Input.Keys.I))
            {
                pos.Z += FlatRedBall.TimeManager.SecondDifference * speed;
            }
            else if (FlatRedBall.Input.InputManager.Keyboard.KeyDown(Microsoft.Xna.Framework.Input.Keys.K))
            {
                pos.Z -= FlatRedBall.TimeManager.SecondDifference * speed;
            }
            else if (FlatRedBall.Input.InputManager.Keyboard.KeyDown(Microsoft.Xna.Framework.Input.Keys.J))
            {
                pos.X += FlatRedBall.TimeManager.SecondDifference * speed;
            }
            else if (FlatRedBall.Input.InputManager.Keyboard.KeyDown(Microsoft.Xna.Framework.Input.Keys.L))
            {
                pos.X -= FlatRedBall.TimeManager.SecondDifference * speed;
            }
            else if (FlatRedBall.Input.InputManager.Keyboard.KeyDown(Microsoft.Xna.Framework.Input.Keys.O))
            {
                pos.Y += FlatRedBall.TimeManager.SecondDifference * speed;
            }
            else if (FlatRedBall.Input.InputManager.Keyboard.KeyDown(Microsoft.Xna.Framework.Input.Keys.U))
            {
                pos.Y -= FlatRedBall.TimeManager.SecondDifference * speed;
            }
            else
            {
                moved = false;
            }
            if (moved)
            {
                Unique[0].UpdatePosition(pos, false);
                sphere.Position = pos;
            }
        }

		public void Destroy()
		{
			if (useImposters)
			{
				for (int i = Imposter.Count - 1; i >= 0; i--)
				{
					Imposter[i].Destroy();
				}
			}
		}

        public void Draw(FlatRedBall.Camera camera)
        {
			if (useImposters == false)
			{
				for (int i = 0; i < Unique.Count; i++)
				{
					if (Unique[i].orgRotationsLoaded)
					{
						Unique[i].Draw(camera);
					}
					else
					{
						// An avatar without its original rotations loads them on this call instead
						// of drawing, so it first appears on the next Draw.
						Unique[i].SetOrgRotations(camera);
					}
				}
			}
        }

        public void Update()
        {
			// Nothing in either mode updates while the game is paused.
			if (!AvatarWordWave.AvatarWordWaveGame.pauseGame)
			{
				if (!useImposters)
				{
					AvatarCrowd.UpdateCamDifference(FlatRedBall.SpriteManager.Camera);
					if (FlatRedBall.Input.InputManager.Xbox360GamePads[0].ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.RightShoulder))
					{
						// Steps the shared percentage by 0.1 and wraps it below 1. For example,
						// 0.95 becomes 1.05 and then 0.05. Each unique avatar is then updated with
						// a near-zero time step to apply the new value.
						AvatarCrowd.CurPercent += 0.1f;
						if (AvatarCrowd.CurPercent >= 1)
						{
							AvatarCrowd.CurPercent--;
						}
						for (int i = 0; i < Unique.Count; i++)
						{
							Unique[i].SetPercentageTo(AvatarCrowd.CurPercent);
							Unique[i].Update(.0000001f);
						}
					}
					if (FlatRedBall.Input.InputManager.Xbox360GamePads[0].ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.LeftShoulder))
					{
						for (int i = 0; i < Unique.Count; i++)
						{
							Unique[i].RandomizeAvatar();
						}
					}
					if (FlatRedBall.Input.InputManager.Xbox360GamePads[0].ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.Y))
					{
						AvatarCrowd.RemoveCrowdFromScreen();
					}
				}
				else
				{
					// The four facings are computed toward the origin before any imposter runs, so
					// every imposter's Activity sees this frame's values.
					AvatarCrowd.locationView[0] = AvatarCrowd.DetermineFacing(AvatarCrowd.midLocation[0], Vector3.Zero);
					AvatarCrowd.locationView[1] = AvatarCrowd.DetermineFacing(AvatarCrowd.midLocation[1], Vector3.Zero);
					AvatarCrowd.locationView[2] = AvatarCrowd.DetermineFacing(AvatarCrowd.midLocation[2], Vector3.Zero);
					AvatarCrowd.locationView[3] = AvatarCrowd.DetermineFacing(AvatarCrowd.midLocation[3], Vector3.Zero);
					for (int i = 0, length = Imposter.Count; i < length; i++)
					{
						Imposter[i].Activity();
					}
				}
			}
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool UpdateEveryFrame
        {
            get { return true; }

        }

        /// <summary>
        /// The batch always reports the origin as its position. The X, Y and Z setters discard any
        /// value.
        /// </summary>
        public float X
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public float Y
        {
            get
            {
                return 0f;
            }
            set
            {
            }
        }

        public float Z
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }
    }
}
