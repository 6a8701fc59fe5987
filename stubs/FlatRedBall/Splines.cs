// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): FlatRedBall.Math.Splines - a spline is a
// list of timed points; between two points the position follows p + v*t + a*t*t/2 from the earlier point.
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace FlatRedBall.Math.Splines
{
    public class SplinePoint
    {
        public Vector3 Position, Velocity, Acceleration;
        public double Time;
    }

    public class Spline : List<SplinePoint>
    {
        public string Name;
        public Color PathColor = Color.White, PointColor = Color.White;

        // each point's velocity from its neighbours
        public void CalculateVelocities()
        {
            for (int i = 0; i < Count; i++)
            {
                SplinePoint before = this[System.Math.Max(i - 1, 0)], after = this[System.Math.Min(i + 1, Count - 1)];
                double time = after.Time - before.Time;
                this[i].Velocity = time > 0 ? (after.Position - before.Position) / (float)time : Vector3.Zero;
            }
        }

        // each point's acceleration, so that from its position and velocity it reaches the next point in time
        public void CalculateAccelerations()
        {
            for (int i = 0; i + 1 < Count; i++)
            {
                float time = (float)(this[i + 1].Time - this[i].Time);
                if (time > 0)
                    this[i].Acceleration = (this[i + 1].Position - this[i].Position - this[i].Velocity * time) * 2 / (time * time);
            }
        }

        public Vector3 GetPositionAtTime(double time)
        {
            if (Count == 0) return Vector3.Zero;
            int i = 0;
            while (i + 1 < Count && this[i + 1].Time <= time) i++;
            SplinePoint point = this[i];
            float t = (float)(time - point.Time);
            if (i + 1 == Count || t < 0) return point.Position;
            return point.Position + point.Velocity * t + point.Acceleration * (t * t / 2);
        }

        // <SplineList><Spline><Name/><Point><Time/><X/><Y/><Z/></Point>...</Spline>...</SplineList>
        internal static List<Spline> Read(string file)
        {
            List<Spline> splines = new List<Spline>();
            foreach (XElement element in XDocument.Load(file).Root.Elements("Spline"))
            {
                Spline spline = new Spline { Name = (string)element.Element("Name") };
                foreach (XElement p in element.Elements("Point"))
                    spline.Add(new SplinePoint
                    {
                        Time = double.Parse((string)p.Element("Time") ?? "0", CultureInfo.InvariantCulture),
                        Position = new Vector3(Number(p, "X"), Number(p, "Y"), Number(p, "Z"))
                    });
                splines.Add(spline);
            }
            return splines;
        }

        static float Number(XElement e, string name)
        {
            return float.Parse((string)e.Element(name) ?? "0", CultureInfo.InvariantCulture);
        }
    }
}
