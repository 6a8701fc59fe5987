/*
 * Runs the arena scene as a game state that draws through a SunBurn target camera kept in step
 * with the FlatRedBall sprite camera. Initialize builds that camera from the FlatRedBall
 * projection, gives it a starting pose, submits it to the camera manager and adds the scene layer.
 * Each Update then marks the arena as loaded and copies the FlatRedBall camera's projection,
 * position and view onto it, so the FlatRedBall camera drives what is seen.
 */
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Camera;

namespace AvatarWordWave
{
    public class ArenaSceneGameState : GameState
    {

        public static bool ArenaLoaded;
        public TargetCamera3D camera;
        public ArenaSceneGameState(Application application)
            : base("Arena", application, 1280, 720, DetailPreference.High, DetailPreference.High)
        {
        }

        public override void Initialize()
        {
            camera = new TargetCamera3D(FlatRedBall.SpriteManager.Camera.AspectRatio, FlatRedBall.SpriteManager.Camera.FieldOfView,
               FlatRedBall.SpriteManager.Camera.NearClipPlane, FlatRedBall.SpriteManager.Camera.FarClipPlane);
        

            // This starting pose lasts only until the first Update, where CheckFRBCameraChanges
            // replaces the position, target and field of view.
            camera.Position = new Vector3(-0.1206783f, 52.84870f, 67.75359f)*.8f;   //start spot
            camera.TargetPosition = new Vector3(0.06486485f, 0.2668786f, -0.2177771f); //end spot
            camera.FieldOfView = 0.19634955f;

            SunBurn.GetManager<CameraManager>(true).Submit(camera);

            AddLayer(new AvatarWordWave.Layers.ArenaSceneLayer());
        }

        public override void Update(GameTime gameTime)
        {
            // This is set on every frame, so the static flag turns true at the first Update and
            // nothing in this class clears it.
            ArenaLoaded = true;

            base.Update(gameTime);

            CheckFRBCameraChanges();

        }

        public void CheckFRBCameraChanges()
        {
            

            // Each projection value is assigned only when it differs, so frames where the
            // FlatRedBall camera has not changed leave these settings untouched.
            if (camera.AspectRatio != FlatRedBall.SpriteManager.Camera.AspectRatio)
                camera.AspectRatio = FlatRedBall.SpriteManager.Camera.AspectRatio;
            if (camera.FieldOfView != FlatRedBall.SpriteManager.Camera.FieldOfView)
                camera.FieldOfView = FlatRedBall.SpriteManager.Camera.FieldOfView;
            if (camera.NearPlaneDistance != FlatRedBall.SpriteManager.Camera.NearClipPlane)
                camera.NearPlaneDistance = FlatRedBall.SpriteManager.Camera.NearClipPlane;
            if (camera.FarPlaneDistance != FlatRedBall.SpriteManager.Camera.FarClipPlane)
                camera.FarPlaneDistance = FlatRedBall.SpriteManager.Camera.FarClipPlane;

            camera.Position = FlatRedBall.SpriteManager.Camera.Position;
            camera.TargetPosition = AvatarWordWaveGame.lookAt;
            camera.ViewMatrix = FlatRedBall.SpriteManager.Camera.View;
        }

        protected override void OnLoadingCompleted()
        {
            base.OnLoadingCompleted();

            Application.FadeIn(Color.Black, 1);
        }
    }

  
}
