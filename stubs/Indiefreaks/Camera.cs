// Stand-in for the Indiefreaks Game Framework's Indiefreaks.Xna.Rendering.Camera: the 3D camera the arena submits
// and the manager that keeps the active one. SunBurn draws nothing, so nothing reads the camera back.
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Rendering.Camera
{
    public class TargetCamera3D
    {
        public Vector3 Position;
        public Vector3 TargetPosition;
        public float AspectRatio;
        public float FieldOfView;
        public float NearPlaneDistance;
        public float FarPlaneDistance;
        public Matrix ViewMatrix = Matrix.Identity;
        public SceneEnvironment SceneEnvironment;

        public TargetCamera3D(float aspectRatio, float fieldOfView, float nearPlaneDistance, float farPlaneDistance)
        {
            AspectRatio = aspectRatio;
            FieldOfView = fieldOfView;
            NearPlaneDistance = nearPlaneDistance;
            FarPlaneDistance = farPlaneDistance;
        }
    }

    public class CameraManager
    {
        public TargetCamera3D ActiveCamera { get; private set; }

        public void Submit(TargetCamera3D camera) { ActiveCamera = camera; }
    }
}
