/*
 * Static geometry helpers for a 2D game: inclusive point-in-box tests for sprites and text,
 * segment-to-segment intersection in the XY or the XZ plane, and an angle difference forced to
 * turn one way. GetLineIntersect converts two line objects to vectors and hands them to the XY
 * intersection routine. No state is kept, so every method depends only on its arguments and on
 * library values.
 */
namespace LORDELIO
{
    public class Algebra
    {
        public Algebra()
        {
        }

        /// <summary>
        /// Treats ScaleX and ScaleY as half-widths around the sprite's position and includes the
        /// edges. A sprite at (10, 5) with ScaleX 2 and ScaleY 1 covers x 8..12 and y 4..6, so (12,
        /// 6) counts as inside.
        /// </summary>
        public static bool IsPointInside(float x, float y, FlatRedBall.Sprite sprite)
        {
            float yTop = sprite.Position.Y + sprite.ScaleY;
            float yBottom = sprite.Position.Y - sprite.ScaleY;
            float xLeft = sprite.Position.X - sprite.ScaleX;
            float xRight = sprite.Position.X + sprite.ScaleX;

            if (x >= xLeft && x <= xRight && y >= yBottom && y <= yTop)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the box from the text's alignment. Its height is 2 * ScaleY and its width is
        /// Spacing * (DisplayText.Length + 1), and the position sits at the matching edge or at the
        /// centre. An alignment value that matches no case leaves that axis at its zero defaults.
        /// </summary>
        public static bool IsPointInside(float x, float y, FlatRedBall.Graphics.Text text)
        {
            float yTop = 0, yBottom = 0, xLeft = 0, xRight = 0;
            switch (text.VerticalAlignment)
            {
                case FlatRedBall.Graphics.VerticalAlignment.Center:
                    yTop = text.Position.Y + text.ScaleY;
                    yBottom = text.Position.Y - text.ScaleY;
                    break;
                case FlatRedBall.Graphics.VerticalAlignment.Bottom:
                    yTop = text.Position.Y + text.ScaleY * 2.0f;
                    yBottom = text.Position.Y;
                    break;
                case FlatRedBall.Graphics.VerticalAlignment.Top:
                    yTop = text.Position.Y;
                    yBottom = text.Position.Y - text.ScaleY * 2.0f;
                    break;
            }

            // Width example: Spacing 1 and the text "abc" give 1 * (3 + 1) = 4. Center then spans
            // X - 2 to X + 2, and Left spans X to X + 4.
            switch (text.HorizontalAlignment)
            {
                case FlatRedBall.Graphics.HorizontalAlignment.Center:
                    xLeft = text.Position.X - ((text.Spacing * (text.DisplayText.Length+1)) / 2);
                    xRight = text.Position.X + ((text.Spacing * (text.DisplayText.Length + 1))/ 2);
                    break;
                case FlatRedBall.Graphics.HorizontalAlignment.Left:
                    xLeft = text.Position.X;
                    xRight = text.Position.X + (text.Spacing * (text.DisplayText.Length + 1));
                    break;
                case FlatRedBall.Graphics.HorizontalAlignment.Right:
                    xLeft = text.Position.X - (text.Spacing * (text.DisplayText.Length + 1));
                    xRight = text.Position.X;
                    break;
            }

            if (x >= xLeft && x <= xRight && y >= yBottom && y <= yTop)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Narrows each line's absolute endpoints to float and delegates to the XY routine, so the
        /// Z values play no part and result.Z is always 0.
        /// </summary>
        public static bool GetLineIntersect(FlatRedBall.Math.Geometry.Line line1, FlatRedBall.Math.Geometry.Line line2, out Microsoft.Xna.Framework.Vector3 result)
        {
            return IntersectionOfTwoLines(
                new Microsoft.Xna.Framework.Vector3((float)line1.AbsolutePoint1.X, (float)line1.AbsolutePoint1.Y, (float)line1.AbsolutePoint1.Z),
                new Microsoft.Xna.Framework.Vector3((float)line1.AbsolutePoint2.X, (float)line1.AbsolutePoint2.Y, (float)line1.AbsolutePoint2.Z),
                new Microsoft.Xna.Framework.Vector3((float)line2.AbsolutePoint1.X, (float)line2.AbsolutePoint1.Y, (float)line2.AbsolutePoint1.Z),
                new Microsoft.Xna.Framework.Vector3((float)line2.AbsolutePoint2.X, (float)line2.AbsolutePoint2.Y, (float)line2.AbsolutePoint2.Z),
                out result);
        }

        /// <summary>
        /// Uses the same parametric segment test as IntersectionOfTwoLines, with Z in place of Y,
        /// and result.Y is always 0.
        /// </summary>
        public static bool IntersectionOfTwoLinesXZ(Microsoft.Xna.Framework.Vector3 a, Microsoft.Xna.Framework.Vector3 b, Microsoft.Xna.Framework.Vector3 c, Microsoft.Xna.Framework.Vector3 d, out Microsoft.Xna.Framework.Vector3 result)
        {
            double r;
            {
                // This is the 2D cross product of b - a and d - c. It is zero for parallel or
                // collinear segments, or for a segment of zero length. In those cases no single
                // crossing exists, so the method returns false even when collinear segments
                // overlap.
                double numerator = ((b.X - a.X) * (d.Z - c.Z) - (b.Z - a.Z) * (d.X - c.X));
                if (numerator == 0)
                {
                    result = Microsoft.Xna.Framework.Vector3.Zero;
                    return false;
                }

                double rnumerator = ((a.Z - c.Z) * (d.X - c.X) - (a.X - c.X) * (d.Z - c.Z));
                // r is the fraction along a-to-b where the crossing lies: 0 at a and 1 at b.
                r = rnumerator / numerator;
            }

            double s;
            {
                double numerator = ((b.X - a.X) * (d.Z - c.Z) - (b.Z - a.Z) * (d.X - c.X));
                if (numerator == 0)
                {
                    result = Microsoft.Xna.Framework.Vector3.Zero;
                    return false;
                }

                double snumerator = ((a.Z - c.Z) * (b.X - a.X) - (a.X - c.X) * (b.Z - a.Z));
                s = snumerator / numerator;
            }

            // Both fractions must lie in 0..1 for the crossing to be on both segments. The
            // endpoints are included, so segments that only touch count.
            if (r < 0 || r > 1 || s < 0 || s > 1)
            {
                result = Microsoft.Xna.Framework.Vector3.Zero;
                return false;
            }


            result = Microsoft.Xna.Framework.Vector3.Zero;
            result.X = (float)(a.X + r * (b.X - a.X));
            result.Z = (float)(a.Z + r * (b.Z - a.Z));
            return true;
        }

        public static bool IntersectionOfTwoLines(Microsoft.Xna.Framework.Vector3 a, Microsoft.Xna.Framework.Vector3 b, Microsoft.Xna.Framework.Vector3 c, Microsoft.Xna.Framework.Vector3 d, out Microsoft.Xna.Framework.Vector3 result)
        {
            double r;
            {
                double numerator = ((b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X));
                if (numerator == 0)
                {
                    result = Microsoft.Xna.Framework.Vector3.Zero;
                    return false;
                }

                double rnumerator = ((a.Y - c.Y) * (d.X - c.X) - (a.X - c.X) * (d.Y - c.Y));
                r = rnumerator / numerator;
            }

            double s;
            {
                double numerator = ((b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X));
                if (numerator == 0)
                {
                    result = Microsoft.Xna.Framework.Vector3.Zero;
                    return false;
                }

                double snumerator = ((a.Y - c.Y) * (b.X - a.X) - (a.X - c.X) * (b.Y - a.Y));
                s = snumerator / numerator;
            }

            if (r < 0 || r > 1 || s < 0 || s > 1)
            {
                result = Microsoft.Xna.Framework.Vector3.Zero;
                return false;
            }


            // Example: a=(0,0), b=(2,2), c=(0,2), d=(2,0) give a denominator of 2*(0-2) - 2*(2-0)
            // = -8. Both numerators are (0-2)*2 - 0 = -4, so r = s = 0.5 and the result is (1, 1,
            // 0).
            result = Microsoft.Xna.Framework.Vector3.Zero;
            result.X = (float)(a.X + r * (b.X - a.X));
            result.Y = (float)(a.Y + r * (b.Y - a.Y));
            return true;
        }

        /// <summary>
        /// A direction of zero keeps AngleToAngle's signed difference unchanged. A positive
        /// direction adds whole turns until it is non-negative, and a negative one subtracts them
        /// until it is non-positive. For example, -π/2 with a positive direction becomes 3π/2.
        /// </summary>
        public static float AngleToAngleWithDirection(float angle1, float angle2, float direction)
        {
            
            float angle = FlatRedBall.Math.MathFunctions.AngleToAngle(angle1, angle2);

            if (direction == 0.0f)
                return angle;
            else if (direction > 0.0f)
            {
                if(angle >= 0)
                    return angle;

                while (angle < 0)
                    angle += FlatRedBall.Math.MathFunctions.TwoPi;
                    
                return angle;
            }

            if (angle <= 0.0f)
                return angle;

            while (angle > 0)
                angle -= FlatRedBall.Math.MathFunctions.TwoPi;
            
            return angle;
        }

        
    }
}
