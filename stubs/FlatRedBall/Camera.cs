// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): Camera - a PositionedObject with a
// destination rectangle on the screen (its viewport), a perspective or orthogonal projection, its own layers,
// and the switches that say what it draws.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Graphics;

namespace FlatRedBall
{
    public class Camera : PositionedObject
    {
        public float FieldOfView = MathHelper.PiOver4;
        public bool Orthogonal;
        public float OrthogonalWidth, OrthogonalHeight;
        public float NearClipPlane = 1, FarClipPlane = 5000;
        public float LeftDestination, TopDestination, RightDestination, BottomDestination;
        public float MinimumX = float.NegativeInfinity, MaximumX = float.PositiveInfinity;
        public float MinimumY = float.NegativeInfinity, MaximumY = float.PositiveInfinity;
        public bool DrawsWorld = true, DrawsToScreen = true, DrawsCameraLayer = true, ClearsDepthBuffer = true;
        // a camera clears its viewport with this colour unless it is transparent
        public Color BackgroundColor = Color.Transparent;
        public CameraCullMode CameraCullMode = CameraCullMode.UnrotatedDownZ;
        public CameraModelCullMode CameraModelCullMode = CameraModelCullMode.None;
        public Layer Layer { get; } = new Layer();
        internal readonly List<Layer> Layers = new List<Layer>();
        readonly List<Sprite> billboarded = new List<Sprite>();

        public Camera(string contentManagerName)
        {
            Name = contentManagerName;
            Z = 40;
            Layers.Add(Layer);
            RightDestination = OrthogonalWidth = FlatRedBallServices.GraphicsOptions.ResolutionWidth;
            BottomDestination = OrthogonalHeight = FlatRedBallServices.GraphicsOptions.ResolutionHeight;
        }

        public float AspectRatio
        {
            get { float h = BottomDestination - TopDestination; return h == 0 ? 1 : (RightDestination - LeftDestination) / h; }
        }

        public Matrix View
        {
            get { Matrix r = RotationMatrix; return Matrix.CreateLookAt(Position, Position + r.Forward, r.Up); }
        }

        public Matrix Projection
        {
            get
            {
                return Orthogonal ? Matrix.CreateOrthographic(OrthogonalWidth, OrthogonalHeight, NearClipPlane, FarClipPlane)
                    : Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, NearClipPlane, FarClipPlane);
            }
        }

        public BoundingFrustum BoundingFrustum { get { return new BoundingFrustum(View * Projection); } }

        public Viewport GetViewport()
        {
            return new Viewport((int)LeftDestination, (int)TopDestination,
                (int)(RightDestination - LeftDestination), (int)(BottomDestination - TopDestination));
        }

        // orthogonal, one world unit to a pixel of the destination
        public void UsePixelCoordinates(bool moveCornerToOrigin)
        {
            Orthogonal = true;
            OrthogonalWidth = RightDestination - LeftDestination;
            OrthogonalHeight = BottomDestination - TopDestination;
            if (moveCornerToOrigin) { X = OrthogonalWidth / 2; Y = -OrthogonalHeight / 2; }
        }

        public void SetLookAtRotationMatrix(Vector3 positionToLookAt, Vector3 upDirection)
        {
            Matrix m = Matrix.Invert(Matrix.CreateLookAt(Position, positionToLookAt, upDirection));
            m.Translation = Vector3.Zero;
            RotationMatrix = m;
        }

        // half the visible width/height at the depth z (a plane facing an unrotated camera)
        float HalfHeightAt(float z) { return Orthogonal ? OrthogonalHeight / 2 : (Z - z) * (float)System.Math.Tan(FieldOfView / 2); }
        float HalfWidthAt(float z) { return Orthogonal ? OrthogonalWidth / 2 : HalfHeightAt(z) * AspectRatio; }
        public float AbsoluteLeftXEdgeAt(float z) { return X - HalfWidthAt(z); }
        public float AbsoluteRightXEdgeAt(float z) { return X + HalfWidthAt(z); }
        public float AbsoluteTopYEdgeAt(float z) { return Y + HalfHeightAt(z); }

        public Layer AddLayer()
        {
            Layer layer = new Layer();
            Layers.Add(layer);
            return layer;
        }

        public void RemoveLayer(Layer layer)
        {
            if (layer != Layer) Layers.Remove(layer);
        }

        public void AddSpriteToBillboard(Sprite sprite) { billboarded.Add(sprite); }

        internal override void TimedActivity(float dt)
        {
            base.TimedActivity(dt);
            X = MathHelper.Clamp(X, MinimumX, MaximumX);
            Y = MathHelper.Clamp(Y, MinimumY, MaximumY);
            billboarded.RemoveAll(s => !SpriteManager.AutomaticSprites.Contains(s) && !SpriteManager.ManualSprites.Contains(s));
            foreach (Sprite sprite in billboarded) sprite.RotationMatrix = RotationMatrix;
        }
    }

    public enum CameraCullMode { UnrotatedDownZ, None }
    public enum CameraModelCullMode { Frustum, None }
}
