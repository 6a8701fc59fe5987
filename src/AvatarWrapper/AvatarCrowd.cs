/*
 * Builds a stadium-style crowd of avatars: a static coordinator reserves seat positions, drives a
 * batch object and picks a view code for each side of the arena from the camera heading. Seats are
 * encoded as a single integer, row index plus column index times 100, in UsedPositions so no two
 * copies share a seat. Sprite imposters, cut from a texture sheet, sit near a seat and
 * occasionally drift within a clamped box. Animated unique avatars reserve one seat per copy and
 * render five rotated poses side by side at a billboard position. Initialize must run first, since
 * every other call that reaches the batch uses the object it creates.
 */
namespace AvatarWrapper
{
    #region Using Statements

    using System;

    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using FlatRedBall;
    using FlatRedBall.Math;
    #endregion

    /// <summary>
    /// Static coordinator for the crowd; the instance constructor is empty and all state lives in
    /// static members shared by every caller.
    /// </summary>
    internal class AvatarCrowd
    {
        /// <summary>
        /// Reserved seat codes (row + col * 100); with 24 rows the row part stays below 100, so
        /// each code decodes back to a unique pair. Initialize replaces the list, freeing all
        /// seats.
        /// </summary>
        public static List<int> UsedPositions = new List<int>();
        /// <summary>
        /// Created by Initialize; every method that forwards to it needs Initialize to have run
        /// first.
        /// </summary>
        static AvatarCrowdBatch batch;

        /// <summary>
        /// Passed to the batch in Initialize and read again in AddCrowdToScreen, so it should be
        /// set before Initialize and left unchanged, or the two will disagree.
        /// </summary>
        public static bool useImposters = true;

        // Texture to contain all our extracted views and animation poses.
        public static Texture2D CrowdSheet;

        public static float CurPercent = 0.0f;

        /// <summary>
        /// True only when the batch exists and itself reports being initialized; false before
        /// Initialize.
        /// </summary>
        public static bool isInitialized
        {
            get { return (((batch != null) && (batch.isInitialized))); }
        }

        /// <summary>
        /// Entries equal NorthLevel1, SouthLevel1, EastLevel1 and WestLevel1 in that order; Update
        /// derives locationView[i] from midLocation[i].
        /// </summary>
        public static Vector3[] midLocation = { new Vector3(-0.931367f, 0.6759691f, -10.33471f),
                                              new Vector3(-0.931367f, 0.6759691f, 9.87395f),
                                              new Vector3(-14.4568f, 0.6759691f, -0.2605259f),
                                              new Vector3(14.51901f, 0.6759691f, -0.2605259f) };


        public static Vector3 EastLevel1 = new Vector3(-14.4568f, 0.6759691f, -0.2605259f);
        public static Vector3 WestLevel1 = new Vector3(14.51901f, 0.6759691f, -0.2605259f);
        public static Vector3 NorthLevel1 = new Vector3(-0.931367f, 0.6759691f, -10.33471f);
        public static Vector3 SouthLevel1 = new Vector3(-0.931367f, 0.6759691f, 9.87395f);
        /// <summary>
        /// Shares its Y and Z with crowdCol[30].
        /// </summary>
        public static Vector3 SouthLevel2 = new Vector3(-0.931367f, 10.79556f, 22.05672f);

        /// <summary>
        /// One view code per midLocation entry, rewritten each Update by DetermineFacing; the
        /// initial 1 to 4 only stand until the first active Update.
        /// </summary>
        public static int[] locationView = { 1, 2, 3, 4 };
        /// <summary>
        /// Horizontal offsets along a tier, 24 in all; AddAtPosition writes one of them into
        /// whichever horizontal axis the chosen crowdCol entry leaves open.
        /// </summary>
        static float[] crowdRow = { -4.654698f,     // 1
                                -3.815951f,      // 2
                                -3.150654f,      // 3
                                -2.372985f,      // 4
                                -1.559069f,      // 5
                                -0.8378261f,      // 6
                                0.9545948f,      // 7
                                1.695918f,      // 8
                                2.490669f,      // 9
                                3.164986f,      // 10
                                3.977585f,      // 11
                                4.728199f,      // 12
                                5.446431f,      // 13
                                6.120037f,      // 14
                                6.947704f,      // 15
                                7.654519f,      // 16
                                8.368933f,      // 17
                                10.092643f,      // 18
                                // Next row
                                -10.012328f,     // 1
                                -8.385731f,      // 2
                                -7.608274f,      // 3
                                -6.864556f,      // 4
                                -6.181896f,      // 5
                                -5.312597f };    // 6

        /// <summary>
        /// 35 tier anchors in five groups: indices 0-8 (negative Z), 9-13 (negative X, Z 0), 14-18
        /// (positive X, Z 0), 19-27 (positive Z) and 28-34 (X 0, raised Y). Within a group Y rises
        /// step by step, so each entry fixes a tier's height and one horizontal coordinate.
        /// </summary>
        public static Vector3[] crowdCol = {
                                new Vector3(-8.385731f, 0.3677858f, -9.253397f),
                                new Vector3(-8.345685f, 0.6674301f, -10.08331f),
                                new Vector3(-8.372212f, 0.9501515f, -10.91491f),
                                new Vector3(-8.449204f, 1.234972f, -11.74502f),
                                new Vector3(-8.449204f, 1.524972f, -12.57502f),
                                new Vector3(-8.449204f, 1.814972f, -13.40502f),
                                new Vector3(-8.449204f, 2.104972f, -14.23502f),
                                new Vector3(-8.449204f, 2.394972f, -15.06502f),
                                new Vector3(-8.449204f, 2.684972f, -15.89502f),

                                new Vector3(-14.125731f, 0.3677858f, 0.0f),
                                new Vector3(-14.955731f, 0.6674301f, 0.0f),
                                new Vector3(-15.785731f, 0.9501515f, 0.0f),
                                new Vector3(-16.61573f, 1.234972f, 0.0f),
                                new Vector3(-17.44573f, 1.524972f, 0.0f),

                                new Vector3(14.125731f, 0.3677858f, 0.0f),
                                new Vector3(14.955731f, 0.6674301f, 0.0f),
                                new Vector3(15.785731f, 0.9501515f, 0.0f),
                                new Vector3(16.61573f, 1.234972f, 0.0f),
                                new Vector3(17.44573f, 1.524972f, 0.0f),

                                new Vector3(-8.385731f, 0.3677858f, 9.253397f),
                                new Vector3(-8.345685f, 0.6674301f, 10.08331f),
                                new Vector3(-8.372212f, 0.9501515f, 10.91491f),
                                new Vector3(-8.449204f, 1.234972f, 11.74502f),
                                new Vector3(-8.449204f, 1.524972f, 12.57502f),
                                new Vector3(-8.449204f, 1.814972f, 13.40502f),
                                new Vector3(-8.449204f, 2.104972f, 14.23502f),
                                new Vector3(-8.449204f, 2.394972f, 15.06502f),
                                new Vector3(-8.449204f, 2.684972f, 15.89502f),

                                new Vector3(0.0f, 9.59556f, 20.39672f),
                                new Vector3(0.0f, 10.21556f, 21.22672f),
                                new Vector3(0.0f, 10.79556f, 22.05672f),
                                new Vector3(0.0f, 11.37556f, 22.88672f),
                                new Vector3(0.0f, 11.95556f, 23.71672f),
                                new Vector3(0.0f, 12.53556f, 24.54672f),
                                new Vector3(0.0f, 13.11556f, 25.37672f) };

            /// <summary>
            /// Gates Update and Draw; set by AddCrowdToScreen and cleared only when
            /// RemoveCrowdFromScreen's batch call succeeds.
            /// </summary>
            public static bool active = false;

        static int UniqueCrowd = 0;
        static int CopyPerUnique = 0;

        /// <summary>
        /// Captured in AddCrowdToScreen when imposters are off; until then they hold identity, so
        /// UpdateCamDifference measures against identity.
        /// </summary>
        public static Matrix viewCamOrgRotation = Matrix.Identity;
        public static Quaternion viewCamDifference = Quaternion.Identity;
        public static Quaternion viewCamOrgRotQ = Quaternion.Identity;

        public AvatarCrowd()
        {
            
        }

        /// <summary>
        /// Recreates the batch and discards all seat reservations; seats taken before this call can
        /// be handed out again.
        /// </summary>
        public static void Initialize(int numUnique, int numCopies)
        {
            batch= new AvatarCrowdBatch(numUnique, numCopies, useImposters);
            UsedPositions = new List<int>();
        }

        public static void AddUniqueForTesting()
        {
            batch.AddUniqueForTesting();
        }

        /// <summary>
        /// Any exception from the batch is swallowed, so a failed removal is silent to callers.
        /// </summary>
        public static void RemoveUniqueForTesting()
        {
            try
            { 
                batch.RemoveUniqueForTesting(); 
            }
            catch
            { 
            }
        }

        

        public static void MoveUnique()
        {
            batch.MoveUnique();
        }

        /// <summary>
        /// Moves the starting point of the row of five poses that unique u draws; u must be a valid
        /// index into the batch's Unique collection.
        /// </summary>
        public static void PositionUnique(int u, Vector3 pos)
        {
            batch.Unique[u].billboardPos = pos;
        }

        /// <summary>
        /// Subtracts the main camera's current rotation, as a quaternion, from the one captured in
        /// AddCrowdToScreen and keeps the result as a unit quaternion.
        /// </summary>
        public static void UpdateCamDifference(FlatRedBall.Camera camera)
        {
            viewCamDifference = Quaternion.Subtract(viewCamOrgRotQ, Quaternion.CreateFromRotationMatrix(SpriteManager.Camera.RotationMatrix));
            
            // An identical rotation yields a zero-length difference; normalizing it would divide
            // by zero, so it is left as zero.
            if (viewCamDifference.Length() != 0)
            {
                viewCamDifference.Normalize();
            }   
        }

        /// <summary>
        /// Without imposters, a fourth-pass camera is added before the batch adds its crowd, and
        /// the main camera's rotation is stored as the baseline for UpdateCamDifference.
        /// </summary>
        public static void AddCrowdToScreen()
        {
            if (!useImposters)
            {
                SpriteManager.Cameras.Add(new Camera("global"));
                // Indexing treats the camera just added as Cameras[2], which holds only when
                // exactly two cameras are already registered.
                SpriteManager.Cameras[2].BackgroundColor = Color.CornflowerBlue;
                SpriteManager.Cameras[2].X = 0.0f;
                SpriteManager.Cameras[2].Y = 0.0f;
                SpriteManager.Cameras[2].Z = 40.0f;
                SpriteManager.Cameras[2].FieldOfView = MathHelper.PiOver4;
                SpriteManager.Cameras[2].Orthogonal = false;
                SpriteManager.Cameras[2].UsePixelCoordinates(false);
                SpriteManager.Cameras[2].DrawsWorld = false;
                // Stored as both a matrix and a quaternion; UpdateCamDifference uses the
                // quaternion.
                viewCamOrgRotation = SpriteManager.Camera.RotationMatrix;
                viewCamOrgRotQ = Quaternion.CreateFromRotationMatrix(SpriteManager.Camera.RotationMatrix);
            }
            batch.AddCrowd();
            active = true;
        }

        /// <summary>
        /// If RemoveCrowd throws, the exception is swallowed and active stays true, so Update and
        /// Draw keep running.
        /// </summary>
        public static void RemoveCrowdFromScreen()
        {
            try
            {
                batch.RemoveCrowd();
                active = false;
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Draws random row and column indices until their code is not in UsedPositions; it does
        /// not reserve the seat, so AddAtPosition must follow with the same decoded pair. No
        /// attempt limit exists.
        /// </summary>
        public static int GetRandomUnusedPosition()
        {
            int row = 0;
            int col = 0;
            bool search = true;
            while (search)
            {
                row = FlatRedBallServices.Random.Next(0, crowdRow.Length);
                col = FlatRedBallServices.Random.Next(0, crowdCol.Length);
                // Side columns (Z 0) only use the first half of crowdRow: row 23 becomes 11, so
                // their offsets span -4.65 to 4.73.
                if (crowdCol[col].Z == 0.0f)
                {
                    row /= 2;
                }
                // For the raised X-0 tier, the two offsets nearest zero are skipped: row 6 (0.95)
                // moves to 7 (1.70) and row 5 (-0.84) moves to 4 (-1.56).
                if (crowdCol[col].X == 0.0f)
                {
                    if ((crowdRow[row] < 1.0f) && (crowdRow[row] >= 0.0f))
                    {
                        row++;
                    }
                    if ((crowdRow[row] > -1.0f) && (crowdRow[row] <= 0.0f))
                    {
                        row--;
                    }
                }
                // The code is built after the adjustments, so it reflects the seat actually used;
                // a taken seat restarts the draw.
                if (!UsedPositions.Contains((row + (col * 100))))
                {
                    search = false;
                }
            }

            return row + (col * 100);
        }

        /// <summary>
        /// Reserves the seat, then copies the column anchor and overwrites its open horizontal axis
        /// with the row offset.
        /// </summary>
        public static Vector3 AddAtPosition(int row, int col)
        {
            UsedPositions.Add(row + (col * 100));

            Vector3 answer = Vector3.Zero;
            answer = crowdCol[col]; 
          
            // Example: col 9 (-14.125731, 0.3677858, 0) with row 3 gives Z = -2.372985; col 2 with
            // row 7 gives X = 1.695918, replacing the anchor's X.
            if (answer.Z == 0)
            {
                answer.Z = crowdRow[row];
            }
            else
            {
                answer.X = crowdRow[row];
            }
            return answer;
        }

        /// <summary>
        /// Returns a view code 1 to 4 from the angle between the camera's heading and the direction
        /// from center to position, both measured in the XZ plane with atan2(Z, X).
        /// </summary>
        public static int DetermineFacing(Vector3 position, Vector3 center)
        {
            float camDist = Vector3.Distance(center, SpriteManager.Camera.Position);

            // Heading of the camera's forward vector, ignoring its pitch.
            float CameraRotation = (float)System.Math.Atan2(SpriteManager.Camera.RotationMatrix.Forward.Z, SpriteManager.Camera.RotationMatrix.Forward.X);

            Vector3 facingPos = position - center;
            // A position equal to center stays zero, and atan2(0, 0) then gives a heading of 0
            // rather than failing.
            if (facingPos != Vector3.Zero)
            {
                facingPos.Normalize();
            }
            float FacingPosRotation = (float)System.Math.Atan2(facingPos.Z, facingPos.X);

            // The heading difference is normalized by RegulateAngle before the band checks below.
            float answer = MathFunctions.AngleToAngle(CameraRotation, FacingPosRotation);
            MathFunctions.RegulateAngle(ref answer);

            // Bands in radians: up to 0.471 and from 2.356 to 3.927 and above 5.812 give 1 or 2;
            // 0.471 to 2.356 gives 4; 3.927 to 5.812 gives 3. In the 1-or-2 bands, 2 means
            // position is nearer the camera than center is.
            if (answer <= 0.23561946f * 2.0f)
            {
                if (Vector3.Distance(position, SpriteManager.Camera.Position) < camDist)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
            else if (answer <= 0.23561946f * 10.0f)
            {
                return 4;
            }
            else if (answer <= 0.23561946f * 16.66666f)
            {
                if (Vector3.Distance(position, SpriteManager.Camera.Position) < camDist)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
            else if (answer <= 0.23561946f * 24.66666f)
            {
                return 3;
            }
            else
            {
                if (Vector3.Distance(position, SpriteManager.Camera.Position) < camDist)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Recomputes all four side views against the origin before letting the batch update, so
        /// the batch sees this frame's views.
        /// </summary>
        public static void Update()
        {
            if (active)
            {
                locationView[0] = DetermineFacing(midLocation[0], Vector3.Zero);
                locationView[1] = DetermineFacing(midLocation[1], Vector3.Zero);
                locationView[2] = DetermineFacing(midLocation[2], Vector3.Zero);
                locationView[3] = DetermineFacing(midLocation[3], Vector3.Zero);
                batch.Update();
            }
        }

        /// <summary>
        /// Renders the batch through Cameras[1], so at least two cameras must be registered.
        /// </summary>
        public static void Draw()
        {
            if (active)
            {
                batch.Draw(SpriteManager.Cameras[1]);
            }
        }
    }

    /// <summary>
    /// A flat crowd member: one sprite cut from a sheet of 45-pixel-wide cells, four rows of cells,
    /// placed near a seat and nudged about while it is shown.
    /// </summary>
    internal class AvatarCrowdImposter : PositionedObject
    {
        Sprite visual;
        Vector3 orgPosition;
        int Number;
        int location; // reference to midLocation array - tells which direction is faces
        int curView;

        /// <summary>
        /// Picks the sheet column by ImposterNumber and the sheet row by side, jitters and lifts
        /// the sprite, then unregisters it so nothing shows until AddToSpriteManager.
        /// </summary>
        public AvatarCrowdImposter(int ImposterNumber, Vector3 pos, bool EastWest)
        {
            Number = ImposterNumber;
            visual = SpriteManager.AddSprite(@"Content\crowd\crowd1", "crowd");
            visual.TopTextureCoordinate = 0.0f;
            visual.BottomTextureCoordinate = 0.25f;
            // Each cell is 45/512 wide: Number 3 gives U 0.2637 to 0.3516. The V range set here (0
            // to 0.25) stays only for location 0.
            visual.LeftTextureCoordinate = Number * (45/512.0f);
            visual.RightTextureCoordinate = visual.LeftTextureCoordinate + (45 / 512.0f);
            
            visual.ScaleY = 0.9f;
            // About 0.633 wide by 0.9 tall before the random size factor.
            visual.ScaleX = (45 / 512.0f) * 7.2f;

            // Next(80, 100) excludes 100, so the factor is 0.80 to 0.99, applied to both axes to
            // keep the cell's proportions.
            float pScale = FlatRedBallServices.Random.Next(80, 100) / 100.0f;
            visual.ScaleX *= pScale;
            visual.ScaleY *= pScale;

            orgPosition = pos;
            visual.Position = orgPosition;
            // Jitter is about plus or minus 0.01 along the row and about 0.005 across it; the side
            // is then chosen from the jittered coordinate.
            if (EastWest)
            {
                visual.Position.Z += FlatRedBallServices.Random.Next(-100, 100) * 0.0001f;
                visual.Position.X += FlatRedBallServices.Random.Next(-100, 100) * 0.00005f;
                // Positive X gives location 2, view 3 and a mirrored second sheet row; negative X
                // gives location 3, view 4, same row unmirrored. Off that axis, positive Z gives
                // location 1, view 2 with the third row, else location 0, view 1 with the first.
                if (visual.Position.X > 0.0f)
                {
                    location = 2;
                    visual.TopTextureCoordinate = 0.25f;
                    visual.BottomTextureCoordinate = 0.5f;
                    visual.FlipHorizontal = true;
                    curView = 3;
                }
                else
                {
                    location = 3;
                    visual.TopTextureCoordinate = 0.25f;
                    visual.BottomTextureCoordinate = 0.5f;
                    curView = 4;
                }
            }
            else
            {
                visual.Position.X += FlatRedBallServices.Random.Next(-100, 100) * 0.0001f;
                visual.Position.Z += FlatRedBallServices.Random.Next(-100, 100) * 0.00005f;
                if (visual.Position.Z > 0.0f)
                {
                    location = 1;
                    visual.TopTextureCoordinate = 0.5f;
                    visual.BottomTextureCoordinate = 0.75f;
                    curView = 2;
                }
                else
                {
                    location = 0;
                    curView = 1;
                }
            }
            // Lifts the sprite so its bottom edge sits 0.5 above the seat: a 0.81 ScaleY adds
            // 0.905.
            visual.Position.Y += (0.5f + (visual.ScaleY / 2.0f));
            // orgPosition keeps the seat before jitter and lift; Activity clamps around it.
            SpriteManager.RemoveSprite(visual);
        }

        /// <summary>
        /// Re-registers the sprite and marks it manually updated.
        /// </summary>
        public void AddToSpriteManager()
        { 
            SpriteManager.AddSprite(visual);
            SpriteManager.ConvertToManuallyUpdated(visual);
        }

        public void Destroy()
        {
            SpriteManager.RemoveSprite(visual);
        }

        /// <summary>
        /// On about 3 calls in 99 (Next(1, 100) above 96), steps X and Z by up to 0.3 units per
        /// second of frame time, then clamps around the seat.
        /// </summary>
        public void Activity()
        {
            if (FlatRedBallServices.Random.Next(1, 100) > 96)
            {
                // North and south seats (locations 0 and 1) may wander half a sprite width along X
                // but only 0.2 widths in Z; side seats swap the limits. Y is never changed here.
                if (location < 2)
                {
                    visual.Position.X += FlatRedBallServices.Random.Next(-300, 300) * 0.001f * TimeManager.SecondDifference;
                    if (visual.Position.X > orgPosition.X + (visual.ScaleX * 0.5f))
                    {
                        visual.Position.X = orgPosition.X + (visual.ScaleX * 0.5f);
                    }
                    if (visual.Position.X < orgPosition.X - (visual.ScaleX * 0.5f))
                    {
                        visual.Position.X = orgPosition.X - (visual.ScaleX * 0.5f);
                    }
                    visual.Position.Z += FlatRedBallServices.Random.Next(-300, 300) * 0.001f * TimeManager.SecondDifference;
                    if (visual.Position.Z > orgPosition.Z + (visual.ScaleX * 0.2f))
                    {
                        visual.Position.Z = orgPosition.Z + (visual.ScaleX * 0.2f);
                    }
                    if (visual.Position.Z < orgPosition.Z - (visual.ScaleX * 0.2f))
                    {
                        visual.Position.Z = orgPosition.Z - (visual.ScaleX * 0.2f);
                    }
                }
                else
                {
                    visual.Position.X += FlatRedBallServices.Random.Next(-300, 300) * 0.001f * TimeManager.SecondDifference;
                    if (visual.Position.X > orgPosition.X + (visual.ScaleX * 0.2f))
                    {
                        visual.Position.X = orgPosition.X + (visual.ScaleX * 0.2f);
                    }
                    if (visual.Position.X < orgPosition.X - (visual.ScaleX * 0.2f))
                    {
                        visual.Position.X = orgPosition.X - (visual.ScaleX * 0.2f);
                    }
                    visual.Position.Z += FlatRedBallServices.Random.Next(-300, 300) * 0.001f * TimeManager.SecondDifference;
                    if (visual.Position.Z > orgPosition.Z + (visual.ScaleX * 0.5f))
                    {
                        visual.Position.Z = orgPosition.Z + (visual.ScaleX * 0.5f);
                    }
                    if (visual.Position.Z < orgPosition.Z - (visual.ScaleX * 0.5f))
                    {
                        visual.Position.Z = orgPosition.Z - (visual.ScaleX * 0.5f);
                    }
                }

            }
        }
    }

    /// <summary>
    /// A real animated avatar that reserves one seat per copy and, when drawn, renders five
    /// orientations of itself in a row.
    /// </summary>
    internal class AvatarCrowdUnique : AvatarAW
    {
        List<Matrix> orgRotations;
        public bool orgRotationsLoaded;


        List<Vector3> copyPos = new List<Vector3>();
        Vector3 orgPos = Vector3.Zero;

        public Vector3 billboardPos = Vector3.Zero;
        public float scaleForSheet = 72.0f;


        /// <summary>
        /// Starts the looping preset animation facing back (RotationY = Pi), then reserves a seat
        /// for each copy; copies must be at least 1 because the first seat becomes the live
        /// Position and orgPos.
        /// </summary>
        public AvatarCrowdUnique(AvatarDescription desc, AvatarAnimationPreset preset, int copies, float zPos)
        {

            AvatarInitializer(desc, SpriteManager.Camera.View, SpriteManager.Camera.Projection);
            Name = "CrowdU" + zPos;
            RotationY = MathHelper.Pi;
            RemoveAllMultiAnimationsLoopsNow();
            StartAnimation(preset, true); 

            useFRBupdate = true;

            copyPos = new List<Vector3>(copies);

            for (int c = 0; c < copies; c++)
            {
                Vector3 pos = Vector3.Zero;
                int pCol = 0;
                int pRow = 0;
                int p = 0;

                // Decodes the code from GetRandomUnusedPosition: 1205 gives row 5 and column 12,
                // then AddAtPosition reserves that same pair.
                p = AvatarCrowd.GetRandomUnusedPosition();
                pRow = p % 100;

                pCol = (int)Math.Floor(p * 0.01f);

                pos = AvatarCrowd.AddAtPosition(pRow, pCol);
                copyPos.Add(pos);
                
            }

            Position = copyPos[0];
            orgPos = copyPos[0];

            // X is -256, Z is -80, and Y stacks each unique 128 units apart by zPos: zPos 2 gives
            // Y = 72 + 256 = 328.
            billboardPos.X = -1.0f * (256.0f);
            billboardPos.Y = (scaleForSheet * 1.0f) + (128.0f * zPos);
            billboardPos.Z = -80.0f;

            // Empty until SetOrgRotations fills five matrices; Draw reads all five, so
            // SetOrgRotations must run first, as orgRotationsLoaded records.
            orgRotations = new List<Matrix>();
            orgRotationsLoaded = false;
        }

        public void RandomizeAvatar()
        {
            Description = AvatarDescription.CreateRandom();
        }

        /// <summary>
        /// Stores the current rotation, the same turned a quarter, half and three-quarter turn
        /// about Y, and finally the current rotation tilted a quarter turn about X, in that order.
        /// </summary>
        public void SetOrgRotations(FlatRedBall.Camera camera)
        {
            orgRotations.Clear();

            Matrix save = RotationMatrix;

            orgRotations.Add(RotationMatrix);

            Matrix RotateMatrix1 = Matrix.CreateRotationY(MathHelper.PiOver2);
            orgRotations.Add(RotationMatrix * RotateMatrix1);

            RotateMatrix1 = Matrix.CreateRotationY(MathHelper.Pi);
            orgRotations.Add(RotationMatrix * RotateMatrix1);

            RotateMatrix1 = Matrix.CreateRotationY(1.5f * MathHelper.Pi);
            orgRotations.Add(RotationMatrix * RotateMatrix1);

            // The tilt changes the live rotation only so the fifth matrix can be read from it.
            RotationX += MathHelper.PiOver2;
            orgRotations.Add(RotationMatrix);

            // Assigning the saved matrix back undoes the tilt, leaving the avatar as it was.
            RotationMatrix = save;

            orgRotationsLoaded = true;
        }

        public Vector3 GetPosition(int copy)
        {
            return copyPos[copy];
        }

        /// <summary>
        /// Changes stored copy positions only; the live Position is not touched here.
        /// </summary>
        public void UpdatePosition(Vector3 newPos, bool updateAll)
        {
            if (!updateAll)
            {
                copyPos[0] = newPos;
            }
            else
            {
                for (int i = 0; i < copyPos.Count; i++)
                {
                    copyPos[i] = newPos;
                }
            }
        }

        /// <summary>
        /// When updateAll is false, returns the first copy and the live Position to the first seat
        /// chosen in the constructor.
        /// </summary>
        public void ResetPosition(bool updateAll)
        {
            if (!updateAll)
            {
                copyPos[0] = orgPos;
                Position = copyPos[0];
            }
        }

          /// <summary>
          /// Draws the five stored rotations at billboardPos, stepping right 1.5 sheet scales (108
          /// units) each time: X of -256, -148, -40, 68 and 176. Position, rotation and Scale are
          /// left at the last pose's values afterward.
          /// </summary>
          public override void Draw()
          {
              Scale = 1.0f;
              Position = billboardPos;
              RotationMatrix = orgRotations[0];
              Scale = scaleForSheet;
              base.Draw();

              Scale = 1.0f;
              Position.X += (scaleForSheet * 1.5f);
              RotationMatrix = orgRotations[1];
              Scale = scaleForSheet;
              base.Draw();

              Scale = 1.0f;
              Position.X += (scaleForSheet * 1.5f);
              RotationMatrix = orgRotations[2];
              Scale = scaleForSheet;
              base.Draw();

              Scale = 1.0f;
              Position.X += (scaleForSheet * 1.5f);
              RotationMatrix = orgRotations[3];
              Scale = scaleForSheet;
              base.Draw();

              Scale = 1.0f;
              Position.X += (scaleForSheet * 1.5f);
              RotationMatrix = orgRotations[4];
              Scale = scaleForSheet;
              base.Draw();

              // ===================================== 5 DRAW CALLS TOTAL
          }
    }

}
