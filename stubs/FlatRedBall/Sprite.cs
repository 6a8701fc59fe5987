// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): Sprite, SpriteList and SpriteManager
// (cameras, world layers, and the sprites and plain objects that the engine moves each frame).
// Sprites are not drawn: the game's art is missing, so every texture is a blank placeholder.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Graphics;
using FlatRedBall.Math;

namespace FlatRedBall
{
    /// <summary>
    /// Has no animation chains or color rates, unlike FlatRedBall's Sprite, so it never changes
    /// frames or tint on its own; beyond what PositionedObject does, TimedActivity only changes its
    /// alpha and scale.
    /// </summary>
    public class Sprite : PositionedObject
    {
        float alpha = 1;
        public Texture2D Texture;
        public bool Visible = true;
        public float Red, Green, Blue;
        public ColorOperation ColorOperation = ColorOperation.Texture;
        public float ScaleX = 1, ScaleY = 1, ScaleXVelocity, ScaleYVelocity;
        public float AlphaRate;
        public float TopTextureCoordinate = 0, BottomTextureCoordinate = 1, LeftTextureCoordinate = 0, RightTextureCoordinate = 1;
        public bool FlipHorizontal;

        public float Alpha { get { return alpha; } set { alpha = MathHelper.Clamp(value, 0, 1); } }

        internal override void TimedActivity(float dt)
        {
            base.TimedActivity(dt);
            if (AlphaRate != 0) Alpha += AlphaRate * dt;
            ScaleX += ScaleXVelocity * dt;
            ScaleY += ScaleYVelocity * dt;
        }

        // ScaleX so that the sprite keeps the proportions of the part of its texture it shows
        public void SetScaleXRatioToY()
        {
            if (Texture == null) return;
            float w = Texture.Width * System.Math.Abs(RightTextureCoordinate - LeftTextureCoordinate);
            float h = Texture.Height * System.Math.Abs(BottomTextureCoordinate - TopTextureCoordinate);
            if (h > 0) ScaleX = ScaleY * w / h;
        }

        public void CopyFieldsTo(Sprite sprite)
        {
            sprite.Name = Name; sprite.Position = Position; sprite.Velocity = Velocity; sprite.Acceleration = Acceleration;
            sprite.RelativePosition = RelativePosition; sprite.RelativeVelocity = RelativeVelocity;
            sprite.RotationMatrix = RotationMatrix; sprite.RotationXVelocity = RotationXVelocity;
            sprite.RotationYVelocity = RotationYVelocity; sprite.RotationZVelocity = RotationZVelocity;
            sprite.RelativeRotationX = RelativeRotationX; sprite.RelativeRotationY = RelativeRotationY; sprite.RelativeRotationZ = RelativeRotationZ;
            sprite.Texture = Texture; sprite.Visible = Visible; sprite.Alpha = Alpha; sprite.AlphaRate = AlphaRate;
            sprite.Red = Red; sprite.Green = Green; sprite.Blue = Blue; sprite.ColorOperation = ColorOperation;
            sprite.ScaleX = ScaleX; sprite.ScaleY = ScaleY; sprite.ScaleXVelocity = ScaleXVelocity; sprite.ScaleYVelocity = ScaleYVelocity;
            sprite.TopTextureCoordinate = TopTextureCoordinate; sprite.BottomTextureCoordinate = BottomTextureCoordinate;
            sprite.LeftTextureCoordinate = LeftTextureCoordinate; sprite.RightTextureCoordinate = RightTextureCoordinate;
            sprite.FlipHorizontal = FlipHorizontal;
        }
    }

    public class SpriteList : PositionedObjectList<Sprite> { }

    public static class SpriteManager
    {
        public static List<Camera> Cameras { get; } = new List<Camera>();
        public static Camera Camera { get { return Cameras.Count > 0 ? Cameras[0] : null; } }
        internal static readonly List<Layer> Layers = new List<Layer>();
        internal static readonly List<Sprite> AutomaticSprites = new List<Sprite>();
        internal static readonly List<Sprite> ManualSprites = new List<Sprite>();

        public static Sprite AddSprite(string texture) { return AddSprite(texture, FlatRedBallServices.GlobalContentManager); }
        public static Sprite AddSprite(string texture, string contentManagerName) { return AddSprite(FlatRedBallServices.Load<Texture2D>(texture, contentManagerName)); }
        public static Sprite AddSprite(string texture, string contentManagerName, Layer layer) { return AddSprite(FlatRedBallServices.Load<Texture2D>(texture, contentManagerName), layer); }
        public static Sprite AddSprite(Texture2D texture) { return AddSprite(new Sprite { Texture = texture }); }

        public static Sprite AddSprite(Texture2D texture, Layer layer)
        {
            Sprite sprite = AddSprite(texture);
            AddToLayer(sprite, layer);
            return sprite;
        }

        public static Sprite AddSprite(Sprite sprite)
        {
            if (!AutomaticSprites.Contains(sprite) && !ManualSprites.Contains(sprite)) AutomaticSprites.Add(sprite);
            return sprite;
        }

        // z-buffered sprites are ordinary managed sprites here (nothing is drawn)
        public static Sprite AddZBufferedSprite(Sprite sprite) { return AddSprite(sprite); }

        public static void AddToLayer(Sprite sprite, Layer layer)
        {
            AddSprite(sprite);
            foreach (Layer other in AllLayers())
                if (other != layer) other.Sprites.Remove(sprite);
            if (layer != null && !layer.Sprites.Contains(sprite)) layer.Sprites.Add(sprite);
        }

        public static void ConvertToManuallyUpdated(Sprite sprite)
        {
            if (AutomaticSprites.Remove(sprite)) ManualSprites.Add(sprite);
        }

        public static void RemoveSprite(Sprite sprite)
        {
            if (sprite == null) return;
            AutomaticSprites.Remove(sprite);
            ManualSprites.Remove(sprite);
            sprite.RemoveSelfFromListsBelongingTo();
        }

        public static void RemoveSpriteList(PositionedObjectList<Sprite> list)
        {
            for (int i = list.Count - 1; i >= 0; i--)
                if (i < list.Count) RemoveSprite(list[i]);
        }

        public static void RemovePositionedObject(PositionedObject positionedObject)
        {
            positionedObject.RemoveSelfFromListsBelongingTo();
        }

        public static Layer AddLayer()
        {
            Layer layer = new Layer();
            Layers.Add(layer);
            return layer;
        }

        public static void RemoveLayer(Layer layer)
        {
            Layers.Remove(layer);
            foreach (Camera camera in Cameras) camera.RemoveLayer(layer);
        }

        internal static IEnumerable<Layer> AllLayers()
        {
            foreach (Layer layer in Layers) yield return layer;
            foreach (Camera camera in Cameras)
                foreach (Layer layer in camera.Layers) yield return layer;
        }
    }
}
