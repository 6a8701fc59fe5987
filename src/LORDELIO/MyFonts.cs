/*
 * Keeps a static registry of four named bitmap fonts under Content\Fonts and lets callers fetch
 * one by name. Initialize has to run before FindByName, because the list is null until then.
 */
using System.Collections.Generic;

namespace LORDELIO 
{
    public class MyFonts
    {
        static List<CustomFont> font;
        public MyFonts()
        {   

        }
        public static void Initialize()
        {
            // A second call replaces the list and loads all four fonts again.
            font = new List<CustomFont>();
            font.Add(new CustomFont("Arial", "Content\\Fonts\\ArialMTR32_0", "Content\\Fonts\\ArialMTR32.fnt"));
            font.Add(new CustomFont("Courier", "Content\\Fonts\\CourierNew30_0", "Content\\Fonts\\CourierNew30.fnt"));
            font.Add(new CustomFont("DryGultchBlack", "Content\\Fonts\\DryGultchBlack_0", "Content\\Fonts\\DryGultchBlack.fnt"));
            font.Add(new CustomFont("Digital", "Content\\Fonts\\Digital100_0", "Content\\Fonts\\Digital100.fnt"));
        }  
        
        /// <summary>
        /// Scans the list in order with an exact, case-sensitive match on Name. It returns the
        /// first matching font, or null when no name matches.
        /// </summary>
        public static FlatRedBall.Graphics.BitmapFont FindByName(string _font)
        {
            for(int i = 0; i < font.Count; i++)
            {
                if (_font == font[i].Name)
                {
                    return font[i].Font;
                }
            }
            return null;
        }

             
    }
}
