/*
 * Runs one match on the rink, from loading to teardown. Initialize saves and repositions the
 * shared FlatRedBall camera, prepares every player's avatar, lights and labels, adds an
 * orthographic HUD camera as SpriteManager.Cameras[1], and scatters the first letters. Activity
 * then runs each frame: it moves the camera and lights, holds play behind the how-to-play overlay,
 * runs the countdown and round timer, and calls CheckPlayerMovement, which takes each player
 * through collision, health, sprint, braking, steering, jumping and movement in a fixed order.
 * Dialogs open by setting dialogOpen and are answered when DialogScreen closes; ActivityIsOver
 * settles ranks, experience and saving, then restores the camera.
 */
using System;
using System.Collections.Generic;
using LORDELIO;
using AvatarWrapper;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Math;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
using Microsoft.Xna.Framework;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using FlatRedBall.Input;

namespace AvatarWordWave.Screens
{
    class RinkScreen : Screen
    {
        #region Class Variables
        /// <summary>
        /// Point light found by the name "CenterLight" in Initialize. MoveLightAndCamera moves it
        /// each frame to the players' average X and Z and leaves its height alone.
        /// </summary>
        PointLight centerLight;

        /// <summary>
        /// Snapshot of the shared camera's motion state, taken by CameraChanges before this screen
        /// changes anything. ResetCameraToOriginal writes it back when the match ends, so the
        /// camera leaves this screen in the state it arrived in.
        /// </summary>
        Vector3 mOldCameraPosition;
        Vector3 mOldCameraVelocity;
        Vector3 mOldCameraRotation;
        Vector3 mOldCameraAcceleration;
        Vector3 mOldCameraRotVel;

        /// <summary>
        /// Relative values are kept as well, because ResetCameraToOriginal detaches the camera and
        /// then restores these too.
        /// </summary>
        Vector3 mOldCameraRelativePos;
        Vector3 mOldCameraRelativeAccel;
        Vector3 mOldCameraRelativeVel;
        Vector3 mOldCameraRelativeRot;
        Vector3 mOldCameraRelativeRotVel;
        /// <summary>
        /// Part of the same snapshot. CameraChanges switches to a narrow perspective view, and
        /// these two values bring back the previous projection.
        /// </summary>
        float mFieldOfView;
        bool mOrthogonal;
        /// <summary>
        /// The full rotation matrix is kept alongside the three angles and is restored before them.
        /// </summary>
        Matrix mOldCameraRotationMatrix;

        /// <summary>
        /// Hidden sphere. MoveLightAndCamera recomputes its X and Z every frame as lightOffset
        /// minus the players' average position.
        /// </summary>
        public Sphere sph;
        /// <summary>
        /// Scratch sphere reused for every player's frustum tests in MoveLightAndCamera. Its centre
        /// and radius are overwritten before each test, so the values given in Initialize never
        /// take part in a test.
        /// </summary>
        public BoundingSphere boundTest;

        /// <summary>
        /// One spot light per player, filled in Initialize in player order. playerLight[a] belongs
        /// to GameData.Player[a], and MoveLightAndCamera depends on that matching index.
        /// </summary>
        List<SpotLight> playerLight = new List<SpotLight>();
        /// <summary>
        /// Starting position of sph, copied in CameraChanges. MoveLightAndCamera subtracts the
        /// players' average position from it.
        /// </summary>
        Vector3 lightOffset = Vector3.Zero;

        /// <summary>
        /// Camera drift state. MoveLightAndCamera integrates camAcc and camVel to pull the camera
        /// back or push it in. camTar is a glide target, and Vector3.Zero marks it as empty. camOrg
        /// is the camera's home position after CameraChanges. camTarMove is the per-second glide
        /// step toward camTar.
        /// </summary>
        Vector3 camAcc = Vector3.Zero;
        Vector3 camVel = Vector3.Zero;
        Vector3 camTar = Vector3.Zero;
        Vector3 camOrg = Vector3.Zero;
        Vector3 camTarMove = Vector3.Zero;
        /// <summary>
        /// True while a DialogScreen popup opened by this screen is up. It freezes camera drift,
        /// makes Activity steer the camera home, and sends control to the branch that reads
        /// DialogScreen.Result.
        /// </summary>
        bool dialogOpen = false;
        /// <summary>
        /// Set when a player quits through the No button of a non-tutorial dialog. ActivityIsOver
        /// then grants no end-of-match experience and gives every player rank 3.
        /// </summary>
        bool abandonedRace = false;
        /// <summary>
        /// True while the how-to-play overlay is shown. While this or unload is set, Activity
        /// handles only the overlay and the fade, so the countdown and all movement wait.
        /// </summary>
        bool loadingSequence = false;
        /// <summary>
        /// True once the screen has started fading to black on its way out. When the fade sprite
        /// reaches full alpha, Activity calls ActivityIsOver.
        /// </summary>
        bool unload = false;

        /// <summary>
        /// ScaleX that Initialize gives the how-to-play overlay, stored here.
        /// </summary>
        float origScale;
        string abandon = "Abandon Race?";
        /// <summary>
        /// Screen name passed to LoadPopup for every dialog this screen opens: pause statistics,
        /// tutorial pages and ribbons.
        /// </summary>
        string popup = "AvatarWordWave.Screens.DialogScreen";

        private bool onSecondFrame;
        private bool onThirdFrame;

        /// <summary>
        /// Phase of the camera pull-back in MoveLightAndCamera. It is set to -1.5 whenever a player
        /// fails the inner frustum test, and counted up by frame time while the camera slows. It is
        /// then moved out of the 0 to 1 window so the zoom-in branch can run again.
        /// </summary>
        private double stoppedGrowing = 0;
        /// <summary>
        /// Game time of the last AddEndOfPeriodStats run. A second scoring is blocked until 90% of
        /// a round length has passed since then.
        /// </summary>
        private double lastAddPeriodStats;
        /// <summary>
        /// Scratch references to the current player's jump or walk animation (mcaTest) and fall
        /// animation (mcaTest2). CheckPlayerJumping and UpdatePlayerPosition reassign them. Within
        /// CheckPlayerJumping, the fall lookup made at the top is read again at the end to decide
        /// whether the player is falling this frame.
        /// </summary>
        private MultiCustomAnimation mcaTest;
        private MultiCustomAnimation mcaTest2;
        #endregion

        public RinkScreen()
            : base("RinkScreen")
        {
        }

        #region Methods (i.e. Initialize, Activity, Destroy)

        #region Initialize

        /// <summary>
        /// Called once when the screen loads. It sets the round length, rebuilds every player's
        /// avatar, light and label, creates the HUD camera and overlays, places twelve letters and
        /// forces a garbage collection. The player loop reads GameData.status before it is switched
        /// to LoadingRound.
        /// </summary>
        public override void Initialize(bool addToManagers)
        {
            // Runs before anything reads the main camera. This way Rink.CameraStartZ records the
            // match camera, while ResetCameraToOriginal later restores the camera as it was before
            // the match.
            this.CameraChanges();

            // The curRace index picks which RaceInfo entry sets up this race.
            Competition.RaceInfo[Competition.curRace].SetupCurrentRace();
            // Round length in seconds: 45 in trial mode and 120 otherwise. It feeds
            // Race.curRaceTime below, the timer shown by the HUD, and the 90% guard in
            // AddEndOfPeriodStats.
            if (GameData.IsTrialMode)
                GameData.secondsPerRound = 45;
            else
                GameData.secondsPerRound = 120;

            boundTest = new BoundingSphere(Vector3.Zero, 1);
            // Every player is prepared the same way. The index p also picks the start slot, the
            // spot light name and the label name.
            for (int p = 0; p < GameData.Player.Count; p++)
            {
                // Coming from player setup, the avatar is loaded again. A valid description from
                // an existing avatar is saved first and reapplied afterwards, so the reload keeps
                // the chosen look. From any other status, the loaded avatar is only shown again.
                if (GameData.status == GameStatus.PlayerSetup)
                {
                    AvatarDescription temp = null;
                    if (GameData.Player[p].avatar != null && GameData.Player[p].avatar.Description.IsValid)
                        temp = GameData.Player[p].avatar.Description;
                    GameData.Player[p].LoadAvatar(FlatRedBall.SpriteManager.Camera, false, p);
                    if (temp != null)
                        GameData.Player[p].ChangeAvatar(temp);
                }
                else
                    GameData.Player[p].ShowAvatar(FlatRedBall.SpriteManager.Camera, false, p);

                // Reinitialize runs on both paths, before any of the per-round values below are
                // written.
                GameData.Player[p].avatar.Reinitialize(p);

                // This resets player stats and places them accordingly
                if (GameData.status == GameStatus.PlayerSetup)
                {
                    // Attributes come from ranking, player type and level. Computer players then
                    // get ten points per level of player 0, not of their own level, and spend them
                    // at random. If player 0 is level 3, each computer player gets 30 points.
                    GameData.Player[p].avatar.LoadAttributes(GameData.Player[p].ranking, true, GameData.Player[p].playerType, GameData.Player[p].Level);
                    if (GameData.Player[p].playerType == PlayerType.AI)
                    {
                        GameData.Player[p].avatar.AvailableAttributes = GameData.Player[0].Level * 10;
                        GameData.Player[p].avatar.RandomUpdateAbility();
                    }
                }
                // Per-round resets: no ammo and two booster units. CheckPlayerSprint spends one
                // unit to start a sprint and two to extend one, and UpdateAvatarHealth turns units
                // into health.
                GameData.Player[p].avatar.UpdateBoostAmount(p);
                GameData.Player[p].avatar.primaryAmmo = 0;
                GameData.Player[p].avatar.booster = 2;
                GameData.Player[p].avatar.secondaryAmmo = 0;
                GameData.Player[p].avatar.useFRBupdate = true;
                // The avatar's objects join the managers before the animation stack is cleared and
                // rebuilt. Later code finds these six animations by the MyAnimations names through
                // MultiAnimationExists and RestartAnimation, so the names here must match those
                // lookups.
                GameData.Player[p].avatar.AddObjectsToManagers();
                GameData.Player[p].avatar.RemoveAllMultiAnimationsLoopsNow();
                GameData.Player[p].avatar.StartAnimation(new MultiCustomAnimation("stand", AvatarAnimationPreset.Stand0, AvatarBone.Root, true), true, true);
                GameData.Player[p].avatar.StartAnimation(new MultiCustomAnimation(MyAnimations.strWalk,MyAnimations.Walk, AvatarBone.Root, true), true, false);
                GameData.Player[p].avatar.StartAnimation(new MultiCustomAnimation(MyAnimations.strJump, MyAnimations.Jump, AvatarBone.Root, false, 1, TimeSpan.FromMilliseconds(1)), true, false);
                GameData.Player[p].avatar.StartAnimation(new MultiCustomAnimation(MyAnimations.strFall, MyAnimations.SwimFreestyle, AvatarBone.Root, false), true, true);
                GameData.Player[p].avatar.StartAnimation(new MultiCustomAnimation(MyAnimations.strThrow, MyAnimations.Throw, AvatarBone.BackLower, false), true, false);
                GameData.Player[p].avatar.StartAnimation(new MultiCustomAnimation(MyAnimations.strPunch, MyAnimations.Punch, AvatarBone.BackLower, false), true, false);

                // Finish state is cleared so CheckPlayerSprint, CheckPlayerBraking and
                // JumpCompleted treat the player as still racing.
                GameData.Player[p].avatar.finished = false;
                GameData.Player[p].avatar.finishedTime = 0;
                // Start grid. p % 2 puts even players at X -8.5 and odd players at 8.5.
                // Math.Floor(p * 0.5) puts players 0 and 1 at Z -3.15 and players 2 and 3 at Z
                // 3.15. For p = 3 the slot is (8.5, 0, 3.15). Activity reuses the same formula
                // between periods.
                GameData.Player[p].avatar.Position = new Vector3(-8.5f + 17 * (p % 2), 0f, -3.15f + 6.3f * (float)Math.Floor(p * 0.5f));
                GameData.Player[p].avatar.targetPosition = GameData.Player[p].avatar.Position;

                // The avatar starts at 30% of the slot's X, nearer the centre, and the target is
                // pushed outward by 1.25 avatar scales. For p = 3 with Scale 1, the avatar starts
                // at X 2.55 and walks toward X 9.75.
                GameData.Player[p].avatar.Position.X *= 0.3f;
                if (GameData.Player[p].avatar.targetPosition.X < 0)
                    GameData.Player[p].avatar.targetPosition.X -= GameData.Player[p].avatar.Scale * 1.25f;
                else
                    GameData.Player[p].avatar.targetPosition.X += GameData.Player[p].avatar.Scale * 1.25f;
                // AutoMove hands steering to the computer logic in CheckLeftStickRotation, which
                // walks the avatar to targetPosition and clears the target on arrival. Activity
                // advances the countdown only after player 0's target is cleared, and turns
                // AutoMove off when the race starts.
                GameData.Player[p].avatar.AutoMove = true;
                // lastInBounds is the spot GetPlayerPositionChange walks the avatar back to after
                // a fall.
                GameData.Player[p].avatar.lastInBounds = GameData.Player[p].avatar.Position;
                GameData.Player[p].avatar.RotationY = 0f;

                // Speed and braking start at zero, so the walk out to the slot begins from
                // standstill.
                GameData.Player[p].avatar.curSpeed = 0;
                GameData.Player[p].avatar.Braking = 0;

                // Lap and track progress start over. trackSector also becomes the label's text
                // below.
                GameData.Player[p].avatar.crossedWrongWay = true;
                GameData.Player[p].avatar.curLap = 1;
                GameData.Player[p].avatar.distanceToGo = 1000;
                GameData.Player[p].avatar.lapDistanceToGo = 250;
                GameData.Player[p].avatar.lapFinishedTime = new List<double>();
                GameData.Player[p].avatar.trackSector = 0;

                // The shadow is tinted with the player's colour by Modulate, laid flat by a
                // quarter turn about X, lifted 0.2 units and hidden. CheckPlayerSprint stops its
                // spin whenever the player is not sprinting.
                GameData.Player[p].avatar.shadow.ColorOperation = ColorOperation.Modulate;
                GameData.Player[p].avatar.shadow.Red = GameData.Player[p].color.R;
                GameData.Player[p].avatar.shadow.Green = GameData.Player[p].color.G;
                GameData.Player[p].avatar.shadow.Blue = GameData.Player[p].color.B;
                GameData.Player[p].avatar.shadow.Position = GameData.Player[p].avatar.Position;
                GameData.Player[p].avatar.shadow.Position.Y += 0.2f;
                GameData.Player[p].avatar.shadow.RotationX = (float)(0.5 * Math.PI);
                GameData.Player[p].avatar.shadow.Visible = false;
                // The aim marker uses the player's colour with Modulate2X and floats 2.5
                // bounding-sphere radii above the avatar.
                GameData.Player[p].avatar.aim.ColorOperation = ColorOperation.Modulate2X;
                GameData.Player[p].avatar.aim.Red = GameData.Player[p].color.R;
                GameData.Player[p].avatar.aim.Green = GameData.Player[p].color.G;
                GameData.Player[p].avatar.aim.Blue = GameData.Player[p].color.B;
                GameData.Player[p].avatar.aim.Position = GameData.Player[p].avatar.Position;
                GameData.Player[p].avatar.aim.Position.Y += GameData.Player[p].avatar.boundingSphere.Radius * 2.5f;
                // The avatar's sphere takes the same player colour as the shadow, aim marker and
                // label.
                GameData.Player[p].avatar.SphereColor(new Color(GameData.Player[p].color.R, GameData.Player[p].color.G, GameData.Player[p].color.B));

                // Floating label that JumpCompleted uses to flash a jump rating. It is set 2.5
                // units up before AttachTo with true, which keeps its current absolute position as
                // the offset. Parent rotation is ignored so the text does not turn with the
                // avatar, and it stays hidden until a rated jump.
                Text t = GameData.Player[p].avatar.text;
                t.Font = MyFonts.FindByName("Arial");
                t.Scale = 0.5f;
                t.Spacing = 0.5f;
                t.Position = GameData.Player[p].avatar.Position;
                t.HorizontalAlignment = HorizontalAlignment.Center;
                t.Y = 2.5f;
                t.Visible = false;
                t.Red = GameData.Player[p].color.R;
                t.Green = GameData.Player[p].color.G;
                t.Blue = GameData.Player[p].color.B;
                t.DisplayText = GameData.Player[p].avatar.trackSector.ToString();
                t.Name = p.ToString();
                t.AttachTo(GameData.Player[p].avatar, true);
                t.ParentRotationChangesRotation = false;

                // Turns the avatar toward its walk target, so it starts the walk out already
                // facing its slot.
                GameData.Player[p].avatar.SetCurrentRotation(GameData.Player[p].avatar.targetPosition);

                // Found by the name "Player" plus the index and added without a check, so the list
                // index always equals the player index.
                SpotLight sl = null;
                AvatarWordWaveGame.instance.ActiveGameState.SunBurn.LightManager.Find<SpotLight>("Player" + p, out sl);
                playerLight.Add(sl);
            }

            // The centre light is looked up once here, and MoveLightAndCamera moves it every frame
            // after this.
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.LightManager.Find<PointLight>("CenterLight", out centerLight);

            // The status changes only after the loop above has used it to choose between reloading
            // and reshowing avatars.
            GameData.status = GameStatus.LoadingRound;

            // HUD camera: orthographic, 1280 by 720, and drawing only its own layer. It is added
            // after the default camera, so from here on it is SpriteManager.Cameras[1].
            // ActivityIsOver removes it together with everything on its layer.
            FlatRedBall.Camera hudCamera = new Camera("HUD");
            hudCamera.DrawsWorld = false;
            hudCamera.DrawsCameraLayer = true;
            hudCamera.Orthogonal = true;
            hudCamera.OrthogonalHeight = 720;
            hudCamera.OrthogonalWidth = 1280;
            SpriteManager.Cameras.Add(hudCamera);


            // The HUD is built on the new camera for the current player list, with the timer and
            // title shown.
            HUD.Initialize(hudCamera, GameData.Player);
            HUD.ShowTime();
            HUD.TitleVisible = true;

            // The race clock starts at the full round length. Activity counts it down only after
            // Race.startedRace becomes true.
            Race.curRaceTime = GameData.secondsPerRound;
            // The fade and how-to-play sprites are on the HUD layer, so the layer cleanup in
            // ActivityIsOver removes them too.
            SpriteManager.AddToLayer(AvatarWordWaveGame.fade, SpriteManager.Cameras[1].Layer);
            SpriteManager.AddToLayer(AvatarWordWaveGame.howToPlay, SpriteManager.Cameras[1].Layer);
            // The overlay is placed two units in front of the HUD camera. ScaleX is 30% of the
            // visible width at that depth, and because FlatRedBall scale is half the sprite's
            // size, the overlay spans 60% of the view. ScaleY matches ScaleX.
            AvatarWordWaveGame.howToPlay.Position = SpriteManager.Cameras[1].Position +
                (SpriteManager.Cameras[1].RotationMatrix.Forward * 2);
            AvatarWordWaveGame.howToPlay.ScaleX = Math.Abs(SpriteManager.Cameras[1].AbsoluteLeftXEdgeAt(AvatarWordWaveGame.howToPlay.Position.Z) - SpriteManager.Cameras[1].AbsoluteRightXEdgeAt(AvatarWordWaveGame.howToPlay.Position.Z)) * 0.30f;
            AvatarWordWaveGame.howToPlay.ScaleY = AvatarWordWaveGame.howToPlay.ScaleX;
            AvatarWordWaveGame.howToPlay.RotationZ = 0;
            origScale = AvatarWordWaveGame.howToPlay.ScaleX;
            // Shown fully opaque. Activity fades it out at 0.5 per second once a player presses
            // the Enter equivalent.
            AvatarWordWaveGame.howToPlay.Alpha = 1.0f;
            AvatarWordWaveGame.howToPlay.Visible = true;
            // From here Activity waits for that press before the countdown and movement run.
            loadingSequence = true;

            // The fade sprite starts at 0.99 alpha and loses 0.25 per second, so the scene fades
            // in over about four seconds. Activity later gives the same sprite a positive rate to
            // fade out.
            AvatarWordWaveGame.fade.Position = AvatarWordWaveGame.howToPlay.Position;
            AvatarWordWaveGame.fade.ScaleX = AvatarWordWaveGame.fadeScale;
            AvatarWordWaveGame.fade.ScaleY = AvatarWordWaveGame.fadeScale * 0.75f;
            AvatarWordWaveGame.fade.Alpha = 0.99f;
            AvatarWordWaveGame.fade.AlphaRate = -0.25f;
            AvatarWordWaveGame.fade.Visible = true;

            // Recorded after CameraChanges moved the camera, so Rink gets the match camera's
            // depth.
            Rink.CameraStartZ = SpriteManager.Camera.Position.Z;
            // Refreshes the pool for the round and enables twelve letters at points from
            // Rink.GetPointInRink, which is passed 1.5 letter scales.
            LetterPool.UpdateForNewRound();
            for (int lt = 0; lt < 12; lt++)
            {
                Vector3 newPos = Rink.GetPointInRink(LetterPool.GetScale() * 1.5f);
                LetterPool.Enable(newPos);
            }

            // Adds the crowd, which Destroy removes again.
            AvatarCrowd.AddCrowdToScreen();

            // Forces a full collection and waits for finalizers once all the loading allocations
            // above are done.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        #endregion

        /// <summary>
        /// Saves every camera value that ResetCameraToOriginal restores, then turns the shared
        /// camera into the match view. The match view has no depth clear, a transparent background,
        /// perspective projection, cull mode None, frustum culling for models, a fixed position,
        /// and a narrow field of view aimed with AvatarWordWaveGame.lookAt.
        /// </summary>
        private void CameraChanges()
        {
            mFieldOfView = FlatRedBall.SpriteManager.Camera.FieldOfView;
            mOrthogonal = FlatRedBall.SpriteManager.Camera.Orthogonal;

            mOldCameraPosition.X = FlatRedBall.SpriteManager.Camera.X;
            mOldCameraPosition.Y = FlatRedBall.SpriteManager.Camera.Y;
            mOldCameraPosition.Z = FlatRedBall.SpriteManager.Camera.Z;

            mOldCameraVelocity.X = FlatRedBall.SpriteManager.Camera.XVelocity;
            mOldCameraVelocity.Y = FlatRedBall.SpriteManager.Camera.YVelocity;
            mOldCameraVelocity.Z = FlatRedBall.SpriteManager.Camera.ZVelocity;

            mOldCameraRotation.X = FlatRedBall.SpriteManager.Camera.RotationX;
            mOldCameraRotation.Y = FlatRedBall.SpriteManager.Camera.RotationY;
            mOldCameraRotation.Z = FlatRedBall.SpriteManager.Camera.RotationZ;

            mOldCameraAcceleration.X = FlatRedBall.SpriteManager.Camera.XAcceleration;
            mOldCameraAcceleration.Y = FlatRedBall.SpriteManager.Camera.YAcceleration;
            mOldCameraAcceleration.Z = FlatRedBall.SpriteManager.Camera.ZAcceleration;

            mOldCameraRotVel.X = FlatRedBall.SpriteManager.Camera.RotationXVelocity;
            mOldCameraRotVel.Y = FlatRedBall.SpriteManager.Camera.RotationYVelocity;
            mOldCameraRotVel.Z = FlatRedBall.SpriteManager.Camera.RotationZVelocity;


            mOldCameraRelativePos.X = FlatRedBall.SpriteManager.Camera.RelativeX;
            mOldCameraRelativePos.Y = FlatRedBall.SpriteManager.Camera.RelativeY;
            mOldCameraRelativePos.Z = FlatRedBall.SpriteManager.Camera.RelativeZ;

            mOldCameraRelativeAccel.X = FlatRedBall.SpriteManager.Camera.RelativeXAcceleration;
            mOldCameraRelativeAccel.Y = FlatRedBall.SpriteManager.Camera.RelativeYAcceleration;
            mOldCameraRelativeAccel.Z = FlatRedBall.SpriteManager.Camera.RelativeZAcceleration;

            mOldCameraRelativeVel.X = FlatRedBall.SpriteManager.Camera.RelativeXVelocity;
            mOldCameraRelativeVel.Y = FlatRedBall.SpriteManager.Camera.RelativeYVelocity;
            mOldCameraRelativeVel.Z = FlatRedBall.SpriteManager.Camera.RelativeZVelocity;

            mOldCameraRelativeRot.X = FlatRedBall.SpriteManager.Camera.RelativeRotationX;
            mOldCameraRelativeRot.Y = FlatRedBall.SpriteManager.Camera.RelativeRotationY;
            mOldCameraRelativeRot.Z = FlatRedBall.SpriteManager.Camera.RelativeRotationZ;

            mOldCameraRelativeRotVel.X = FlatRedBall.SpriteManager.Camera.RelativeRotationXVelocity;
            mOldCameraRelativeRotVel.Y = FlatRedBall.SpriteManager.Camera.RelativeRotationYVelocity;
            mOldCameraRelativeRotVel.Z = FlatRedBall.SpriteManager.Camera.RelativeRotationZVelocity;

            mOldCameraRotationMatrix = FlatRedBall.SpriteManager.Camera.RotationMatrix;

            // Depth and background are changed after the snapshot. ResetCameraToOriginal does not
            // write these two back.
            FlatRedBall.SpriteManager.Camera.ClearsDepthBuffer = false;
            FlatRedBall.SpriteManager.Camera.BackgroundColor = Color.Transparent;

            // lookAt is a static value shared with CameraMovement and MoveLightAndCamera.
            // Resetting it here gives every match the same starting aim.
            AvatarWordWaveGame.lookAt = new Vector3(0.06486485f, 0.2668786f, -0.2177771f);

            FlatRedBall.SpriteManager.Camera.Orthogonal = false;
            FlatRedBall.SpriteManager.Camera.CameraCullMode = CameraCullMode.None;

            FlatRedBall.SpriteManager.Camera.CameraModelCullMode = CameraModelCullMode.Frustum;
            // The fixed position is scaled by 0.9. The field of view is π/16, which is 11.25
            // degrees.
            FlatRedBall.SpriteManager.Camera.Position = new Vector3(-0.1206783f, 42.8487f, 59.75359f) * 0.9f;
            FlatRedBall.SpriteManager.Camera.FieldOfView = (float)(Math.PI / 16);
            FlatRedBall.SpriteManager.Camera.SetLookAtRotationMatrix(AvatarWordWaveGame.lookAt, Vector3.Up);

            // Home position. Activity sets camTar to this while a dialog is open, so the camera
            // glides back here.
            camOrg = FlatRedBall.SpriteManager.Camera.Position;

            // sph is never shown. Its starting position is also copied into lightOffset, which
            // MoveLightAndCamera uses as the fixed point for mirroring.
            sph = new Sphere();
            sph.Position = new Vector3(16.24f, 59.08f, -77.78f) * 0.1f;
            sph.Color = Color.Purple;
            sph.Radius = 2f;
            sph.Visible = false;
            lightOffset = sph.Position;
        }

        /// <summary>
        /// Writes back the snapshot taken by CameraChanges. The camera is detached first, so the
        /// restored absolute values are not replaced by a parent's transform. The saved matrix is
        /// assigned before the three rotation angles, followed by velocities, accelerations and
        /// relative values.
        /// </summary>
        private void ResetCameraToOriginal()
        {
            FlatRedBall.SpriteManager.Camera.Detach();
            FlatRedBall.SpriteManager.Camera.X = mOldCameraPosition.X;
            FlatRedBall.SpriteManager.Camera.Y = mOldCameraPosition.Y;
            FlatRedBall.SpriteManager.Camera.Z = mOldCameraPosition.Z;

            FlatRedBall.SpriteManager.Camera.XVelocity = mOldCameraVelocity.X;
            FlatRedBall.SpriteManager.Camera.YVelocity = mOldCameraVelocity.Y;
            FlatRedBall.SpriteManager.Camera.ZVelocity = mOldCameraVelocity.Z;

            // The matrix goes back before the individual angles, so the angles are the last
            // rotation values written.
            FlatRedBall.SpriteManager.Camera.RotationMatrix = mOldCameraRotationMatrix;

            FlatRedBall.SpriteManager.Camera.RotationX = mOldCameraRotation.X;
            FlatRedBall.SpriteManager.Camera.RotationY = mOldCameraRotation.Y;
            FlatRedBall.SpriteManager.Camera.RotationZ = mOldCameraRotation.Z;

            FlatRedBall.SpriteManager.Camera.XAcceleration = mOldCameraAcceleration.X;
            FlatRedBall.SpriteManager.Camera.YAcceleration = mOldCameraAcceleration.Y;
            FlatRedBall.SpriteManager.Camera.ZAcceleration = mOldCameraAcceleration.Z;

            FlatRedBall.SpriteManager.Camera.RotationXVelocity = mOldCameraRotVel.X;
            FlatRedBall.SpriteManager.Camera.RotationYVelocity = mOldCameraRotVel.Y;
            FlatRedBall.SpriteManager.Camera.RotationZVelocity = mOldCameraRotVel.Z;

            FlatRedBall.SpriteManager.Camera.RelativeX = mOldCameraRelativePos.X;
            FlatRedBall.SpriteManager.Camera.RelativeY = mOldCameraRelativePos.Y;
            FlatRedBall.SpriteManager.Camera.RelativeZ = mOldCameraRelativePos.Z;

            FlatRedBall.SpriteManager.Camera.RelativeXAcceleration = mOldCameraRelativeAccel.X;
            FlatRedBall.SpriteManager.Camera.RelativeYAcceleration = mOldCameraRelativeAccel.Y;
            FlatRedBall.SpriteManager.Camera.RelativeZAcceleration = mOldCameraRelativeAccel.Z;

            FlatRedBall.SpriteManager.Camera.RelativeXVelocity = mOldCameraRelativeVel.X;
            FlatRedBall.SpriteManager.Camera.RelativeYVelocity = mOldCameraRelativeVel.Y;
            FlatRedBall.SpriteManager.Camera.RelativeZVelocity = mOldCameraRelativeVel.Z;

            FlatRedBall.SpriteManager.Camera.RelativeRotationX = mOldCameraRelativeRot.X;
            FlatRedBall.SpriteManager.Camera.RelativeRotationY = mOldCameraRelativeRot.Y;
            FlatRedBall.SpriteManager.Camera.RelativeRotationZ = mOldCameraRelativeRot.Z;

            FlatRedBall.SpriteManager.Camera.RelativeRotationXVelocity = mOldCameraRelativeRotVel.X;
            FlatRedBall.SpriteManager.Camera.RelativeRotationYVelocity = mOldCameraRelativeRotVel.Y;
            FlatRedBall.SpriteManager.Camera.RelativeRotationZVelocity = mOldCameraRelativeRotVel.Z;

            FlatRedBall.SpriteManager.Camera.FieldOfView = mFieldOfView;
            FlatRedBall.SpriteManager.Camera.Orthogonal = mOrthogonal;
        }

        /// <summary>
        /// Free camera controls read from the keyboard and the controlling player's pad. Arrow keys
        /// or the left stick move along the camera's up, down, left and right axes. Page Up and
        /// Page Down, or the right stick, move forward and back. Movement is camSpeed units per
        /// second scaled by frame time, so at 60 frames per second one frame moves about 0.17
        /// units.
        /// </summary>
        private void CameraMovement()
        {
            // Saved so the rotation matrix is rebuilt at the end only when the position or the
            // look point actually changed.
            Vector3 prePos = FlatRedBall.SpriteManager.Camera.Position;
            Vector3 prelook = AvatarWordWaveGame.lookAt;

            float camSpeed = 10f;

            if (InputManager.Keyboard.KeyDown(Keys.Up) || InputManager.Xbox360GamePads[(int)GameData.controllingPlayer].LeftStick.AsDPadDown(Xbox360GamePad.DPadDirection.Up))
                FlatRedBall.SpriteManager.Camera.Position += TimeManager.SecondDifference * FlatRedBall.SpriteManager.Camera.RotationMatrix.Up * camSpeed;
            if (InputManager.Keyboard.KeyDown(Keys.Down) || InputManager.Xbox360GamePads[(int)GameData.controllingPlayer].LeftStick.AsDPadDown(Xbox360GamePad.DPadDirection.Down))
                FlatRedBall.SpriteManager.Camera.Position += TimeManager.SecondDifference * FlatRedBall.SpriteManager.Camera.RotationMatrix.Down * camSpeed;
            if (InputManager.Keyboard.KeyDown(Keys.Left) || InputManager.Xbox360GamePads[(int)GameData.controllingPlayer].LeftStick.AsDPadDown(Xbox360GamePad.DPadDirection.Left))
                FlatRedBall.SpriteManager.Camera.Position += TimeManager.SecondDifference * FlatRedBall.SpriteManager.Camera.RotationMatrix.Left * camSpeed;
            if (InputManager.Keyboard.KeyDown(Keys.Right) || InputManager.Xbox360GamePads[(int)GameData.controllingPlayer].LeftStick.AsDPadDown(Xbox360GamePad.DPadDirection.Right))
                FlatRedBall.SpriteManager.Camera.Position += TimeManager.SecondDifference * FlatRedBall.SpriteManager.Camera.RotationMatrix.Right * camSpeed;
            if (InputManager.Keyboard.KeyDown(Keys.PageUp) || InputManager.Xbox360GamePads[(int)GameData.controllingPlayer].RightStick.AsDPadDown(Xbox360GamePad.DPadDirection.Up))
                FlatRedBall.SpriteManager.Camera.Position += TimeManager.SecondDifference * FlatRedBall.SpriteManager.Camera.RotationMatrix.Forward * camSpeed;
            if (InputManager.Keyboard.KeyDown(Keys.PageDown) || InputManager.Xbox360GamePads[(int)GameData.controllingPlayer].RightStick.AsDPadDown(Xbox360GamePad.DPadDirection.Down))
                FlatRedBall.SpriteManager.Camera.Position += TimeManager.SecondDifference * FlatRedBall.SpriteManager.Camera.RotationMatrix.Backward * camSpeed;

            //Debug Lookat controls
            if (InputManager.Keyboard.KeyDown(Keys.OemPlus))
                AvatarWordWaveGame.lookAt += TimeManager.SecondDifference * FlatRedBall.SpriteManager.Camera.RotationMatrix.Up * camSpeed;
            if (InputManager.Keyboard.KeyDown(Keys.OemMinus))
                AvatarWordWaveGame.lookAt += TimeManager.SecondDifference * FlatRedBall.SpriteManager.Camera.RotationMatrix.Down * camSpeed;

            //Debug Camera location controls
            if (InputManager.Keyboard.KeyPushed(Keys.D0) || InputManager.Xbox360GamePads[(int)GameData.controllingPlayer].ButtonPushed(Xbox360GamePad.Button.LeftShoulder))
                FlatRedBall.SpriteManager.Camera.Position = new Vector3(-60.0f, 48.0f, 75.0f);

            // Keys D1 and D2 both jump to the same fixed position, and the right shoulder button
            // triggers both checks.
            if (InputManager.Keyboard.KeyPushed(Keys.D1) || InputManager.Xbox360GamePads[(int)GameData.controllingPlayer].ButtonPushed(Xbox360GamePad.Button.RightShoulder))
                FlatRedBall.SpriteManager.Camera.Position = new Vector3(-80f, 30f, 37f);
            if (InputManager.Keyboard.KeyPushed(Keys.D2) || InputManager.Xbox360GamePads[(int)GameData.controllingPlayer].ButtonPushed(Xbox360GamePad.Button.RightShoulder))
                FlatRedBall.SpriteManager.Camera.Position = new Vector3(-80f, 30f, 37f);

            // One rebuild covers any mix of moves this frame and uses the updated lookAt.
            if (prePos != FlatRedBall.SpriteManager.Camera.Position || prelook != AvatarWordWaveGame.lookAt)
                FlatRedBall.SpriteManager.Camera.SetLookAtRotationMatrix(AvatarWordWaveGame.lookAt, Vector3.Up);
        }

        /// <summary>
        /// Runs a single MoveLightAndCamera step. Activity calls it right after resetting players
        /// for the next period.
        /// </summary>
        private void ResetLightsAndCamera()
        {
            MoveLightAndCamera();
        }

        /// <summary>
        /// Per-frame update of lights and camera. The centre light, sph and spot lights follow the
        /// players. The camera then drifts to keep everyone in view, glides toward camTar if one is
        /// set, is held inside the rink bounds and is re-aimed. Activity calls this every frame
        /// unless the SunBurn editor is attached.
        /// </summary>
        private void MoveLightAndCamera()
        {
            Vector3 sPos = sph.Position;

            // Average player position. Its Y is replaced by the light's own height, so only X and
            // Z follow the players. Players at X -2, 2, -2, 2 give an average X of 0.
            Vector3 aPos = Vector3.Zero;
            for (int a = 0; a < GameData.Player.Count; a++)
                aPos += GameData.Player[a].avatar.Position;
            aPos /= GameData.Player.Count;
            aPos.Y = centerLight.Position.Y;
            centerLight.Position = aPos;

            // sph moves on X and Z to lightOffset minus the average, so it moves opposite to the
            // group around lightOffset.
            Vector3 r = lightOffset - aPos;
            sph.Position.X = r.X;
            sph.Position.Z = r.Z;

            // Each spot light follows its player on X and Z, keeps its height, and widens with
            // speed: 14 plus twice curSpeed, so speed 3 gives 20.
            for (int a = 0; a < GameData.Player.Count; a++)
            {
                Vector3 pLight = playerLight[a].Position;
                pLight.X = GameData.Player[a].avatar.Position.X;
                pLight.Z = GameData.Player[a].avatar.Position.Z;
                playerLight[a].Position = pLight;
                playerLight[a].Angle = 14 + (2 * GameData.Player[a].avatar.curSpeed);
            }

            // if dialog opened, stop camera
            if (!dialogOpen)
            {
                // After the race starts, Rink.OrbitCamera(false) runs before the drift below.
                if (Race.startedRace)
                    Rink.OrbitCamera(false);

                // Each player gets two tests. The inner sphere is 1.5 times the avatar's bounding
                // radius plus five times the distance covered this frame, and the outer sphere is
                // twice that. Radius 0.5, speed 4 and a 1/60 s frame give about 1.08 and 2.17. The
                // loop stops at the first player who fails either test.
                Boolean inCamInnerFrust = true; //Using cameraInnerFrust to move faster
                Boolean inCamFrust = true;
                for (int p = 0; p < GameData.Player.Count; p++)
                {
                    boundTest.Center = GameData.Player[p].avatar.boundingSphere.Center;
                    boundTest.Radius = (GameData.Player[p].avatar.boundingSphere.Radius * 1.5f) + (GameData.Player[p].avatar.curSpeed * 5) * TimeManager.SecondDifference;
                    if (FlatRedBall.SpriteManager.Camera.BoundingFrustum.Contains(boundTest) != ContainmentType.Contains)
                    {
                        inCamInnerFrust = false;
                        break;
                    }

                    boundTest.Radius *= 2;
                    if (FlatRedBall.SpriteManager.Camera.BoundingFrustum.Contains(boundTest) != ContainmentType.Contains)
                    {
                        inCamFrust = false;
                        break;
                    }
                }
                // Someone is near the edge. The camera accelerates up and back at 30 on Y and 25
                // on Z per second squared, velocity builds while this holds, and stoppedGrowing
                // resets to -1.5.
                if (!inCamInnerFrust)
                {
                    camAcc.X = 0;
                    camAcc.Y = 30f;
                    camAcc.Z = 25f;
                    camVel += camAcc * TimeManager.SecondDifference;
                    stoppedGrowing = -1.5;
                }
                else if (stoppedGrowing < 0)
                {
                    // Everyone is back inside. For 1.5 seconds of frame time, acceleration and
                    // velocity shrink by the factor (1 - frame time) each frame, so the camera
                    // eases to a stop.
                    camAcc *= 1 - TimeManager.SecondDifference;
                    camVel *= 1 - TimeManager.SecondDifference;
                    stoppedGrowing += TimeManager.SecondDifference;
                }
                else if (stoppedGrowing > 0 && stoppedGrowing < 1)
                {
                    // The counter has landed between 0 and 1. Motion is zeroed, and the counter
                    // becomes the current game time, which lies outside the window once the clock
                    // passes one second, so the zoom-in branch can run. The starting value 0 skips
                    // both counter branches.
                    stoppedGrowing = TimeManager.CurrentTime;
                    camAcc = Vector3.Zero;
                    camVel = Vector3.Zero;
                }
                else if (inCamFrust)
                {
                    // Every player passes the outer test with room to spare. The camera
                    // accelerates down and forward at 5 and 6 per second squared until someone
                    // nears the edge again.
                    camAcc.X = 0;
                    camAcc.Y = -5f;
                    camAcc.Z = -6f;
                    camVel += camAcc * TimeManager.SecondDifference;
                }

                // Velocity from whichever branch ran is applied once, scaled by frame time.
                FlatRedBall.SpriteManager.Camera.Position += camVel * TimeManager.SecondDifference;
            }

            // Glide toward camTar at a constant 15 units per second. Activity sets camTar to
            // camOrg while a dialog is open. From 10 units away, the glide takes about two thirds
            // of a second.
            if (camTar != Vector3.Zero && camTar != FlatRedBall.SpriteManager.Camera.Position)
            {
                camTarMove = camTar - FlatRedBall.SpriteManager.Camera.Position;
                if (camTarMove != Vector3.Zero)
                    camTarMove.Normalize();
                camTarMove *= 15;
                // If the remaining distance is larger than one frame's step, take the step.
                // Otherwise snap to the target and clear it, so the camera never overshoots.
                if (Vector3.Distance(camTar, FlatRedBall.SpriteManager.Camera.Position) > Vector3.Distance(camTarMove, Vector3.Zero) * TimeManager.SecondDifference)
                    FlatRedBall.SpriteManager.Camera.Position += camTarMove * TimeManager.SecondDifference;
                else
                {
                    FlatRedBall.SpriteManager.Camera.Position = camTar;
                    camTar = Vector3.Zero;
                    camTarMove = Vector3.Zero;
                }
            }
            else
            {
                // With no target, or already on it, both values are cleared so an old step is
                // never reused.
                camTarMove = Vector3.Zero;
                camTar = Vector3.Zero;
            }
            // When Rink.KeepCameraInBounds reports a correction, drift is zeroed so the camera
            // does not keep pushing against the limit.
            if (Rink.KeepCameraInBounds())
            {
                camAcc = Vector3.Zero;
                camVel = Vector3.Zero;
            }

            // The look point's X follows 30% of the camera's X. The rotation is rebuilt every
            // frame because the position may have moved above.
            AvatarWordWaveGame.lookAt.X = FlatRedBall.SpriteManager.Camera.Position.X * 0.3f;
            FlatRedBall.SpriteManager.Camera.SetLookAtRotationMatrix(AvatarWordWaveGame.lookAt, Vector3.Up);
        }

        #region CheckPlayerMovement

        /// <summary>
        /// Returns how far player p is pushed this frame by touching other players, and sets p's
        /// collided flag for GetPlayerPositionChange. Bounding spheres give a cheap first test, and
        /// torso spheres decide actual contact. Each contact adds the collider's heading direction
        /// times its speed with weight 0.5, and subtracts the direction toward the collider times
        /// its speed with weight 1.
        /// </summary>
        private Vector3 CheckPlayerCollision(int p)
        {
            Vector3 changeFromCollide = Vector3.Zero;
            float divide = 0f;
            for (int collider = 0; collider < GameData.Player.Count; collider++)
            {
                if (p != collider)
                {
                    // Changes in direction from collison
                    BoundingSphere avatarSphere = GameData.Player[p].avatar.boundingSphere;
                    if (avatarSphere.Contains(GameData.Player[collider].avatar.boundingSphere) != ContainmentType.Disjoint)
                    {
                        if (GameData.Player[p].avatar.Torso.Contains(GameData.Player[collider].avatar.Torso) != ContainmentType.Disjoint)
                        {
                            // heading is the per-frame displacement stored by
                            // GetPlayerPositionChange or UpdatePlayerPosition, and only its
                            // direction is used here. Players earlier in the loop already hold
                            // this frame's heading; later players still hold last frame's.
                            if (GameData.Player[collider].avatar.heading != Vector3.Zero)
                            {
                                changeFromCollide += Vector3.Normalize(GameData.Player[collider].avatar.heading) * GameData.Player[collider].avatar.curSpeed;
                                divide += 0.5f;
                            }

                            // The push away from the collider is taken on the floor plane only.
                            // Players at the same X and Z add nothing here.
                            Vector3 tempVec = GameData.Player[collider].avatar.Position - GameData.Player[p].avatar.Position;
                            tempVec.Y = 0;
                            if (tempVec != Vector3.Zero)
                            {
                                changeFromCollide -= Vector3.Normalize(tempVec) * GameData.Player[collider].avatar.curSpeed;
                                divide += 1f;
                            }

                            GameData.Player[p].avatar.collided = true;
                        }
                    }
                }
            }

            // p's own heading times its speed is added with weight 1, then the sum is divided by
            // the total weight and scaled by frame time. A collider on p's +Z side moving along +X
            // at speed 4, with p moving along +X at speed 2, gives (6, 0, -4) / 2.5 = (2.4, 0,
            // -1.6) per second. A motionless collider adds nothing, so collided is cleared again.
            if (changeFromCollide != Vector3.Zero)
            {
                if (GameData.Player[p].avatar.heading != Vector3.Zero)
                {
                    changeFromCollide += Vector3.Normalize(GameData.Player[p].avatar.heading) * GameData.Player[p].avatar.curSpeed;
                    divide += 1f;
                }
                // divide is above zero here, because a non-zero sum can only come from terms that
                // also added weight.
                changeFromCollide /= divide;
                changeFromCollide *= TimeManager.SecondDifference;
            }
            else
                GameData.Player[p].avatar.collided = false;

            return changeFromCollide;
        }

        /// <summary>
        /// Two kinds of health regeneration. A slow player (under 25% of MaxSpeed) below 90 health
        /// regains a third of boostAmount per second at no cost. Separately, while health is under
        /// 100 and booster holds more than one frame's worth, booster converts at boostAmount
        /// health per second for one unit per second.
        /// </summary>
        private void UpdateAvatarHealth(int p)
        {
            if (GameData.Player[p].avatar.health < 90f && GameData.Player[p].avatar.curSpeed < GameData.Player[p].avatar.MaxSpeed * 0.25f)
                GameData.Player[p].avatar.health += TimeManager.SecondDifference * GameData.Player[p].avatar.boostAmount * 0.33f;

            if (GameData.Player[p].avatar.health < 100)
            {
                if (GameData.Player[p].avatar.booster > TimeManager.SecondDifference)
                {
                    // When the gap to 100 is smaller than a frame's gain, only that exact share is
                    // charged. With boostAmount 20, health 99.9 and a 1/60 s frame, the frame gain
                    // is about 0.33, so booster drops by 0.1 / 20 = 0.005 and health becomes
                    // exactly 100.
                    if (GameData.Player[p].avatar.health < 100 - TimeManager.SecondDifference * GameData.Player[p].avatar.boostAmount)
                    {
                        GameData.Player[p].avatar.health += TimeManager.SecondDifference * GameData.Player[p].avatar.boostAmount;
                        GameData.Player[p].avatar.booster -= TimeManager.SecondDifference;
                    }
                    else
                    {
                        GameData.Player[p].avatar.booster -= (100 - GameData.Player[p].avatar.health) / GameData.Player[p].avatar.boostAmount;
                        GameData.Player[p].avatar.health += 100 - GameData.Player[p].avatar.health;
                    }
                }
            }
        }

        /// <summary>
        /// Sprint state machine; it reports through sprint and enduranceRun, which it clears first.
        /// StartSprintAt is 999999 when idle and holds the press time otherwise. A press opens a
        /// 0.4 s decision window. Afterwards, a held button gives an endurance run and a released
        /// one starts a sprint costing one booster unit. Nothing starts once the player has
        /// finished or the race is over.
        /// </summary>
        private void CheckPlayerSprint(int p, ref bool sprint, ref bool enduranceRun)
        {
            if (!GameData.Player[p].avatar.isSprinting)
                GameData.Player[p].avatar.shadow.RotationZVelocity = 0;

            sprint = false;
            enduranceRun = false;

            if (!GameData.Player[p].avatar.finished && !Race.raceFinished)
            {
                if (GameData.Player[p].avatar.StartSprintAt == 999999)
                {
                    // Human players still under AutoMove take the computer branch, which waits for
                    // Race.startedRace.
                    if (GameData.Player[p].playerType != PlayerType.AI && !GameData.Player[p].avatar.AutoMove)
                    {
                        // The right shoulder opens the window without a booster check, while B
                        // needs at least one unit; the unit is checked again when the window
                        // closes. Holding either button without a fresh press, with health over 66
                        // and no sprint running, gives an endurance run for this frame only.
                        if (InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonPushed(Xbox360GamePad.Button.RightShoulder) ||
                            (InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonPushed(Xbox360GamePad.Button.B) && GameData.Player[p].avatar.booster >= 1))
                            GameData.Player[p].avatar.StartSprintAt = TimeManager.CurrentTime;
                        else if ((InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonDown(Xbox360GamePad.Button.RightShoulder) ||
                                    InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonDown(Xbox360GamePad.Button.B)) &&
                                    !GameData.Player[p].avatar.isSprinting && GameData.Player[p].avatar.health > 66f)
                        {
                            enduranceRun = true;
                        }
                    }
                    else if (GameData.Player[p].avatar.booster >= 1 && Race.startedRace &&
                        Math.Round(TimeManager.CurrentTime, 3) * 1000 % 1000 <= 10 &&
                        (GameData.Player[p].avatar.curSpeed >= GameData.Player[p].avatar.MaxSpeed || GameData.Player[p].avatar.currentPlace > 1) &&
                        FlatRedBallServices.Random.Next(0, 100) > 65 + (5 * (int)GameData.Player[p].ranking))
                    {
                        // Computer start needs all of these: a booster unit, a started race, a
                        // time within the first 10 ms of a whole second after rounding to
                        // milliseconds, full speed or not leading, and a roll of 0 to 99 above 65
                        // + 5 × ranking. With ranking 2 the roll must beat 75, which 24 of the 100
                        // values do.
                        GameData.Player[p].avatar.StartSprintAt = TimeManager.CurrentTime;
                    }
                }
                else if (TimeManager.CurrentTime >= GameData.Player[p].avatar.StartSprintAt + 0.4)
                {
                    // The window has closed and no sprint is running, so the choice is between an
                    // endurance run and a sprint.
                    if (!GameData.Player[p].avatar.isSprinting)
                    {
                        // Computer players never count as holding the button, so they always take
                        // the sprint path.
                        bool buttonHeld = false;
                        if (GameData.Player[p].playerType != PlayerType.AI)
                        {
                            if (InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonDown(Xbox360GamePad.Button.RightShoulder) ||
                                InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonDown(Xbox360GamePad.Button.B))
                                buttonHeld = true;
                        }
                        else
                            buttonHeld = false;

                        // Holding through the window turns into an endurance run and returns to
                        // idle. On later frames the held-button check in the idle branch keeps the
                        // run going.
                        if (buttonHeld)
                        {
                            enduranceRun = true;
                            GameData.Player[p].avatar.StartSprintAt = 999999;
                            if (GameData.SoundVolume > 0)
                                GameData.Player[p].avatar.MySounds.Play(PlayerSounds.Endurance);
                        }
                        else if (GameData.Player[p].avatar.booster >= 1)
                        {
                            // A sprint costs one unit when it starts. The rest of its run is timed
                            // from StartSprintAt.
                            GameData.Player[p].avatar.booster -= 1;
                            GameData.Player[p].avatar.isSprinting = true;
                            sprint = true;
                            if (GameData.SoundVolume > 0)
                                GameData.Player[p].avatar.MySounds.Play(PlayerSounds.Booster);
                        }
                        else
                            GameData.Player[p].avatar.StartSprintAt = 999999;
                    }
                    else
                    {
                        // A running sprint lasts Endurance × Sprint seconds from StartSprintAt:
                        // Endurance 1.5 and Sprint 2 give 3 s. A human right-shoulder press, or a
                        // computer roll like the one above, with at least two units restarts the
                        // clock for two units.
                        if (TimeManager.CurrentTime < GameData.Player[p].avatar.StartSprintAt + GameData.Player[p].avatar.Endurance * GameData.Player[p].avatar.Sprint)
                        {
                            sprint = true;
                            if (GameData.Player[p].playerType != PlayerType.AI)
                            {
                                bool rsb = false;
                                if (InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonPushed(Xbox360GamePad.Button.RightShoulder))
                                    rsb = true;

                                // After a restart, the next 0.4 s fall into the isSprinting branch
                                // at the end, which keeps sprint true.
                                if (rsb && GameData.Player[p].avatar.booster >= 2)
                                {
                                    GameData.Player[p].avatar.StartSprintAt = TimeManager.CurrentTime;
                                    GameData.Player[p].avatar.booster -= 2;
                                }
                            }
                            else if (FlatRedBallServices.Random.Next(0, 100) > 65 + (5 * (int)GameData.Player[p].ranking) && GameData.Player[p].avatar.booster >= 2)
                            {
                                GameData.Player[p].avatar.StartSprintAt = TimeManager.CurrentTime;
                                GameData.Player[p].avatar.booster -= 2;
                            }
                        }
                        else
                        {
                            // Time is up: back to idle and no longer sprinting.
                            GameData.Player[p].avatar.StartSprintAt = 999999;
                            GameData.Player[p].avatar.isSprinting = false;
                        }
                    }
                }
                else if (GameData.Player[p].avatar.isSprinting)
                {
                    // During the first 0.4 s after a restart, a running sprint stays on.
                    sprint = true;
                }
            }
        }

        /// <summary>
        /// Drives the jump animation and the avatar's height, sets jump and falling for the caller,
        /// and returns true while a fall animation exists so CheckPlayerMovement cancels sprinting.
        /// The jump's completion percentage acts as the clock. Play skips to 0.29, height rises
        /// from 0.3 to 0.5, and height comes down to land by 0.78. Landing is judged from 0.75 to
        /// 0.95, after which play is forced to the end.
        /// </summary>
        private bool CheckPlayerJumping(int p, ref bool jump, ref bool falling)
        {
            // Humans jump while A is held, not only on a fresh press. Computer players, and humans
            // under AutoMove, jump when another player's active wave reports danger for p's torso.
            // The check is given p's heading as a per-second velocity and a margin of 1 minus a
            // tenth of Throw.
            if (GameData.Player[p].playerType != PlayerType.AI && !GameData.Player[p].avatar.AutoMove)
            {
                if (InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonDown(Xbox360GamePad.Button.A))
                    jump = true;
            }
            else
            {
                for (int a = 0; a < GameData.Player.Count; a++)
                {
                    if (a != p && GameData.Player[a].avatar.wave.Active &&
                        GameData.Player[a].avatar.wave.InDanger(GameData.Player[p].avatar.Torso.Center, GameData.Player[p].avatar.heading / TimeManager.SecondDifference,
                        GameData.Player[p].avatar.Torso.Radius, 1 - (GameData.Player[p].avatar.Throw * 0.1f)))
                        jump = true;
                }
            }

            // A running fall takes priority: while it exists, none of the jump handling runs this
            // frame.
            mcaTest2 = GameData.Player[p].avatar.MultiAnimationExists(MyAnimations.strFall);
            if (mcaTest2 == null)
            {
                mcaTest = GameData.Player[p].avatar.MultiAnimationExists(MyAnimations.strJump);
                if (mcaTest == null)
                {
                    // New jump. Takeoff position, rotation, forward direction and time are
                    // recorded for landing, scoring and airborne travel. Counters are reset, and
                    // play skips to 29%.
                    if (jump)
                    {
                        GameData.Player[p].avatar.RestartAnimation(MyAnimations.strJump, false);
                        GameData.Player[p].avatar.startJumpPos = GameData.Player[p].avatar.Position;
                        GameData.Player[p].avatar.startJumpRotation.X = GameData.Player[p].avatar.RotationX;
                        GameData.Player[p].avatar.startJumpRotation.Y = GameData.Player[p].avatar.RotationY;
                        GameData.Player[p].avatar.startJumpRotation.Z = GameData.Player[p].avatar.RotationZ;
                        GameData.Player[p].avatar.startJumpForward = GameData.Player[p].avatar.World.Forward;
                        GameData.Player[p].avatar.startJumpTime = TimeManager.CurrentTime;
                        GameData.Player[p].avatar.jumpDirection = 0;
                        GameData.Player[p].avatar.lastJumpLanded = 0f;
                        GameData.Player[p].avatar.jumpRecorded = false;
                        GameData.Player[p].avatar.jumping = false;
                        GameData.Player[p].avatar.jumpRotated.X = 0;
                        GameData.Player[p].avatar.jumpsAttempted++;
                        mcaTest = GameData.Player[p].avatar.MultiAnimationExists(MyAnimations.strJump);
                        mcaTest.FixBlendTotal(10);
                        mcaTest.SetPercentageTo(0.29);
                        if (GameData.SoundVolume > 0)
                            GameData.Player[p].avatar.MySounds.Play(PlayerSounds.JumpStart);
                    }
                    else if (GameData.Player[p].avatar.jumping)
                    {
                        // The jump animation has ended while the avatar is still marked airborne.
                        // It is put back to takeoff height, and the jump is recorded if that has
                        // not happened yet.
                        GameData.Player[p].avatar.Position.Y = GameData.Player[p].avatar.startJumpPos.Y;
                        GameData.Player[p].avatar.jumping = false;

                        if (!GameData.Player[p].avatar.jumpRecorded)
                            JumpCompleted(p, false);
                    }
                }
                else
                {
                    // One percentage read drives every phase check below for this frame.
                    double jPercent = mcaTest.CurrentPercentage();
                    // Chaining: with jump still held after 78%, the current jump is scored now,
                    // including a spin bonus of jumpDirection times whole turns. Then a fresh jump
                    // starts from the landing point at 29%. One whole turn rated perfect leaves
                    // jumpDirection at 5 and adds 5 coins.
                    if (jump && GameData.Player[p].avatar.jumping && jPercent > 0.78)
                    {
                        if (!GameData.Player[p].avatar.jumpRecorded)
                        {
                            JumpCompleted(p, false);

                            if (GameData.Player[p].avatar.jumpRotated.X != 0)
                            {
                                GameData.Player[p].avatar.jumpRotated.Y += Math.Abs(GameData.Player[p].avatar.jumpRotated.X);
                                GameData.Player[p].avatar.coins += (int)GameData.Player[p].avatar.jumpDirection * (int)(Math.Abs(GameData.Player[p].avatar.jumpRotated.X) / (2 * MathHelper.Pi));
                            }
                            GameData.Player[p].avatar.lastJumpLanded = 0;
                        }
                        GameData.Player[p].avatar.targetRot.Y = GameData.Player[p].avatar.RotationY;
                        GameData.Player[p].avatar.Position.Y = GameData.Player[p].avatar.startJumpPos.Y;
                        GameData.Player[p].avatar.startJumpPos = GameData.Player[p].avatar.Position;
                        GameData.Player[p].avatar.startJumpRotation.X = GameData.Player[p].avatar.RotationX;
                        GameData.Player[p].avatar.startJumpRotation.Y = GameData.Player[p].avatar.RotationY;
                        GameData.Player[p].avatar.startJumpRotation.Z = GameData.Player[p].avatar.RotationZ;
                        GameData.Player[p].avatar.startJumpForward = GameData.Player[p].avatar.World.Forward;
                        GameData.Player[p].avatar.startJumpTime = TimeManager.CurrentTime;
                        GameData.Player[p].avatar.jumpDirection = 0;
                        GameData.Player[p].avatar.lastJumpLanded = 0f;
                        GameData.Player[p].avatar.jumpRecorded = false;
                        GameData.Player[p].avatar.jumping = false;
                        GameData.Player[p].avatar.jumpRotated.X = 0;
                        GameData.Player[p].avatar.jumpsAttempted++;

                        int trackLast = GameData.Player[p].avatar.lastTrackPos;
                        if (GameData.Player[p].avatar.lastTrackPos == -1)
                            GameData.Player[p].avatar.lastTrackPos = trackLast;
                        mcaTest.FixBlendTotal(10);
                        mcaTest.SetPercentageTo(0.29);
                        if (GameData.SoundVolume > 0)
                            GameData.Player[p].avatar.MySounds.Play(PlayerSounds.JumpStart);
                    }

                    // The first 29% of the animation is never played.
                    if (jPercent < 0.29)
                        mcaTest.SetPercentageTo(0.29);
                    // Ascent: height rises at Jump units per second. The first frame in this phase
                    // marks the avatar airborne and fixes the forward direction used for airborne
                    // travel.
                    if (jPercent >= 0.3 && jPercent <= 0.5)
                    {
                        if (!GameData.Player[p].avatar.jumping)
                        {
                            GameData.Player[p].avatar.jumping = true;
                            GameData.Player[p].avatar.startJumpForward = GameData.Player[p].avatar.World.Forward;
                            if (GameData.SoundVolume > 0)
                                GameData.Player[p].avatar.MySounds.Play(PlayerSounds.JumpUp);
                        }
                        GameData.Player[p].avatar.Position.Y += TimeManager.SecondDifference * GameData.Player[p].avatar.Jump;
                    }
                    // Descent: the remaining height is spread over the seconds left until 78%, so
                    // the avatar lands on time. An avatar 1.0 above takeoff with 0.25 s left falls
                    // at 4 units per second. Once at or below takeoff height, it is put back to
                    // exactly that height.
                    if (jPercent > 0.5)
                    {
                        // In the tutorial, player 0's first descent queues the Jumping page, which
                        // Activity later takes from the queue.
                        if (Tutorial.IsTutorial && p == 0 && !Tutorial.shown[(int)TutorialPage.Jumping])
                            Tutorial.needToShow.Add(TutorialPage.Jumping);

                        if (GameData.Player[p].avatar.Position.Y > GameData.Player[p].avatar.startJumpPos.Y)
                        {
                            float timeLeft = (float)mcaTest.SecondsLeftToPercentage(0.78);
                            float r = (GameData.Player[p].avatar.startJumpPos.Y - GameData.Player[p].avatar.Position.Y) / timeLeft;
                            GameData.Player[p].avatar.Position.Y += r * TimeManager.SecondDifference;
                            if (GameData.SoundVolume > 0)
                                GameData.Player[p].avatar.MySounds.Play(PlayerSounds.JumpDown);
                        }
                        else
                        {
                            GameData.Player[p].avatar.Position.Y = GameData.Player[p].avatar.startJumpPos.Y;
                            mcaTest.FixBlendTotal(10);
                        }
                    }

                    // Holding jump shapes play speed. Before 15% it is normal; from 15% to 45% it
                    // slows by frame time × animation position / Jump. From 45% to 55% it holds at
                    // 0.05 / Jump until Jump + Endurance seconds after takeoff, then speeds up.
                    // From 55% to 70% it speeds up, and after that it is normal. Jump 2 and
                    // Endurance 1.5 give 0.025 for up to 3.5 s. Releasing jump resets the speed to
                    // 1.
                    if (jump)
                    {
                        if (jPercent < 0.15)
                            mcaTest.speedFactor = 1;
                        else
                        {
                            if (jPercent < 0.7)
                            {
                                if (jPercent < 0.45)
                                    mcaTest.speedFactor = mcaTest.speedFactor - (TimeManager.SecondDifference * mcaTest.CurrentPosition().TotalSeconds / GameData.Player[p].avatar.Jump);
                                else
                                {
                                    if (jPercent < 0.55)
                                    {
                                        if (TimeManager.CurrentTime < GameData.Player[p].avatar.startJumpTime + GameData.Player[p].avatar.Jump + GameData.Player[p].avatar.Endurance)
                                            mcaTest.speedFactor = 0.05 / GameData.Player[p].avatar.Jump;
                                        else
                                            mcaTest.speedFactor = mcaTest.speedFactor + (TimeManager.SecondDifference * mcaTest.CurrentPosition().TotalSeconds / (GameData.Player[p].avatar.Jump * GameData.Player[p].avatar.Endurance));
                                    }
                                    else
                                        mcaTest.speedFactor = mcaTest.speedFactor + (TimeManager.SecondDifference * mcaTest.CurrentPosition().TotalSeconds / GameData.Player[p].avatar.Jump);
                                }
                            }
                            else
                                mcaTest.speedFactor = 1;
                        }
                    }
                    else
                        mcaTest.speedFactor = 1;

                    // Landing window. If the avatar is still above takeoff height and jump is
                    // still requested, the landing fails: the fall starts, the jump stops, a HUD
                    // letter is lost and play moves to 90%. Either way, height is reset and the
                    // jump is recorded with jump passed as the fell flag.
                    if (jPercent >= 0.75 && jPercent < 0.95)
                    {
                        if (GameData.Player[p].avatar.Position.Y != GameData.Player[p].avatar.startJumpPos.Y)
                        {
                            GameData.Player[p].avatar.Position.Y = GameData.Player[p].avatar.startJumpPos.Y;
                            if (jump)
                            {
                                mcaTest2 = GameData.Player[p].avatar.MultiAnimationExists(MyAnimations.strFall);
                                if (mcaTest2 == null)
                                {
                                    GameData.Player[p].avatar.RestartAnimation(MyAnimations.strFall, false, 0.25f);
                                    GameData.Player[p].avatar.falling = true;
                                    GameData.Player[p].avatar.falls++;
                                    GameData.Player[p].avatar.StopMultiAnimationLoopNow(MyAnimations.strJump);
                                    HUD.individual[p].LoseLetter(false);
                                    mcaTest.SetPercentageTo(0.9);
                                    if (GameData.SoundVolume > 0)
                                    {
                                        GameData.Player[p].avatar.MySounds.Play(PlayerSounds.Fall);
                                        GameData.Player[p].avatar.MySounds.Play(PlayerSounds.CrowdBoo);
                                    }
                                }
                            }
                        }
                        if (!GameData.Player[p].avatar.jumpRecorded)
                            JumpCompleted(p, jump);
                    }

                    // Tail end: the jump is forced to its end so the next frame finds no jump
                    // animation.
                    if (jPercent >= 0.95 && jPercent < 0.99)
                    {
                        GameData.Player[p].avatar.Position.Y = GameData.Player[p].avatar.startJumpPos.Y;
                        GameData.Player[p].avatar.jumping = false;
                        mcaTest.SetPercentageTo(1);
                    }
                }
            }

            // Fall handling. In the first 10%, any jump in progress is stopped at takeoff height.
            // After 20%, an avatar with at least 75 health gets up at zero speed and heads back to
            // lastInBounds. Otherwise the fall is frozen while health regains a third of
            // boostAmount per second and speed drops by twice Accelerate per second. A fallen
            // avatar therefore stays down until health reaches 75.
            if (mcaTest2 != null)
            {
                falling = true;
                if (mcaTest2.CurrentPercentage() < 0.1)
                {
                    if (GameData.Player[p].avatar.jumping)
                    {
                        GameData.Player[p].avatar.StopMultiAnimationLoopNow(MyAnimations.strJump);
                        GameData.Player[p].avatar.Position.Y = GameData.Player[p].avatar.startJumpPos.Y;
                        GameData.Player[p].avatar.jumping = false;
                    }
                }

                if (mcaTest2.CurrentPercentage() > 0.2)
                {
                    if (GameData.Player[p].avatar.health >= 75)
                    {
                        GameData.Player[p].avatar.StopMultiAnimationLoopNow(MyAnimations.strFall);
                        GameData.Player[p].avatar.returningToLastPos = true;
                        GameData.Player[p].avatar.curSpeed = 0;
                        falling = false;
                    }
                    else
                    {
                        mcaTest2.speedFactor = 0;
                        GameData.Player[p].avatar.health += TimeManager.SecondDifference * GameData.Player[p].avatar.boostAmount * 0.33f;
                        GameData.Player[p].avatar.curSpeed -= ((GameData.Player[p].avatar.Accelerate * 2) * TimeManager.SecondDifference);
                        if (GameData.Player[p].avatar.curSpeed < 0)
                            GameData.Player[p].avatar.curSpeed = 0;
                    }
                }

                // Recorded as a fall, so there is no rating or spin bonus; any sprint is
                // cancelled.
                if (!GameData.Player[p].avatar.jumpRecorded)
                    JumpCompleted(p, true);
                GameData.Player[p].avatar.isSprinting = false;
                GameData.Player[p].avatar.StartSprintAt = 999999;
                return true;
            }
            else
            {
                // Normal landing: 0.09 s after JumpCompleted set lastJumpLanded, the turn is added
                // to jumpRotated.Y and jumpDirection is added to coins once. Two turns rated great
                // give jumpDirection 6, so 6 coins.
                if (GameData.Player[p].avatar.lastJumpLanded != 0 && !GameData.Player[p].avatar.jumping)
                {
                    if (TimeManager.CurrentTime >= GameData.Player[p].avatar.lastJumpLanded + 0.09)
                    {
                        if (GameData.Player[p].avatar.jumpRotated.X != 0)
                        {
                            GameData.Player[p].avatar.jumpRotated.Y += Math.Abs(GameData.Player[p].avatar.jumpRotated.X);
                            GameData.Player[p].avatar.coins += (int)GameData.Player[p].avatar.jumpDirection;
                        }
                        GameData.Player[p].avatar.lastJumpLanded = 0;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scores one jump and marks it recorded, so callers do not score it twice. The facing at
        /// landing is compared with the facing at takeoff: the closer they are, the higher the
        /// tier, and ranking widens each tier. The tier sets jumpDirection to 5, 3, 2 or 1 times
        /// whole turns, which CheckPlayerJumping adds to coins, and adds 4, 3, 2 or 1 to
        /// jumpsCompleted.
        /// </summary>
        private void JumpCompleted(int p, bool fell)
        {
            // The landing time is set on every path, even for falls, because CheckPlayerJumping
            // waits 0.09 s from it before paying the spin bonus.
            GameData.Player[p].avatar.lastJumpLanded = TimeManager.CurrentTime;

            if (!GameData.Player[p].avatar.finished && !Race.raceFinished)
            {
                GameData.Player[p].avatar.jumpRotated.Z += Math.Abs(GameData.Player[p].avatar.jumpRotated.X);
                // Whole turns are rounded, so 1.6 turns count as 2 and 0.4 counts as 0.
                int fullRotations = (int)Math.Round((double)(Math.Abs(GameData.Player[p].avatar.jumpRotated.X) / (2 * MathHelper.Pi)));
                int trackLast = GameData.Player[p].avatar.lastTrackPos;
                // trackPos is 1, so whether scoring runs depends only on fell and on the finish
                // state.
                int trackPos = 1;
                if (GameData.Player[p].avatar.lastTrackPos < 0)
                    GameData.Player[p].avatar.lastTrackPos = trackLast;
                if (!fell && trackPos > 0)
                {

                    // r is the absolute angle between landing and takeoff facings, after both are
                    // brought into the regulated angle range.
                    float r = Math.Abs(MathFunctions.AngleToAngle(MathFunctions.RegulateAngle(GameData.Player[p].avatar.RotationY),
                        MathFunctions.RegulateAngle(GameData.Player[p].avatar.startJumpRotation.Y)));

                    // Perfect tier: under 15° plus 2° per ranking step. With ranking 1 the tiers
                    // end at 17°, 34° and 51°.
                    if (r < MathHelper.ToRadians(15) + MathHelper.ToRadians(2) * (int)GameData.Player[p].ranking)
                    {
                        GameData.Player[p].avatar.GameStat.Period[GameData.curRound - 1].Twirls += fullRotations;
                        GameData.Player[p].avatar.jumpDirection = 5 * fullRotations;
                        GameData.Player[p].avatar.jumpsCompleted += 4;

                        // A perfect jump with at least one whole turn gives all three power-ups, a
                        // word wave and a rating that fades over one second. It also earns the
                        // award for 1, 2, 3 or more turns, which is queued with experience only
                        // when SetAward returns true.
                        if (fullRotations > 0)
                        {
                            GameData.Player[p].avatar.AddPowerUp(PowerUpType.Boost);
                            GameData.Player[p].avatar.AddPowerUp(PowerUpType.PrimaryAmmo);
                            GameData.Player[p].avatar.AddPowerUp(PowerUpType.SecondaryAmmo);
                            GameData.Player[p].avatar.ExecuteWordWave(3f, 0.5f);
                            GameData.Player[p].avatar.text.Visible = true;
                            GameData.Player[p].avatar.text.DisplayText = Strings.perfect;
                            GameData.Player[p].avatar.text.Alpha = 1;
                            GameData.Player[p].avatar.text.AlphaRate = -1;
                            if (GameData.SoundVolume > 0)
                                GameData.Player[p].avatar.MySounds.Play(PlayerSounds.CrowdClapCheer);
                            if (fullRotations == 1 && GameData.Player[p].avatar.Awarded.SetAward(Award.PerfectTwirl, true))
                            {
                                HUD.individual[p].AddToAwardQueue(Award.PerfectTwirl);
                                GameData.Player[p].avatar.GameStat.AddToExperienceForAward(GameData.Player[p].Level, GameData.Player[p].Experience, GameData.curRound - 1);
                            }
                            if (fullRotations == 2 && GameData.Player[p].avatar.Awarded.SetAward(Award.Perfect2XTwirl, true))
                            {
                                HUD.individual[p].AddToAwardQueue(Award.Perfect2XTwirl);
                                GameData.Player[p].avatar.GameStat.AddToExperienceForAward(GameData.Player[p].Level, GameData.Player[p].Experience, GameData.curRound - 1);
                            }
                            if (fullRotations == 3 && GameData.Player[p].avatar.Awarded.SetAward(Award.Perfect3XTwirl, true))
                            {
                                HUD.individual[p].AddToAwardQueue(Award.Perfect3XTwirl);
                                GameData.Player[p].avatar.GameStat.AddToExperienceForAward(GameData.Player[p].Level, GameData.Player[p].Experience, GameData.curRound - 1);
                            }
                            if (fullRotations > 3 && GameData.Player[p].avatar.Awarded.SetAward(Award.PerfectMultiTwirl, true))
                            {
                                HUD.individual[p].AddToAwardQueue(Award.PerfectMultiTwirl);
                                GameData.Player[p].avatar.GameStat.AddToExperienceForAward(GameData.Player[p].Level, GameData.Player[p].Experience, GameData.curRound - 1);
                            }
                        }
                    }
                    else if (r < MathHelper.ToRadians(30) + MathHelper.ToRadians(4) * (int)GameData.Player[p].ranking)
                    {
                        // Great tier: boost and secondary ammo, and a cheer.
                        GameData.Player[p].avatar.jumpDirection = 3 * fullRotations;
                        GameData.Player[p].avatar.GameStat.Period[GameData.curRound - 1].Twirls += fullRotations;
                        GameData.Player[p].avatar.jumpsCompleted += 3;

                        if (fullRotations > 0)
                        {
                            GameData.Player[p].avatar.AddPowerUp(PowerUpType.Boost);
                            GameData.Player[p].avatar.AddPowerUp(PowerUpType.SecondaryAmmo);
                            GameData.Player[p].avatar.text.Visible = true;
                            GameData.Player[p].avatar.text.DisplayText = Strings.great;
                            GameData.Player[p].avatar.text.Alpha = 1;
                            GameData.Player[p].avatar.text.AlphaRate = -1;
                            if (GameData.SoundVolume > 0)
                                GameData.Player[p].avatar.MySounds.Play(PlayerSounds.CrowdCheer);
                        }
                    }
                    else if (r < MathHelper.ToRadians(45) + MathHelper.ToRadians(6) * (int)GameData.Player[p].ranking)
                    {
                        // Good tier: boost and primary ammo, and a cheer.
                        GameData.Player[p].avatar.jumpDirection = 2 * fullRotations;
                        GameData.Player[p].avatar.GameStat.Period[GameData.curRound - 1].Twirls += fullRotations;
                        GameData.Player[p].avatar.jumpsCompleted += 2;
                        if (fullRotations > 0)
                        {
                            GameData.Player[p].avatar.AddPowerUp(PowerUpType.Boost);
                            GameData.Player[p].avatar.AddPowerUp(PowerUpType.PrimaryAmmo);
                            GameData.Player[p].avatar.text.Visible = true;
                            GameData.Player[p].avatar.text.DisplayText = Strings.good;
                            GameData.Player[p].avatar.text.Alpha = 1;
                            GameData.Player[p].avatar.text.AlphaRate = -1;
                            if (GameData.SoundVolume > 0)
                                GameData.Player[p].avatar.MySounds.Play(PlayerSounds.CrowdCheer);
                        }
                    }
                    else
                    {
                        // Outside every tier, turns still count toward Twirls, but with multiplier
                        // 1 and no rating.
                        GameData.Player[p].avatar.jumpDirection = fullRotations;
                        GameData.Player[p].avatar.GameStat.Period[GameData.curRound - 1].Twirls += fullRotations;
                        GameData.Player[p].avatar.jumpsCompleted++;
                    }

                    // jumpLength grows by the straight distance from takeoff to landing, rounded
                    // to whole units.
                    GameData.Player[p].avatar.jumpLength += (int)Math.Round(Vector3.Distance(GameData.Player[p].avatar.startJumpPos, GameData.Player[p].avatar.Position));
                }
                else
                    GameData.Player[p].avatar.jumpRotated.X = 0;
            }
            else
                GameData.Player[p].avatar.jumpRotated.X = 0;
            // The target facing becomes the current facing, so UpdatePlayerRotation does not turn
            // the avatar toward an older target.
            GameData.Player[p].avatar.targetRot.Y = GameData.Player[p].avatar.RotationY;
            GameData.Player[p].avatar.jumpRecorded = true;
            // Jump sounds stop at once, so an unfinished takeoff or descent sound does not play on
            // after the jump.
            if (GameData.SoundVolume > 0)
            {
                GameData.Player[p].avatar.MySounds.StopImmediately(PlayerSounds.JumpStart);
                GameData.Player[p].avatar.MySounds.StopImmediately(PlayerSounds.JumpUp);
                GameData.Player[p].avatar.MySounds.StopImmediately(PlayerSounds.JumpDown);
            }
        }

        /// <summary>
        /// Returns whether the player may accelerate this frame, and applies braking. A fresh
        /// left-shoulder press brakes once by MaxSpeed × 0.25 × Accelerate × frame time. Holding
        /// it, having finished, the race being over, or the stick under 0.1 while not airborne
        /// applies growing braking and cancels sprint and endurance. Otherwise Braking resets to 0.
        /// </summary>
        private bool CheckPlayerBraking(int p, ref bool sprint, ref bool enduranceRun, float LStickMagnitude)
        {
            bool stopMoving = false, brakeMoving = false;
            bool accel = true;
            if (GameData.Player[p].playerType != PlayerType.AI && !GameData.Player[p].avatar.AutoMove)
            {
                if (InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonPushed(Xbox360GamePad.Button.LeftShoulder))
                    stopMoving = true;
                if (InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonDown(Xbox360GamePad.Button.LeftShoulder))
                    brakeMoving = true;
            }
            if (stopMoving)
            {
                accel = false;
                if (GameData.Player[p].avatar.curSpeed > 0)
                {
                    GameData.Player[p].avatar.Braking = GameData.Player[p].avatar.MaxSpeed * 0.25f;
                    GameData.Player[p].avatar.curSpeed -= GameData.Player[p].avatar.Braking * GameData.Player[p].avatar.Accelerate * TimeManager.SecondDifference;
                    if (GameData.Player[p].avatar.curSpeed < 0)
                        GameData.Player[p].avatar.curSpeed = 0;
                }
            }
            // Computer players standing at their start slot get a stick value of 0.01 from
            // CheckLeftStickMagnitude, so they take this path.
            if (brakeMoving || GameData.Player[p].avatar.finished || Race.raceFinished ||
                ((LStickMagnitude < 0.1f) && !GameData.Player[p].avatar.jumping))
            {
                accel = false;
                if (GameData.Player[p].avatar.curSpeed > 0)
                {
                    GameData.Player[p].avatar.StopMultiAnimationLoopNow(MyAnimations.strWalk);
                    // Braking starts at 25% of MaxSpeed, grows by Accelerate squared per second,
                    // and stops growing at MaxSpeed × Accelerate squared. Speed then drops by
                    // Braking × Accelerate per second. MaxSpeed 8 and Accelerate 1.5 give braking
                    // from 2 up to 18, so deceleration starts at 3 units per second squared.
                    if (GameData.Player[p].avatar.Braking < GameData.Player[p].avatar.MaxSpeed * 0.25f)
                        GameData.Player[p].avatar.Braking = GameData.Player[p].avatar.MaxSpeed * 0.25f;
                    if (GameData.Player[p].avatar.Braking < GameData.Player[p].avatar.MaxSpeed * GameData.Player[p].avatar.Accelerate * GameData.Player[p].avatar.Accelerate)
                        GameData.Player[p].avatar.Braking += GameData.Player[p].avatar.Accelerate * GameData.Player[p].avatar.Accelerate * TimeManager.SecondDifference;
                    else
                        GameData.Player[p].avatar.Braking = GameData.Player[p].avatar.MaxSpeed * GameData.Player[p].avatar.Accelerate * GameData.Player[p].avatar.Accelerate;
                    GameData.Player[p].avatar.curSpeed -= GameData.Player[p].avatar.Braking * GameData.Player[p].avatar.Accelerate * TimeManager.SecondDifference;
                    if (GameData.Player[p].avatar.curSpeed < 0)
                        GameData.Player[p].avatar.curSpeed = 0;
                    // A braking player cannot keep sprinting; the sprint state returns to idle.
                    GameData.Player[p].avatar.isSprinting = false;
                    GameData.Player[p].avatar.StartSprintAt = 999999;
                    sprint = false;
                    enduranceRun = false;
                }
            }
            else GameData.Player[p].avatar.Braking = 0;
            return accel;
        }

        /// <summary>
        /// Sets the target facing, targetRot.Y, relative to the camera. Humans steer with the left
        /// stick, and the target changes only while the stick is off centre. Computer players and
        /// humans under AutoMove steer toward targetPosition.
        /// </summary>
        private void CheckLeftStickRotation(int p, ref float rotY)
        {
            bool LStickGreater = false;

            if (GameData.Player[p].playerType != PlayerType.AI && !GameData.Player[p].avatar.AutoMove)
            {
                if (InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].LeftStick.Magnitude > 0)
                    LStickGreater = true;
                // The stick angle is offset by a quarter turn, so a rotY of 0 means the camera's
                // forward direction after the transform below.
                rotY = -(MathHelper.PiOver2) + (float)InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].LeftStick.Angle;
            }
            else
            {
                // Arriving within 1.25 avatar scales clears the target.
                if (Vector3.Distance(GameData.Player[p].avatar.Position, GameData.Player[p].avatar.targetPosition) < GameData.Player[p].avatar.Scale * 1.25f)
                    GameData.Player[p].avatar.targetPosition = Vector3.Zero;
                // A new random visible letter is picked when there is no target and a second has
                // passed since the last pick, or every four seconds regardless. This happens only
                // after the race starts, so during the countdown a cleared target stays
                // Vector3.Zero and Activity can see the arrival.
                if ((GameData.Player[p].avatar.targetPosition == Vector3.Zero && GameData.Player[p].avatar.lastTargetCheck < TimeManager.CurrentTime - 1) ||
                    (GameData.Player[p].avatar.lastTargetCheck < TimeManager.CurrentTime - 4))
                {
                    if (Race.startedRace)
                    {
                        GameData.Player[p].avatar.targetPosition = LetterPool.GetRandomVisibleLetterPosition();
                        GameData.Player[p].avatar.lastTargetCheck = TimeManager.CurrentTime;
                    }
                }

                // rotY is 270° minus the angle of the offset to the target. With no target, the
                // offset points at the rink origin.
                rotY = (float)Math.Atan2(GameData.Player[p].avatar.targetPosition.Z - GameData.Player[p].avatar.Position.Z, GameData.Player[p].avatar.targetPosition.X - GameData.Player[p].avatar.Position.X);
                rotY = MathHelper.ToRadians(270) - rotY;
                LStickGreater = true;
            }

            if (LStickGreater)
            {
                // The camera's forward direction, flattened onto the floor and rotated by rotY,
                // gives a point three units ahead. The facing toward that point, plus π, becomes
                // targetRot.Y.
                Matrix lRotation = Matrix.CreateRotationY(rotY);
                Vector3 camHeading = FlatRedBall.SpriteManager.Camera.RotationMatrix.Forward;
                camHeading.Y = 0;
                if (camHeading != Vector3.Zero)
                    camHeading.Normalize();
                Vector3 transCamHeading = Vector3.Transform(camHeading, lRotation);
                Vector3 turnToHere = GameData.Player[p].avatar.Position + (transCamHeading * 3);
                float tempY = MathHelper.ToRadians(90) - (float)Math.Atan2(turnToHere.Z - GameData.Player[p].avatar.Position.Z, turnToHere.X - GameData.Player[p].avatar.Position.X);
                GameData.Player[p].avatar.targetRot.Y = tempY + MathHelper.Pi;
            }

        }

        /// <summary>
        /// Returns throttle from 0 to 1. Humans get the stick magnitude. Computer players and
        /// AutoMove humans get 0.01 while waiting with no target before the start, which is below
        /// the 0.1 thresholds in braking and speed code. Otherwise they get 0.5 + 0.1 × ranking
        /// below MaxSpeed and 0.6 at it, so ranking 2 gives 0.7.
        /// </summary>
        private float CheckLeftStickMagnitude(int p)
        {
            float LStickMagnitude = 0f;
            if (GameData.Player[p].playerType != PlayerType.AI && !GameData.Player[p].avatar.AutoMove)
                LStickMagnitude = (float)InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].LeftStick.Magnitude;
            else
            {
                if (GameData.Player[p].avatar.targetPosition == Vector3.Zero && Race.startedRace == false)
                    LStickMagnitude = 0.01f;
                else
                {
                    if (GameData.Player[p].avatar.curSpeed < GameData.Player[p].avatar.MaxSpeed)
                        LStickMagnitude = 0.5f + ((int)GameData.Player[p].ranking * 0.1f);
                    else
                        LStickMagnitude = 0.6f;
                }
            }
            return LStickMagnitude;
        }

        /// <summary>
        /// Turns the avatar toward targetRot.Y unless it already faces it or is falling. There are
        /// three modes: airborne twirl control, turning while still marked as jumping near the
        /// floor, and walking turns whose rate falls as speed rises.
        /// </summary>
        private void UpdatePlayerRotation(int p, ref bool falling, ref float prevRotY, ref float LeftStickMagnitude)
        {

            float currRotY = MathFunctions.RegulateAngle(GameData.Player[p].avatar.RotationY);
            float targRotY = MathFunctions.RegulateAngle(GameData.Player[p].avatar.targetRot.Y);
            if (GameData.Player[p].avatar.targetRot.Y != GameData.Player[p].avatar.RotationY && !falling)
            {
                // Airborne means more than 0.1 above takeoff height. The stick must be past 0.8,
                // and the target must have changed since the frame began; prevRotY was taken
                // before CheckLeftStickRotation.
                if (GameData.Player[p].avatar.jumping && Math.Abs(GameData.Player[p].avatar.Position.Y - GameData.Player[p].avatar.startJumpPos.Y) > 0.1f)
                {
                    float curJumpRot = 0;
                    if (prevRotY != GameData.Player[p].avatar.targetRot.Y && LeftStickMagnitude > 0.8f)
                    {
                        curJumpRot = Algebra.AngleToAngleWithDirection(GameData.Player[p].avatar.targetRot.Y, prevRotY, GameData.Player[p].avatar.jumpDirection);
                        // A change between 5° and 22.5° spins up jumpDirection. Its size is first
                        // raised to at least curSpeed × 0.1 × Jump × airtime, with the change's
                        // sign. Then the change × Jump × frame time is added. Speed 5, Jump 2 and
                        // 0.5 s of airtime give a floor of 0.5.
                        if (Math.Abs(curJumpRot) <= MathHelper.ToRadians(22.5f) && Math.Abs(curJumpRot) >= MathHelper.ToRadians(5.0f))
                        {
                            if (Math.Abs(GameData.Player[p].avatar.jumpDirection) < GameData.Player[p].avatar.curSpeed * 0.1f * GameData.Player[p].avatar.Jump * (TimeManager.CurrentTime - GameData.Player[p].avatar.startJumpTime))
                            {
                                if (curJumpRot > 0)
                                    GameData.Player[p].avatar.jumpDirection = GameData.Player[p].avatar.curSpeed * 0.1f * GameData.Player[p].avatar.Jump * (float)(TimeManager.CurrentTime - GameData.Player[p].avatar.startJumpTime);
                                else if (curJumpRot < 0)
                                    GameData.Player[p].avatar.jumpDirection = -GameData.Player[p].avatar.curSpeed * 0.1f * GameData.Player[p].avatar.Jump * (float)(TimeManager.CurrentTime - GameData.Player[p].avatar.startJumpTime);
                            }
                            GameData.Player[p].avatar.jumpDirection += curJumpRot * GameData.Player[p].avatar.Jump * TimeManager.SecondDifference;
                        }
                    }
                    else
                        GameData.Player[p].avatar.jumpDirection = GameData.Player[p].avatar.jumpDirection * (1 - TimeManager.SecondDifference);
                    // Spin: RotationY drops by jumpDirection × Turning × frame time. The same
                    // amount builds up in jumpRotated.X, which JumpCompleted turns into whole
                    // turns. Without fresh input, jumpDirection decays by (1 − frame time) per
                    // frame.
                    float change = GameData.Player[p].avatar.jumpDirection * TimeManager.SecondDifference * GameData.Player[p].avatar.Turning;
                    if (change != 0)
                    {
                        GameData.Player[p].avatar.RotationY -= change;
                        MathFunctions.RegulateAngle(GameData.Player[p].avatar.RotationY);
                        GameData.Player[p].avatar.jumpRotated.X += change;
                    }
                }
                else if (GameData.Player[p].avatar.jumping)
                {
                    // Near the floor while still jumping: a proportional turn with gain Turning ×
                    // curSpeed per second. When a step would overshoot, that is when gain × frame
                    // time is at least 1, it snaps to the target.
                    if (Math.Abs(MathFunctions.AngleToAngle(GameData.Player[p].avatar.targetRot.Y, GameData.Player[p].avatar.RotationY)) > Math.Abs(MathFunctions.AngleToAngle(GameData.Player[p].avatar.targetRot.Y,
                        GameData.Player[p].avatar.RotationY) * TimeManager.SecondDifference * GameData.Player[p].avatar.Turning * GameData.Player[p].avatar.curSpeed))
                    {
                        GameData.Player[p].avatar.RotationY -= MathFunctions.AngleToAngle(GameData.Player[p].avatar.targetRot.Y,
                            GameData.Player[p].avatar.RotationY) * TimeManager.SecondDifference * (GameData.Player[p].avatar.Turning * GameData.Player[p].avatar.curSpeed);

                        MathFunctions.RegulateAngle(GameData.Player[p].avatar.RotationY);
                    }
                    else
                    {
                        GameData.Player[p].avatar.RotationY = GameData.Player[p].avatar.targetRot.Y;
                        MathFunctions.RegulateAngle(GameData.Player[p].avatar.RotationY);
                    }
                }
                else
                {
                    // Walking above speed 1 uses gain Turning² / curSpeed, so faster avatars turn
                    // more slowly. Turning 3 at speed 6 closes 1.5 of the gap per second, scaled
                    // by frame time. At speed 1 or below the gain is Turning.
                    if (GameData.Player[p].avatar.curSpeed > 1)
                    {
                        GameData.Player[p].avatar.RotationY -= MathFunctions.AngleToAngle(GameData.Player[p].avatar.targetRot.Y,
                            GameData.Player[p].avatar.RotationY) * TimeManager.SecondDifference * (GameData.Player[p].avatar.Turning * GameData.Player[p].avatar.Turning / GameData.Player[p].avatar.curSpeed);

                        MathFunctions.RegulateAngle(GameData.Player[p].avatar.RotationY);
                    }
                    else
                    {
                        GameData.Player[p].avatar.RotationY -= MathFunctions.AngleToAngle(GameData.Player[p].avatar.targetRot.Y,
                            GameData.Player[p].avatar.RotationY) * TimeManager.SecondDifference * GameData.Player[p].avatar.Turning;

                        MathFunctions.RegulateAngle(GameData.Player[p].avatar.RotationY);
                    }
                }
            }
        }

        /// <summary>
        /// Returns this frame's displacement and stores heading for CheckPlayerCollision. Whether
        /// the collision push or normal movement is used depends on the collided flag set by
        /// CheckPlayerCollision earlier in the same pass.
        /// </summary>
        private Vector3 GetPlayerPositionChange(int p,ref Vector3 changeFromCollide)
        {
            Vector3 posChange;
            if (!GameData.Player[p].avatar.collided)
            {
                // Airborne avatars keep moving along their takeoff forward direction at curSpeed,
                // so they cannot steer in mid-air.
                if (GameData.Player[p].avatar.Position.Y != GameData.Player[p].avatar.startJumpPos.Y && GameData.Player[p].avatar.jumping)
                {
                    posChange = Vector3.Zero;
                    if (GameData.Player[p].avatar.startJumpForward != Vector3.Zero)
                        posChange = Vector3.Normalize(GameData.Player[p].avatar.startJumpForward) * GameData.Player[p].avatar.curSpeed * TimeManager.SecondDifference;
                }
                else
                {
                    // After a fall, the avatar heads for lastInBounds at MaxSpeed whatever its
                    // curSpeed, and stops adding movement once it is there.
                    if (GameData.Player[p].avatar.returningToLastPos)
                    {
                        if (GameData.Player[p].avatar.lastInBounds != GameData.Player[p].avatar.Position)
                        {
                            posChange = Vector3.Zero;
                            if (GameData.Player[p].avatar.lastInBounds - GameData.Player[p].avatar.Position != Vector3.Zero)
                                posChange = Vector3.Normalize(GameData.Player[p].avatar.lastInBounds - GameData.Player[p].avatar.Position) * GameData.Player[p].avatar.MaxSpeed * TimeManager.SecondDifference;
                        }
                        else
                            posChange = Vector3.Zero;
                    }
                    else
                    {
                        // Normal movement follows the avatar's facing at curSpeed.
                        posChange = Vector3.Zero;
                        if (GameData.Player[p].avatar.World.Forward != Vector3.Zero)
                            posChange = Vector3.Normalize(GameData.Player[p].avatar.World.Forward) * GameData.Player[p].avatar.curSpeed * TimeManager.SecondDifference;
                    }
                }
                // heading is the displacement itself, so a zero displacement makes
                // CheckPlayerCollision skip this player's heading terms.
                GameData.Player[p].avatar.heading = posChange;
            }
            else
            {
                // The collision push is used once and the flag cleared, while heading still
                // records the facing displacement.
                GameData.Player[p].avatar.collided = false;
                posChange = changeFromCollide;
                if (GameData.Player[p].avatar.World.Forward != Vector3.Zero)
                    GameData.Player[p].avatar.heading = (Vector3.Normalize(GameData.Player[p].avatar.World.Forward) * GameData.Player[p].avatar.curSpeed * TimeManager.SecondDifference);
                else
                    GameData.Player[p].avatar.heading = Vector3.Zero;
            }

            return posChange;
        }
        /// <summary>
        /// Applies displacement pos after the rink edge has bounced it, then updates speed, health
        /// and the walking animation. A probe sphere at the proposed spot, 1.2 torso radii wide and
        /// moving by pos, is collided with the rink.
        /// </summary>
        private void UpdatePlayerPosition(int p, Vector3 pos, ref float LeftStickMagnitude, ref bool sprint, ref bool enduranceRun, ref bool accel, ref bool jump)
        {
            int inBounds = 1;
            Rink.pSphere.Position = GameData.Player[p].avatar.Position + pos;
            Rink.pSphere.Radius = GameData.Player[p].avatar.Torso.Radius * 1.2f;
            Rink.pSphere.Velocity = pos;
            Rink.CollideAgainstRinkBounce(0f, 1f, 1f);
            // If the rink moved the probe, the avatar is placed so that adding pos lands on the
            // corrected spot. heading takes the bounced velocity and collided is set.
            if (Rink.pSphere.Position != GameData.Player[p].avatar.Position + pos)
            {
                GameData.Player[p].avatar.Position = Rink.pSphere.Position - pos;
                GameData.Player[p].avatar.collided = true;
                GameData.Player[p].avatar.heading = Rink.pSphere.Velocity;
                float tempY = MathHelper.ToRadians(90) - (float)Math.Atan2(GameData.Player[p].avatar.heading.Z, GameData.Player[p].avatar.heading.X);
                // The target facing blends 77% toward the bounce direction: a target of 0 with a
                // bounce direction of 1 radian becomes 0.77.
                GameData.Player[p].avatar.targetRot.Y = MathHelper.Lerp(GameData.Player[p].avatar.targetRot.Y, tempY + MathHelper.Pi, 0.77f);
            }


            Vector3 trackPos = GameData.Player[p].avatar.Position;
            trackPos.Y = 0;
            int trackLast = GameData.Player[p].avatar.lastTrackPos;
            int trackChange = 0;

            if (inBounds == 0)
                GameData.Player[p].avatar.inBounds = false;
            else
                GameData.Player[p].avatar.inBounds = true;
            if (inBounds > 0 || GameData.Player[p].avatar.jumping || GameData.Player[p].avatar.returningToLastPos)
            {
                if (inBounds > 0)
                {
                    // lastInBounds is saved flat, with Y at 0, one step ahead by pos. With the
                    // track position unchanged, the return and falling flags are cleared.
                    GameData.Player[p].avatar.lastInBounds = trackPos + pos;
                    if (trackLast == GameData.Player[p].avatar.lastTrackPos)
                    {
                        GameData.Player[p].avatar.returningToLastPos = false;
                        GameData.Player[p].avatar.falling = false;
                    }
                }
                if (GameData.Player[p].avatar.lastTrackPos < 0)
                    GameData.Player[p].avatar.lastTrackPos = trackLast;
                // The shadow follows on X and Z only, keeping its own height.
                GameData.Player[p].avatar.Position += pos;
                GameData.Player[p].avatar.shadow.Position.X = GameData.Player[p].avatar.Position.X;
                GameData.Player[p].avatar.shadow.Position.Z = GameData.Player[p].avatar.Position.Z;
                int trackSector = GameData.Player[p].avatar.trackSector;

                if (trackChange != GameData.Player[p].avatar.trackSector && GameData.Player[p].avatar.trackSector == -1)
                    GameData.Player[p].avatar.trackSector = trackSector;

                //Sets max speed for avatar
                if (LeftStickMagnitude > .1f)
                {
                    // The speed step is stick × frame time × Accelerate. Below 65 health, the cap
                    // shrinks to (65 + health)% of MaxSpeed: health 15 gives 80% and health 0
                    // gives 65%.
                    float curSpeedInc = (LeftStickMagnitude * TimeManager.SecondDifference) * GameData.Player[p].avatar.Accelerate;

                    float tempMaxSpeed = GameData.Player[p].avatar.MaxSpeed;
                    if (GameData.Player[p].avatar.health < 65f)
                        tempMaxSpeed *= (65 + GameData.Player[p].avatar.health) / 100;
                    // A sprint replaces the cap with three times MaxSpeed, ignoring health, and
                    // multiplies the step by Sprint. An endurance run multiplies the cap by
                    // Endurance.
                    if (sprint)
                    {
                        tempMaxSpeed = GameData.Player[p].avatar.MaxSpeed * 3;
                        curSpeedInc *= GameData.Player[p].avatar.Sprint;
                    }
                    else if (enduranceRun)
                    {
                        tempMaxSpeed *= GameData.Player[p].avatar.Endurance;
                    }

                    // More than a step below the cap: accelerate, and outside a sprint pay step /
                    // Endurance in health. Within a step: snap to the cap. Well above the cap, for
                    // instance after a sprint: shed (Accelerate + Sprint) per second. Otherwise:
                    // snap to the cap.
                    if (GameData.Player[p].avatar.curSpeed <= tempMaxSpeed - curSpeedInc)
                    {
                        GameData.Player[p].avatar.curSpeed += curSpeedInc;
                        if (!sprint)
                        {
                            if (GameData.Player[p].avatar.health > (curSpeedInc / GameData.Player[p].avatar.Endurance))
                                GameData.Player[p].avatar.health -= (curSpeedInc / GameData.Player[p].avatar.Endurance);
                            else
                                GameData.Player[p].avatar.health = 0;
                        }
                    }
                    else if (GameData.Player[p].avatar.curSpeed <= tempMaxSpeed)
                        GameData.Player[p].avatar.curSpeed = tempMaxSpeed;
                    else if (GameData.Player[p].avatar.curSpeed > tempMaxSpeed + (TimeManager.SecondDifference * (GameData.Player[p].avatar.Accelerate + GameData.Player[p].avatar.Sprint)))
                        GameData.Player[p].avatar.curSpeed -= TimeManager.SecondDifference * (GameData.Player[p].avatar.Accelerate + GameData.Player[p].avatar.Sprint);
                    else
                        GameData.Player[p].avatar.curSpeed = tempMaxSpeed;
                }
                else if (!GameData.Player[p].avatar.jumping)
                {
                    // Stick released on the floor: the avatar coasts down at half Accelerate per
                    // second, and no acceleration is reported to the walk animation below.
                    accel = false;
                    GameData.Player[p].avatar.curSpeed -= GameData.Player[p].avatar.Accelerate * TimeManager.SecondDifference * 0.5f;
                    if (GameData.Player[p].avatar.curSpeed < 0)
                        GameData.Player[p].avatar.curSpeed = 0;
                }
                if (GameData.Player[p].avatar.curSpeed > 0)
                {
                    // Moving with the stick costs curSpeed × frame time × a factor in health. The
                    // factor is 1, or 2.5 while jumping or on an endurance run, divided by
                    // Endurance. Speed 6 and Endurance 1.5 on an endurance run at 1/60 s cost
                    // about 0.17 per frame.
                    if (LeftStickMagnitude > .1)
                    {
                        float health = 1;
                        if (jump || enduranceRun)
                            health = 2.5f;
                        health /= GameData.Player[p].avatar.Endurance;
                        if (GameData.Player[p].avatar.health > GameData.Player[p].avatar.curSpeed * TimeManager.SecondDifference * health)
                            GameData.Player[p].avatar.health -= GameData.Player[p].avatar.curSpeed * TimeManager.SecondDifference * health;
                        else
                            GameData.Player[p].avatar.health = 0;
                    }
                    // The walk restarts only when accelerating and not jumping.
                    mcaTest = GameData.Player[p].avatar.MultiAnimationExists(MyAnimations.strWalk);
                    if (mcaTest == null)
                    {
                        if (accel)
                        {
                            mcaTest2 = GameData.Player[p].avatar.MultiAnimationExists(MyAnimations.strJump);
                            if (mcaTest2 == null)
                                GameData.Player[p].avatar.RestartAnimation(MyAnimations.strWalk, true);
                        }
                    }
                    else
                    {
                        if (accel)
                        {
                            // The walk animation's speed is 5 × Accelerate / curSpeed, clamped
                            // between 0.01 and 1.5. Accelerate 1.5 at speed 10 gives 0.75.
                            mcaTest.speedFactor = 5 / (GameData.Player[p].avatar.curSpeed / GameData.Player[p].avatar.Accelerate);
                            if (mcaTest.speedFactor > 1.5)
                                mcaTest.speedFactor = 1.5;
                            if (mcaTest.speedFactor < 0.01f)
                                mcaTest.speedFactor = 0.01f;
                        }
                        else
                            GameData.Player[p].avatar.StopMultiAnimationLoopNow(MyAnimations.strWalk);
                    }
                }
                else
                    GameData.Player[p].avatar.StopMultiAnimationLoopNow(MyAnimations.strWalk);

                if (!Race.raceFinished && !GameData.Player[p].avatar.returningToLastPos)
                    return;
            }
            else
            {
                if (!GameData.Player[p].avatar.returningToLastPos)
                {
                    mcaTest2 = GameData.Player[p].avatar.MultiAnimationExists(MyAnimations.strFall);
                    if (mcaTest2 == null)
                    {
                        GameData.Player[p].avatar.RestartAnimation(MyAnimations.strFall, false, 0.25f);
                        GameData.Player[p].avatar.falling = true;
                        GameData.Player[p].avatar.falls++;
                        HUD.individual[p].LoseLetter(false);
                        if (GameData.SoundVolume > 0)
                        {
                            GameData.Player[p].avatar.MySounds.Play(PlayerSounds.Fall);
                            GameData.Player[p].avatar.MySounds.Play(PlayerSounds.CrowdBoo);
                        }
                    }
                    else
                    {
                        mcaTest2.speedFactor = 0.25;
                        GameData.Player[p].avatar.curSpeed -= (GameData.Player[p].avatar.curSpeed / (float)mcaTest2.SecondsLeftToPercentage(0.2)) * TimeManager.SecondDifference;

                        GameData.Player[p].avatar.Position += pos;
                        GameData.Player[p].avatar.shadow.Position.X = GameData.Player[p].avatar.Position.X;
                        GameData.Player[p].avatar.shadow.Position.Z = GameData.Player[p].avatar.Position.Z;
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame movement for every player in index order, each finishing its whole pass before
        /// the next. The order matters. Collision reads headings before this player's is cleared
        /// and rebuilt. Braking may cancel the sprint chosen just before it. Displacement uses up
        /// the collided flag, UpdatePlayerPosition may set it again from a rink bounce, and the
        /// flag is cleared at the end.
        /// </summary>
        private void CheckPlayerMovement()
        {
            for (int p = 0; p < GameData.Player.Count; p++)
            {
                Vector3 changeFromCollide;

                changeFromCollide = CheckPlayerCollision(p);
                GameData.Player[p].avatar.heading = Vector3.Zero;
                UpdateAvatarHealth(p);
                GameData.Player[p].avatar.UpdateWordWave();

                bool sprint = false, enduranceRun = false;
                bool accel = true;
                bool jump = false, falling = false;
                // prevRotY holds the target facing from before CheckLeftStickRotation, which
                // UpdatePlayerRotation uses to detect stick movement in the air.
                float rotY = -9999, prevRotY = GameData.Player[p].avatar.targetRot.Y;

                CheckPlayerSprint(p, ref sprint, ref enduranceRun);
                float LeftStickMagnitude = CheckLeftStickMagnitude(p);
                accel = CheckPlayerBraking(p, ref sprint, ref enduranceRun, LeftStickMagnitude);
                CheckLeftStickRotation(p,  ref rotY);
                // A fall cancels sprint and endurance run for the rest of this frame.
                if (CheckPlayerJumping(p, ref jump, ref falling))
                {
                    sprint = false;
                    enduranceRun = false;
                }

                Vector3 posChange = GetPlayerPositionChange(p, ref changeFromCollide);
                UpdatePlayerPosition(p, posChange, ref LeftStickMagnitude, ref sprint, ref enduranceRun, ref accel, ref jump);
                UpdatePlayerRotation(p, ref falling, ref prevRotY, ref LeftStickMagnitude);
                GameData.Player[p].avatar.collided = false;
            }
        }

        /// <summary>
        /// Opens a tutorial dialog for a page once. Pages out of range or already shown are
        /// ignored. It hides the overlay, marks the page shown, stops the camera and fills
        /// DialogScreen before LoadPopup. When the dialog closes, Activity turns the tutorial off
        /// if No was chosen.
        /// </summary>
        private void ShowTutorialPage(TutorialPage page)
        {
            if ((int)page >= 0 &&
                (int)page < Tutorial.shown.Count &&
                !Tutorial.shown[(int)page])
            {
                AvatarWordWaveGame.howToPlay.Visible = false;
                Tutorial.shown[(int)page] = true;
                Tutorial.isShowing = page;
                FlatRedBall.SpriteManager.Camera.Acceleration = Vector3.Zero;
                FlatRedBall.SpriteManager.Camera.Velocity = Vector3.Zero;
                dialogOpen = true;
                DialogScreen.use3D = false;
                DialogScreen.controller = GameData.controllingPlayer;
                DialogScreen.Camera = 1;
                DialogScreen.dlgType = DialogType.Tutorial;
                DialogScreen.ResetTexts();
                // Single pages show title, trigger text and body on three lines. The HUD and
                // Awards groups always show the whole group from its first page, with the rest in
                // additionalTexts, whichever member was asked for. Only the requested page is
                // marked shown.
                switch (page)
                {
                    case TutorialPage.Tutorial:
                    case TutorialPage.SpellingWords:
                    case TutorialPage.SubmitWord:
                    case TutorialPage.WordWave:
                    case TutorialPage.PowerUps:
                    case TutorialPage.Jumping:
                        DialogScreen.Text = Tutorial.title[(int)page] + "\n" + Tutorial.triggerText[(int)page] + "\n" + Tutorial.text[(int)page];
                        break;
                    case TutorialPage.Player_HUD1:
                    case TutorialPage.Player_HUD2:
                    case TutorialPage.Player_HUD3:
                    case TutorialPage.Player_HUD4:
                        DialogScreen.Text = Tutorial.title[(int)TutorialPage.Player_HUD1 + 0] + "\n" + Tutorial.triggerText[(int)TutorialPage.Player_HUD1 + 0] + "\n" + Tutorial.text[(int)TutorialPage.Player_HUD1 + 0];
                        DialogScreen.additionalTexts.Add(Tutorial.title[(int)TutorialPage.Player_HUD1 + 1] + "\n" +
                            Tutorial.triggerText[(int)TutorialPage.Player_HUD1 + 1] + "\n" + Tutorial.text[(int)TutorialPage.Player_HUD1 + 1]);
                        DialogScreen.additionalTexts.Add(Tutorial.title[(int)TutorialPage.Player_HUD1 + 2] + "\n" +
                            Tutorial.triggerText[(int)TutorialPage.Player_HUD1 + 2] + "\n" + Tutorial.text[(int)TutorialPage.Player_HUD1 + 2]);
                        DialogScreen.additionalTexts.Add(Tutorial.title[(int)TutorialPage.Player_HUD1 + 3] + "\n" +
                            Tutorial.triggerText[(int)TutorialPage.Player_HUD1 + 3] + "\n" + Tutorial.text[(int)TutorialPage.Player_HUD1 + 3]);
                        break;
                    case TutorialPage.Awards1:
                    case TutorialPage.Awards2:
                    case TutorialPage.Awards3:
                    case TutorialPage.Awards4:
                    case TutorialPage.Awards5:
                        DialogScreen.Text = Tutorial.title[(int)TutorialPage.Awards1 + 0] + "\n" + Tutorial.triggerText[(int)TutorialPage.Awards1 + 0] + "\n" + Tutorial.text[(int)TutorialPage.Awards1 + 0];
                        DialogScreen.additionalTexts.Add(Tutorial.title[(int)TutorialPage.Awards1 + 1] + "\n" +
                            Tutorial.triggerText[(int)TutorialPage.Awards1 + 1] + "\n" + Tutorial.text[(int)TutorialPage.Awards1 + 1]);
                        DialogScreen.additionalTexts.Add(Tutorial.title[(int)TutorialPage.Awards1 + 2] + "\n" +
                            Tutorial.triggerText[(int)TutorialPage.Awards1 + 2] + "\n" + Tutorial.text[(int)TutorialPage.Awards1 + 2]);
                        DialogScreen.additionalTexts.Add(Tutorial.title[(int)TutorialPage.Awards1 + 3] + "\n" +
                            Tutorial.triggerText[(int)TutorialPage.Awards1 + 3] + "\n" + Tutorial.text[(int)TutorialPage.Awards1 + 3]);
                        DialogScreen.additionalTexts.Add(Tutorial.title[(int)TutorialPage.Awards1 + 4] + "\n" +
                            Tutorial.triggerText[(int)TutorialPage.Awards1 + 4] + "\n" + Tutorial.text[(int)TutorialPage.Awards1 + 4]);
                        break;
                }
                // Continue and Skip Tutorial map to Yes and No, which Activity reads through
                // DialogScreen.Result.
                DialogScreen.Yes = "Continue";
                DialogScreen.No = "Skip Tutorial";
                if (GameData.SoundVolume == 0)
                    DialogScreen.Sound = "Sound is OFF";
                else
                    DialogScreen.Sound = "Sound is ON";
                LoadPopup(popup, false);
            }
        }

        /// <summary>
        /// Awards for the period just ended, at index curRound − 1 because rounds count from 1.
        /// Activity calls this once, in the first second after the race ends.
        /// </summary>
        private void AddEndOfPeriodAwards()
        {

            for (int a = 0; a < GameData.Player.Count; a++)
            {
                // The per-period No3 and RideAll flags are cleared when the player has no words or
                // no defense this period. A flag still set earns its award, queued with experience
                // only when SetAward returns true.
                if (GameData.Player[a].avatar.GameStat.Period[GameData.curRound - 1].Words == 0)
                    GameData.Player[a].avatar.No3[GameData.curRound - 1] = false;
                if (GameData.Player[a].avatar.GameStat.Period[GameData.curRound - 1].Defense == 0)
                    GameData.Player[a].avatar.RideAll[GameData.curRound - 1] = false;
                if (GameData.Player[a].avatar.No3[GameData.curRound - 1] && GameData.Player[a].avatar.Awarded.SetAward(Award.SpellingSensation, true))
                {
                    HUD.individual[a].AddToAwardQueue(Award.SpellingSensation);
                    GameData.Player[a].avatar.GameStat.AddToExperienceForAward(GameData.Player[a].Level, GameData.Player[a].Experience, GameData.curRound - 1);
                }
                if (GameData.Player[a].avatar.RideAll[GameData.curRound - 1] && GameData.Player[a].avatar.Awarded.SetAward(Award.RideEmAll, true))
                {
                    HUD.individual[a].AddToAwardQueue(Award.RideEmAll);
                    GameData.Player[a].avatar.GameStat.AddToExperienceForAward(GameData.Player[a].Level, GameData.Player[a].Experience, GameData.curRound - 1);
                }
                // After round 3, all three periods' flags set earn the match awards.
                if (GameData.curRound == 3)
                {
                    if (GameData.Player[a].avatar.No3[0] && GameData.Player[a].avatar.No3[1] && GameData.Player[a].avatar.No3[2] && GameData.Player[a].avatar.Awarded.SetAward(Award.VocabularyCommander, true))
                    {
                        HUD.individual[a].AddToAwardQueue(Award.VocabularyCommander);
                        GameData.Player[a].avatar.GameStat.AddToExperienceForAward(GameData.Player[a].Level, GameData.Player[a].Experience, GameData.curRound - 1);
                    }
                    if (GameData.Player[a].avatar.RideAll[0] && GameData.Player[a].avatar.RideAll[1] && GameData.Player[a].avatar.RideAll[2] && GameData.Player[a].avatar.Awarded.SetAward(Award.RiptideRider, true))
                    {
                        HUD.individual[a].AddToAwardQueue(Award.RiptideRider);
                        GameData.Player[a].avatar.GameStat.AddToExperienceForAward(GameData.Player[a].Level, GameData.Player[a].Experience, GameData.curRound - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Scores the period for rank and ribbons, then after round 3 checks the ribbon awards. It
        /// runs only if more than 90% of a round length has passed since the last run; for
        /// 120-second rounds that is 108 s. lastAddPeriodStats starts at 0.
        /// </summary>
        private void AddEndOfPeriodStats()
        {
            if (TimeManager.CurrentTime > lastAddPeriodStats + (GameData.secondsPerRound * 0.9))
            {
                lastAddPeriodStats = TimeManager.CurrentTime;
                int round = GameData.curRound - 1;
                //sort them for ranking out of 3
                List<int> sorted = new List<int>();
                // Insertion sort, highest first. Each new index goes after the last entry whose
                // score is at least its own, and setting b to 0 ends the inner loop. If no entry
                // qualifies, it goes to the front. Ties keep the lower index first, so scores 5,
                // 9, 5, 2 for players 0 to 3 give the order 1, 0, 2, 3.
                sorted.Add(0);
                for (int a = 1; a < GameData.Player.Count; a++)
                {
                    bool added = false;
                    for (int b = sorted.Count - 1; b >= 0; b--)
                    {
                        if (GameData.Player[a].avatar.GameStat.Period[round].Score <= GameData.Player[sorted[b]].avatar.GameStat.Period[round].Score)
                        {
                            sorted.Insert(b + 1, a);
                            b = 0;
                            added = true;
                        }
                    }
                    if (!added)
                        sorted.Insert(0, a);
                }
                for (int a = 0; a < sorted.Count; a++)
                {
                    // Position a earns 3 − a, but a tie with an earlier position takes that
                    // position's points. Scores 9, 5, 5, 2 by position give 3, 2, 2, 0. Rank is
                    // stored with higher meaning better.
                    int points = 3 - a;
                    switch (a)
                    {
                        case 1:
                            if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Score)
                                points = 3;
                            break;
                        case 2:
                            if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Score)
                                points = 3;
                            else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Score)
                                points = 2;
                            break;
                        case 3:
                            if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Score)
                                points = 3;
                            else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Score)
                                points = 2;
                            else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[2]].avatar.GameStat.Period[round].Score)
                                points = 1;
                            break;
                    }
                    GameData.Player[sorted[a]].avatar.GameStat.Period[GameData.curRound - 1].Rank = points;
                }
                sorted.Clear();

                // ribbon for best word score
                sorted = SortBy(RibbonName.BestWordScore, round);
                // Every ribbon follows the same pattern with SortBy. Only non-zero values earn
                // points, and the points go into RibbonsEarned and into the period's experience.
                for (int a = 0; a < sorted.Count; a++)
                {
                    if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].BestWordScore > 0)
                    {
                        int points = 3 - a;
                        switch (a)
                        {
                            case 1:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].BestWordScore == GameData.Player[sorted[0]].avatar.GameStat.Period[round].BestWordScore)
                                    points = 3;
                                break;
                            case 2:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].BestWordScore == GameData.Player[sorted[0]].avatar.GameStat.Period[round].BestWordScore)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].BestWordScore == GameData.Player[sorted[1]].avatar.GameStat.Period[round].BestWordScore)
                                    points = 2;
                                break;
                            case 3:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].BestWordScore == GameData.Player[sorted[0]].avatar.GameStat.Period[round].BestWordScore)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].BestWordScore == GameData.Player[sorted[1]].avatar.GameStat.Period[round].BestWordScore)
                                    points = 2;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].BestWordScore == GameData.Player[sorted[2]].avatar.GameStat.Period[round].BestWordScore)
                                    points = 1;
                                break;
                        }
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].RibbonsEarned.BestWordScore = points;
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].Experience += points;
                    }
                }
                sorted.Clear();

                // ribbon for best defense
                sorted = SortBy(RibbonName.Defense, round);
                for (int a = 0; a < sorted.Count; a++)
                {
                    if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Defense > 0)
                    {
                        int points = 3 - a;
                        switch (a)
                        {
                            case 1:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Defense == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Defense)
                                    points = 3;
                                break;
                            case 2:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Defense == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Defense)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Defense == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Defense)
                                    points = 2;
                                break;
                            case 3:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Defense == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Defense)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Defense == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Defense)
                                    points = 2;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Defense == GameData.Player[sorted[2]].avatar.GameStat.Period[round].Defense)
                                    points = 1;
                                break;
                        }
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].RibbonsEarned.Defense = points;
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].Experience += points;
                    }
                }
                sorted.Clear();

                // ribbon for most knockouts
                sorted = SortBy(RibbonName.Knockouts, round);
                for (int a = 0; a < sorted.Count; a++)
                {
                    if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Knockouts > 0)
                    {
                        int points = 3 - a;
                        switch (a)
                        {
                            case 1:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Knockouts == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Knockouts)
                                    points = 3;
                                break;
                            case 2:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Knockouts == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Knockouts)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Knockouts == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Knockouts)
                                    points = 2;
                                break;
                            case 3:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Knockouts == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Knockouts)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Knockouts == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Knockouts)
                                    points = 2;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Knockouts == GameData.Player[sorted[2]].avatar.GameStat.Period[round].Knockouts)
                                    points = 1;
                                break;
                        }
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].RibbonsEarned.Knockouts = points;
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].Experience += points;
                    }
                }
                sorted.Clear();

                // ribbon for longest word
                sorted = SortBy(RibbonName.LongestWord, round);
                for (int a = 0; a < sorted.Count; a++)
                {
                    // Longest word is read from the avatar's per-round array rather than from
                    // GameStat.
                    if (GameData.Player[sorted[a]].avatar.LongestWord[round] > 0)
                    {
                        int points = 3 - a;
                        switch (a)
                        {
                            case 1:
                                if (GameData.Player[sorted[a]].avatar.LongestWord[round] == GameData.Player[sorted[0]].avatar.LongestWord[round])
                                    points = 3;
                                break;
                            case 2:
                                if (GameData.Player[sorted[a]].avatar.LongestWord[round] == GameData.Player[sorted[0]].avatar.LongestWord[round])
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.LongestWord[round] == GameData.Player[sorted[1]].avatar.LongestWord[round])
                                    points = 2;
                                break;
                            case 3:
                                if (GameData.Player[sorted[a]].avatar.LongestWord[round] == GameData.Player[sorted[0]].avatar.LongestWord[round])
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.LongestWord[round] == GameData.Player[sorted[1]].avatar.LongestWord[round])
                                    points = 2;
                                else if (GameData.Player[sorted[a]].avatar.LongestWord[round] == GameData.Player[sorted[2]].avatar.LongestWord[round])
                                    points = 1;
                                break;
                        }
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].RibbonsEarned.LongestWord = points;
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].Experience += points;
                    }
                }
                sorted.Clear();

                // ribbon for most letters
                sorted = SortBy(RibbonName.MostLetters, round);
                for (int a = 0; a < sorted.Count; a++)
                {
                    if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Letters > 0)
                    {
                        int points = 3 - a;
                        switch (a)
                        {
                            case 1:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Letters == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Letters)
                                    points = 3;
                                break;
                            case 2:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Letters == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Letters)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Letters == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Letters)
                                    points = 2;
                                break;
                            case 3:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Letters == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Letters)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Letters == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Letters)
                                    points = 2;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Letters == GameData.Player[sorted[2]].avatar.GameStat.Period[round].Letters)
                                    points = 1;
                                break;
                        }
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].RibbonsEarned.MostLetters = points;
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].Experience += points;
                    }
                }
                sorted.Clear();

                //ribbon for most words
                sorted = SortBy(RibbonName.MostWords, round);
                for (int a = 0; a < sorted.Count; a++)
                {
                    if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Words > 0)
                    {
                        int points = 3 - a;
                        switch (a)
                        {
                            case 1:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Words == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Words)
                                    points = 3;
                                break;
                            case 2:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Words == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Words)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Words == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Words)
                                    points = 2;
                                break;
                            case 3:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Words == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Words)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Words == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Words)
                                    points = 2;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Words == GameData.Player[sorted[2]].avatar.GameStat.Period[round].Words)
                                    points = 1;
                                break;
                        }
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].RibbonsEarned.MostWords = points;
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].Experience += points;
                    }
                }
                sorted.Clear();

                // ribbon for best score
                sorted = SortBy(RibbonName.Score, round);
                for (int a = 0; a < sorted.Count; a++)
                {
                    if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score > 0)
                    {
                        int points = 3 - a;
                        switch (a)
                        {
                            case 1:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Score)
                                    points = 3;
                                break;
                            case 2:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Score)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Score)
                                    points = 2;
                                break;
                            case 3:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Score)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Score)
                                    points = 2;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Score == GameData.Player[sorted[2]].avatar.GameStat.Period[round].Score)
                                    points = 1;
                                break;
                        }
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].RibbonsEarned.Score = points;
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].Experience += points;
                    }
                }
                sorted.Clear();

                // ribbon for total word length
                sorted = SortBy(RibbonName.TotalWordLength, round);
                for (int a = 0; a < sorted.Count; a++)
                {
                    if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].TotalWordLength > 0)
                    {
                        int points = 3 - a;
                        switch (a)
                        {
                            case 1:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].TotalWordLength == GameData.Player[sorted[0]].avatar.GameStat.Period[round].TotalWordLength)
                                    points = 3;
                                break;
                            case 2:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].TotalWordLength == GameData.Player[sorted[0]].avatar.GameStat.Period[round].TotalWordLength)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].TotalWordLength == GameData.Player[sorted[1]].avatar.GameStat.Period[round].TotalWordLength)
                                    points = 2;
                                break;
                            case 3:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].TotalWordLength == GameData.Player[sorted[0]].avatar.GameStat.Period[round].TotalWordLength)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].TotalWordLength == GameData.Player[sorted[1]].avatar.GameStat.Period[round].TotalWordLength)
                                    points = 2;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].TotalWordLength == GameData.Player[sorted[2]].avatar.GameStat.Period[round].TotalWordLength)
                                    points = 1;
                                break;
                        }
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].RibbonsEarned.TotalWordLength = points;
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].Experience += points;
                    }
                }
                sorted.Clear();

                // ribbon for most twirls
                sorted = SortBy(RibbonName.Twirls, round);
                for (int a = 0; a < sorted.Count; a++)
                {
                    if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Twirls > 0)
                    {
                        int points = 3 - a;
                        switch (a)
                        {
                            case 1:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Twirls == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Twirls)
                                    points = 3;
                                break;
                            case 2:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Twirls == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Twirls)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Twirls == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Twirls)
                                    points = 2;
                                break;
                            case 3:
                                if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Twirls == GameData.Player[sorted[0]].avatar.GameStat.Period[round].Twirls)
                                    points = 3;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Twirls == GameData.Player[sorted[1]].avatar.GameStat.Period[round].Twirls)
                                    points = 2;
                                else if (GameData.Player[sorted[a]].avatar.GameStat.Period[round].Twirls == GameData.Player[sorted[2]].avatar.GameStat.Period[round].Twirls)
                                    points = 1;
                                break;
                        }
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].RibbonsEarned.Twirls = points;
                        GameData.Player[sorted[a]].avatar.GameStat.Period[round].Experience += points;
                    }
                }
                // Final round. The blue ribbons of all three periods are pooled. Every ribbon
                // index appearing at least once earns RibbonMaster. Every index appearing at least
                // three times earns RibbonDominator.
                if (GameData.curRound == 3)
                {
                    for (int a = 0; a < GameData.Player.Count; a++)
                    {
                        List<int> blues = new List<int>();
                        blues.AddRange(GameData.Player[a].avatar.GameStat.Period[0].RibbonsEarned.HasBlue());
                        blues.AddRange(GameData.Player[a].avatar.GameStat.Period[1].RibbonsEarned.HasBlue());
                        blues.AddRange(GameData.Player[a].avatar.GameStat.Period[2].RibbonsEarned.HasBlue());
                        bool awardMaster = true;
                        bool awardDominator = true;
                        // Entries of blues are compared with the index b. A ribbon with no blue
                        // ends the check at once and rules out both awards.
                        for (int b = 0; b < Ribbons.RibbonName.Length; b++)
                        {
                            int count = 0;
                            for (int c = 0; c < blues.Count; c++)
                                if (blues[c] == b)
                                    count++;
                            if (count == 0)
                            {
                                awardDominator = false;
                                awardMaster = false;
                                break;
                            }
                            else if (count < 3)
                                awardDominator = false;
                        }
                        if (awardMaster && GameData.Player[a].avatar.Awarded.SetAward(Award.RibbonMaster, true))
                        {
                            HUD.individual[a].AddToAwardQueue(Award.RibbonMaster);
                            GameData.Player[a].avatar.GameStat.AddToExperienceForAward(GameData.Player[a].Level, GameData.Player[a].Experience, GameData.curRound - 1);
                        }
                        if (awardDominator && GameData.Player[a].avatar.Awarded.SetAward(Award.RibbonDominator, true))
                        {
                            HUD.individual[a].AddToAwardQueue(Award.RibbonDominator);
                            GameData.Player[a].avatar.GameStat.AddToExperienceForAward(GameData.Player[a].Level, GameData.Player[a].Experience, GameData.curRound - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns player indices ordered highest first by the chosen ribbon's value for the round,
        /// using the insertion rule in AddEndOfPeriodStats. Ties keep the lower index first. The
        /// list starts with player 0, so every player appears once. A ribbon without a case never
        /// matches, and each later player goes to the front.
        /// </summary>
        public List<int> SortBy(RibbonName ribbon, int round)
        {
            List<int> sorted = new List<int>();
            sorted.Add(0);
            for (int a = 1; a < GameData.Player.Count; a++)
            {
                bool added = false;
                for (int b = sorted.Count - 1; b >= 0; b--)
                {
                    switch (ribbon)
                    {
                        case RibbonName.BestWordScore:
                            if (GameData.Player[a].avatar.GameStat.Period[round].BestWordScore <= GameData.Player[sorted[b]].avatar.GameStat.Period[round].BestWordScore)
                            {
                                sorted.Insert(b + 1, a);
                                b = 0;
                                added = true;
                            }
                            break;
                        case RibbonName.Defense:
                            if (GameData.Player[a].avatar.GameStat.Period[round].Defense <= GameData.Player[sorted[b]].avatar.GameStat.Period[round].Defense)
                            {
                                sorted.Insert(b + 1, a);
                                b = 0;
                                added = true;
                            }
                            break;
                        case RibbonName.Knockouts:
                            if (GameData.Player[a].avatar.GameStat.Period[round].Knockouts <= GameData.Player[sorted[b]].avatar.GameStat.Period[round].Knockouts)
                            {
                                sorted.Insert(b + 1, a);
                                b = 0;
                                added = true;
                            }
                            break;
                        case RibbonName.LongestWord:
                            if (GameData.Player[a].avatar.LongestWord[round] <= GameData.Player[sorted[b]].avatar.LongestWord[round])
                            {
                                sorted.Insert(b + 1, a);
                                b = 0;
                                added = true;
                            }
                            break;
                        case RibbonName.MostLetters:
                            if (GameData.Player[a].avatar.GameStat.Period[round].Letters <= GameData.Player[sorted[b]].avatar.GameStat.Period[round].Letters)
                            {
                                sorted.Insert(b + 1, a);
                                b = 0;
                                added = true;
                            }
                            break;
                        case RibbonName.MostWords:
                            if (GameData.Player[a].avatar.GameStat.Period[round].Words <= GameData.Player[sorted[b]].avatar.GameStat.Period[round].Words)
                            {
                                sorted.Insert(b + 1, a);
                                b = 0;
                                added = true;
                            }
                            break;
                        case RibbonName.Score:
                            if (GameData.Player[a].avatar.GameStat.Period[round].Score <= GameData.Player[sorted[b]].avatar.GameStat.Period[round].Score)
                            {
                                sorted.Insert(b + 1, a);
                                b = 0;
                                added = true;
                            }
                            break;
                        case RibbonName.TotalWordLength:
                            if (GameData.Player[a].avatar.GameStat.Period[round].TotalWordLength <= GameData.Player[sorted[b]].avatar.GameStat.Period[round].TotalWordLength)
                            {
                                sorted.Insert(b + 1, a);
                                b = 0;
                                added = true;
                            }
                            break;
                        case RibbonName.Twirls:
                            if (GameData.Player[a].avatar.GameStat.Period[round].Twirls <= GameData.Player[sorted[b]].avatar.GameStat.Period[round].Twirls)
                            {
                                sorted.Insert(b + 1, a);
                                b = 0;
                                added = true;
                            }
                            break;
                    }
                }
                if (!added)
                    sorted.Insert(0, a);
            }
            return sorted;
        }

        /// <summary>
        /// Ends the match. Camera motion stops and letters are removed. Ranks, experience, levels
        /// and statistics are settled, and avatars and the HUD camera are removed. The next screen
        /// is chosen, with special handling for a signed-out player, and finally the camera
        /// snapshot is restored. Activity calls this when the fade-out completes or a player signs
        /// out.
        /// </summary>
        public void ActivityIsOver()
        {
            FlatRedBall.SpriteManager.Camera.Acceleration = Vector3.Zero;
            FlatRedBall.SpriteManager.Camera.Velocity = Vector3.Zero;
            LetterPool.RemoveFromManagers();
            // go through list of players and check to see if any new awards should be given
            for (int a = 0; a < GameData.Player.Count; a++)
            {
                if (!abandonedRace)
                {
                    // The game's best word score is added to the experience at period index 2,
                    // whichever round is current.
                    GameData.Player[a].avatar.GameStat.Period[2].Experience += GameData.Player[a].avatar.GameStat.BestWordScore;
                    // Rank starts at 3 and drops by one for each other player whose score this
                    // player matches or beats, so lower is better and ties share the better rank.
                    // Scores 10, 8, 8, 3 give ranks 0, 1, 1, 3.
                    int rank = 3;
                    for (int b = 0; b < GameData.Player.Count; b++)
                        if (a != b && GameData.Player[a].avatar.score >= GameData.Player[b].avatar.score)
                            rank--;
                    GameData.Player[a].avatar.GameStat.Rank = rank;
                    // The rank bonus is (3 − rank) × 10, so those ranks earn 30, 20, 20 and 0. The
                    // match total is then added to the player's experience.
                    GameData.Player[a].avatar.GameStat.Period[2].Experience += (3 - rank) * 10;
                    GameData.Player[a].Experience += GameData.Player[a].avatar.GameStat.Experience;
                }
                else
                    GameData.Player[a].avatar.GameStat.Rank = 3;
                if (GameData.curRound > 1)
                {
                    // After more than one round, level is floor(sqrt(Experience / 7)): 700 gives
                    // 10 and 699 gives 9. Statistics are stored only for human players.
                    GameData.Player[a].Level = (int)Math.Floor(Math.Sqrt(GameData.Player[a].Experience / 7));
                    if (GameData.Player[a].playerType != PlayerType.AI)
                        Statistics.UpdateStatistics(GameData.Player[a].Name, GameData.Player[a].Level, GameData.Player[a].Experience, GameData.Player[a].avatar.GameStat, GameData.Player[a].avatar.Awarded, true);
                }
                GameData.Player[a].avatar.StopAllMultiAnimationLoopsNow();
                GameData.Player[a].RemoveAvatarFromScreen();
            }

            // All avatars still held by the SunBurn avatar manager are removed, walking the list
            // backwards.
            List<Avatar> avatars = new List<Avatar>();
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.FindFast(avatars);
            if (avatars.Count > 0)
            {
                for (int a = avatars.Count - 1; a >= 0; a--)
                    AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Remove(avatars[a]);
            }

            // Outside trial mode, statistics are saved. A failed save asks for storage again
            // unless the player refused storage before.
            if (!GameData.IsTrialMode)
            {
                if (!Statistics.SaveStatistics(false))
                {
                    if(!AvatarWordWaveGame.GamerRefusedStorage)
                        Highscores2.Storage.Instance.ReselectStorage();
                }
            }

            // removes the HUD camera and everything on its layer
            try
            {
                // The HUD layer's sprites and texts are removed, then the HUD camera itself.
                // Exceptions are swallowed, so the rest of the teardown still runs.
                SpriteManager.RemoveSpriteList(SpriteManager.Cameras[1].Layer.Sprites);
                for (int c = SpriteManager.Cameras[1].Layer.Texts.Count - 1; c >= 0; c--)
                    TextManager.RemoveText(SpriteManager.Cameras[1].Layer.Texts[c]);
                SpriteManager.Cameras.Remove(SpriteManager.Cameras[1]);
            }
            catch
            { }
            if (Race.trackNumber == 0)
                GameData.status = GameStatus.EndOfGame;
            else
                GameData.status = GameStatus.BetweenRoundsTime;

            // A player signed out. Every human slot whose pad matches becomes a computer player
            // with a unique random name and a random body. Play returns to the menu, or to the
            // start screen if that slot is player 0.
            if (AvatarWordWaveGame.signedOutAPlayer > -1)
            {
                GameData.status = GameStatus.Loading;
                GameData.CurrentMenu = "Main";
                NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
                for (int a = 0; a < 4; a++)
                {
                    if (GameData.Player.Count > a && GameData.Player[a].playerType != PlayerType.AI && (int)GameData.Player[a].pIndex == AvatarWordWaveGame.signedOutAPlayer)
                    {
                        GameData.Player[a].Name = RandomNames.GetFullNameUnique(GameData.Player.Count);
                        GameData.Player[a].assignedIndex = false;
                        GameData.Player[a].playerType = PlayerType.AI;
                        GameData.Player[a].avatar.Description = AvatarDescription.CreateRandom(MyAvatar.BodyType(0.75f));
                        if (a == 0)
                        {
                            NextScreen = "AvatarWordWave.Screens.gcStartScreen";
                        }
                    }
                }
                AvatarWordWaveGame.signedOutAPlayer = -1;
                // The sign-out message is shown only when the Guide is not already visible.
                if (!Guide.IsVisible)
                {
                    String title = "Signed Out A Player!";
                    String desc = "Game abandoned due to player sign out. Players must stay signed in throughout the match.";
                    List<string> ok = new List<string>();
                    ok.Add("OK");
                    Guide.BeginShowMessageBox(title, desc, ok, 0, MessageBoxIcon.Alert, null, null);
                }
            }
            else
            {
                GameData.status = GameStatus.Loading;
                GameData.CurrentMenu = "Main";
                NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
            }

            // The screen is marked finished, then the camera goes back to the state saved by
            // CameraChanges.
            IsActivityFinished = true;

            // Reset camera from the beginning of this method
            this.ResetCameraToOriginal();
            GuideState.ClearGuideScreen(GuideState.curGuide);
        }

        #region Activity

        /// <summary>
        /// Per-frame entry point. It runs in three modes. While a dialog is open, it waits for its
        /// result. While the overlay or fade runs, it handles only those. Otherwise it plays the
        /// countdown or race, ends periods, and watches for pause.
        /// </summary>
        public override void Activity(bool firstTimeCalled)
        {
            // On the first call, any fall animation on players 0 to 3 is stopped.
            if (firstTimeCalled)
            {
                for (int a = 0; a < 4; a++)
                    GameData.Player[a].avatar.StopMultiAnimationLoopNow(MyAnimations.strFall);
            }

            // While a dialog is open, the camera glides back to its home position.
            if (dialogOpen)
                camTar = camOrg;

            // Camera, lights and HUD update only when the SunBurn editor is not attached.
            if (!Indiefreaks.Xna.Core.Application.SunBurn.Editor.EditorAttached)
            {
                MoveLightAndCamera();
                if (!Race.raceFinished)
                    HUD.Update(Race.curRaceTime);
            }

            // A sign-out ends the match immediately, though the rest of this frame still runs.
            if (AvatarWordWaveGame.signedOutAPlayer > -1)
                ActivityIsOver();

            if (dialogOpen)
            {
                // The dialog has closed: the glide target is cleared and the answer is handled.
                if (!DialogScreen.isUp)
                {
                    camTar = Vector3.Zero;
                    // No on a non-tutorial dialog quits the match.
                    if (DialogScreen.Result == DlgResult.No && DialogScreen.dlgType != DialogType.Tutorial)
                    {
                        AvatarWordWaveGame.howToPlay.AlphaRate = 0;
                        AvatarWordWaveGame.howToPlay.Alpha = 1;
                        AvatarWordWaveGame.howToPlay.Visible = false;
                        loadingSequence = false;
                        AvatarWordWaveGame.fade.Visible = true;
                        // The fade starts at 0 and gains 0.25 per second, reaching black after
                        // four seconds, when the overlay and fade handling calls ActivityIsOver.
                        AvatarWordWaveGame.fade.Alpha = 0f;
                        AvatarWordWaveGame.fade.AlphaRate = 0.25f;
                        unload = true;
                        Race.raceFinished = true;
                        Race.raceFinishedTime = TimeManager.CurrentTime;
                        for (int p = 0; p < GameData.Player.Count; p++)
                            GameData.Player[p].avatar.StopAllMultiAnimationLoopsNow();
                        // Marking the race abandoned makes ActivityIsOver skip experience and give
                        // rank 3 to all.
                        abandonedRace = true;
                    }
                    else
                    {
                        AvatarWordWaveGame.howToPlay.AlphaRate = 0;
                        AvatarWordWaveGame.howToPlay.Alpha = 1;
                        AvatarWordWaveGame.howToPlay.Visible = false;
                        loadingSequence = false;
                        // Any other answer hides the overlay. No on a tutorial page turns the
                        // tutorial off.
                        if (DialogScreen.dlgType == DialogType.Tutorial)
                        {
                            if (DialogScreen.Result == DlgResult.No)
                            {
                                Tutorial.IsTutorial = false;
                            }
                        }
                        else if (DialogScreen.betweenPeriods)
                        {
                            // Yes on the ribbon dialog moves to the next period until round 3. In
                            // round 3, Yes also leaves the match.
                            DialogScreen.betweenPeriods = false;
                            if (GameData.curRound < 3)
                            {
                                Race.raceFinished = false;
                                Race.startedRace = false;
                                // raceStart −5 starts a new countdown that counts up to 0.
                                Race.raceStart = -5;
                                Race.curRaceTime = GameData.secondsPerRound;
                                Race.raceFinishedTime = 999999;
                                GameData.curRound++;
                                // Players 0 to 3 walk back to their start slots under AutoMove.
                                // Unlike in Initialize, the avatar is not moved first. Health
                                // resets to 100 and the HUD letters reset.
                                for (int p = 0; p < 4; p++)
                                {
                                    GameData.Player[p].avatar.targetPosition = new Vector3(-8.5f + 17 * (p % 2), 0f, -3.15f + 6.3f * (float)Math.Floor(p * 0.5f));
                                    if (GameData.Player[p].avatar.targetPosition.X < 0)
                                        GameData.Player[p].avatar.targetPosition.X -= GameData.Player[p].avatar.Scale * 1.25f;
                                    else
                                        GameData.Player[p].avatar.targetPosition.X += GameData.Player[p].avatar.Scale * 1.25f;
                                    GameData.Player[p].avatar.AutoMove = true;
                                    GameData.Player[p].avatar.lastInBounds = GameData.Player[p].avatar.Position;
                                    GameData.Player[p].avatar.RotationY = 0f;
                                    GameData.Player[p].avatar.SetCurrentRotation(Vector3.One);
                                    GameData.Player[p].avatar.health = 100f;
                                    HUD.individual[p].LoseLetter(true);
                                }
                                HUD.ResetStart();
                                // One camera and light step runs right away with the reset
                                // players.
                                ResetLightsAndCamera();
                            }
                            else
                            {
                                // After the final period, the fade to black begins.
                                AvatarWordWaveGame.fade.Visible = true;
                                AvatarWordWaveGame.fade.Alpha = 0f;
                                unload = true;
                            }
                        }
                    }
                    // Cleared only once the popup is gone, so the answer is handled exactly once.
                    dialogOpen = false;
                }
            }
            else
            {
                // Overlay and fade handling, skipped on the first frame.
                if (!firstTimeCalled && (loadingSequence || unload))
                {
                    // closes tutorial once a button is hit
                    if (loadingSequence)
                    {
                        for (int p = 0; p < GameData.Player.Count; p++)
                        {
                            // Any player's Enter equivalent starts fading the overlay at 0.5 per
                            // second. In the tutorial, the first page opens at once.
                            if (ControllerInput.IsEquivalentPressed(Keys.Enter, GameData.Player[p].pIndex))
                            {
                                AvatarWordWaveGame.howToPlay.AlphaRate = -0.5f;
                                if (GameData.SoundVolume > 0)
                                {
                                    try
                                    {
                                        GameSounds.Sounds[(int)MenuSounds.MenuAccept].Play();
                                    }
                                    catch { }
                                }
                                if (Tutorial.IsTutorial)
                                {
                                    loadingSequence = false;
                                    ShowTutorialPage(TutorialPage.Tutorial);
                                }
                            }
                            // The Escape equivalent opens the statistics dialog, controlled by
                            // that player's pad.
                            if(ControllerInput.IsEquivalentPressed(Keys.Escape, GameData.Player[p].pIndex))
                            {
                                FlatRedBall.SpriteManager.Camera.Acceleration = Vector3.Zero;
                                FlatRedBall.SpriteManager.Camera.Velocity = Vector3.Zero;
                                dialogOpen = true;
                                DialogScreen.use3D = false;
                                DialogScreen.dlgType = DialogType.Stats;
                                DialogScreen.controller = GameData.Player[p].pIndex;
                                DialogScreen.Camera = 1;
                                DialogScreen.ResetTexts();
                                DialogScreen.Text = "Match Statistics";
                                DialogScreen.Yes = "Resume Match";
                                DialogScreen.No = "Quit Match";
                                if (GameData.SoundVolume == 0)
                                    DialogScreen.Sound = "Sound is OFF";
                                else
                                    DialogScreen.Sound = "Sound is ON";
                                LoadPopup(popup, false);
                            }
                        }
                    }
                    // fades the screen once the Instructions are done
                    if (unload)
                        AvatarWordWaveGame.fade.AlphaRate = 0.25f;
                    // The overlay has faded out: it is hidden and the loading sequence ends, which
                    // lets the countdown run.
                    if (AvatarWordWaveGame.howToPlay.Alpha <= 0)
                    {
                        AvatarWordWaveGame.howToPlay.Alpha = 0;
                        AvatarWordWaveGame.howToPlay.AlphaRate = 0;
                        AvatarWordWaveGame.howToPlay.Visible = false;
                        loadingSequence = false;
                    }

                    // Full black: the match ends.
                    if (AvatarWordWaveGame.fade.Alpha >= 1)
                    {
                        AvatarWordWaveGame.fade.Alpha = 1;
                        AvatarWordWaveGame.fade.AlphaRate = 0;
                        unload = false;
                        ActivityIsOver();
                    }
                    else if (TimeManager.CurrentTime > Race.raceFinishedTime + 5)
                    {
                        // Five seconds after the race finished, the fade out begins and every
                        // animation stops.
                        AvatarWordWaveGame.fade.AlphaRate = 0.25f;
                        for (int p = 0; p < GameData.Player.Count; p++)
                            GameData.Player[p].avatar.StopAllMultiAnimationLoopsNow();
                    }
                }
                else
                {
                    // Race in progress
                    if (Race.startedRace)
                    {
                        // The title is hidden between one and two seconds after the start.
                        if (TimeManager.CurrentTime > Race.raceStart + 1 && TimeManager.CurrentTime < Race.raceStart + 2.0)
                        {
                            HUD.TitleVisible = false;
                        }
                        // After the first second, the remaining time is the round length minus
                        // elapsed time to two decimals. Round length 120 with 30.456 s elapsed
                        // gives 89.54.
                        if (TimeManager.CurrentTime > Race.raceStart + 1)
                            Race.curRaceTime = GameData.secondsPerRound - Math.Round(TimeManager.CurrentTime - Race.raceStart, 2);

                        // checks input for players and moves avatar accordingly
                        this.CheckPlayerMovement();
                        LetterPool.Update();

                        // One queued tutorial page is shown per frame, oldest first.
                        if (Tutorial.IsTutorial &&
                            Tutorial.needToShow.Count > 0)
                        {
                            TutorialPage nextPage = Tutorial.needToShow[0];
                            Tutorial.needToShow.RemoveAt(0);
                            ShowTutorialPage(nextPage);
                        }
                    }
                    // countdown to start
                    else
                    {
                        // During the countdown, movement still runs so AutoMove avatars can walk
                        // to their slots.
                        this.CheckPlayerMovement();
                        int prevSecond = (int)Math.Floor(Race.raceStart);
                        // The countdown advances only once player 0 has reached its slot and its
                        // target has been cleared.
                        if (GameData.Player[0].avatar.targetPosition == Vector3.Zero)
                            Race.raceStart += TimeManager.SecondDifference;
                        // Each whole-second change updates the HUD. From −5, the values −4, −3,
                        // −2, −1 and 0 follow, about a second apart.
                        if (prevSecond != (int)Math.Floor(Race.raceStart))
                        {
                            prevSecond = (int)Math.Floor(Race.raceStart);
                            HUD.UpdateStart(prevSecond);

                            // At 0 the race starts. raceStart becomes the real start time, and
                            // AutoMove ends for players 0 to 3.
                            if (prevSecond == 0)
                            {
                                Race.startedRace = true;
                                Race.raceStart = TimeManager.CurrentTime;
                                for (int a = 0; a < 4; a++)
                                    GameData.Player[a].avatar.AutoMove = false;
                            }
                        }
                    }

                    // The round ends when the timer reaches 0. The warning sound is requested on
                    // every frame while 4 to 5 seconds remain.
                    if (!Race.raceFinished)
                    {
                        if (Race.curRaceTime <= 0)
                        {
                            Race.raceFinished = true;
                            Race.raceFinishedTime = TimeManager.CurrentTime;
                            if (GameData.SoundVolume > 0)
                                GameData.Player[0].avatar.MySounds.Play(PlayerSounds.Finished);
                        }
                        if (Race.curRaceTime <= 5 && Race.curRaceTime >= 4)
                        {
                            if (GameData.SoundVolume > 0)
                                GameData.Player[0].avatar.MySounds.Play(PlayerSounds.almostFinished);
                        }
                    }
                    else
                    {
                        // In the first second after the finish, awards are given and the finish
                        // time is moved back 2 s. This makes the check false on later frames and
                        // shortens the wait before the ribbon dialog to about 3 s.
                        if (TimeManager.CurrentTime > Race.raceFinishedTime && TimeManager.CurrentTime < Race.raceFinishedTime + 1)
                        {
                            AddEndOfPeriodAwards();
                            Race.raceFinishedTime = TimeManager.CurrentTime - 2;
                        }
                        // The ribbon dialog opens, with period stats computed before the popup
                        // loads. Setting dialogOpen keeps this from running again.
                        if (TimeManager.CurrentTime > Race.raceFinishedTime + 5)
                        {
                            FlatRedBall.SpriteManager.Camera.Acceleration = Vector3.Zero;
                            FlatRedBall.SpriteManager.Camera.Velocity = Vector3.Zero;
                            dialogOpen = true;
                            DialogScreen.use3D = false;
                            DialogScreen.controller = GameData.controllingPlayer;
                            DialogScreen.Camera = 1;
                            DialogScreen.dlgType = DialogType.Ribbon;
                            DialogScreen.betweenPeriods = true;
                            DialogScreen.ResetTexts();
                            DialogScreen.Text = "Ribbons Earned";
                            if ((GameData.curRound < 3))
                                DialogScreen.Yes = "Next Period";
                            else
                                DialogScreen.Yes = "Quit Match";
                            DialogScreen.No = "Quit Match";
                            if (GameData.SoundVolume == 0)
                                DialogScreen.Sound = "Sound is OFF";
                            else
                                DialogScreen.Sound = "Sound is ON";
                            AddEndOfPeriodStats();
                            LoadPopup(popup, false);
                        }
                    }

                    // if any player wants to pause the game, show menu
                    for (int p = 0; p < GameData.Player.Count; p++)
                    {
                        // Back or Start from a human player opens the statistics dialog,
                        // controlled by that player's pad.
                        if (GameData.Player[p].playerType != PlayerType.AI)
                        {
                            if (InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonPushed(Xbox360GamePad.Button.Back) ||
                                InputManager.Xbox360GamePads[(int)GameData.Player[p].pIndex].ButtonPushed(Xbox360GamePad.Button.Start))
                            {
                                FlatRedBall.SpriteManager.Camera.Acceleration = Vector3.Zero;
                                FlatRedBall.SpriteManager.Camera.Velocity = Vector3.Zero;
                                dialogOpen = true;
                                DialogScreen.use3D = false;
                                DialogScreen.controller = GameData.Player[p].pIndex;
                                DialogScreen.Camera = 1;
                                DialogScreen.dlgType = DialogType.Stats;
                                DialogScreen.ResetTexts();
                                DialogScreen.Text = "Match Statistics";
                                DialogScreen.Yes = "Resume Match";
                                DialogScreen.No = "Quit Match";
                                if (GameData.SoundVolume == 0)
                                    DialogScreen.Sound = "Sound is OFF";
                                else
                                    DialogScreen.Sound = "Sound is ON";
                                LoadPopup(popup, false);
                            }
                        }
                    }
                }
            }
            // The base screen runs its own activity after this screen's logic.
            base.Activity(firstTimeCalled);
        }

        #endregion

        #region Destroy

        /// <summary>
        /// Removes the crowd that Initialize added, before the base screen cleans up.
        /// </summary>
        public override void Destroy()
        {
            AvatarWrapper.AvatarCrowd.RemoveCrowdFromScreen();
            base.Destroy();
        }
        #endregion

        #endregion
        #endregion
    }
}
