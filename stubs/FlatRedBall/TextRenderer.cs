// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): how a Text is measured and drawn -
// DejaVu Sans through FontStashSharp, projected through a camera. The em of the font is Scale world units
// high, and Spacing / Scale stretches it sideways.
using System.Collections.Generic;
using System.IO;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlatRedBall.Graphics
{
    internal static class TextRenderer
    {
        /// <summary>
        /// Glyphs come from this one TrueType file, read when first needed, whereas FlatRedBall's
        /// Text draws from a BitmapFont.
        /// </summary>
        const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        const int MeasureSize = 64;
        static FontSystem fontSystem;
        static SpriteBatch spriteBatch;
        static Texture2D white;

        static FontSystem Fonts
        {
            get
            {
                if (fontSystem == null)
                {
                    fontSystem = new FontSystem();
                    fontSystem.AddFont(File.ReadAllBytes(FontFile));
                }
                return fontSystem;
            }
        }

        // the width of one line in world units
        internal static float Width(string line, float spacing)
        {
            if (string.IsNullOrEmpty(line)) return 0;
            return Fonts.GetFont(MeasureSize).MeasureString(line).X * spacing / MeasureSize;
        }

        // GraphicsDevice.Clear would clear the whole screen, not only the camera's viewport
        internal static void Fill(GraphicsDevice device, Color color)
        {
            Begin(device, BlendState.Opaque);
            spriteBatch.Draw(white, new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height), color);
            spriteBatch.End();
        }

        static void Begin(GraphicsDevice device, BlendState blend)
        {
            if (spriteBatch == null)
            {
                spriteBatch = new SpriteBatch(device);
                white = new Texture2D(device, 1, 1);
                white.SetData(new[] { Color.White });
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, blend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
        }

        internal static void Draw(GraphicsDevice device, Camera camera, IEnumerable<Text> texts)
        {
            Viewport viewport = camera.GetViewport();
            Viewport local = new Viewport(0, 0, viewport.Width, viewport.Height);
            Matrix view = camera.View, projection = camera.Projection;
            List<Text> visible = new List<Text>();
            foreach (Text text in texts)
                if (text.Visible && text.Alpha > 0 && !string.IsNullOrEmpty(text.DisplayText) && text.Scale > 0) visible.Add(text);
            if (visible.Count == 0) return;
            // farthest first
            visible.Sort((a, b) => Vector3.Transform(a.Position, view).Z.CompareTo(Vector3.Transform(b.Position, view).Z));
            Begin(device, BlendState.AlphaBlend);
            foreach (Text text in visible) DrawText(text, local, view, projection);
            spriteBatch.End();
        }

        static void DrawText(Text text, Viewport viewport, Matrix view, Matrix projection)
        {
            Matrix rotation = text.RotationMatrix;
            Vector3 right = Vector3.Transform(Vector3.UnitX, rotation), up = Vector3.Transform(Vector3.UnitY, rotation);
            Vector3 origin = viewport.Project(text.Position, projection, view, Matrix.Identity);
            if (origin.Z < 0 || origin.Z > 1) return;
            Vector2 screenRight = Flat(viewport.Project(text.Position + right, projection, view, Matrix.Identity)) - Flat(origin);
            Vector2 screenDown = Flat(origin) - Flat(viewport.Project(text.Position + up, projection, view, Matrix.Identity));
            float pixelsPerUnit = screenDown.Length();
            int size = (int)MathHelper.Clamp(text.Scale * pixelsPerUnit, 4, 256);
            SpriteFontBase font = Fonts.GetFont(size);
            Vector2 scale = new Vector2(text.Spacing * screenRight.Length() / size, text.Scale * pixelsPerUnit / size);
            float angle = (float)System.Math.Atan2(screenRight.Y, screenRight.X);
            Color color = new Color(text.Red, text.Green, text.Blue) * text.Alpha;

            string[] lines = text.Lines;
            float lineDistance = text.NewLineDistance;
            float height = text.Scale + (lines.Length - 1) * lineDistance;
            float top = text.VerticalAlignment == VerticalAlignment.Top ? 0
                : text.VerticalAlignment == VerticalAlignment.Center ? height / 2 : height;
            for (int i = 0; i < lines.Length; i++)
            {
                float width = Width(lines[i], text.Spacing);
                float left = text.HorizontalAlignment == HorizontalAlignment.Left ? 0
                    : text.HorizontalAlignment == HorizontalAlignment.Center ? -width / 2 : -width;
                Vector3 corner = text.Position + right * left + up * (top - i * lineDistance);
                Vector3 at = viewport.Project(corner, projection, view, Matrix.Identity);
                font.DrawText(spriteBatch, lines[i], Flat(at), color, angle, Vector2.Zero, scale);
            }
        }

        static Vector2 Flat(Vector3 v) { return new Vector2(v.X, v.Y); }
    }
}
