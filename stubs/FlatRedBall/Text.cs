// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): FlatRedBall.Graphics - Text, TextManager,
// Layer, BitmapFont, Renderer and the enums the game names. Texts are drawn with DejaVu Sans (see TextRenderer).
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Math;

namespace FlatRedBall.Graphics
{
    public enum ColorOperation { Texture, Color, Modulate, Modulate2X, InverseTexture }
    public enum HorizontalAlignment { Left, Center, Right }
    public enum VerticalAlignment { Top, Center, Bottom }

    public static class Renderer
    {
        public static bool UseRenderTargets = true;
    }

    public interface IDrawableBatch
    {
        float X { get; set; }
        float Y { get; set; }
        float Z { get; set; }
        bool UpdateEveryFrame { get; }
        void Draw(Camera camera);
        void Update();
        void Destroy();
    }

    public class Layer
    {
        public string Name;
        public SpriteList Sprites { get; } = new SpriteList();
        public PositionedObjectList<Text> Texts { get; } = new PositionedObjectList<Text>();
    }

    // the game's bitmap fonts; their page is loaded like any texture (a blank placeholder when missing),
    // the letters themselves are drawn with DejaVu Sans
    public class BitmapFont
    {
        internal readonly Texture2D Texture;

        public BitmapFont(string textureFile, string fontFile, string contentManagerName)
        {
            Texture = FlatRedBallServices.Load<Texture2D>(textureFile, contentManagerName);
        }
    }

    // Scale is the letter (em) height and Spacing the letter advance scale, both in world units
    public class Text : PositionedObject
    {
        float alpha = 1;
        float? newLineDistance;
        public string DisplayText = "";
        public BitmapFont Font;
        public float Scale = 1, Spacing = 1, ScaleVelocity, SpacingVelocity;
        public float Red = 1, Green = 1, Blue = 1, AlphaRate;
        public bool Visible = true;
        public HorizontalAlignment HorizontalAlignment = HorizontalAlignment.Left;
        public VerticalAlignment VerticalAlignment = VerticalAlignment.Center;
        // the layer TextManager put it on: it stays off the world even when that layer's camera is gone
        internal Layer Layer;

        public Text() { }
        public Text(BitmapFont font) { Font = font; }

        public float Alpha { get { return alpha; } set { alpha = MathHelper.Clamp(value, 0, 1); } }
        // Scale and Spacing start at 1 each (the game multiplies both); until set, NewLineDistance is 1.4 * Scale
        public float NewLineDistance { get { return newLineDistance ?? Scale * 1.4f; } set { newLineDistance = value; } }

        // half the width of the widest line, and half the height of the block of lines
        public float ScaleX
        {
            get { float w = 0; foreach (string line in Lines) w = System.Math.Max(w, TextRenderer.Width(line, Spacing)); return w / 2; }
        }
        public float ScaleY { get { return (Scale + (Lines.Length - 1) * NewLineDistance) / 2; } }

        internal string[] Lines { get { return (DisplayText ?? "").Replace("\r", "").Split('\n'); } }

        internal override void TimedActivity(float dt)
        {
            base.TimedActivity(dt);
            if (AlphaRate != 0) Alpha += AlphaRate * dt;
            Scale += ScaleVelocity * dt;
            if (SpacingVelocity != 0) Spacing += SpacingVelocity * dt;
        }

        // breaks the lines between words so that no line is wider than maxWidth world units
        public void InsertNewLines(float maxWidth)
        {
            StringBuilder result = new StringBuilder();
            foreach (string line in Lines)
            {
                if (result.Length > 0) result.Append('\n');
                string current = null; // null until the line has its first word, so leading spaces stay
                foreach (string word in line.Split(' '))
                {
                    string candidate = current == null ? word : current + " " + word;
                    if (!string.IsNullOrWhiteSpace(current) && TextRenderer.Width(candidate, Spacing) > maxWidth)
                    {
                        result.Append(current).Append('\n');
                        current = word;
                    }
                    else current = candidate;
                }
                result.Append(current);
            }
            DisplayText = result.ToString();
        }

        public Text Clone()
        {
            Text clone = Clone<Text>();
            clone.Layer = null;
            return clone;
        }
    }

    public static class TextManager
    {
        internal static readonly List<Text> Texts = new List<Text>();

        public static Text AddText(Text text)
        {
            if (!Texts.Contains(text)) Texts.Add(text);
            return text;
        }

        public static Text AddText(Text text, Layer layer)
        {
            AddToLayer(text, layer);
            return text;
        }

        public static void AddToLayer(Text text, Layer layer)
        {
            AddText(text);
            foreach (Layer other in SpriteManager.AllLayers())
                if (other != layer) other.Texts.Remove(text);
            if (layer != null && !layer.Texts.Contains(text)) layer.Texts.Add(text);
            text.Layer = layer;
        }

        public static void RemoveText(Text text)
        {
            if (text == null) return;
            Texts.Remove(text);
            text.Layer = null;
            text.RemoveSelfFromListsBelongingTo();
        }
    }
}
