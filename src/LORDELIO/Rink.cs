using System;

using FlatRedBall;

using Microsoft.Xna.Framework;
using FlatRedBall.Math.Geometry;
using FlatRedBall.Graphics.Model;

using AvatarWordWave;

namespace LORDELIO
{
	///<summary>
	/// The Rink in which the Avatars are going to be skating around
	///</summary>
	public class Rink
	{
		public static float CameraStartZ = 0;

		///<summary>
		/// Sets whether or not the Rink is visible or not.  Changing this will change this
		/// for the 4 Cubes this class is made out of also.
		///</summary>
		public static bool Visible
		{
			get
			{
				return _visible;
			}

			set
			{
				_visible = value;
				// Requires Initialize to have run, since rink is null before that.
				for (int i = 0; i < rink.Length; i++)
				{
					rink[i].Visible = value;
				}
			}
		}

		/// <summary>
		/// A static Sphere object to add to your game for a brief demonstration
		/// </summary>
		static public Sphere pSphere;

		/// <summary>
		/// Four static AxisAlignedCube's corresponding to the 4 sides of the Rink (walls)
		/// </summary>
		static private AxisAlignedCube[] rink;

		/// <summary>
		/// The bounding region of the Rink.
		/// </summary>
		static public BoundingBox bounds;

		static private PositionedModel model;
		static private PositionedModel arena;

		public static bool _visible = false;

		static Matrix mOldCameraRotationMatrix;

		public static Sphere sph;
		private static bool moveCamTowardsOrg = false;
		static Vector3 camOrg = Vector3.Zero;
		static Vector3 lightOffset = Vector3.Zero;
		/// <summary>
		/// Initialize's this Rink, adds Cubes and Models
		/// </summary>
		static public void Initialize(bool visible)
		{
			_visible = visible;

			rink = new AxisAlignedCube[4];

			rink[0] = new AxisAlignedCube();
			rink[0].ScaleX = 14;
			rink[0].ScaleZ = 2;
			rink[0].ScaleY = 4;
			rink[0].Position = new Vector3(0, 3, 8);
			rink[0].Color = Color.Red;
			rink[0].Visible = visible;

			rink[1] = new AxisAlignedCube();
			rink[1].ScaleX = 14;
			rink[1].ScaleZ = 2;
			rink[1].ScaleY = 4;
			rink[1].Position = new Vector3(0, 3, -8);
			rink[1].Color = Color.Red;
			rink[1].Visible = visible;

			rink[2] = new AxisAlignedCube();
			rink[2].ScaleX = 2;
			rink[2].ScaleZ = 6;
			rink[2].ScaleY = 4;
			rink[2].Position = new Vector3(14.2f, 3, 0);
			rink[2].Color = Color.Red;
			rink[2].Visible = visible;

			rink[3] = new AxisAlignedCube();
			rink[3].ScaleX = 2;
			rink[3].ScaleZ = 6;
			rink[3].ScaleY = 4;
			rink[3].Position = new Vector3(-14.2f, 3, 0);
			rink[3].Color = Color.Red;
			rink[3].Visible = visible;

			pSphere = new Sphere();
			pSphere.Position = Vector3.Zero;
			pSphere.Radius = 1;
			pSphere.Color = Color.Purple;

			// These are the inner faces of the walls, since Scale is a half-extent. The end walls
			// at X ±14.2 with ScaleX 2 reach in to ±12.2, and the side walls at Z ±8 with ScaleZ 2
			// reach in to ±6, leaving a 0.5 margin at ±5.5.
			bounds = new BoundingBox(
				new Vector3(-12.2f, -1, -5.5f),
				new Vector3(12.2f, 7, 5.5f)
				);

			CameraChanges(true);
		}

		
		public static void CameraChanges(bool resetPosition)
		{
			SpriteManager.Camera.ClearsDepthBuffer = false;

			SpriteManager.Camera.BackgroundColor = Color.Transparent;

			AvatarWordWaveGame.lookAt = new Vector3(0.06486485f, 0.2668786f, -0.2177771f);

			SpriteManager.Camera.Orthogonal = false;
			SpriteManager.Camera.CameraCullMode = CameraCullMode.None;
			SpriteManager.Camera.CameraModelCullMode = CameraModelCullMode.Frustum;

			if (resetPosition)
			{
				// Scaled by 0.8 this lands near Y 42.28, just above the floor of 42 that
				// KeepCameraInBounds enforces.
				SpriteManager.Camera.Position = new Vector3(-0.1206783f, 52.8487f, 67.75359f) * .8f;
				camOrg = SpriteManager.Camera.Position;
				moveCamTowardsOrg = false;
			}
			else
			{
				moveCamTowardsOrg = true;
			}

			SpriteManager.Camera.FieldOfView = (float)Math.PI / 16;

			SpriteManager.Camera.SetLookAtRotationMatrix(AvatarWordWaveGame.lookAt, Vector3.Up);
			
			sph = new Sphere();
			sph.Position = new Vector3(1.624f, 5.908f, -7.778f);
			sph.Color = Color.Purple;
			sph.Radius = 2;
			sph.Visible = false;

			lightOffset = sph.Position;
		}

		static public void OrbitCamera(bool setLookAt)
		{
			const float boundX = 1.5f;
			const float moveAlongXSpeed = 2.5f;

			if (moveCamTowardsOrg == true)
			{
				// Once the remaining distance is within one frame's travel (2.5 units per second
				// times the frame time), the camera snaps to camOrg rather than overshooting it.
				if (Vector3.Distance(SpriteManager.Camera.Position,
					camOrg) > moveAlongXSpeed * TimeManager.SecondDifference)
				{
					Vector3 moveVec = Vector3.Zero;
					moveVec = camOrg - SpriteManager.Camera.Position; //Target is the position you want to get to
					moveVec.Normalize();
					moveVec *= moveAlongXSpeed;
					SpriteManager.Camera.Velocity = moveVec;
				}
				else
				{
					SpriteManager.Camera.Position = camOrg;
					moveCamTowardsOrg = false;
					// A camera that arrived moving toward -X resumes the sweep at -2.5. Otherwise
					// it stops, and the next call starts it at +2.5 through the last branch.
					if (SpriteManager.Camera.XVelocity < 0)
					{
						SpriteManager.Camera.Velocity = Vector3.Zero;
						SpriteManager.Camera.XVelocity = -(moveAlongXSpeed);
					}
					else
					{
						SpriteManager.Camera.Velocity = Vector3.Zero;
					}
				}
			}
			else if (SpriteManager.Camera.XVelocity != 0)
			{
				if (SpriteManager.Camera.XVelocity > 0)
				{
					// The camera turns around past X 21.3 (14.2 × 1.5). The sign check makes the
					// flip happen once, not on every frame beyond the limit.
					if (SpriteManager.Camera.X > rink[2].X * boundX)
					{
						SpriteManager.Camera.XVelocity = -SpriteManager.Camera.XVelocity;
					}
				}
				else
				{
					if (SpriteManager.Camera.X < -rink[2].X * boundX)
					{
						SpriteManager.Camera.XVelocity = -SpriteManager.Camera.XVelocity;
					}
				}
			}
			else
			{
				SpriteManager.Camera.XVelocity = moveAlongXSpeed;
			}

			if (setLookAt)
			{
				// The look-at point shifts opposite the camera at a fifth of its offset: camera X
				// 10 gives look-at X -2.
				AvatarWordWaveGame.lookAt.X = -SpriteManager.Camera.X * .2f;
				SpriteManager.Camera.SetLookAtRotationMatrix(AvatarWordWaveGame.lookAt, Vector3.Up);
			}
		}

		static public bool KeepCameraInBounds()
		{
			// With the walls built in Initialize, these give X within ±24.14 (14.2 × 1.7), Z
			// within CameraStartZ ± 10.2 (6 × 1.7) and Y from 42 to 56.8 (42 + 4 × 3.7).
			const float boundX = 1.7f;
			const float boundZ = 1.7f;
			const float boundY = 3.7f;

			//Keep the camera within limits derived from the rink's side wall
			bool cameraChanged = false;

			if (SpriteManager.Camera.Position.X > rink[2].X * boundX)
			{
				SpriteManager.Camera.Position.X = rink[2].X * boundX;
				cameraChanged = true;
			}
			if (SpriteManager.Camera.Position.X < -rink[2].X * boundX)
			{
				SpriteManager.Camera.Position.X = -rink[2].X * boundX;
				cameraChanged = true;
			}

			if (SpriteManager.Camera.Position.Z > CameraStartZ + rink[2].ScaleZ * boundZ)
			{
				SpriteManager.Camera.Position.Z = CameraStartZ + rink[2].ScaleZ * boundZ;
				cameraChanged = true;
			}
			if (SpriteManager.Camera.Position.Z < CameraStartZ - rink[2].ScaleZ * boundZ)
			{
				SpriteManager.Camera.Position.Z = CameraStartZ - rink[2].ScaleZ * boundZ;
				cameraChanged = true;
			}

			if (SpriteManager.Camera.Position.Y < 42)
			{
				SpriteManager.Camera.Position.Y = 42;
				cameraChanged = true;
			}

			if (SpriteManager.Camera.Position.Y > 42 + rink[2].ScaleY * boundY)
			{
				SpriteManager.Camera.Position.Y = 42 + rink[2].ScaleY * boundY;
				cameraChanged = true;
			}

			return cameraChanged;
		}

		///<summary>
		/// Confirms collision of the Sphere's "pSphere" against the rink.
		/// This is a MoveAgainst one... so the sphere moves against the wall.
		///</summary>
		///<param name="objectMass">
		/// The sphere's mass
		///</param>
		///<param name="rinkMass">
		/// The rink mass
		///</param>
		static public void CollideAgainstRinkMove(float objectMass, float rinkMass)
		{
			for (int i = 0; i < 4; i++)
			{
				pSphere.CollideAgainstMove(rink[i], objectMass, rinkMass);
			}
		}

		///<summary>
		/// Confirms collision of the Sphere's "pSphere" against the rink.
		/// This is a bounce one... so the sphere bounces off the wall.
		///</summary>
		///<param name="objectMass">
		/// The sphere's mass
		///</param>
		///<param name="rinkMass">
		/// The rink mass
		///</param>
		///<param name="elasticity">
		/// The elasticity of the collide obviously.
		///</param>
		///<returns></returns>
		static public bool CollideAgainstRinkBounce(float objectMass, float rinkMass, float elasticity)
		{
			bool DidCollide = false;
			for (int i = 0; i < 4; i++)
			{
				if (pSphere.CollideAgainstBounce(rink[i], objectMass, rinkMass, elasticity))
				{
					DidCollide = true;
				}
			}

			return DidCollide;
		}

		///<summary>
		/// Simple function to return a point in the rink.
		///</summary>
		///<param name="radius"></param>
		///<returns></returns>
		static public Vector3 GetPointInRink(float radius)
		{
			float minX = bounds.Min.X + radius;
			float maxX = bounds.Max.X - radius;
			float minZ = bounds.Min.Z + radius;
			float maxZ = bounds.Max.Z - radius;

			// Next(100) yields 0 to 99, so each coordinate is min plus a whole percentage of the
			// span and never reaches max. With radius 1, X spans -11.2 to 11.2 and the highest
			// pick is 10.976.
			float randX = .01f * ((float)FlatRedBallServices.Random.Next(100)) * (maxX - minX) + minX;
			float randZ = .01f * ((float)FlatRedBallServices.Random.Next(100)) * (maxZ - minZ) + minZ;

			// Setting Y equal to the radius leaves a sphere of that radius resting on y = 0.
			return new Vector3(randX, radius, randZ);
		}

		///<summary>
		/// Our STATIC class needs a DESTROY function!
		///</summary>
		static public void Destroy()
		{
			// The null checks let Destroy run even if Initialize never did.
			if (rink != null)
				for (int i = 0; i < rink.Length; i++)
				{
					rink[i].RemoveSelfFromListsBelongingTo();
				}

			if (pSphere != null)
			{
				pSphere.RemoveSelfFromListsBelongingTo();
			}
		}
	}
}
