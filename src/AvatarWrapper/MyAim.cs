/*
 * Draws a vertical meter beside an avatar: a framed box sprite, always turned to face the camera,
 * with a marker sprite attached that bounces up and down inside the frame. Update must run every
 * frame to keep the box beside its avatar and to bounce the marker. When the marker has no
 * vertical speed, Update starts a new run with a random height and an upward speed set by the
 * avatar's Throw. SetCurrentRelativeY snapshots the marker height, and Accuracy scales that
 * snapshot.
 */
namespace AvatarWrapper
{
	public class MyAim
	{
		/// <summary>
		/// Built by the first constructor call and shared by every instance; Destroy removes only
		/// the sprites, so the texture stays.
		/// </summary>
		static Microsoft.Xna.Framework.Graphics.Texture2D boxTexture;

		MyAvatar parent;
		float _currentRelativeY;
		bool _visible;
		public float currentRelativeY
		{
			get { return _currentRelativeY; }
		}

		public bool Visible
		{
			get { return _visible; }
		}
		/// <summary>
		/// Hiding zeroes the marker's speed, so the next Update starts a new run; showing moves the
		/// marker to the centre. _visible follows value even for AI players, whose sprites stay
		/// hidden.
		/// </summary>
		public void SetVisible(bool value, int pNum)
		{
			_visible = value;
			if (!value)
			{
				aim.RelativeVelocity = Microsoft.Xna.Framework.Vector3.Zero;
			}
			else
			{
				aim.RelativePosition.Y = 0;
			}
            if (LORDELIO.GameData.Player[pNum].playerType != LORDELIO.PlayerType.AI)
            {
                aim.Visible = value;
                box.Visible = value;
            }
            else
            {
                aim.Visible = false;
                box.Visible = false;
            }
		}

        FlatRedBall.Sprite box;
		FlatRedBall.Sprite aim;
		
		public float Accuracy
		{
			get
			{
				// Scales the snapshot by the marker's travel range. With box ScaleY 1 and marker
				// ScaleY 0.15 the range is ±0.85, so the result runs from -0.5 to 0.5, with 0 at
				// the centre line.
				return (currentRelativeY * 0.5f / ((box.ScaleY) - aim.ScaleY));
			}
		}
		public MyAim(MyAvatar avatar)
		{
            parent = avatar;

			if (boxTexture == null)
			{
				boxTexture = new Microsoft.Xna.Framework.Graphics.Texture2D(FlatRedBall.FlatRedBallServices.GraphicsDevice, 32, 32);
				Microsoft.Xna.Framework.Color[] pixels = new Microsoft.Xna.Framework.Color[32 * 32];
				
				for (int y = 0; y < 32; y++)
				{
					for (int x = 0; x < 32; x++)
					{
						// Rows 0-1, 30-31 and 15-16 are solid, which draws the top, bottom and
						// centre lines; columns 0 and 31 draw the sides; every other pixel is
						// transparent.
						if (y < 2 || y >= 30 || (y>14 && y<17))
						{
							pixels[(y * 32) + x] = Microsoft.Xna.Framework.Color.White;
						}
						else if (x < 1 || x >= 31)
						{
							pixels[(y * 32) + x] = Microsoft.Xna.Framework.Color.White;
						}
						else
						{
                            pixels[(y * 32) + x] = Microsoft.Xna.Framework.Color.Transparent;
						}

					}
				}
				boxTexture.SetData(pixels);			
			}
			Initialize(avatar);
		}
		public void Initialize(MyAvatar avatar)
		{
            box = FlatRedBall.SpriteManager.AddSprite(boxTexture);
            box.Position = avatar.Position;
            box.Position.X += (avatar.boundingSphere.Radius * 0.6f);
            box.Position.Y += (avatar.boundingSphere.Radius * 1.25f);
			box.ScaleY = 1;
			box.ScaleX = 0.16f;

			aim = FlatRedBall.SpriteManager.AddSprite(avatar.primary.Texture);
            aim.Position = box.Position;
			// Moves the marker slightly off the box's depth so the two sprites are not drawn at
			// the same Z.
			aim.Position.Z -= 0.001f;
			aim.ScaleX = 0.15f;
			aim.ScaleY = 0.15f;
            // With true, the current world offset becomes the relative position, so the marker
            // starts at the box centre; Update then moves it through RelativePosition and
            // RelativeVelocity.
            aim.AttachTo(box, true);
			aim.ParentRotationChangesPosition = false;
            aim.ParentRotationChangesRotation = true;

			FlatRedBall.SpriteManager.Camera.AddSpriteToBillboard(box);
			aim.Visible = false;
			box.Visible = false;
			_visible = false;
		}
		public void UpdateAimTexture(Microsoft.Xna.Framework.Graphics.Texture2D texture)
		{
			aim.Texture = texture;
		}
		public void Update()
		{
			//Update the position of the meter to follow the player. Do this or it won't move!
			if (box.Visible)
			{
                box.Position = parent.Position;
                box.Position.X += (parent.boundingSphere.Radius * 0.6f);
                box.Position.Y += (parent.boundingSphere.Radius * 1.25f);
			}

            // Reflects the marker at the frame edges. Each bound is box ScaleY minus marker
            // ScaleY, so the marker's edge stops at the frame's edge.
            if (aim.RelativeVelocity.Y > 0)
            {
                if (aim.RelativePosition.Y + aim.ScaleY >= box.ScaleY)
                {
                    aim.RelativePosition.Y = box.ScaleY - aim.ScaleY;
                    aim.RelativeVelocity.Y = -aim.RelativeVelocity.Y;
                }
            }
            else if (aim.RelativeVelocity.Y < 0)
            {
                if (aim.RelativePosition.Y - aim.ScaleY <= -box.ScaleY)
                {
                    aim.RelativePosition.Y = -box.ScaleY + aim.ScaleY;
                    aim.RelativeVelocity.Y = -aim.RelativeVelocity.Y;
                }
            }
            else
            {
                // Zero speed means a new run. Next(-10, 11) gives -10 to 10, so a 4 gives 4 × 0.85
                // × 0.1 = 0.34; the sign is dropped below. The speed is 2 when Throw equals
                // MAX_THROW and grows as Throw falls.
                aim.RelativePosition.Y = (FlatRedBall.FlatRedBallServices.Random.Next(-10, 11) * (box.ScaleY - aim.ScaleY) * (0.1f));
                aim.RelativeVelocity.Y = (MyAvatar.MAX_THROW - parent.Throw)*0.5f + 2;
                if (aim.RelativePosition.Y < 0) aim.RelativePosition.Y = -aim.RelativePosition.Y;
            }
		}
        public void SetCurrentRelativeY() { _currentRelativeY = aim.RelativePosition.Y; }
        public void UpdateColor(LORDELIO.GCColor color)
        {
            // Modulate2X tints the white frame with the given color.
            box.ColorOperation = FlatRedBall.Graphics.ColorOperation.Modulate2X;
            box.Red = color.R;
            box.Green = color.G;
            box.Blue = color.B;
        }

		public void Destroy()
		{
			FlatRedBall.SpriteManager.RemoveSprite(box);
			FlatRedBall.SpriteManager.RemoveSprite(aim);
		}
	}
}
