// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): FlatRedBall.Math.Geometry - the shapes
// (not drawn) and ShapeManager. CollideAgainstMove pushes two overlapping shapes apart; CollideAgainstBounce also
// reflects their velocities. The masses share out the push: a shape of mass 0 against one of mass 1 takes all of it.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FlatRedBall.Math.Geometry
{
    /// <summary>
    /// Circle here has no Radius and no collision methods, unlike FlatRedBall's Circle, so it
    /// carries only the position and motion of a PositionedObject.
    /// </summary>
    public class Circle : PositionedObject
    {
    }

    public class Line : PositionedObject
    {
        public Vector3 AbsolutePoint1, AbsolutePoint2;
    }

    public class AxisAlignedCube : PositionedObject
    {
        public float ScaleX = 1, ScaleY = 1, ScaleZ = 1;
        public Color Color = Color.White;
        public bool Visible = true;
    }

    public class Sphere : PositionedObject
    {
        public float Radius = 1;
        public Color Color = Color.White;
        public bool Visible = true;

        public bool CollideAgainstMove(Sphere other, float thisMass, float otherMass)
        {
            return Separate(other, SphereNormal(other, out float overlap), overlap, thisMass, otherMass);
        }

        public bool CollideAgainstMove(AxisAlignedCube cube, float thisMass, float otherMass)
        {
            return Separate(cube, CubeNormal(cube, out float overlap), overlap, thisMass, otherMass);
        }

        public bool CollideAgainstBounce(Sphere other, float thisMass, float otherMass, float elasticity)
        {
            Vector3 normal = SphereNormal(other, out float overlap);
            return Separate(other, normal, overlap, thisMass, otherMass) && Bounce(other, normal, thisMass, otherMass, elasticity);
        }

        public bool CollideAgainstBounce(AxisAlignedCube cube, float thisMass, float otherMass, float elasticity)
        {
            Vector3 normal = CubeNormal(cube, out float overlap);
            return Separate(cube, normal, overlap, thisMass, otherMass) && Bounce(cube, normal, thisMass, otherMass, elasticity);
        }

        // the direction from the other shape to this one, and how deep they overlap (<= 0: apart)
        Vector3 SphereNormal(Sphere other, out float overlap)
        {
            Vector3 between = Position - other.Position;
            float distance = between.Length();
            overlap = Radius + other.Radius - distance;
            return distance > 0 ? between / distance : Vector3.UnitX;
        }

        Vector3 CubeNormal(AxisAlignedCube cube, out float overlap)
        {
            Vector3 half = new Vector3(cube.ScaleX, cube.ScaleY, cube.ScaleZ);
            Vector3 closest = Vector3.Clamp(Position, cube.Position - half, cube.Position + half);
            Vector3 outward = Position - closest;
            float distance = outward.Length();
            if (distance > 0)
            {
                overlap = Radius - distance;
                return outward / distance;
            }
            // the centre is inside: leave through the nearest face
            Vector3 local = Position - cube.Position;
            Vector3 depth = half - new Vector3(System.Math.Abs(local.X), System.Math.Abs(local.Y), System.Math.Abs(local.Z));
            if (depth.X <= depth.Y && depth.X <= depth.Z) { overlap = Radius + depth.X; return new Vector3(local.X < 0 ? -1 : 1, 0, 0); }
            if (depth.Y <= depth.Z) { overlap = Radius + depth.Y; return new Vector3(0, local.Y < 0 ? -1 : 1, 0); }
            overlap = Radius + depth.Z;
            return new Vector3(0, 0, local.Z < 0 ? -1 : 1);
        }

        // this shape's share of a push or a change of velocity
        static float Share(float thisMass, float otherMass)
        {
            return thisMass + otherMass == 0 ? 0.5f : otherMass / (thisMass + otherMass);
        }

        bool Separate(PositionedObject other, Vector3 normal, float overlap, float thisMass, float otherMass)
        {
            if (overlap <= 0) return false;
            float share = Share(thisMass, otherMass);
            Position += normal * overlap * share;
            other.Position -= normal * overlap * (1 - share);
            return true;
        }

        bool Bounce(PositionedObject other, Vector3 normal, float thisMass, float otherMass, float elasticity)
        {
            float approach = Vector3.Dot(Velocity - other.Velocity, normal);
            if (approach < 0)
            {
                float share = Share(thisMass, otherMass), change = -(1 + elasticity) * approach;
                Velocity += normal * change * share;
                other.Velocity -= normal * change * (1 - share);
            }
            return true;
        }
    }

    public static class ShapeManager
    {
        internal static readonly List<Sphere> Spheres = new List<Sphere>();

        public static Sphere AddSphere()
        {
            Sphere sphere = new Sphere();
            Spheres.Add(sphere);
            return sphere;
        }

        public static void Remove(Sphere sphere)
        {
            Spheres.Remove(sphere);
            sphere.RemoveSelfFromListsBelongingTo();
        }
    }
}
