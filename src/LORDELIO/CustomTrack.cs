/*
 * Describes a race track as control points and expands them into a dense loop of samples with
 * inner and outer edges. CustomTrack can be deep-copied or built from a FlatRedBall spline, and
 * CalculateExtendedPoints regenerates ExtendedPoints from Points. GenerateTrackPoints fills each
 * segment with Catmull-Rom samples spaced by half the point's radius. It blends the widths along a
 * second spline keyed by sample index, then offsets each sample sideways to get the track edges.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall.Math.Splines;

namespace LORDELIO
{
    #region Track Points

    /// <summary>
    /// Radius is the track width at this point; ChangeRatio is the fraction of the following
    /// segment over which the width reaches the next point's radius.
    /// </summary>
    public class TrackPoint
    {
        public Vector3 Position;
        public float Radius;
        public float ChangeRatio;

        public TrackPoint() 
        {
        }

        public TrackPoint(Vector3 pos, float radius, float changeRatio)
        {
            Position = pos;
            Radius = radius;
            ChangeRatio = changeRatio;
        }
    }

    public class TrackExtendedPoint
    {
        public Vector3 Position;
        public float Radius;
        public Vector3 Inner;
        public Vector3 Outer;

        public TrackExtendedPoint() 
        {
        }

        public TrackExtendedPoint(Vector3 pos, float radius)
        {
            Position = pos;
            Radius = radius;
        }

    }

    #endregion

    public class CustomTrack 
    {
        public string Name = "Custom Track";
        public Color PathColor = Color.Red;
        public Color PointColor = Color.Blue;

        public List<TrackPoint> Points = new List<TrackPoint>();

        public List<TrackExtendedPoint> ExtendedPoints = new List<TrackExtendedPoint>();

        public List<int> Start = new List<int>();

        public CustomTrack()
        {
        }

        /// <summary>
        /// Every point is rebuilt as a new object, so editing the copy's points leaves the source
        /// track unchanged.
        /// </summary>
        public CustomTrack(CustomTrack copyFrom)
        {
            Name = copyFrom.Name;
            PathColor = copyFrom.PathColor;
            PointColor = copyFrom.PointColor;
            Points = new List<TrackPoint>();
            for (int i = 0; i < copyFrom.Points.Count; i++ )
            {
                TrackPoint newPoint = new TrackPoint(copyFrom.Points[i].Position, copyFrom.Points[i].Radius, copyFrom.Points[i].ChangeRatio);
                Points.Add(newPoint);
            }

            ExtendedPoints = new List<TrackExtendedPoint>();
            for (int i = 0; i < copyFrom.ExtendedPoints.Count; i++)
            {
                TrackExtendedPoint newPoint = new TrackExtendedPoint(copyFrom.ExtendedPoints[i].Position, copyFrom.ExtendedPoints[i].Radius);
                newPoint.Inner = copyFrom.ExtendedPoints[i].Inner;
                newPoint.Outer = copyFrom.ExtendedPoints[i].Outer;
                ExtendedPoints.Add(newPoint);
            }

            Start = new List<int>();
            for (int i = 0; i < copyFrom.Start.Count; i++)
            {
                Start.Add(copyFrom.Start[i]);
            }
        }

        public CustomTrack(Spline spline, bool SwapYZ)
        {
           Name = spline.Name;
           PathColor = spline.PathColor;
            PointColor = spline.PointColor;
            
            for (int i = 0; i < spline.Count; i++)
            {
                // With SwapYZ set, each spline position's Y and Z are exchanged; every point gets
                // the default radius and change ratio.
                if (SwapYZ)
                    Points.Add(new TrackPoint(new Vector3(spline[i].Position.X, spline[i].Position.Z, spline[i].Position.Y), TrackSet.DefaultRadius, TrackSet.DefaultChangeRatio));
                else
                    Points.Add(new TrackPoint(spline[i].Position, TrackSet.DefaultRadius, TrackSet.DefaultChangeRatio));

            }
            CalculateExtendedPoints();
        }

         public void CalculateExtendedPoints() 
        {
            ExtendedPoints = GenerateTrackPoints(Points);
        }
        private static Vector3 CR3D(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, float amount)
        {
            return new Vector3
                ()
                {
                    X = MathHelper.CatmullRom(v1.X, v2.X, v3.X, v4.X, amount),
                    Y = MathHelper.CatmullRom(v1.Y, v2.Y, v3.Y, v4.Y, amount),
                    Z = MathHelper.CatmullRom(v1.Z, v2.Z, v3.Z, v4.Z, amount)
                };
        }


        /// <summary>
        /// The sample count is the summed length of the three spans divided by the spacing, plus
        /// one. For example, spans of 5, 5 and 5 with spacing 2.5 give 7, so the amounts 0, 1/7 …
        /// 6/7 are taken, all between v2 and v3. v3 itself is left to the next segment's first
        /// sample.
        /// </summary>
        private static List<Vector3> InterpolateCR(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, float radius)
        {
            List<Vector3> returnList = new List<Vector3>();
            float points = ((Vector3.Distance(v1, v2) + Vector3.Distance(v2, v3) + Vector3.Distance(v3, v4)) / radius) + 1;
            for (int i = 0; i < points; i++)
            {
                Vector3 newPoint = CR3D(v1, v2, v3, v4, i / points);
                returnList.Add(newPoint);
            }
            return returnList;

        }


        public static List<TrackExtendedPoint> GenerateTrackPoints(List<TrackPoint> basePoints)
        {

            // In the radius spline, X and Time are a sample index and Y is a radius; this first
            // key pins index 0 to the first point's radius.
            SplinePoint sp = new SplinePoint();
            sp.Position = Vector3.Zero;
            sp.Time = 0;
            sp.Position.Y = basePoints[0].Radius;
            Spline radiusSpline = new Spline();
            
            radiusSpline.Add(sp);
            List<TrackExtendedPoint> points = new List<TrackExtendedPoint>();

            for(int i = 0; i < basePoints.Count; i++)
            {
                // A later point lying at the first point's position is skipped, so a closing point
                // that repeats the start adds no extra segment.
                if ((i == 0) || (i != 0 && basePoints[i].Position != basePoints[0].Position))
                {
                    // Neighbour indexes wrap so the track is a closed loop: with 5 points, i = 4
                    // uses previous 3, next 0 and afterNext 1.
                    int previous = i - 1;
                    int next = i + 1;
                    int afterNext = i + 2;
                    if (next >= basePoints.Count)
                        next -= basePoints.Count;
                    if (afterNext >= basePoints.Count)
                        afterNext -= basePoints.Count;
                    if (previous < 0)
                        previous += basePoints.Count;
                    List<Vector3> newPoints = InterpolateCR(basePoints[previous].Position,
                        basePoints[i].Position, basePoints[next].Position, basePoints[afterNext].Position, basePoints[i].Radius / 2);

                    for (int x = 0; x < newPoints.Count; x++)
                    {
                        points.Add(new TrackExtendedPoint(newPoints[x], basePoints[i].Radius));
                    }
                    // A ratio other than 1 adds a key at c + n × ChangeRatio, where c is the
                    // sample count before this segment and n is its sample count. For example, c =
                    // 20, n = 10 and ratio 0.5 put the next point's radius at index 25 as well as
                    // at 30.
                    if (basePoints[i].ChangeRatio != 1) {

                        sp = new SplinePoint();
                        sp.Position = new Vector3(points.Count - (newPoints.Count - (newPoints.Count * basePoints[i].ChangeRatio)), basePoints[next].Radius, 0);
                        sp.Time = points.Count - (newPoints.Count - (newPoints.Count * basePoints[i].ChangeRatio));
                        radiusSpline.Add(sp);
                    }

                    // The segment's end key carries the next point's radius, so the width arrives
                    // at the value of the point the segment leads to.
                    sp = new SplinePoint();
                    sp.Position = new Vector3(points.Count, basePoints[next].Radius, 0);
                    sp.Time = points.Count;
                    radiusSpline.Add(sp);


                }

            }
            radiusSpline.CalculateAccelerations();
            radiusSpline.CalculateVelocities();

            float radius = 1;
            // Each sample's width is read from the radius spline at its own index, and the edges
            // sit half that width to either side.
            for (int i = 0; i < points.Count; i++)
            {
                points[i].Radius = radiusSpline.GetPositionAtTime(i).Y;
                radius = points[i].Radius / 2;

                Vector3 forward = Vector3.Zero;
                if (i + 1 >= points.Count)
                {
                    forward = points[i + 1 - points.Count].Position - points[i].Position;
                }
                else
                {
                    forward = points[i + 1].Position - points[i].Position;
                }

                if (forward != Vector3.Zero)
                {
                    forward.Normalize();
                }

                // Crossing world up with the direction to the next sample (the last sample wraps
                // to the first) gives a horizontal sideways vector. If that direction is vertical
                // or zero, left is zero and both edges equal Position.
                Vector3 left = Vector3.Cross(new Vector3(0, 1, 0), forward);
                if (left != Vector3.Zero)
                {
                    left.Normalize();
                }
                points[i].Outer = points[i].Position + (left * radius);
                points[i].Inner = points[i].Position - (left * radius);
            }
            return points;
        }

    }
}
