// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): PositionedObject, the base of everything
// placed in the world. Each engine update integrates velocity, acceleration, drag and rotation velocities, and an
// attached child takes its place from its parent through its Relative* values (and the parent's rotation).
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall.Instructions;
using FlatRedBall.Math;

namespace FlatRedBall
{
    public class PositionedObject
    {
        public string Name;
        public Vector3 Position, Velocity, Acceleration;
        public Vector3 RelativePosition, RelativeVelocity;
        Vector3 relativeAcceleration;
        public float Drag;
        public float RotationXVelocity, RotationYVelocity, RotationZVelocity;
        public float RelativeRotationXVelocity, RelativeRotationYVelocity, RelativeRotationZVelocity;
        public bool ParentRotationChangesPosition = true, ParentRotationChangesRotation = true;
        public PositionedObject Parent { get; private set; }
        public List<PositionedObject> Children { get; private set; } = new List<PositionedObject>();
        public InstructionList Instructions { get; private set; } = new InstructionList();
        internal List<IList> ListsBelongingTo = new List<IList>();

        float rotationX, rotationY, rotationZ, relRotationX, relRotationY, relRotationZ;

        public float X { get { return Position.X; } set { Position.X = value; } }
        public float Y { get { return Position.Y; } set { Position.Y = value; } }
        public float Z { get { return Position.Z; } set { Position.Z = value; } }
        public float XVelocity { get { return Velocity.X; } set { Velocity.X = value; } }
        public float YVelocity { get { return Velocity.Y; } set { Velocity.Y = value; } }
        public float ZVelocity { get { return Velocity.Z; } set { Velocity.Z = value; } }
        public float XAcceleration { get { return Acceleration.X; } set { Acceleration.X = value; } }
        public float YAcceleration { get { return Acceleration.Y; } set { Acceleration.Y = value; } }
        public float ZAcceleration { get { return Acceleration.Z; } set { Acceleration.Z = value; } }
        public float RelativeX { get { return RelativePosition.X; } set { RelativePosition.X = value; } }
        public float RelativeY { get { return RelativePosition.Y; } set { RelativePosition.Y = value; } }
        public float RelativeZ { get { return RelativePosition.Z; } set { RelativePosition.Z = value; } }
        public float RelativeXVelocity { get { return RelativeVelocity.X; } set { RelativeVelocity.X = value; } }
        public float RelativeYVelocity { get { return RelativeVelocity.Y; } set { RelativeVelocity.Y = value; } }
        public float RelativeZVelocity { get { return RelativeVelocity.Z; } set { RelativeVelocity.Z = value; } }
        public float RelativeXAcceleration { get { return relativeAcceleration.X; } set { relativeAcceleration.X = value; } }
        public float RelativeYAcceleration { get { return relativeAcceleration.Y; } set { relativeAcceleration.Y = value; } }
        public float RelativeZAcceleration { get { return relativeAcceleration.Z; } set { relativeAcceleration.Z = value; } }

        // rotations are kept in [0, 2pi)
        public float RotationX { get { return rotationX; } set { rotationX = MathFunctions.RegulateAngle(value); } }
        public float RotationY { get { return rotationY; } set { rotationY = MathFunctions.RegulateAngle(value); } }
        public float RotationZ { get { return rotationZ; } set { rotationZ = MathFunctions.RegulateAngle(value); } }
        public float RelativeRotationX { get { return relRotationX; } set { relRotationX = MathFunctions.RegulateAngle(value); } }
        public float RelativeRotationY { get { return relRotationY; } set { relRotationY = MathFunctions.RegulateAngle(value); } }
        public float RelativeRotationZ { get { return relRotationZ; } set { relRotationZ = MathFunctions.RegulateAngle(value); } }

        // X, then Y, then Z rotation
        public Matrix RotationMatrix
        {
            get { return Rotation(rotationX, rotationY, rotationZ); }
            set { Angles(value, out float x, out float y, out float z); RotationX = x; RotationY = y; RotationZ = z; }
        }

        static Matrix Rotation(float x, float y, float z)
        {
            return Matrix.CreateRotationX(x) * Matrix.CreateRotationY(y) * Matrix.CreateRotationZ(z);
        }

        static void Angles(Matrix m, out float x, out float y, out float z)
        {
            y = (float)System.Math.Asin(MathHelper.Clamp(-m.M13, -1, 1));
            x = (float)System.Math.Atan2(m.M23, m.M33);
            z = (float)System.Math.Atan2(m.M12, m.M11);
        }

        public void AttachTo(PositionedObject newParent, bool changeRelative)
        {
            if (Parent != null) Detach();
            if (newParent == null) return;
            Parent = newParent;
            newParent.Children.Add(this);
            if (changeRelative)
            {
                Matrix inverse = Matrix.Invert(newParent.RotationMatrix);
                RelativePosition = ParentRotationChangesPosition
                    ? Vector3.Transform(Position - newParent.Position, inverse) : Position - newParent.Position;
                if (ParentRotationChangesRotation)
                {
                    Angles(RotationMatrix * inverse, out float x, out float y, out float z);
                    RelativeRotationX = x; RelativeRotationY = y; RelativeRotationZ = z;
                }
                else { RelativeRotationX = RotationX; RelativeRotationY = RotationY; RelativeRotationZ = RotationZ; }
            }
        }

        public void Detach()
        {
            if (Parent == null) return;
            Parent.Children.Remove(this);
            Parent = null;
        }

        public void ClearRelationships()
        {
            Detach();
            foreach (PositionedObject child in Children.ToArray()) child.Detach();
        }

        public void RemoveSelfFromListsBelongingTo()
        {
            foreach (IList list in ListsBelongingTo.ToArray())
                while (list.Contains(this)) list.Remove(this);
        }

        // one step of motion: the absolute values for a free object, the relative ones for an attached one
        internal virtual void TimedActivity(float dt)
        {
            float half = dt * dt / 2;
            if (Parent == null)
            {
                Position += Velocity * dt + Acceleration * half;
                Velocity += Acceleration * dt;
                if (Drag != 0) Velocity -= Velocity * System.Math.Min(1, Drag * dt);
                if (RotationXVelocity != 0) RotationX += RotationXVelocity * dt;
                if (RotationYVelocity != 0) RotationY += RotationYVelocity * dt;
                if (RotationZVelocity != 0) RotationZ += RotationZVelocity * dt;
            }
            else
            {
                RelativePosition += RelativeVelocity * dt + relativeAcceleration * half;
                RelativeVelocity += relativeAcceleration * dt;
                if (RelativeRotationXVelocity != 0) RelativeRotationX += RelativeRotationXVelocity * dt;
                if (RelativeRotationYVelocity != 0) RelativeRotationY += RelativeRotationYVelocity * dt;
                if (RelativeRotationZVelocity != 0) RelativeRotationZ += RelativeRotationZVelocity * dt;
            }
        }

        public void ForceUpdateDependencies()
        {
            if (Parent == null) return;
            Parent.ForceUpdateDependencies();
            Matrix parentRotation = Parent.RotationMatrix;
            Position = Parent.Position + (ParentRotationChangesPosition ? Vector3.Transform(RelativePosition, parentRotation) : RelativePosition);
            if (ParentRotationChangesRotation)
                RotationMatrix = Rotation(relRotationX, relRotationY, relRotationZ) * parentRotation;
            else { rotationX = relRotationX; rotationY = relRotationY; rotationZ = relRotationZ; }
        }

        public T Clone<T>() where T : PositionedObject
        {
            T clone = (T)MemberwiseClone();
            clone.Children = new List<PositionedObject>();
            clone.ListsBelongingTo = new List<IList>();
            clone.Instructions = new InstructionList();
            if (Parent != null) Parent.Children.Add(clone);
            return clone;
        }
    }
}
