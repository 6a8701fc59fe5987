/*
 * Builds a closed racing track from one entry of TrackSet.customList. Each extended point becomes
 * a center, inner edge, outer edge, normal and collision sphere held in parallel lists, and also
 * an inner/outer vertex pair in one textured triangle strip drawn through IDrawableBatch. The
 * constructor generates this geometry first, then chooses the start line and cuts the spheres into
 * sectors, because both of those steps read the generated lists. Gameplay queries such as bounds
 * tests, lanes, start and finish, grid slots and distances index the lists by point number and
 * wrap around the lap. UpdatePoint edits one point in place and writes it back to the stored
 * track.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.Math;
using FlatRedBall.Graphics;


namespace LORDELIO
{
    /// <summary>
    /// Renders as a custom batch whose world placement comes entirely from its vertices, since the
    /// X and Y members report zero and ignore writes.
    /// </summary>
    public class track : IDrawableBatch
    {
        #region Variables
        /// <summary>
        /// Half of this is the starting edge offset before the first point replaces it. It is also
        /// the distance covered by one repeat of the road texture along the track, and the starting
        /// value for the custom generator's largest radius.
        /// </summary>
        public float trackWidth = 5.0f;
        /// <summary>
        /// When true, every source vector has X negated and Y and Z swapped before any direction
        /// flip, so a layout whose second ground axis is Y ends up on the X-Z ground plane.
        /// GeneratePoints and GenerateBoundingSpheres then measure north and south on Z instead of
        /// Y.
        /// </summary>
        bool swapYZ = true;
        /// <summary>
        /// Each TrackDirection value combines three independent transforms, applied in this order
        /// after the Y/Z swap: any Mirror value negates X, any Backward value negates Y and Z, and
        /// any Inverted value swaps X and Z. InvertedBackwardMirror, for example, applies all
        /// three.
        /// </summary>
        private TrackDirection direction = TrackDirection.Normal;
        /// <summary>
        /// Consecutive ranges of point indices built by CreateTrackSectors; this stays null until
        /// the constructor reaches that step.
        /// </summary>
        private List<TrackSector> sectors;
        /// <summary>
        /// Index into TrackSet.customList for the stored track this instance builds from and writes
        /// edits back to.
        /// </summary>
        public int number;

        /// <summary>
        /// Holds one sphere per generated point, centered on the track center with a radius of
        /// about half that point's stored width. The bounds and position queries test against these
        /// spheres, and collideCount reports their number.
        /// </summary>
        private List<BoundingSphere> collideSphere;
        /// <summary>
        /// These lists and trackNormal get one entry per generated point in the same pass, so index
        /// i in each describes the same cross-section. UpdatePoint keeps center, inner and outer in
        /// step when a point is edited.
        /// </summary>
        private List<Vector3> trackCenterPoint;
        private List<Vector3> trackOuterPoint;
        private List<Vector3> trackInnerPoint;
        private List<Vector3> trackNormal;
        /// <summary>
        /// Selects the banked frame in both generators. There the surface normal is carried from
        /// point to point and leans into curves, instead of being rebuilt from world up at every
        /// point.
        /// </summary>
        private bool banking = false;
        /// <summary>
        /// When true, the generators reflect each position through the origin, after the Y/Z swap
        /// and before the direction flips.
        /// </summary>
        bool negate = false;
        /// <summary>
        /// Scale applied to every stored position, inner point and outer point, and to the 10-unit
        /// search radius in ClosestTrackPoint.
        /// </summary>
        private float multiply = 1;
        /// <summary>
        /// Closed-loop length of the center line, written only by GetTotalDistance; it stays zero
        /// until that method runs.
        /// </summary>
        private float lapDist;

        /// <summary>
        /// PickStartLine and FindStraightAway both set Start and Finish to the same center point.
        /// </summary>
        private Vector3 Start = Vector3.Zero;
        private Vector3 Finish = Vector3.Zero;
        /// <summary>
        /// Cached indices of Start and Finish. A value of -1 means unresolved, and the Get
        /// properties then search for the nearest center point.
        /// </summary>
        private int StartNum = -1;
        private int FinishNum = -1;

        /// <summary>
        /// Sphere around the whole layout, sized from the extreme center points plus a margin for
        /// track width. IsInBounds uses it to separate a position near the track but outside every
        /// nearby sphere from one that is away from the layout entirely.
        /// </summary>
        private BoundingSphere bounds;
        /// <summary>
        /// Four extreme points in the order north, south, east, west, filled by the generators and
        /// read by the Far properties.
        /// </summary>
        private List<Vector3> corners;
        /// <summary>
        /// Axis-aligned boxes on either side of the start line along Z, built in PickStartLine;
        /// GetFinishLineStatus reports which box a position falls in.
        /// </summary>
        private BoundingBox beforeStart;
        private BoundingBox afterStart;


        Texture2D road;
        /// <summary>
        /// Two vertices per generated point, inner then outer, with the first pair repeated at the
        /// end so the strip closes the lap.
        /// </summary>
        VertexPositionNormalTexture[] trackVertices;
        /// <summary>
        /// Created on the graphics device in the constructor and disposed by Destroy.
        /// </summary>
        BasicEffect basicEffect;
        #endregion
        #region Properties
        /// <summary>
        /// Returns the cached value, so it reads zero until GetTotalDistance has run at least once.
        /// </summary>
        public float LapDist
        {
            get { return lapDist; }
        }
        public BoundingSphere Bounds
        {
            get { return bounds; }
        }
        public Vector3 boundsCenter
        {
            get { return bounds.Center; }
        }
        public float boundsRadius
        {
            get { return bounds.Radius; }
        }
        /// <summary>
        /// After the constructor's custom generation these are the corners of the layout's bounding
        /// rectangle (north-west, south-east, north-east, south-west) rather than the raw extreme
        /// points.
        /// </summary>
        public Vector3 FarNorth { get { return corners[0]; } }
        public Vector3 FarSouth { get { return corners[1]; } }
        public Vector3 FarEast { get { return corners[2]; } }
        public Vector3 FarWest { get { return corners[3]; } }
        #endregion

        /// <summary>
        /// Sets nothing: the lists, the effect and the sectors stay null, so members that read them
        /// fail on an instance built this way.
        /// </summary>
        public track()
        {}
        public track(int TrackNumber,float width,TrackDirection Direction, float sizeFactor, bool SwapYZ, bool bankTrack, Camera cam, ref Texture2D trackRoad, List<Sprite> template, ref SpriteList sList, bool billboard, bool innerTrackSprites)
        {
            // -1 asks for a random track. Random.Next(1, Count) returns 1 to Count - 1, so entry 0
            // is never drawn and the list needs at least two entries.
            if (TrackNumber == -1)
            {
                number = FlatRedBallServices.Random.Next(1, TrackSet.customList.Count);
            }
            else
            {
                number = TrackNumber;
            }
            trackWidth = width;
            banking = bankTrack;
            swapYZ = SwapYZ;
            multiply = sizeFactor;
            direction = Direction;

            collideSphere = new List<BoundingSphere>();
            trackCenterPoint = new List<Vector3>();
            trackInnerPoint = new List<Vector3>();
            trackOuterPoint = new List<Vector3>();
            trackNormal = new List<Vector3>();
            lapDist = 0;


            road = trackRoad;
            basicEffect = new BasicEffect(FlatRedBallServices.GraphicsDevice);
            // Custom generation takes the road edges from each stored point's Inner and Outer
            // rather than computing them from the frame.
            trackVertices = GeneratePointsFromCustomTrack(TrackSet.customList[number].ExtendedPoints);

            PickStartLine(0);

            CreateTrackSectors((int)(collideCount * 0.05f));
        }

        #region Track Points Generation
        /// <summary>
        /// Catmull-Rom per component: amount 0 returns v2 and amount 1 returns v3, while v1 and v4
        /// only shape the tangents, so the curve passes through the middle two points.
        /// </summary>
        private static Vector3 CR3D(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, float amount)
        {
            return new Vector3
            {
                X = MathHelper.CatmullRom(v1.X, v2.X, v3.X, v4.X, amount),
                Y = MathHelper.CatmullRom(v1.Y, v2.Y, v3.Y, v4.Y, amount),
                Z = MathHelper.CatmullRom(v1.Z, v2.Z, v3.Z, v4.Z, amount)
            };
        }
        /// <summary>
        /// Samples 20 points at amounts 0, 0.05, ... 0.95. The end point at amount 1, equal to v3,
        /// is left out because the next segment's first sample is that same point, so joined
        /// segments carry no duplicates.
        /// </summary>
        private static List<Vector3> InterpolateCR(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4)
        {
            List<Vector3> results = new List<Vector3>();

            int resolution = 20;

            for (int i = 0; i < resolution; i++)
            {
                Vector3 results3D = CR3D(v1, v2, v3, v4, (float)i / (float)resolution);
                results.Add(results3D);
            }
            return results;
        }
        /// <summary>
        /// Turns control points into a closed spline with 20 samples per control point. The first
        /// three points are appended to the caller's list, which is changed in place, so every
        /// point has neighbours on both sides. For 4 points the list grows to 7 and i runs 1 to 4,
        /// giving 80 samples. They start at the original second point and pass through the original
        /// first point near the end.
        /// </summary>
        public static List<Vector3> GenerateTrackPoints(List<Vector3> basePoints)
        {
            basePoints.Add(basePoints[0]);
            basePoints.Add(basePoints[1]);
            basePoints.Add(basePoints[2]);

            List<Vector3> results = new List<Vector3>();

            for (int i = 1; i < basePoints.Count - 2; i++)
            {
                List<Vector3> curve = InterpolateCR(basePoints[i - 1], basePoints[i], basePoints[i + 1], basePoints[i + 2]);

                results.AddRange(curve);
            }
            return results;
        }

        /// <summary>
        /// Scales X and Y of every point except the first and last by independent random factors in
        /// [0.93, 1.07), and multiplies Z by zero. It then recomputes that entry's extended points.
        /// The stored track itself changes, so every later build from this entry sees the
        /// randomized layout.
        /// </summary>
        private void RandomizeTrack()
        {
            for (int i =1; i < TrackSet.customList[number].Points.Count-1;i++)
            {
                TrackSet.customList[number].Points[i].Position *= new Vector3((float)FlatRedBallServices.Random.NextDouble() * 0.14f + 0.93f, (float)FlatRedBallServices.Random.NextDouble() * 0.14f + 0.93f, 0);
            }
            TrackSet.customList[number].CalculateExtendedPoints();

        }
        /// <summary>
        /// Builds the vertex strip with edges computed from the frame: each point's edges sit half
        /// its stored radius on either side of the center, along rightDirection. The loop stops
        /// before the last extended point, which only serves as the forward neighbour of the one
        /// before it. Each pass also records center, edges, normal and a collision sphere, and
        /// tracks the extreme X and north/south values for corners and bounds.
        /// </summary>
        private VertexPositionNormalTexture[] GeneratePoints(List<TrackExtendedPoint> extPoints)
        {
            trackCenterPoint = new List<Vector3>();
            trackInnerPoint = new List<Vector3>();
            trackOuterPoint = new List<Vector3>();
            trackNormal = new List<Vector3>();
            collideSphere = new List<BoundingSphere>();
            corners = new List<Vector3>(4);
            corners.Add(Vector3.Zero);
            corners.Add(Vector3.Zero);
            corners.Add(Vector3.Zero);
            corners.Add(Vector3.Zero);
            // Largest half-width seen, starting at 3. Twice this value pads the bounds radius
            // below.
            float largestHeight = 3f;

            float north, south, east, west; //x-z
            // Sentinels lower and higher than any expected coordinate, so the first point sets all
            // four extremes.
            north = east = -999999f;
            south = west = 999999f;



            // Carried across iterations: in banked mode each point's normal starts from the
            // previous one, so it begins as world up for point 0.
            Vector3 leftDirection = Vector3.Up;
            Vector3 position = Vector3.Zero;
            float offset = trackWidth/2f;
            float tempOffset = 0f;
            List<VertexPositionNormalTexture> points = new List<VertexPositionNormalTexture>();

            float distX = 0f;
            float trackSize = trackWidth;

            int start = 0;
            int last = extPoints.Count - 1;
            int step = 1;
            for (int i = start; i < last; i += step)
            {
                // Half the stored radius is both the edge offset and the sphere radius at this
                // point.
                offset = extPoints[i].Radius / 2f;
                if (largestHeight < offset)
                {
                    largestHeight = offset;
                }
                Vector3 nextInnerPoint = Vector3.Zero;
                Vector3 nextOuterPoint = nextInnerPoint;
                Vector3 tangent = nextOuterPoint;
                //tangent = the previous point- next point
                if (banking)
                {
                    // Forward difference to the next point, transformed the same way positions are
                    // below so the frame matches the placed geometry. A zero difference from
                    // repeated points is left unnormalized.
                    tangent = extPoints[i + step].Position - extPoints[i].Position;
                    if (swapYZ)
                    {
                        tangent.X = -tangent.X;
                        tempOffset = tangent.Y;
                        tangent.Y = tangent.Z;
                        tangent.Z = tempOffset;
                    }
                    if (direction == TrackDirection.BackwardMirror || direction == TrackDirection.Mirror || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tangent.X = -tangent.X;
                    }
                    if (direction == TrackDirection.Backward || direction == TrackDirection.BackwardMirror || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror)
                    {
                        tangent.Y = -tangent.Y;
                        tangent.Z = -tangent.Z;
                    }
                    if (direction == TrackDirection.Inverted || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tempOffset = tangent.X;
                        tangent.X = tangent.Z;
                        tangent.Z = tempOffset;
                    }
                    if (tangent != Vector3.Zero)
                    {
                        tangent.Normalize();
                    }
                    //lastTang is the tangent of the point previous
                    int prevPoint = i - step;
                    // For point 0 the previous point wraps to the last extended point, closing the
                    // loop for the backward difference.
                    if (prevPoint < 0)
                    {
                        prevPoint += extPoints.Count;
                    }
                    Vector3 lastTang = extPoints[i].Position - extPoints[prevPoint].Position;
                    if (swapYZ)
                    {
                        lastTang.X = -lastTang.X;
                        tempOffset = lastTang.Y;
                        lastTang.Y = lastTang.Z;
                        lastTang.Z = tempOffset;
                    }
                    if (direction == TrackDirection.BackwardMirror || direction == TrackDirection.Mirror || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        lastTang.X = -lastTang.X;
                    }
                    if (direction == TrackDirection.Backward || direction == TrackDirection.BackwardMirror || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror)
                    {
                        lastTang.Y = -lastTang.Y;
                        lastTang.Z = -lastTang.Z;
                    }
                    if (direction == TrackDirection.Inverted || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tempOffset = lastTang.X;
                        lastTang.X = lastTang.Z;
                        lastTang.Z = tempOffset;
                    }
                    if (lastTang != Vector3.Zero)
                    {
                        lastTang.Normalize();
                    }

                    // tangent × (tangent × lastTang) equals tangent(tangent·lastTang) − lastTang,
                    // the negative of the part of lastTang that lies across the forward direction.
                    // On a left turn lastTang points to the right of tangent, so biBinorm points
                    // left, toward the inside of the bend. On a straight it is zero.
                    Vector3 binormal = Vector3.Cross(tangent, lastTang);
                    Vector3 biBinorm = Vector3.Cross(tangent, binormal);
                    // Nudges the carried normal up and toward the inside of the bend by 0.1 each,
                    // then re-orthogonalizes it against the tangent below. The surface therefore
                    // tilts gradually from point to point instead of snapping.
                    leftDirection = leftDirection + 0.1f * Vector3.Up + biBinorm * 0.1f;
                    Vector3 rightDirection = Vector3.Cross(leftDirection, tangent);
                    if (rightDirection != Vector3.Zero)
                    {
                        rightDirection.Normalize();
                    }
                    // Two cross products leave rightDirection and leftDirection both perpendicular
                    // to the tangent. leftDirection is the surface normal stored in trackNormal
                    // and in the vertices.
                    leftDirection = Vector3.Cross(tangent, rightDirection);
                    if (leftDirection != Vector3.Zero)
                    {
                        leftDirection.Normalize();
                    }
                    // Positions go through the same swap, negate and direction steps as the
                    // tangent, in the same order, so edges and frame stay consistent.
                    position = extPoints[i].Position * multiply;
                    if (swapYZ)
                    {
                        position.X = -position.X;
                        tempOffset = position.Y;
                        position.Y = position.Z;
                        position.Z = tempOffset;
                    }
                    if (negate)
                    {
                        position = -position;
                    }
                    if (direction == TrackDirection.BackwardMirror || direction == TrackDirection.Mirror || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        position.X = -position.X;
                    }
                    if (direction == TrackDirection.Backward || direction == TrackDirection.BackwardMirror || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror)
                    {
                        position.Y = -position.Y;
                        position.Z = -position.Z;
                    }
                    if (direction == TrackDirection.Inverted || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tempOffset = position.X;
                        position.X = position.Z;
                        position.Z = tempOffset;
                    }
                    // The edges sit offset on either side of the center along rightDirection, so
                    // the distance between them equals the stored radius.
                    nextInnerPoint = position - rightDirection * offset;
                    nextOuterPoint = position + rightDirection * offset;
                }
                else
                {
                    tangent = extPoints[i + step].Position - extPoints[i].Position;
                    if (swapYZ)
                    {
                        tangent.X = -tangent.X;
                        tempOffset = tangent.Y;
                        tangent.Y = tangent.Z;
                        tangent.Z = tempOffset;
                    }
                    if (direction == TrackDirection.BackwardMirror || direction == TrackDirection.Mirror || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tangent.X = -tangent.X;
                    }
                    if (direction == TrackDirection.Backward || direction == TrackDirection.BackwardMirror || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror)
                    {
                        tangent.Y = -tangent.Y;
                        tangent.Z = -tangent.Z;
                    }
                    if (direction == TrackDirection.Inverted || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tempOffset = tangent.X;
                        tangent.X = tangent.Z;
                        tangent.Z = tempOffset;
                    }
                    if (tangent != Vector3.Zero)
                    {
                        tangent.Normalize();
                    }
                    // Flat frame from world up. For a tangent along -Z, (0,0,-1), Up × tangent is
                    // (-1,0,0), and tangent × that is (0,1,0), so the normal is world up. A
                    // vertical tangent makes both cross products zero, which leaves a zero normal.
                    Vector3 rightDirection = Vector3.Cross(new Vector3(0f, 1f, 0f), tangent);
                    if (rightDirection != Vector3.Zero)
                    {
                        rightDirection.Normalize();
                    }
                    leftDirection = Vector3.Cross(tangent, rightDirection);
                    if (leftDirection != Vector3.Zero)
                    {
                        leftDirection.Normalize();
                    }
                    position = extPoints[i].Position * multiply;
                    if (swapYZ)
                    {
                        position.X = -position.X;
                        tempOffset = position.Y;
                        position.Y = position.Z;
                        position.Z = tempOffset;
                    }
                    if (negate)
                    {
                        position = -position;
                    }
                    if (direction == TrackDirection.BackwardMirror || direction == TrackDirection.Mirror || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        position.X = -position.X;
                    }
                    if (direction == TrackDirection.Backward || direction == TrackDirection.BackwardMirror || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror)
                    {
                        position.Y = -position.Y;
                        position.Z = -position.Z;
                    }
                    if (direction == TrackDirection.Inverted || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tempOffset = position.X;
                        position.X = position.Z;
                        position.Z = tempOffset;
                    }
                    nextInnerPoint = position - rightDirection * offset;
                    nextOuterPoint = position + rightDirection * offset;
                }
                // the - rightDirection * offset and + rightDirection * offset define the direction going left and right 
                VertexPositionNormalTexture vert;


                // The sphere reuses offset as its radius, so its diameter matches the road width
                // at this point.
                trackCenterPoint.Add(position);
                trackInnerPoint.Add(nextInnerPoint);
                trackOuterPoint.Add(nextOuterPoint);
                trackNormal.Add(leftDirection);
                collideSphere.Add(new BoundingSphere(position, offset));

                // tangent is unit length (or zero), so distX grows by 1 per point and v advances
                // by 1 / trackWidth. With width 5 it runs 0.2, 0.4, ... 1.0, then wraps to 0.2.
                // The strict > keeps an exact 1.0 instead of turning it into 0.
                distX += tangent.Length();
                float uvEnd = distX / trackSize;
                while (uvEnd > 1.0f)
                {
                    uvEnd -= 1.0f;
                }

                // The inner edge takes u = 0 and the outer edge u = 1, and both share the frame
                // normal for lighting.
                vert = new VertexPositionNormalTexture(nextInnerPoint, leftDirection, new Vector2(0f, uvEnd));
                points.Add(vert);
                vert = new VertexPositionNormalTexture(nextOuterPoint, leftDirection, new Vector2(1f, uvEnd));
                points.Add(vert);

                // East and west are X extremes. Each corner is the center pushed out by the
                // half-width along that axis.
                if (position.X > east)
                {
                    east = position.X;
                    corners[2] = position + Vector3.Right * offset;
                }
                if (position.X < west)
                {
                    west = position.X;
                    corners[3] = position + Vector3.Left * offset;
                }
                // Backward is +Z and Forward is -Z, so north is the largest Z when Y and Z are
                // swapped, and the largest Y otherwise.
                if (swapYZ)
                {
                    if (position.Z > north)
                    {
                        north = position.Z;
                        corners[0] = position + Vector3.Backward * offset;
                    }
                    if (position.Z < south)
                    {
                        south = position.Z;
                        corners[1] = position + Vector3.Forward * offset;
                    }
                }
                else
                {
                    if (position.Y > north)
                    {
                        north = position.Y;
                        corners[0] = position + Vector3.Up * offset;
                    }
                    if (position.Y < south)
                    {
                        south = position.Y;
                        corners[1] = position + Vector3.Down * offset;
                    }

                }
            }
            // xDiff and yDiff are negative half-extents, so east + xDiff is the midpoint: west -40
            // and east 60 give xDiff -50 and center X 10. The larger half-extent plus a margin
            // becomes the radius.
            Vector3 boundsCenter = Vector3.Zero;
            float xDiff = (west - east) / 2f;
            float yDiff = (south - north) / 2f;
            boundsCenter.X = east + xDiff;
            if (swapYZ)
            {
                boundsCenter.Z = north + yDiff;
            }
            else
            {
                boundsCenter.Y = north + yDiff;
            }
            ///////////////
            if (Math.Abs(xDiff) >= Math.Abs(yDiff))
            {
                bounds = new BoundingSphere(boundsCenter, Math.Abs(xDiff) + (largestHeight * 2f));
            }
            else
            {
                bounds = new BoundingSphere(boundsCenter, Math.Abs(yDiff) + (largestHeight * 2f));
            }
            //////////////////////
            //close the F'ing gaps
            points.Add(points[0]);
            // Together with the line above, this repeats the first inner/outer pair after the last
            // one, so the final strip triangles join the end of the lap to its start.
            points.Add(points[1]);
            //////////////////////
            return points.ToArray();
        }
        /// <summary>
        /// Uses the same frame and bookkeeping as GeneratePoints, but takes centers and edges from
        /// each point's stored Position, Inner and Outer, scaled and transformed. The frame only
        /// supplies the normal and texture progress. Margins use the full stored radius, and
        /// collision spheres are half the radius times 1.01. At the end the extremes are squared
        /// into a rectangle.
        /// </summary>
        private VertexPositionNormalTexture[] GeneratePointsFromCustomTrack(List<TrackExtendedPoint> extPoints)
        {
            trackCenterPoint = new List<Vector3>();
            trackInnerPoint = new List<Vector3>();
            trackOuterPoint = new List<Vector3>();
            trackNormal = new List<Vector3>();
            collideSphere = new List<BoundingSphere>();

            corners = new List<Vector3>(4);
            corners.Add(Vector3.Zero);
            corners.Add(Vector3.Zero);
            corners.Add(Vector3.Zero);
            corners.Add(Vector3.Zero);

            bool tilted = false;
            // Starts at the configured width and rises to the largest stored radius; it is added
            // once to the bounds radius below.
            float largestHeight = trackWidth;

            float north, south, east, west; //x-z
            north = east = -999999f;
            south = west = 999999f;



            Vector3 leftDirection = Vector3.Up;
            Vector3 position = Vector3.Zero;
            float offset = trackWidth / 2f;
            float tempOffset = 0f;
            List<VertexPositionNormalTexture> points = new List<VertexPositionNormalTexture>();

            float distX = 0f;
            float trackSize = trackWidth;

            int start = 0;
            int last = extPoints.Count - 1;
            int step = 1;
            for (int i = start; i < last; i += step)
            {
                offset = extPoints[i].Radius / 2f;
                if (extPoints[i].Radius > largestHeight)
                {
                    largestHeight = extPoints[i].Radius;
                }
                Vector3 nextInnerPoint = Vector3.Zero;
                Vector3 nextOuterPoint = nextInnerPoint;
                Vector3 tangent = nextOuterPoint;
                //tangent = the previous point- next point
                if (banking)
                {
                    tangent = extPoints[i + step].Position - extPoints[i].Position;
                    if (swapYZ)
                    {
                        tangent.X = -tangent.X;
                        tempOffset = tangent.Y;
                        tangent.Y = tangent.Z;
                        tangent.Z = tempOffset;
                    }
                    if (direction == TrackDirection.BackwardMirror || direction == TrackDirection.Mirror || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tangent.X = -tangent.X;
                    }
                    if (direction == TrackDirection.Backward || direction == TrackDirection.BackwardMirror || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror)
                    {
                        tangent.Y = -tangent.Y;
                        tangent.Z = -tangent.Z;
                    }
                    if (direction == TrackDirection.Inverted || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tempOffset = tangent.X;
                        tangent.X = tangent.Z;
                        tangent.Z = tempOffset;
                    }
                    if (tangent != Vector3.Zero)
                    {
                        tangent.Normalize();
                    }
                    //lastTang is the tangent of the point previous
                    int prevPoint = i - step;
                    if (prevPoint < 0)
                    {
                        prevPoint += extPoints.Count;
                    }
                    Vector3 lastTang = extPoints[i].Position - extPoints[prevPoint].Position;
                    if (swapYZ)
                    {
                        lastTang.X = -lastTang.X;
                        tempOffset = lastTang.Y;
                        lastTang.Y = lastTang.Z;
                        lastTang.Z = tempOffset;
                    }
                    if (direction == TrackDirection.BackwardMirror || direction == TrackDirection.Mirror || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        lastTang.X = -lastTang.X;
                    }
                    if (direction == TrackDirection.Backward || direction == TrackDirection.BackwardMirror || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror)
                    {
                        lastTang.Y = -lastTang.Y;
                        lastTang.Z = -lastTang.Z;
                    }
                    if (direction == TrackDirection.Inverted || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tempOffset = lastTang.X;
                        lastTang.X = lastTang.Z;
                        lastTang.Z = tempOffset;
                    }
                    if (lastTang != Vector3.Zero)
                    {
                        lastTang.Normalize();
                    }

                    // Same inward lean as in GeneratePoints, but here the frame only sets the
                    // normal, since the edges come from stored points.
                    Vector3 binormal = Vector3.Cross(tangent, lastTang);
                    Vector3 biBinorm = Vector3.Cross(tangent, binormal);
                    leftDirection = leftDirection + 0.1f * Vector3.Up + biBinorm * 0.1f;
                    Vector3 rightDirection = Vector3.Cross(leftDirection, tangent);
                    if (rightDirection != Vector3.Zero)
                    {
                        rightDirection.Normalize();
                    }
                    leftDirection = Vector3.Cross(tangent, rightDirection);
                    if (leftDirection != Vector3.Zero)
                    {
                        leftDirection.Normalize();
                    }
                }
                else
                {
                    tangent = extPoints[i + step].Position - extPoints[i].Position;
                    if (swapYZ)
                    {
                        tangent.X = -tangent.X;
                        tempOffset = tangent.Y;
                        tangent.Y = tangent.Z;
                        tangent.Z = tempOffset;
                    }
                    if (direction == TrackDirection.BackwardMirror || direction == TrackDirection.Mirror || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tangent.X = -tangent.X;
                    }
                    if (direction == TrackDirection.Backward || direction == TrackDirection.BackwardMirror || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror)
                    {
                        tangent.Y = -tangent.Y;
                        tangent.Z = -tangent.Z;
                    }
                    if (direction == TrackDirection.Inverted || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                    {
                        tempOffset = tangent.X;
                        tangent.X = tangent.Z;
                        tangent.Z = tempOffset;
                    }
                    if (tangent != Vector3.Zero)
                    {
                        tangent.Normalize();
                    }
                    Vector3 rightDirection = Vector3.Cross(new Vector3(0f, 1f, 0f), tangent);
                    if (rightDirection != Vector3.Zero)
                    {
                        rightDirection.Normalize();
                    }
                    leftDirection = Vector3.Cross(tangent, rightDirection);
                    if (leftDirection != Vector3.Zero)
                    {
                        leftDirection.Normalize();
                    }
                }
                VertexPositionNormalTexture vert;
                // All three stored points get the same scale, swap, negate and direction steps as
                // the tangent, so they keep the same relation to each other and to the frame.
                position = extPoints[i].Position * multiply;
                nextOuterPoint = extPoints[i].Outer * multiply;
                nextInnerPoint = extPoints[i].Inner * multiply;
                if (swapYZ)
                {
                    position.X = -position.X;
                    tempOffset = position.Y;
                    position.Y = position.Z;
                    position.Z = tempOffset;
                    nextOuterPoint.X = -nextOuterPoint.X;
                    tempOffset = nextOuterPoint.Y;
                    nextOuterPoint.Y = nextOuterPoint.Z;
                    nextOuterPoint.Z = tempOffset;
                    nextInnerPoint.X = -nextInnerPoint.X;
                    tempOffset = nextInnerPoint.Y;
                    nextInnerPoint.Y = nextInnerPoint.Z;
                    nextInnerPoint.Z = tempOffset;
                }
                if (negate)
                {
                    position = -position;
                    nextOuterPoint = -nextOuterPoint;
                    nextInnerPoint = -nextInnerPoint;
                }
                if (direction == TrackDirection.BackwardMirror || direction == TrackDirection.Mirror || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                {
                    position.X = -position.X;
                    nextOuterPoint.X = -nextOuterPoint.X;
                    nextInnerPoint.X = -nextInnerPoint.X;
                }
                if (direction == TrackDirection.Backward || direction == TrackDirection.BackwardMirror || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror)
                {
                    position.Y = -position.Y;
                    position.Z = -position.Z;
                    nextOuterPoint.Y = -nextOuterPoint.Y;
                    nextOuterPoint.Z = -nextOuterPoint.Z;
                    nextInnerPoint.Y = -nextInnerPoint.Y;
                    nextInnerPoint.Z = -nextInnerPoint.Z;
                }
                if (direction == TrackDirection.Inverted || direction == TrackDirection.InvertedBackward || direction == TrackDirection.InvertedBackwardMirror || direction == TrackDirection.InvertedMirror)
                {
                    tempOffset = position.X;
                    position.X = position.Z;
                    position.Z = tempOffset;
                    tempOffset = nextOuterPoint.X;
                    nextOuterPoint.X = nextOuterPoint.Z;
                    nextOuterPoint.Z = tempOffset;
                    tempOffset = nextInnerPoint.X;
                    nextInnerPoint.X = nextInnerPoint.Z;
                    nextInnerPoint.Z = tempOffset;
                }
                trackCenterPoint.Add(position);
                trackInnerPoint.Add(nextInnerPoint);
                trackOuterPoint.Add(nextOuterPoint);
                trackNormal.Add(leftDirection);
                // The collision radius is 1% larger than half the stored width.
                collideSphere.Add(new BoundingSphere(position, offset * 1.01f));

                distX += tangent.Length();
                float uvEnd = distX / trackSize;
                while (uvEnd > 1.0f)
                {
                    uvEnd -= 1.0f;
                }

                vert = new VertexPositionNormalTexture(nextInnerPoint, leftDirection, new Vector2(0f, uvEnd));
                points.Add(vert);
                vert = new VertexPositionNormalTexture(nextOuterPoint, leftDirection, new Vector2(1f, uvEnd));
                points.Add(vert);

                if (position.X > east)
                {
                    east = position.X;
                    corners[2] = position + Vector3.Right * offset;
                }
                if (position.X < west)
                {
                    west = position.X;
                    corners[3] = position + Vector3.Left * offset;
                }
                // tilted switches on at the first center lying on Y = 0 but off Z = 0. From then
                // on north and south are measured on Z for every later point; points handled
                // before that were measured on Y.
                if (position.Y == 0 && position.Z != 0 || tilted)
                {
                    tilted = true;
                    if (position.Z > north)
                    {
                        north = position.Z;
                        corners[0] = position + Vector3.Backward * offset;
                    }
                    if (position.Z < south)
                    {
                        south = position.Z;
                        corners[1] = position + Vector3.Forward * offset;
                    }
                }
                else
                {
                    if (position.Y > north)
                    {
                        north = position.Y;
                        corners[0] = position + Vector3.Up * offset;
                    }
                    if (position.Y < south)
                    {
                        south = position.Y;
                        corners[1] = position + Vector3.Down * offset;
                    }

                }
            }
            // Squares the extremes into rectangle corners. Corner 0 takes west's X and corner 1
            // takes east's X. Corners 2 and 3 then take the north and south value on Z (when
            // tilted) or on Y. The result is the north-west, south-east, north-east and south-west
            // corners.
            Vector3 tempCorn = corners[0];
            tempCorn.X = corners[3].X;
            corners[0] = tempCorn;
            tempCorn = corners[1];
            tempCorn.X = corners[2].X;
            corners[1] = tempCorn;
            if (tilted)
            {
                tempCorn = corners[2];
                tempCorn.Z = corners[0].Z;
                corners[2] = tempCorn;
                tempCorn = corners[3];
                tempCorn.Z = corners[1].Z;
                corners[3] = tempCorn;
            }
            else
            {
                tempCorn = corners[2];
                tempCorn.Y = corners[0].Y;
                corners[2] = tempCorn;
                tempCorn = corners[3];
                tempCorn.Y = corners[1].Y;
                corners[3] = tempCorn;
            }
            Vector3 boundsCenter = Vector3.Zero;
            float xDiff = (west - east) / 2f;
            float yDiff = (south - north) / 2f;
            boundsCenter.X = east + xDiff;
            if (tilted)
            {
                boundsCenter.Z = north + yDiff;
            }
            else
            {
                boundsCenter.Y = north + yDiff;
            }
            ///////////////
            if (Math.Abs(xDiff) >= Math.Abs(yDiff))
            {
                // The radius is the larger half-extent plus the largest stored width.
                bounds = new BoundingSphere(boundsCenter, Math.Abs(xDiff) + largestHeight);
            }
            else
            {
                bounds = new BoundingSphere(boundsCenter, Math.Abs(yDiff) + largestHeight);
            }
            //////////////////////
            //close the F'ing gaps
            points.Add(points[0]);
            points.Add(points[1]);
            //////////////////////
            return points.ToArray();
        }
        #endregion
        /// <summary>
        /// Places decoration sprites along both edges. A template clone is placed every step
        /// points, skipping points whose edges lie within one template ScaleX of the start line's
        /// edges, and filler clones are laid between consecutive edge points. Each sprite is added
        /// to SpriteManager and sList, then either billboarded to cam or made manually updated.
        /// Finally, sprites lying well inside any collision sphere are removed, which clears
        /// decorations that landed on the road.
        /// </summary>
        public void GenerateSideLines(Camera cam, ref List<Sprite> template, ref SpriteList sList, bool billboard, bool innerTrackSprites, bool outerTrackSprites)
        {

            // 4 × 0.25 is 1, so this equals the first template's ScaleX.
            float sizeOfObjects = template[0].ScaleX * 4f * (0.25f);
            // Chooses a step so placed sprites are about 4 units apart, using total distance
            // divided by count as the average point spacing. For example, 800 units over 400
            // points gives spacing 2 and step 2. A spacing above 4 truncates to 0 and is raised to
            // 1. GetTotalDistance also refreshes lapDist.
            int step = Math.Max(1, (int)(4f / (GetTotalDistance() / trackCenterPoint.Count)));
            for (int i = 0; i < trackCenterPoint.Count; i += step)
            {
                if (Vector3.Distance(GetInnerPoint(GetStartNumber), GetInnerPoint(i)) > sizeOfObjects && Vector3.Distance(GetOuterPoint(GetStartNumber), GetOuterPoint(i)) > sizeOfObjects)
                {
                    // Templates cycle in order, one per placed point.
                    Sprite item = template[(i / step) % template.Count].Clone<Sprite>();
                    item.ScaleX *= 0.25f;
                    item.ScaleY *= 0.25f;
                    // The scaled template Y is kept and restored after each Position assignment,
                    // so sprite height comes from the template, not from the track point.
                    item.Y *= 0.25f;
                    float storeY = item.Y;

                    item.Position = trackOuterPoint[i];
                    // Pushes the sprite outward by its own ScaleX along the center-to-edge
                    // direction. A zero-width point skips the push so a zero vector is never
                    // normalized.
                    if (trackOuterPoint[i] != trackCenterPoint[i])
                    {
                        item.Position += Vector3.Normalize(trackOuterPoint[i] - trackCenterPoint[i]) * item.ScaleX;
                    }
                    item.Y = storeY;
                    if (outerTrackSprites)
                    {
                        sList.Add(SpriteManager.AddZBufferedSprite(item)); 
                        if (billboard)
                        {
                            cam.AddSpriteToBillboard(item);
                        }
                        else
                        {
                            SpriteManager.ConvertToManuallyUpdated(item);
                        }
                    }
                    if (innerTrackSprites)
                    {
                        Sprite newItem = item.Clone<Sprite>();
                        newItem.Position = trackInnerPoint[i];
                        if (trackInnerPoint[i] != trackCenterPoint[i])
                        {
                            newItem.Position += Vector3.Normalize(trackInnerPoint[i] - trackCenterPoint[i]) * item.ScaleX;

                        }
                        newItem.Y = storeY;
                        sList.Add(SpriteManager.AddZBufferedSprite(newItem));
                        if (billboard)
                        {
                            cam.AddSpriteToBillboard(newItem);
                        }
                        else
                        {
                            SpriteManager.ConvertToManuallyUpdated(newItem);
                        }
                    }

                    // Fillers between point i and i + 1 are added whether or not the outer and
                    // inner flags are set, and they sit directly on the edge line. Their count is
                    // the edge length divided by collideSphere[0].Radius, rounded down: a 9-unit
                    // gap with radius 2 gives fillers at 2, 4, 6 and 8. Spans skipped by step get
                    // no fillers, and the last point has no next neighbour.
                    if (i < trackCenterPoint.Count - 1)
                    {
                        int distBetweenItems = (int)Math.Floor(Vector3.Distance(trackOuterPoint[i], trackOuterPoint[i + 1]) / collideSphere[0].Radius);
                        Vector3 difference = Vector3.Zero;
                        if (trackOuterPoint[i + 1] != trackOuterPoint[i])
                        {
                            difference = Vector3.Normalize(trackOuterPoint[i + 1] - trackOuterPoint[i]) * collideSphere[0].Radius;
                        }
                        for (int j = 1; j <= distBetweenItems; j++)
                        {
                            Sprite itemOuter = item.Clone<Sprite>();
                            itemOuter.Position = trackOuterPoint[i] + (difference * j);
                            itemOuter.Y = storeY;
                            sList.Add(SpriteManager.AddZBufferedSprite(itemOuter));
                            if (billboard)
                            {
                                cam.AddSpriteToBillboard(itemOuter);
                            }
                            else
                            {
                                SpriteManager.ConvertToManuallyUpdated(itemOuter);
                            }
                        }
                        distBetweenItems = (int)Math.Floor(Vector3.Distance(trackInnerPoint[i], trackInnerPoint[i + 1]) / collideSphere[0].Radius);
                        difference = Vector3.Zero;
                        if (trackInnerPoint[i + 1] != trackInnerPoint[i])
                        {
                            difference = Vector3.Normalize(trackInnerPoint[i + 1] - trackInnerPoint[i]) * collideSphere[0].Radius;
                        }
                        for (int j = 1; j <= distBetweenItems; j++)
                        {
                            Sprite itemInner = item.Clone<Sprite>();
                            itemInner.Position = trackInnerPoint[i] + (difference * j);
                            itemInner.Y = storeY;
                            sList.Add(SpriteManager.AddZBufferedSprite(itemInner));
                            if (billboard)
                            {
                                cam.AddSpriteToBillboard(itemInner);
                            }
                            else
                            {
                                SpriteManager.ConvertToManuallyUpdated(itemInner);
                            }
                        }
                    }
                }
            }

            // Walks sList from the end and tests each sprite not named ground against every
            // sphere. A sprite closer than 0.75 of a radius to that sphere's center is removed.
            // Any exception inside a test is swallowed and the scan moves on.
            for (int i = sList.Count - 1; i >= 0; i--)
            {
                if (sList[i].Name != "ground")
                {
                    for (int j = 0; j < collideSphere.Count; j++)
                    {
                        try
                        {
                            if (Vector3.Distance(sList[i].Position, collideSphere[j].Center) < collideSphere[j].Radius * 0.75f)
                            {
                                SpriteManager.RemoveSprite(sList[i]);
                            }
                        }
                        catch { } //last sprite
                    }
                }
            }
        }
        /// <summary>
        /// Fills gaps in the collision chain: where the next center is farther away than the
        /// current radius, a sphere of the same radius is inserted one radius along the way. The
        /// loop re-reads the count, so each new sphere is tested next. Radius 2 and a gap of 7
        /// insert spheres at 2, 4 and 6. The last sphere is tested against the first. Bounds are
        /// then recomputed with the largest radius (at least 3) as the margin. Insertions shift
        /// indices, so sphere numbers stop matching point numbers.
        /// </summary>
        public void GenerateBoundingSpheres()
        {
            float largestRadius = 3f;

            float north, south, east, west; //x-z
            north = east = -999999f;
            south = west = 999999f;
            for (int i = 0; i < collideSphere.Count; i++)
            {
                if (i < collideSphere.Count - 1)
                {
                    if (Vector3.Distance(collideSphere[i].Center, collideSphere[i + 1].Center) > collideSphere[i].Radius)
                    {
                        Vector3 diff = Vector3.Zero;
                        if (collideSphere[(i + 1)].Center != collideSphere[i].Center)
                        {
                            diff = Vector3.Normalize(collideSphere[(i + 1)].Center - collideSphere[i].Center);
                        }
                        BoundingSphere newSphere = new BoundingSphere(collideSphere[i].Center + diff * collideSphere[i].Radius, collideSphere[i].Radius);
                        collideSphere.Insert(i + 1, newSphere);
                    }
                }
                else
                {
                    if (Vector3.Distance(collideSphere[i].Center, collideSphere[0].Center) > collideSphere[i].Radius)
                    {
                        Vector3 diff = Vector3.Zero;
                        if (collideSphere[0].Center != collideSphere[i].Center)
                        {
                            diff = Vector3.Normalize(collideSphere[0].Center - collideSphere[i].Center);
                        }
                        BoundingSphere newSphere = new BoundingSphere(collideSphere[i].Center + diff * collideSphere[i].Radius, collideSphere[i].Radius);
                        collideSphere.Insert(i + 1, newSphere);
                    }
                }
                if (largestRadius < collideSphere[i].Radius)
                {
                    largestRadius = collideSphere[i].Radius;
                }
                //get the total size of the ciruit
                if (collideSphere[i].Center.X > east)
                {
                    east = collideSphere[i].Center.X;
                }
                if (collideSphere[i].Center.X < west)
                {
                    west = collideSphere[i].Center.X;
                }
                if (swapYZ)
                {
                    if (collideSphere[i].Center.Z > north)
                    {
                        north = collideSphere[i].Center.Z;
                    }
                    if (collideSphere[i].Center.Z < south)
                    {
                        south = collideSphere[i].Center.Z;
                    }

                }
                else
                {
                    if (collideSphere[i].Center.Y > north)
                    {
                        north = collideSphere[i].Center.Y;
                    }
                    if (collideSphere[i].Center.Y < south)
                    {
                        south = collideSphere[i].Center.Y;
                    }
                }
            }
            Vector3 boundsCenter = Vector3.Zero;
            float xDiff = (west - east) / 2f;
            float yDiff = (south - north) / 2f;
            boundsCenter.X = east + xDiff;
            if (swapYZ)
            {
                boundsCenter.Z = north + yDiff;
            }
            else
            {
                boundsCenter.Y = north + yDiff;
            }
            if (Math.Abs(xDiff) >= Math.Abs(yDiff))
            {
                bounds = new BoundingSphere(boundsCenter, Math.Abs(xDiff) + largestRadius);
            }
            else
            {
                bounds = new BoundingSphere(boundsCenter, Math.Abs(yDiff) + largestRadius);
            }
        }


        /// <summary>
        /// Uses the cached index when it is set. Otherwise it looks for the center point nearest
        /// Start within 10 × multiply and caches it. If nothing is that close, it returns point 0
        /// and leaves the index unresolved, so the search repeats on the next read.
        /// </summary>
        public Vector3 GetStart
        {
            get
            {
                if (StartNum != -1 || ClosestTrackPoint(Start, ref StartNum))
                {
                    return trackCenterPoint[StartNum];
                }
                else
                {
                    StartNum = -1;
                    return trackCenterPoint[0];
                }
            }
        }
        /// <summary>
        /// Returns the cached or newly found index, or -1 when no center point lies within 10 ×
        /// multiply of Start.
        /// </summary>
        public int GetStartNumber
        {
            get
            {
                if (StartNum == -1 && !ClosestTrackPoint(Start, ref StartNum))
                {
                    StartNum = -1;
                }
                return StartNum;
            }
        }
        /// <summary>
        /// Same resolution as GetStartNumber, applied to Finish.
        /// </summary>
        public int GetFinishNumber
        {
            get
            {
                if (FinishNum == -1 && !ClosestTrackPoint(Finish, ref FinishNum))
                {
                    FinishNum = -1;
                }
                return FinishNum;
            }
        }
        /// <summary>
        /// Works like GetStart, but when Finish is not near any point it falls back to the last
        /// center point.
        /// </summary>
        public Vector3 GetFinish
        {
            get
            {
                if (FinishNum != -1 || ClosestTrackPoint(Finish, ref FinishNum))
                {
                    return trackCenterPoint[FinishNum];
                }
                else
                {
                    FinishNum = -1;
                    return trackCenterPoint[trackCenterPoint.Count - 1];
                }
            }
        }
        /// <summary>
        /// Computes grid slot position behind the start line. The start cross-section is divided
        /// into columns + 1 equal parts from the outer edge, and slots use parts 1 to columns, so
        /// no car sits on an edge. Rows step back toward the point rowPosition + 1 behind the
        /// start. For columns 4 and position 6 the slot is column 3, row 1: three fifths of the way
        /// from outer to inner, and 2 × distanceApart back.
        /// </summary>
        public Vector3 PolePosition(int position, int columns, float distanceApart)
        {
            // 8 columns is "pretty" ---> ex. 3/4
            Vector3 PolePoint = trackOuterPoint[GetStartNumber];
            Vector3 ColumnLinedPos = (trackInnerPoint[GetStartNumber] - trackOuterPoint[GetStartNumber]) / (columns + 1);
            int columnPosition = ((position % columns) + 1);
            int rowPosition = (int)Math.Floor((double)(position / columns));

            // The point behind the start wraps to the end of the lap when the start is near index
            // 0.
            int polePoint = GetStartNumber - (rowPosition + 1);
            if (polePoint < 0)
            {
                polePoint += trackCenterPoint.Count;
            }
            Vector3 diff = Vector3.Zero;
            if (trackCenterPoint[polePoint] != trackCenterPoint[GetStartNumber])
            {
                diff = Vector3.Normalize(trackCenterPoint[polePoint] - trackCenterPoint[GetStartNumber]);
            }

            Vector3 polePosition = PolePoint + (ColumnLinedPos * columnPosition) + (diff * (rowPosition + 1) * distanceApart);


            return polePosition;
        }
        /// <summary>
        /// Finds the longest run of points heading along -Z and returns a start index 80% of the
        /// way along it. For each i between 1% and 99% of the points, it checks that both edges
        /// over the last 5 points head within 5° of -Z. When they do, the run is extended backward.
        /// The best run's ends become bestStart and bestFinish. The method also sets Start, Finish
        /// and both cached indices to the chosen point.
        /// </summary>
        private int FindStraightAway()
        {
            int bestStart = -1;
            int bestFinish = -1;
            int bestSize = 0;
            int current = 0;
            float turningDegreeLeniency = MathHelper.ToRadians(5f);
            for (int i = (int)(trackOuterPoint.Count * 0.01); i < (int)(trackOuterPoint.Count * 0.99); i++)
            {
                int pullback = i - 5;
                if (pullback < 0)
                {
                    pullback += trackOuterPoint.Count;
                }

                // -atan2(dz, dx) + π/2, wrapped into [0, 2π], equals π only when dx is 0 and dz is
                // negative, that is, for a heading along -Z. The test below accepts angles within
                // 5° of that value.
                float pastAngles = -(float)Math.Atan2(trackOuterPoint[i].Z - trackOuterPoint[pullback].Z, trackOuterPoint[i].X - trackOuterPoint[pullback].X) + MathHelper.PiOver2;
                while (pastAngles > MathHelper.Pi * 2)
                {
                    pastAngles -= MathHelper.Pi * 2;
                }
                while (pastAngles < 0f)
                {
                    pastAngles += MathHelper.Pi * 2;
                }
                float pastAnglesInside = -(float)Math.Atan2(trackInnerPoint[i].Z - trackInnerPoint[pullback].Z, trackInnerPoint[i].X - trackInnerPoint[pullback].X) + MathHelper.PiOver2;
                while (pastAnglesInside > MathHelper.Pi * 2)
                {
                    pastAnglesInside -= MathHelper.Pi * 2;
                }
                while (pastAnglesInside < 0f)
                {
                    pastAnglesInside += MathHelper.Pi * 2;
                }
                if (MathHelper.Distance(pastAnglesInside, MathHelper.Pi) < turningDegreeLeniency && MathHelper.Distance(pastAngles, MathHelper.Pi) < turningDegreeLeniency)
                {
                    current = 5;
                    bool looks = true;
                    // Extends the run back in steps of 5 while the heading from point i - current
                    // - 5 to point i stays within tolerance on both edges; current stops growing
                    // at 50.
                    while (current < 50 && looks)
                    {
                        int ahead = i - current - 5;
                        if (ahead < 0)
                        {
                            ahead += trackOuterPoint.Count;
                        }
                        float distAngles = -(float)Math.Atan2(trackOuterPoint[i].Z - trackOuterPoint[ahead].Z, trackOuterPoint[i].X - trackOuterPoint[ahead].X) + MathHelper.PiOver2;
                        while (distAngles > MathHelper.Pi * 2)
                        {
                            distAngles -= MathHelper.Pi * 2;
                        }
                        while (distAngles < 0f)
                        {
                            distAngles += MathHelper.Pi * 2;
                        }
                        float distAnglesInside = -(float)Math.Atan2(trackInnerPoint[i].Z - trackInnerPoint[ahead].Z, trackInnerPoint[i].X - trackInnerPoint[ahead].X) + MathHelper.PiOver2;
                        while (distAnglesInside > MathHelper.Pi * 2)
                        {
                            distAnglesInside -= MathHelper.Pi * 2;
                        }
                        while (distAnglesInside < 0f)
                        {
                            distAnglesInside += MathHelper.Pi * 2;
                        }
                        if (MathHelper.Distance(distAnglesInside, MathHelper.Pi) < turningDegreeLeniency && MathHelper.Distance(distAngles, MathHelper.Pi) < turningDegreeLeniency)
                        {
                            current += 5;
                        }
                        else
                        {
                            looks = false;
                        }
                    }
                }
                // Only a strictly longer run replaces the best one, so among runs of equal length
                // the earliest wins.
                if (current > bestSize)
                {
                    // bestPoint is the far end of the run, current points behind i, wrapped onto
                    // the lap.
                    int bestPoint = i - current;
                    if (bestPoint < 0)
                    {
                        bestPoint += trackOuterPoint.Count;
                    }
                    // get the "front" of the straightaway (we'd rather start at 20%)

                    pastAngles = -(float)Math.Atan2(trackOuterPoint[i].Z - trackOuterPoint[bestPoint].Z, trackOuterPoint[i].X - trackOuterPoint[bestPoint].X) + MathHelper.PiOver2;
                    while (pastAngles > MathHelper.Pi * 2)
                    {
                        pastAngles -= MathHelper.Pi * 2;
                    }
                    while (pastAngles < 0f)
                    {
                        pastAngles += MathHelper.Pi * 2;
                    }
                    bestStart = bestPoint;
                    bestFinish = i;
                    bestSize = current;
                }
            }
            // A run that crosses the end of the lap has bestFinish below bestStart, so bestFinish
            // is moved one lap ahead before the 80% point is taken. For example, bestStart 100 and
            // bestFinish 140 give 132.
            if (bestFinish < bestStart)
            {
                bestFinish += trackCenterPoint.Count;
            }
            int magnifiedFinish = (int)((bestFinish - bestStart) * 0.8) + bestStart;
            if (magnifiedFinish < 0)
            {
                magnifiedFinish += trackCenterPoint.Count;
            }
            if (magnifiedFinish >= trackCenterPoint.Count)
            {
                magnifiedFinish -= trackCenterPoint.Count;
            }
            // Clamps the result into [2, Count - 3]. When no run was found, both ends are -1, so
            // the 80% point is -1. That wraps to Count - 1 and is then clamped to Count - 3.
            if (magnifiedFinish <= 1)
            {
                magnifiedFinish = 2;
            }
            if (magnifiedFinish >= trackCenterPoint.Count - 2)
            {
                magnifiedFinish = trackCenterPoint.Count - 3;
            }
            Start = trackCenterPoint[magnifiedFinish];
            Finish = trackCenterPoint[magnifiedFinish];
            StartNum = magnifiedFinish;
            FinishNum = magnifiedFinish;


            return magnifiedFinish;
        }
        /// <summary>
        /// Chooses the start index, stores it as Start and Finish, and builds the boxes around it.
        /// A negative line picks a random stored start; any other line is clamped to the last
        /// stored start. With no stored starts the indexing throws, because Random.Next(0, 0)
        /// returns 0 and the clamp gives -1. The catch then finds a straightaway and stores it so
        /// later calls reuse it.
        /// </summary>
        public void PickStartLine(int line)
        {
            int start = 0;

            if (line < 0)
            {
                try
                {
                    start = TrackSet.customList[number].Start[FlatRedBallServices.Random.Next(0, TrackSet.customList[number].Start.Count)];
                }
                catch
                {
                    start = FindStraightAway();
                    TrackSet.customList[number].Start.Add(start);
                }
            }
            else
            {
                if (line > TrackSet.customList[number].Start.Count - 1)
                {
                    line = TrackSet.customList[number].Start.Count - 1;
                }
                try
                {
                    start = TrackSet.customList[number].Start[line];
                }
                catch
                {
                    start = FindStraightAway();
                    TrackSet.customList[number].Start.Add(start);

                }

            }
            Start = trackCenterPoint[start];
            Finish = trackCenterPoint[start];
            StartNum = start;
            FinishNum = start;
            // Each box comes from a sphere twice the start's collision radius, moved 0.99 of its
            // radius along Z: beforeStart on the +Z side and afterStart on the -Z side. With
            // collision radius 3 the sphere radius is 6, the centers sit 5.94 either side, and the
            // boxes overlap by 0.12 in Z. Driving along -Z, the direction FindStraightAway
            // prefers, passes from beforeStart into afterStart.
            BoundingSphere check = new BoundingSphere(Start, (collideSphere[start].Radius) * 2);
            check.Center.Z += check.Radius*.99f;
            beforeStart = BoundingBox.CreateFromSphere(check);

            check.Center = Start;
            check.Center.Z -= check.Radius * .99f;
            afterStart = BoundingBox.CreateFromSphere(check);
        }

        /// <summary>
        /// Sums every segment of the center line, including the closing segment from the last point
        /// to the first, and caches the result in lapDist.
        /// </summary>
        public float GetTotalDistance()
        {
            float totalDistance = Vector3.Distance(trackCenterPoint[0], trackCenterPoint[trackCenterPoint.Count - 1]);
            for (int i = 1; i < trackCenterPoint.Count; i++)
            {
                totalDistance += Vector3.Distance(trackCenterPoint[i], trackCenterPoint[i - 1]);
            }
            lapDist = totalDistance;

            return totalDistance;
        }
        /// <summary>
        /// Walks forward from low, wrapping at collideCount and adding center-line segments until
        /// it reaches high. For low 8, high 1 and 10 points it adds 8→9, 9→0 and 0→1. A high equal
        /// to low walks a full lap, and high has to be an index in range for the walk to end.
        /// </summary>
        public float GetDistanceBetween(int low, int high)
        {
            float total = 0f;
            int step = 0;
            bool Goal = true;
            while (Goal)
            {
                step++;
                // On reaching the end, step becomes -low so that low + step is 0, and the segment
                // added is the closing one from the last point to point 0.
                if (low + step >= collideCount)
                {
                    step = -low;
                    total += Vector3.Distance(trackCenterPoint[collideCount - 1], trackCenterPoint[low + step]);
                }
                else
                {
                    total += Vector3.Distance(trackCenterPoint[low + step - 1], trackCenterPoint[low + step]);
                }
                if (low + step == high)
                {
                    Goal = false;
                }
            }
            return total;
        }
        public Vector3 GetOuterPoint(int num)
        {
            return trackOuterPoint[num];
        }
        public Vector3 GetInnerPoint(int num)
        {
            return trackInnerPoint[num];
        }
        /// <summary>
        /// Wraps num + lookAhead by one lap in either direction, then returns the point that lies
        /// percent of the way from the outer edge to the inner edge there.
        /// </summary>
        public Vector3 GetLaneAtPointAhead(int num, int lookAhead, float percent)
        {

            int atPoint = num + lookAhead;
            if (atPoint >= trackCenterPoint.Count)
            {
                atPoint -= trackCenterPoint.Count;
            }
            if (atPoint < 0)
            {
                atPoint += trackCenterPoint.Count;
            }
            return GetPercentageFromOuterPoint(atPoint, percent);
        }
        /// <summary>
        /// Linear blend: 0 gives the outer edge, 1 the inner edge and 0.5 the middle. Values
        /// outside 0 to 1 extend past the edges.
        /// </summary>
        public Vector3 GetPercentageFromOuterPoint(int num, float percent)
        {
            return trackOuterPoint[num] + ((trackInnerPoint[num] - trackOuterPoint[num]) * percent);
        }
        /// <summary>
        /// Carries a position's placement relative to the track forward to a point lookAhead ahead.
        /// It measures, in the X-Z plane, the distance of pos from center num and its angle against
        /// the track heading there. At center a it starts from a point 0.75 of that distance along
        /// +Z, then rotates it around a by a's heading plus the relative angle plus a random
        /// whole-degree variation. The result keeps center a's Y.
        /// </summary>
        public Vector3 GetSamePlaceAtPointAhead(Vector3 pos, int num, int lookAhead, int degreeVariation)
        {
            //we need the angle

            int c = num + 1;
            if (c >= trackCenterPoint.Count)
            {
                c -= trackCenterPoint.Count;
            }
            if (c < 0)
            {
                c += trackCenterPoint.Count;
            }
            float angleNormal = (float)Math.Atan2(trackCenterPoint[c].Z - trackCenterPoint[num].Z, trackCenterPoint[c].X - trackCenterPoint[num].X);

            float angleOrg = (float)Math.Atan2(pos.Z - trackCenterPoint[num].Z, pos.X - trackCenterPoint[num].X);

            float comparisonAngle = (MathFunctions.AngleToAngle(angleNormal, angleOrg));

            float distBetween = Vector3.Distance(pos, trackCenterPoint[num]);


            int a = num + lookAhead;
            if (a >= trackCenterPoint.Count)
            {
                a -= trackCenterPoint.Count;
            }
            if (a < 0)
            {
                a += trackCenterPoint.Count;
            }

            int b = num + lookAhead + 1;
            if (b >= trackCenterPoint.Count)
            {
                b -= trackCenterPoint.Count;
            }
            if (b < 0)
            {
                b += trackCenterPoint.Count;
            }

            // get the angle at the point ahead
            float pastAngles = (float)Math.Atan2(trackCenterPoint[b].Z - trackCenterPoint[a].Z, trackCenterPoint[b].X - trackCenterPoint[a].X);
            Vector3 returnVector = trackCenterPoint[a];
            returnVector.Z += distBetween * 0.75f;

            float variation;
            // The upper bound of Random.Next is exclusive, hence degreeVariation + 1, giving whole
            // degrees in [-degreeVariation, degreeVariation]. A zero or negative variation adds
            // nothing.
            if (degreeVariation != 0 && degreeVariation > 0)
            {
                variation = MathHelper.ToRadians(FlatRedBallServices.Random.Next(-degreeVariation, degreeVariation + 1));
            }
            else
            {
                variation = 0f;
            }
            MathFunctions.RotatePointAroundPoint(trackCenterPoint[a].X, trackCenterPoint[a].Z, ref returnVector.X, ref returnVector.Z, pastAngles + comparisonAngle + variation);
            return returnVector;
        }

        // Pass in the position, and it will give back the number of the track center point that the position is closest to.
        // Only points within 10 * multiply of the position are considered.
        public bool ClosestTrackPoint(Vector3 pos, ref int num)
        {
            int closest = -1;
            float Dist = 10f * multiply; // if the point being tested is not within this distance, then it will not be considered...
            float testDist = (10f * multiply);

            // Linear scan that keeps the strictly nearest point, so ties go to the earlier index.
            // num is written only when a point was found. With multiply 2, only points within 20
            // units qualify.
            for (int i = 0; i < trackCenterPoint.Count; i++)
            {
                testDist = (Vector3.Distance(pos, trackCenterPoint[i]));
                if (testDist < Dist)
                {
                    closest = i;
                    Dist = testDist;
                }
            }
            if (closest != -1)
            {
                num = closest;
                return true;
            }
            else
            {
                return false;
            }
        }
        /////////////////////////////////////////////
        // rather self explanatory, we create a ball on the track (does not collide with edges). 
        // The random is complicated to keep it on the track...
        /////////////////////////////////////////////
        public Vector3 GetPointOnTrack(float radius)
        {
            //Get "number" square away from start.
            int num = 0;
            // Draws an index from 7% to just under 93% of the count, offsets it by StartNum, wraps
            // it, and passes it through its sector's AdjustForTooCloseToEdge. The loop repeats
            // until the resulting index lies between 5% and 95% of the count.
            while (num < collideCount * 0.05f || num > collideCount * 0.95f)
            {
                num = FlatRedBallServices.Random.Next((int)(collideCount * 0.07f), (int)(collideCount * 0.93f)) + (StartNum);
                if (num >= collideCount)
                {
                    num = num - collideCount;
                }
                int numSector = GetSectorEntityIsIn(num);
                num = sectors[numSector].AdjustForTooCloseToEdge(num);
            }

            Vector3 D = trackOuterPoint[num] - trackInnerPoint[num];
            // Lateral position in hundredths of a unit: radius × 200, plus a random amount below
            // 100 times the gap beyond 4 radii, truncated to whole units first. The ball therefore
            // lands between 2 radii and width - 2 radii from the inner edge; width 10 and radius 1
            // give 2.00 to 7.99 units. If that gap truncates below zero, Random.Next throws.
            int randMaxDist = ((int)(radius * 200)) + FlatRedBallServices.Random.Next((int)((Vector3.Distance(Vector3.Zero, D) - (radius * 4))) * 100);
            if (D != Vector3.Zero)
            {
                D.Normalize();
            }
            // Raises Y by radius so a ball of that radius sits on the edge-line height rather than
            // in it.
            Vector3 P = (trackInnerPoint[num] + D * randMaxDist * 0.01f);
            P.Y = P.Y + radius;

            return P;
        }

        /////////////////////////////////////////////////////////////////////
        //
        // Passed position: you pass in a position and it will tell you if it is inbounds, and out of bounds.
        // heading : the function assumes that you are inbounds, so it will also take into account your heading.
        // pos + heading : where you are going. 
        // num : (ref because it can be changed) it will set it up w/ where it was inbounds.
        /////////////////////////////////////////////

        //////////////////////////////////////////////////////////////
        public int GetFinishLineStatus(Vector3 pos)
        {
            // afterStart is tested first, so a position inside the thin overlap of the two boxes
            // reports 1.
            if (IsInAfterStart(pos))
            {
                return 1;
            }
            else if (IsInBeforeStart(pos))
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// True when the position lies in the box on the +Z side of the start line.
        /// </summary>
        public bool IsInBeforeStart(Vector3 pos)
        {
            ContainmentType st = beforeStart.Contains(pos);
            if (st == ContainmentType.Contains)
            {
                return true;
            }
            return false;
        }
        public bool IsInAfterStart(Vector3 pos)
        {
            ContainmentType st = afterStart.Contains(pos);
            if (st == ContainmentType.Contains)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Tests pos + heading against every sphere from last to first and reports the
        /// highest-numbered sphere that contains it, without using the entity's previous point. num
        /// is left unchanged when nothing contains the point.
        /// </summary>
        public bool InBoundsAnywhere(Vector3 pos, Vector3 heading, ref int num)
        {
            for (int i = collideSphere.Count - 1; i >= 0; i--)
            {
                ContainmentType ct = collideSphere[i].Contains(pos + heading);
                if (ct == ContainmentType.Contains)
                {
                    num = i;
                    return true;
                }
            }
            return false;
        }
        // num will be the number of the track that the point is nearest to
        // percent scans the "cone" 
        // 1 = found
        // -1 = not in cone, but inside the track bounds
        // 0 = outside the track bounds
        public int IsInBounds(Vector3 pos, Vector3 heading, ref int num, float percent)
        {
            // Scans from num + k down to num - k + 1, where k = (int)(collideCount × percent),
            // wrapping indices by one lap. It returns at the first hit, which is the
            // farthest-ahead sphere containing the point. With 400 spheres and percent 0.05, k is
            // 20. A percent of 0 tests nothing and goes straight to the bounds check.
            for (int i = num + (int)(collideCount * percent); i > num - (int)(collideCount * percent); i--)
            {
                int index = i;
                if (index >= collideSphere.Count)
                {
                    index -= collideSphere.Count;
                }
                if (index < 0)
                {
                    index += collideSphere.Count;
                }
                ContainmentType ct = collideSphere[index].Contains(pos + heading);
                if (ct == ContainmentType.Contains)
                {
                    num = index;
                    return 1;
                }
            }
            // Any result other than Disjoint counts here, so merely touching the layout sphere
            // also gives -1.
            if (bounds.Contains(pos + heading) != ContainmentType.Disjoint)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Wraps any index into range by repeated subtraction or addition, so -150 with 100 spheres
        /// becomes 50. The number of loop passes grows with how many laps away num is.
        /// </summary>
        public Vector3 GetPosition(int num)
        {
            if (num < collideSphere.Count)
            {
                //OK
            }
            else
            {
                while (num >= collideSphere.Count)
                {
                    num -= collideSphere.Count;
                }
            }
            while (num < 0)
            {
                num += collideSphere.Count;
            }
            return collideSphere[num].Center;
        }
        /// <summary>
        /// Same wrapping as GetPosition, but returns the collision radius at that point.
        /// </summary>
        public float GetRadius(int num)
        {
            if (num < collideSphere.Count)
            {
                //OK
            }
            else
            {
                while (num >= collideSphere.Count)
                {
                    num -= collideSphere.Count;
                }
            }
            while (num < 0)
            {
                num += collideSphere.Count;
            }
            return collideSphere[num].Radius;
        }
        /// <summary>
        /// Counts spheres, not center points. The sector, window and distance code use it as the
        /// number of points around the lap.
        /// </summary>
        public int collideCount
        {
            get { return collideSphere.Count; }
        }

        //////////////////////////////////////////////////////////////////////////
        // TrackSectors
        //////////////////////////////////////////////////////////////////////////
        #region TrackSectors

        #region Creation & Update

        private void CreateTrackSectors(int pointsPerSector)
        {
            // Splits indices 0 to collideCount - 1 into consecutive sectors of pointsPerSector (at
            // least 10), with any remainder as a shorter final sector. For 95 points and 10 per
            // sector, the loop makes [0, 9] through [80, 89] and exits with highTrack 99; the
            // check then adds [90, 94]. With exactly 100 points no extra sector is added.
            sectors = new List<TrackSector>();
            if (pointsPerSector < 10)
            {
                pointsPerSector = 10;
            }
            int highTrack = 0;
            highTrack = pointsPerSector - 1;
            for (; highTrack < collideCount; highTrack += pointsPerSector)
            {
                sectors.Add(new TrackSector(highTrack - pointsPerSector + 1, highTrack));
            }
            if (highTrack - pointsPerSector + 1 < collideCount)
            {
                sectors.Add(new TrackSector(highTrack - pointsPerSector + 1, collideCount - 1));
            }
        }

        /// <summary>
        /// Searches from the last sector down and returns the first whose range holds the point, or
        /// -1 when none does. GetPointOnTrack uses the result directly as an index.
        /// </summary>
        public int GetSectorEntityIsIn(int trackPoint)
        {
            for (int i = sectors.Count - 1; i >= 0; i--)
            {
                if (sectors[i].IsInSector(trackPoint))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Searches outward from currentSector, testing each step ahead before the same step behind
        /// and wrapping around the lap; it returns -1 if nothing matches. A sectorsToTest of -1
        /// means half the sectors, which reaches every sector from one side or the other. With 20
        /// sectors, current 3 and 2 to test, the order is 3, 3, 4, 2, 5, 1.
        /// </summary>
        public int UpdateEntitiesSector(int trackPoint, int currentSector, int sectorsToTest)
        {
            int sector = -1;
            if (sectorsToTest == -1)
            {
                sectorsToTest = sectors.Count / 2;
            }
            for (int spread = 0; spread < sectorsToTest + 1; spread++)
            {
                int sc = spread + currentSector;
                if (sc >= sectors.Count)
                {
                    sc -= sectors.Count;
                }
                if (sc < 0)
                {
                    sc += sectors.Count;
                }
                if (sectors[sc].IsInSector(trackPoint))
                {
                    sector = sc; // Note how it's possible to get a new sector _before_ using the spread up
                    return sector;
                }
                sc = currentSector - spread;
                if (sc >= sectors.Count)
                {
                    sc -= sectors.Count;
                }
                if (sc < 0)
                {
                    sc += sectors.Count;
                }
                if (sectors[sc].IsInSector(trackPoint))
                {
                    sector = sc;
                    return sector;
                }
            }
            return sector;
        }
        #endregion

        #region Manipulation
        // Make it easier to distribute avatars without exceeding MAX_AVATARS in a sector
        public void AddAvatarToSector(int pNum, int Sector)
        {
            // Forwards to the sector; Sector has to be a valid index into sectors.
            sectors[Sector].AddAvatarToSector(pNum);
        }

        public void AddTeammateToSector(int pNum, int Sector)
        {
            sectors[Sector].AddTeammateToSector(pNum);
        }
        /// <summary>
        /// Uses the power-up's own trackSector field as the index and returns the sector's result.
        /// </summary>
        public bool AddPowerUpToSector(PowerUp pUp)
        {
            return sectors[pUp.trackSector].AddPowerUpToSector(pUp);
        }
        public bool CollidesWithAnyPowerUpInSector(int Sector, Vector3 pos, float radius)
        {
            return sectors[Sector].CollidesWithAnyPowerUp(pos, radius);
        }

        public void RemoveAvatarFromSector(int pNum, int Sector)
        {
            sectors[Sector].RemoveAvatarFromSector(pNum);
        }

        public void RemoveTeammateFromSector(int pNum, int Sector)
        {
            sectors[Sector].RemoveTeammateFromSector(pNum);
        }
        public void RemovePowerUpFromSector(PowerUp pUp)
        {
            sectors[pUp.trackSector].RemovePowerUpFromSector(pUp);
        }
        public void CheckCollisionOnSector(int Sector)
        {
            sectors[Sector].CheckCollision();
        }

        public void CheckCollisionOnAllSectors()
        {
            // Runs each sector's collision check in index order.
            for(int ii = 0; ii < sectors.Count; ii++)
            {
                sectors[ii].CheckCollision();
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Editor entry for one point. A changed radius first rebuilds both edges newRadius on
        /// either side of the center, along the center-to-outer direction. Extended then moves the
        /// center to pos and keeps the edge offsets; Inner or Outer move that edge to pos and
        /// re-center between the edges. Each vertex is moved before its list entry changes, because
        /// ChangeVertex finds vertices by their old position.
        /// </summary>
        public void UpdatePoint(TrackEditorSelection editType, int pointNum, Vector3 pos, float newRadius)
        {
            Vector3 tempInner = Vector3.Zero;
            Vector3 tempOuter = Vector3.Zero;
            Vector3 inner = Vector3.Zero;
            Vector3 outer = Vector3.Zero;
            bool apply = false;
            // With the edges set newRadius on either side, the full width written back below is 2
            // × newRadius and the sphere radius becomes newRadius.
            if (newRadius != GetRadius(pointNum))
            {
                Vector3 diff = Vector3.Zero;
                if (trackOuterPoint[pointNum] != trackCenterPoint[pointNum])
                {
                    diff = Vector3.Normalize(trackOuterPoint[pointNum] - trackCenterPoint[pointNum]);
                    
                }
                ChangeVertex(trackOuterPoint[pointNum], trackCenterPoint[pointNum] + diff * newRadius);
                ChangeVertex(trackInnerPoint[pointNum], trackCenterPoint[pointNum] - diff * newRadius);
                trackOuterPoint[pointNum] = trackCenterPoint[pointNum] + diff * newRadius;
                trackInnerPoint[pointNum] = trackCenterPoint[pointNum] - diff * newRadius;
            }
            switch (editType)
            {
                case TrackEditorSelection.Extended:
                    tempInner = trackInnerPoint[pointNum] - trackCenterPoint[pointNum];
                    tempOuter = trackOuterPoint[pointNum] - trackCenterPoint[pointNum];
                    trackCenterPoint[pointNum] = pos;
                    inner = trackCenterPoint[pointNum] + tempInner;
                    outer = trackCenterPoint[pointNum] + tempOuter;
                    ChangeVertex(trackInnerPoint[pointNum], inner);
                    ChangeVertex(trackOuterPoint[pointNum], outer);
                    trackInnerPoint[pointNum] = inner;
                    trackOuterPoint[pointNum] =outer;
                    apply = true;
                    break;
                case TrackEditorSelection.Inner:
                    ChangeVertex(trackInnerPoint[pointNum], pos);
                    trackInnerPoint[pointNum] = pos;
                    trackCenterPoint[pointNum] = trackInnerPoint[pointNum] + ((trackOuterPoint[pointNum] - trackInnerPoint[pointNum]) / 2f);
                    apply = true;
                    break;
                case TrackEditorSelection.Outer:
                    ChangeVertex(trackOuterPoint[pointNum], pos);
                    trackOuterPoint[pointNum] = pos;
                    trackCenterPoint[pointNum] = trackInnerPoint[pointNum] + ((trackOuterPoint[pointNum] - trackInnerPoint[pointNum]) / 2f);
                    apply = true;
                    break;
            }
            // Selections other than the three above leave the sphere and the stored point
            // untouched, although a radius change above has already moved the edges and vertices.
            if (apply)
            {
                float rad = Vector3.Distance(trackInnerPoint[pointNum], trackOuterPoint[pointNum]);
                collideSphere[pointNum] = new BoundingSphere(trackCenterPoint[pointNum], rad / 2f);
                TrackSet.customList[number].ExtendedPoints[pointNum].Position = trackCenterPoint[pointNum];
                TrackSet.customList[number].ExtendedPoints[pointNum].Inner = trackInnerPoint[pointNum];
                TrackSet.customList[number].ExtendedPoints[pointNum].Outer = trackOuterPoint[pointNum];
                // Radius is stored as the full edge-to-edge width, matching the generators, which
                // halve it for the edge offset and the sphere.
                TrackSet.customList[number].ExtendedPoints[pointNum].Radius = rad;
            }
        }
        /// <summary>
        /// Replaces every vertex whose position equals previous exactly. When point 0 is edited
        /// this includes the repeated first pair at the end of the strip, so the closing triangles
        /// follow the edit. Any other vertex at the same position moves too.
        /// </summary>
        private void ChangeVertex(Vector3 previous, Vector3 newPos)
        {
            for (int i = 0; i < trackVertices.Length; i++)
            {
                if (trackVertices[i].Position == previous)
                {
                    trackVertices[i] .Position = newPos;
                }
            }
        }

        /// <summary>
        /// Releases the effect created in the constructor.
        /// </summary>
        void IDrawableBatch.Destroy() { basicEffect.Dispose(); }

        /// <summary>
        /// Draws the whole track as one triangle strip with the road texture. Culling is off so
        /// both faces are drawn regardless of vertex winding, and default depth testing lets the
        /// strip sort against other geometry. Both previous states are restored afterwards. A strip
        /// of n vertices has n - 2 triangles: 100 points give 202 vertices and 200 triangles.
        /// </summary>
        void IDrawableBatch.Draw(Camera camera)
        {
            RasterizerState prv = FlatRedBallServices.GraphicsDevice.RasterizerState;
            DepthStencilState previousDepthStencil = FlatRedBallServices.GraphicsDevice.DepthStencilState;
            FlatRedBallServices.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            FlatRedBallServices.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // render the track
            
            basicEffect.World = Matrix.Identity;
            // The vertices are already in world space, so World stays identity and only the
            // camera's view and projection apply.
            basicEffect.View = camera.View;
            basicEffect.Projection = camera.Projection;
            basicEffect.Texture = road;
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = false;
            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                FlatRedBallServices.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, trackVertices, 0, trackVertices.Length - 2);
            }


            FlatRedBallServices.GraphicsDevice.RasterizerState = prv;
            FlatRedBallServices.GraphicsDevice.DepthStencilState = previousDepthStencil;
        }

        void IDrawableBatch.Update() { }

        /// <summary>
        /// Update does no work, so the batch reports that it needs no per-frame update.
        /// </summary>
        bool IDrawableBatch.UpdateEveryFrame
        {
            get { return false; }
        }

        /// <summary>
        /// Placement is fixed: X and Y report 0 and ignore assignments.
        /// </summary>
        float IDrawableBatch.X
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        float IDrawableBatch.Y
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Reports a fixed Z and ignores assignments.
        /// </summary>
        float IDrawableBatch.Z
        {
            get
            {
                return -75;
            }
            set
            {
            }
        }
    }
}
