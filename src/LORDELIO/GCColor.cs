/*
 * Wraps an XNA Color in two forms: float channels scaled to 0..1 and the original 0..255 integers.
 * It returns vector copies built from the float form.
 */
using Microsoft.Xna.Framework;

namespace LORDELIO
{
    public class GCColor
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public int r;
        public int g;
        public int b;
        public int a;

        private Vector3 v3;
        private Vector4 v4;

        public GCColor(Microsoft.Xna.Framework.Color color)
        {
            // Divides each byte by 255, so 128 becomes about 0.502. The integer fields keep the
            // raw bytes and are not refreshed if the floats change later.
            R = color.R / 255.0f;
            G = color.G / 255.0f;
            B = color.B / 255.0f;
            A = color.A / 255.0f;

            r = color.R;
            g = color.G;
            b = color.B;
            a = color.A;

            v3.X = R;
            v3.Y = G;
            v3.Z = B;
            v4.X = R;
            v4.Y = G;
            v4.Z = B;
            v4.W = A;
        }    

        /// <summary>
        /// Rebuilds the vector from the public float fields on every call, so later edits to R, G
        /// and B show up.
        /// </summary>
        public Vector3 ToVector3()
        {
            v3.X = R;
            v3.Y = G;
            v3.Z = B;

            return v3;
        }

        public Vector4 ToVector4()
        {
            v4.X = R;
            v4.Y = G;
            v4.Z = B;
            v4.W = A;

            return v4;
        }

        public override string ToString()
        {
            return "{ R=" + r + ", G=" + g + ", B=" + b + " }";
        }

        /// <summary>
        /// Compares only r, g and b and ignores alpha. The exact type check sends subclasses and
        /// other types to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj.GetType() == typeof(GCColor))
            {
                GCColor c = (GCColor)obj;

                if (c.r == r && c.g == g && c.b == b)
                    return true;

                return false;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Packs the channels into 24 bits, so (255, 128, 0) gives 0xFF8000.
            return (r << 16) | (g << 8) | b;
        }
    }
}
