// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): Scene - named Sprites and Texts read from a
// .scnx layout file (<SpriteEditorScene> with <Sprite> and <Text> children; see the contract in the README).
using System;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Graphics;
using FlatRedBall.Math;

namespace FlatRedBall
{
    /// <summary>
    /// Keeps only Sprites and Texts, while FlatRedBall's Scene also holds sprite grids, sprite
    /// frames and positioned models; Read likewise skips every child element other than Sprite and
    /// Text.
    /// </summary>
    public class Scene
    {
        public SpriteList Sprites { get; } = new SpriteList();
        public PositionedObjectList<Text> Texts { get; } = new PositionedObjectList<Text>();

        public void AddToManagers(Layer layer)
        {
            foreach (Sprite sprite in Sprites) SpriteManager.AddToLayer(sprite, layer);
            foreach (Text text in Texts) TextManager.AddToLayer(text, layer);
        }

        // attaches the scene's free objects
        public void AttachTo(PositionedObject parent, bool changeRelative)
        {
            foreach (Sprite sprite in Sprites) if (sprite.Parent == null) sprite.AttachTo(parent, changeRelative);
            foreach (Text text in Texts) if (text.Parent == null) text.AttachTo(parent, changeRelative);
        }

        public Scene Clone()
        {
            Scene clone = new Scene();
            foreach (Sprite sprite in Sprites) clone.Sprites.Add(sprite.Clone<Sprite>());
            foreach (Text text in Texts) clone.Texts.Add(text.Clone());
            return clone;
        }

        internal static Scene Read(string file, string contentManagerName)
        {
            Scene scene = new Scene();
            foreach (XElement e in XDocument.Load(file).Root.Elements())
            {
                if (e.Name == "Sprite")
                {
                    Sprite sprite = new Sprite
                    {
                        Name = (string)e.Element("Name"), X = Number(e, "X", 0), Y = Number(e, "Y", 0), Z = Number(e, "Z", 0),
                        ScaleX = Number(e, "ScaleX", 1), ScaleY = Number(e, "ScaleY", 1),
                        RotationX = Number(e, "RotationX", 0), RotationY = Number(e, "RotationY", 0), RotationZ = Number(e, "RotationZ", 0),
                        Alpha = Number(e, "Alpha", 1), Red = Number(e, "Red", 0), Green = Number(e, "Green", 0), Blue = Number(e, "Blue", 0),
                        Visible = Flag(e, "Visible")
                    };
                    string texture = (string)e.Element("Texture");
                    if (!string.IsNullOrEmpty(texture)) sprite.Texture = FlatRedBallServices.Load<Texture2D>(texture, contentManagerName);
                    scene.Sprites.Add(sprite);
                }
                else if (e.Name == "Text")
                {
                    Text text = new Text
                    {
                        Name = (string)e.Element("Name"), X = Number(e, "X", 0), Y = Number(e, "Y", 0), Z = Number(e, "Z", 0),
                        DisplayText = (string)e.Element("DisplayText") ?? "", Scale = Number(e, "Scale", 1),
                        RotationZ = Number(e, "RotationZ", 0),
                        Alpha = Number(e, "Alpha", 1), Red = Number(e, "Red", 1), Green = Number(e, "Green", 1), Blue = Number(e, "Blue", 1),
                        Visible = Flag(e, "Visible"),
                        HorizontalAlignment = Enum.Parse<HorizontalAlignment>((string)e.Element("HorizontalAlignment") ?? "Left"),
                        VerticalAlignment = Enum.Parse<VerticalAlignment>((string)e.Element("VerticalAlignment") ?? "Center")
                    };
                    if (e.Element("Spacing") != null) text.Spacing = Number(e, "Spacing", 0);
                    if (e.Element("NewLineDistance") != null) text.NewLineDistance = Number(e, "NewLineDistance", 0);
                    scene.Texts.Add(text);
                }
            }
            return scene;
        }

        static float Number(XElement e, string name, float otherwise)
        {
            XElement child = e.Element(name);
            return child == null ? otherwise : float.Parse(child.Value, CultureInfo.InvariantCulture);
        }

        static bool Flag(XElement e, string name)
        {
            XElement child = e.Element(name);
            return child == null || bool.Parse(child.Value);
        }
    }
}
