// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): FlatRedBall.Math - MathFunctions,
// PositionedObjectList (a two-way list: an object knows the lists that hold it), IPositionable, IUpdateable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FlatRedBall.Math
{
    public static class MathFunctions
    {
        public const float TwoPi = (float)(System.Math.PI * 2);

        // the angle in [0, 2pi)
        public static float RegulateAngle(float angle)
        {
            angle %= TwoPi;
            return angle < 0 ? angle + TwoPi : angle;
        }

        public static void RegulateAngle(ref float angle) { angle = RegulateAngle(angle); }

        // the shortest signed turn from angle1 to angle2, in (-pi, pi]
        public static float AngleToAngle(float angle1, float angle2)
        {
            float d = RegulateAngle(angle2 - angle1);
            return d > System.Math.PI ? d - TwoPi : d;
        }

        public static void RotatePointAroundPoint(float xBase, float yBase, ref float x, ref float y, float radiansToChangeBy)
        {
            double dx = x - xBase, dy = y - yBase, c = System.Math.Cos(radiansToChangeBy), s = System.Math.Sin(radiansToChangeBy);
            x = (float)(xBase + dx * c - dy * s);
            y = (float)(yBase + dx * s + dy * c);
        }
    }

    public class PositionedObjectList<T> : Collection<T> where T : PositionedObject
    {
        public T FindByName(string name)
        {
            foreach (T item in this)
                if (item != null && item.Name == name) return item;
            return null;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item != null) item.ListsBelongingTo.Add(this);
        }

        protected override void SetItem(int index, T item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            if (item != null && !Contains(item)) item.ListsBelongingTo.Remove(this);
        }

        protected override void ClearItems()
        {
            foreach (T item in this) item?.ListsBelongingTo.Remove(this);
            base.ClearItems();
        }
    }
}

namespace FlatRedBall.Math.Spatial
{
    public interface IPositionable
    {
        float X { get; set; }
        float Y { get; set; }
        float Z { get; set; }
    }
}

namespace FlatRedBall
{
    public interface IUpdateable
    {
        void Update();
        bool UpdateEveryFrame { get; }
    }
}
