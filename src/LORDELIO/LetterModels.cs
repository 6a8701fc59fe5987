/*
 * Loads award and ribbon textures into static fields and builds a 128-slot letter texture table
 * indexed by character code; every field stays null until Initialize runs.
 */
using FlatRedBall;

using Microsoft.Xna.Framework.Graphics;


namespace LORDELIO
{
    public class LetterModels
    {
        public static Microsoft.Xna.Framework.Graphics.Model[] Ascii;
        public static Texture2D[] AsciiTexture;
        
        public static Texture2D awardG;
        public static Texture2D awardS;
        public static Texture2D awardB;
        public static Texture2D ribbonR;
        public static Texture2D ribbonW;
        public static Texture2D ribbonB;
        public static Texture2D ribbonWin;

        public static void Initialize(int firstChar, int lastChar)
        {
			
			
			awardB = FlatRedBallServices.Load<Texture2D>(@"Content\trophy3");
			awardS = FlatRedBallServices.Load<Texture2D>(@"Content\trophy2");
			awardG = FlatRedBallServices.Load<Texture2D>(@"Content\trophy1");
			ribbonB = FlatRedBallServices.Load<Texture2D>(@"Content\ribbon1");
			ribbonR = FlatRedBallServices.Load<Texture2D>(@"Content\ribbon2");
			ribbonW = FlatRedBallServices.Load<Texture2D>(@"Content\ribbon3");
			ribbonWin = FlatRedBallServices.Load<Texture2D>(@"Content\ribbonWin");
			
            // 128 slots cover codes 0 to 127, so lastChar must be below 128 or the loop throws
            // IndexOutOfRangeException.
            AsciiTexture = new Texture2D[128];


            // Slots 0 to 5 share the lettersRandom texture; a firstChar below 6 overwrites some of
            // them.
            AsciiTexture[0] = FlatRedBallServices.Load<Texture2D>(@"Content\letters\lettersRandom");
            AsciiTexture[1] = FlatRedBallServices.Load<Texture2D>(@"Content\letters\lettersRandom");
            AsciiTexture[2] = FlatRedBallServices.Load<Texture2D>(@"Content\letters\lettersRandom");
            AsciiTexture[3] = FlatRedBallServices.Load<Texture2D>(@"Content\letters\lettersRandom");
            AsciiTexture[4] = FlatRedBallServices.Load<Texture2D>(@"Content\letters\lettersRandom");
            AsciiTexture[5] = FlatRedBallServices.Load<Texture2D>(@"Content\letters\lettersRandom");

            for (int i = firstChar; i <= lastChar; i++)
            {
                // The asset name ends with the character itself: i = 65 gives (char)65 = 'A' and
                // loads Content\letters\lettersA.
                AsciiTexture[i] = FlatRedBallServices.Load<Texture2D>(@"Content\letters\letters" + (char)i);
            }
        }

        
    }
}
