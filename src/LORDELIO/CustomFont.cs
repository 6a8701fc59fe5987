/*
 * Pairs a BitmapFont with a lookup name. A font can be passed in ready-made or built from a
 * texture file and a font file through a FlatRedBall content manager, which defaults to "Global".
 */
using FlatRedBall.Graphics;

namespace LORDELIO
{
    public class CustomFont
    {
        public BitmapFont Font;
        private string _Name;
        public string Name { get { return _Name; } }


        /// <summary>
        /// Leaves both Font and Name null.
        /// </summary>
        public CustomFont() { }
        public CustomFont(string _name, BitmapFont _font)
        {
            Font = _font;
            _Name = _name;
        }
        public CustomFont(string _name, string texturefile, string fontfile)
        {
            InitializeFont(_name, texturefile, fontfile, "Global");
        }
        public CustomFont(string _name, string  texturefile, string fontfile, string contentManagerName)
        {
            InitializeFont(_name, texturefile, fontfile, contentManagerName);
        }

        /// <summary>
        /// Shared by the file-loading constructors, so both create the BitmapFont and set the name
        /// in the same way.
        /// </summary>
        private void InitializeFont(string _name, string texturefile, string fontfile, string contentManagerName)
        {
            Font = new BitmapFont(texturefile, fontfile, contentManagerName);
            _Name = _name;
        }
    }
}
