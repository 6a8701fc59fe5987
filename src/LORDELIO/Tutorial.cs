/*
 * Holds tutorial page content and shared display strings. Tutorial keeps parallel lists with one
 * entry per page at the same index: title, trigger message, body text, a shown flag and the index
 * of the picture to show. Its Initialize loads eight pictures and fills 17 pages, and
 * ShowNewTutorial restarts a run by clearing the shown flags and the pending queue. Strings
 * gathers fixed labels, keys and lookup tables of precomputed number, player, lap and character
 * text. Strings.Initialize also calls Tutorial.Initialize, so one call prepares both.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
namespace LORDELIO
{
    /// <summary>
    /// All members are static; the lists are empty until Initialize fills them.
    /// </summary>
    public class Tutorial
    {
        /// <summary>
        /// title, triggerText, text, shown and visualToShow are parallel: entry i of each describes
        /// page i, so a page must be added to all five together or the indexes drift apart.
        /// </summary>
        public static List<string> title = new List<string>();
        public static List<string> text = new List<string>();
        public static List<string> triggerText = new List<string>();
        public static List<bool> shown = new List<bool>();
        /// <summary>
        /// Pictures looked up through visualToShow; several pages share one picture.
        /// </summary>
        public static List<Texture2D> visual = new List<Texture2D>();
        public static List<int> visualToShow = new List<int>();

        /// <summary>
        /// The page currently on screen, or None.
        /// </summary>
        public static TutorialPage isShowing = TutorialPage.None;
        public static bool IsTutorial = false;
        /// <summary>
        /// Pages waiting to be displayed; cleared when a new tutorial run starts.
        /// </summary>
        public static List<TutorialPage> needToShow = new List<TutorialPage>();
        /// <summary>
        /// Turns tutorial mode on and marks every page unseen. This relies on Initialize having
        /// filled shown; on an empty list the loop does nothing.
        /// </summary>
        public static void ShowNewTutorial()
        {
            needToShow.Clear();
            IsTutorial = true; 
            isShowing = TutorialPage.None;
            for (int i = 0; i < shown.Count; i++)
            {
                shown[i] = false;
            }
        }
        public static void Initialize()
        {
            // Every list is cleared before it is refilled, so calling Initialize again reloads the
            // content without duplicating pages or pictures.
            visual.Clear();
            visual.Add(FlatRedBallServices.Load<Texture2D>(@"Content\Tutorial\tut1"));
            visual.Add(FlatRedBallServices.Load<Texture2D>(@"Content\Tutorial\tut2"));
            visual.Add(FlatRedBallServices.Load<Texture2D>(@"Content\Tutorial\tut3"));
            visual.Add(FlatRedBallServices.Load<Texture2D>(@"Content\Tutorial\tut4"));
            visual.Add(FlatRedBallServices.Load<Texture2D>(@"Content\Tutorial\tut5"));
            visual.Add(FlatRedBallServices.Load<Texture2D>(@"Content\Tutorial\tut6"));
            visual.Add(FlatRedBallServices.Load<Texture2D>(@"Content\Tutorial\tut7"));
            visual.Add(FlatRedBallServices.Load<Texture2D>(@"Content\Tutorial\tut8"));
            // These five page lists are cleared together so their counts stay equal.
            title.Clear();
            triggerText.Clear();
            text.Clear();
            shown.Clear();
            visualToShow.Clear();
            isShowing = TutorialPage.None;

            // Page 0. Body rows are separated by explicit newlines and padded with trailing spaces
            // so the block lines up.
            title.Add("Tutorial");
            triggerText.Add("Welcome to Avatar Word Wave");
            text.Add("We will cover the basics to getting the most  \n     out of Avatar Word Wave.                 \nAfter the GO signal:                          \n-Skate around the rink                        \n     Use Left Stick to control your avatar.   \n-Pick up letters by skating over them.        \n-Go faster by holding down <B> if you have    \n     enough energy. If you have a boost, press\n     <B> once for sustained accelleration!    \n");
            shown.Add(false);
            // Points at visual[0], the first picture loaded above.
            visualToShow.Add(0);

            // Pages 1 to 4 split the HUD description into four screens of nine rows each.
            title.Add("Player HUD - Page 1");
            triggerText.Add("Great job! You're getting the hang of it!");
            text.Add("Since you have some letters, look at the HUD. \nOther than gamertag and pic, what is the rest?\nA- Player Level: Tiny numbers at bottom of pic\n     Level is determined by your experience   \n     points + awards. Experience is earned by \n     winning ribbons in game. More to come... \n  **Higher level means more difficult AI!**   \nB- Score: Visible to right of your gamertag,  \n     the only way to score is submit words!   \n");
            shown.Add(false);
            // Pages 1 through 6 all point at the second picture.
            visualToShow.Add(1);

            title.Add("Player HUD - Page 2");
            // Pages 2 to 4 have an empty trigger message.
            triggerText.Add("");
            text.Add("C- Energy of your Avatar is indicated by the  \n     green bar which will shrink and change to\n     red the longer you speed around the rink!\n     Use <B> to gain some extra speed, if your\n     energy bar is green.                     \n\nC- Boost: On top of the energy bar is boost   \n     power ups you have. Press <B> once to use\n*-Higher player level = longer boost time!    \n");
            shown.Add(false);
            visualToShow.Add(1);

            title.Add("Player HUD - Page 3");
            triggerText.Add("");
            text.Add("D- Word multipliers: Under your gamerpic, when\n     you have them, you will see x2 and x3.   \n     These are score multipliers for your next\n     correct word. Get more with ? and jumps. \n-Flashing x2 and x3 appear after submitting a \n     correct word. Submit another word while  \n     they are flashing and get a big score!   \n*-Take advantage of the multipliers- they will\n     affect your score, ribbons and winning!  \n");
            shown.Add(false);
            visualToShow.Add(1);

            title.Add("Player HUD - Page 4");
            triggerText.Add("");
            text.Add("E- Your captured letters: Under your gamertag \n     are letters you have currently captured. \n     Use them to submit words. Words must be  \n     3 to 7 letters long.                     \n-Discard highlighted letter by pressing Left  \n     Shoulder button.                         \n*-Attention to the HUD and your Avatar at the \n     same time uses both sides of your brain  \n     at once. This is the purpose of the game!\n");
            shown.Add(false);
            visualToShow.Add(1);

            title.Add("Spelling Words");
            triggerText.Add("You have enough for your first word!");
            // Page 5; the rules in its text for moving the highlight and submitting a word are
            // descriptions for the player only.
            text.Add("Spell words by starting with first left letter\n-See the box highlighting one of your letters?\n-Use Right Stick Left / Right to move the box \n-Cycle letters forward and back by using your \n   Right Stick Up / Down. Only letters on and \n   to the right of your highlighter will cycle\n-Submit Word: Highlight last letter in word   \n   and press Left Trigger.                    \n      ***Now go spell your first word!***     \n");
            shown.Add(false);
            visualToShow.Add(1);

            title.Add("Submit a Word");
            triggerText.Add("Make sure you spell correctly!");
            text.Add("-A wrong word costs you an important letter!  \n-A correct word will launch your Word Wave.   \n-Higher scoring words launch faster waves.    \n-Word score is calculated based on the value  \n   of each letter. Q,J,Z are worth the most.  \n-Any x2 or x3 or flashing x2 or x3 will cause \n   your score to multiply! Only one of each   \n   per word can be used, for a max of x10.    \n-Submit 2 words in 3 seconds for max scoring! \n");
            shown.Add(false);
            visualToShow.Add(1);

            title.Add("Word Waves");
            triggerText.Add("Have fun with the waves!");
            text.Add("-Your opponents have launched a word wave!    \n-A wave will cause you to fall and lose energy\n  and all your letters. Once you fall, you    \n  stay down until your energy returns to full.\n-Avoid a wave by skating away from it.        \n-Sometimes you need to jump the wave. You can \n  jump with the <A> button. Hold for long jump\n-Gain ribbons by avoiding your opponent's wave\n  and knocking them out with your own waves!  \n");
            shown.Add(false);
            // From here each topic moves to its own picture: waves use index 2, power-ups 3,
            // jumping 4, the five award pages 5, ribbons 6 and stats 7.
            visualToShow.Add(2);

            title.Add("Power-Ups");
            triggerText.Add("Go get some bonuses - but beware!");
            text.Add("-Power-Ups are hidden in the ? cubes.         \n\n-x2: Multiplier for one of your next words.   \n-x3: Best multiplier for your next words.     \n-Boost: Go faster and get more letters.       \n-Bonus Word Wave: Surprise your opponents!    \n\n-Fall Down: Beware as some of the ? may knock \n   you over and lose a letter!                \n");
            shown.Add(false);
            visualToShow.Add(3);

            title.Add("Jumping");
            triggerText.Add("So you think you know how to jump?");
            text.Add("-Jump by pressing and holding <A>.            \n-Longer you hold <A> the longer the jump.     \n-Release <A> before you land or you will fall!\n-Twirl by rotating your Left Stick while in   \n   the air. Faster twirls get more power-ups! \n-Complete a good, great or perfect jump by    \n   landing pointing in the same direction you \n   started the jump. Must make at least 1 full\n   twirl, and multiples give more power-ups!  \n");
            shown.Add(false);
            visualToShow.Add(4);

            title.Add("Awards");
            triggerText.Add("You got your first award!");
            text.Add("-Earning an award gives an automatic level up!\n-There are Gold, Silver and Bronze awards.    \n-Some can be earned quickly, others are based \n   on an entire period, a whole game, or more.\n\n          ***List of Awards***                \n-First Four Letter Word: Submit 4 letter word \n-First Five Letter Word                       \n-First Six Letter Word                        \n");
            shown.Add(false);
            // Pages 10 to 14 list awards across five screens, all sharing picture 5.
            visualToShow.Add(5);

            title.Add("Awards - Page 2");
            triggerText.Add("Many awards to earn! Get them all!");
            text.Add("          ***List of Awards continued***      \n-First Seven Letter Word: Most difficult!     \n-Perfect Twirl: Land a perfect twirl          \n-Perfect 2X Twirl: Land double rotation twirl \n-Perfect 3X Twirl: Triple rotation - wow!     \n-Perfect Multi Twirl: 4x or more - imossible? \n-Knock 'Em Out: Hit 1 opponent with word wave \n-Double Knock Out: Hit 2 opponents at once!   \n-All Knocked Out: All 3 opponents in 1 wave!  \n");
            shown.Add(false);
            visualToShow.Add(5);

            title.Add("Awards - Page 3");
            triggerText.Add("We are getting to the good ones now!");
            text.Add("          ***List of Awards continued***      \n-Avoid a Wave: Ride (jump) or avoid a wave    \n-Avoid the Waves: 3 in a row in one period    \n-Avoid 'Em All: All waves in one period!      \n-Riptide Rider: All waves in the whole game!  \n-Wave Maker: Create 7 word waves in one period\n-Wave Whirlwind: back to back waves - 5x bonus\n-Tsunami Maker: Whirlwinds - in every period! \n\n");
            shown.Add(false);
            visualToShow.Add(5);

            title.Add("Awards - Page 4");
            triggerText.Add("Think these are challenging?");
            text.Add("          ***List of Awards continued***      \n-Wordly Wise: Spell a long word in each period\n-Spelling Sensation: No short words in period \n-Vocabulary Commander: No 3 letter words in an\n   entire game! This is harder than you might \n   think as you have to spell an undisclosed  \n   number of words in each period as well.    \n\n*Just one more page of awards to earn ------> \n");
            shown.Add(false);
            visualToShow.Add(5);

            title.Add("Awards - Page 5");
            triggerText.Add("Now the challenge awaits you!");
            text.Add("          ***List of Awards continued***      \n-Blue Ribbon Pro: Collect Blue Ribbon in each \n   category. See Ribbon Screen for details.   \n-Ribbon Collector: Get Blue, Red and White in \n   each category. Makes it hard to not be 1st!\n-Ribbon Master: Blue Ribbon in each category  \n   in just one game!                          \n-Ribbon Dominator: Blue Ribbon - each category\n   in every period of just one game! Hardest. \n");
            shown.Add(false);
            visualToShow.Add(5);

            title.Add("Ribbon Screen");
            triggerText.Add("Lots of pretty ribbons, why?");
            text.Add("Ribbons are earned in 9 different categories.\nEach ribbon gives experience points to help a\nplayer level up and gain more abilities. Blue\nis 1st place, Red for 2nd and White is 3rd.  \nRibbons are earned for each period in a game.\n          ***Ribbon Categories***            \nMost Letters Collected, Most Words Spelled,  \nLongest Word, Best Word, Total Word Length,  \nKnock Outs, Twirls Completed, Defense, Score \n");
            shown.Add(false);
            visualToShow.Add(6);

            title.Add("Stats Screen");
            triggerText.Add("A word game wouldn't be the same without numbers!");
            text.Add("Statistics act an important part to see how   \nyou are doing in Avatar Word Wave. In the game\nthe Stats screen shows totals in each of the  \ncategories. You can view these broken down to \naverages and best games in the Career screen  \nand Hall of Fame on the main menu.            \nSee who can be the best in the family and find\nout where your strengths and weakness lie in  \nAvatar Word Wave - Champions Spell Correctly! \n");
            shown.Add(false);
            // Last of the 17 pages; index 7 is the eighth and final picture loaded above, so every
            // visualToShow value stays inside visual.
            visualToShow.Add(7);
        }
    }
    /// <summary>
    /// Static text for labels, prompts and keys, plus tables that map a number to its text, so
    /// callers index a list instead of formatting a number.
    /// </summary>
    public class Strings
    {
        /// <summary>
        /// Entry n is n as text, with 0 to 9 zero-padded; Initialize fills it for 0 to 65500.
        /// </summary>
        public static List<string> doubleDigits;
        /// <summary>
        /// Entry n is n as text, for 0 to 63.
        /// </summary>
        public static List<string> singleDigits;
        /// <summary>
        /// Entry n is the one-character string for character code n, from 0 to 127.
        /// </summary>
        public static List<string> Ascii;
        /// <summary>
        /// Entries are the word Player followed by 0 to 32.
        /// </summary>
        public static List<string> Player;
        /// <summary>
        /// Entries are the lap label followed by 0 to 63.
        /// </summary>
        public static List<string> laps;

        public readonly static string of = "of";
        public readonly static string colon = ":";
        public readonly static string period = ".";
        public readonly static string slash = "/";
        public readonly static string best = "BEST:";
        public readonly static string bestLap = "BEST LAP!";
        /// <summary>
        /// HUD.UpdateStart shows ready, getSet, and and go at countdown steps -3 to 0.
        /// </summary>
        public readonly static string ready = "READY";
        public readonly static string onYourMark = "ON YOUR MARK";
        public readonly static string getSet = "GET SET";
        public readonly static string and = "AND";
        public readonly static string go = "GO!";
        public readonly static string good = "GOOD";
        public readonly static string great = "GREAT";
        public readonly static string perfect = "PERFECT!";
        public readonly static string finished = "FINISHED!";
        public readonly static string race = "RACE:";

        public readonly static string BuyNow = "BUY NOW";
        public readonly static string StartTutorial = "Play Tutorial";

        public readonly static string selector = "selector";
        public readonly static string Play_Now = "Play Now";
        public readonly static string Accept_Options = "Accept Options";
        public readonly static string Player_Setup = "Player Setup";
        public readonly static string Start_Match = "Start Match";
        public readonly static string Editor = "Editor";
        public const string Settings = "Settings";
        public const string How = "How";
        public readonly static string Credits = "Credits";
        public readonly static string Change_AI = "Change AI";
        public readonly static string Sound = "Sound";
        public readonly static string SoundFXoff = "Sound FX: OFF";
        public readonly static string SoundFXon = "Sound FX: ON";
        public readonly static string Races = "Races";
        public readonly static string Players = "Players";
        public readonly static string Number_of_Players = "Number of Players";
        public readonly static string Exit = "Exit";
        public readonly static string Back_to_Main = "Back to Main";
        public readonly static string Career = "Career";
        public readonly static string Awards = "Awards";
        public readonly static string Hall = "Hall";
        public readonly static string rCareer = "rCareer";
        public readonly static string Digital = "Digital";
        public readonly static string Best_Scores = "Best Scores";
        public readonly static string rDescription = "rDescription";
        public readonly static string rGamertag = "rGamertag";
        public readonly static string rLStick = "rLStick";
        public readonly static string rRStick = "rRStick";
        public readonly static string gamertagT = "gamertagT";
        public readonly static string Statistics = "Statistics";
        public readonly static string Gamertag = "Gamertag";
        public readonly static string controls = "controls";
        public readonly static string tut = "tut";
        public readonly static string rinstructions = "rinstructions";
        public readonly static string rBuyNowT = "rBuyNowT";
        public readonly static string rBuyNowA = "rBuyNowA";
        public readonly static string rBuyNowS = "rBuyNowS";
        public readonly static string rBuyNow = "rBuyNow";
        public readonly static string AwardsBottom = "  Earn experience and a level up!";
        public readonly static string AwardsTrial = "  BUY NOW to save Awards!";
        public readonly static string StorageError = "Save Error! Please restart Avatar Word Wave";
        public readonly static string StorageRefused = "No storage selected! Press <X> to choose";
        public const string Main = "Main";
        public const string Competition = "Competition";
        public const string Options = "Options";
        public readonly static string Arial = "Arial";

        public readonly static string Totals = "Totals";
        public readonly static string Averages = "Averages";
        public readonly static string Blue = "Blue";
        public readonly static string Red = "Red";
        public readonly static string White = "White";
        public readonly static string EXP = "EXP";
        public readonly static string Score = "Score";
        public readonly static string Words = "Words";
        public readonly static string Letters = "Letters";
        public readonly static string Length = "Length";
        public readonly static string Long_Words = "Long Words";
        public readonly static string Knockouts = "Knockouts";
        public readonly static string Twirls = "Twirls";
        public readonly static string Defense = "Defense";
        public readonly static string Word_Score = "Word Score";

        public readonly static string gamertag = "gamertag";
        public readonly static string score = "score";
        public readonly static string exp = "exp";
        public readonly static string rib = "rib";
        public readonly static string words = "words";
        public readonly static string letters = "letters";
        public readonly static string length = "length";
        public readonly static string seven = "seven";
        public readonly static string knockouts = "knockouts";
        public readonly static string twirls = "twirls";
        public readonly static string defense = "defense";
        public readonly static string bestwordscore = "bestwordscore";
        public readonly static string bestword = "bestword";
        public readonly static string date = "date";

        /// <summary>
        /// Short tokens: square brackets, a newline, and the single letters T and F for boolean
        /// values.
        /// </summary>
        public readonly static string fS = "[";
        public readonly static string fE = "]";
        public readonly static string newLine = "\n";
        public readonly static string True = "T";
        public readonly static string False = "F";

        public readonly static string dashes = "-------";

        public Strings() { }

        /// <summary>
        /// Fills the number, player and lap tables in one pass over 0 to 65500, then builds the
        /// character table. It must run before HUD.Update or any other caller indexes these lists.
        /// </summary>
        public static void Initialize()
        {
            // Tutorial content is prepared here too, so callers need only this Initialize.
            Tutorial.Initialize();
            // The capacities are only starting sizes: Player ends with 33 entries and doubleDigits
            // with 65501, growing as needed.
            Player = new List<string>(16);
            doubleDigits = new List<string>(1024);
            singleDigits = new List<string>(64);
            laps = new List<string>(64);
            // One loop feeds every table by range. Values below 33 also get a player name, below
            // 10 a zero-padded double digit, below 64 a single digit and a lap label, and above
            // that only a double digit. For example, 7 yields 07 and 7, 42 yields 42 in both
            // tables, and 1500 appears only in doubleDigits.
            for (int i = 0; i < 65501; i++)
            {
                if (i < 33)
                    Player.Add("Player" + i.ToString());
                if (i < 10)
                {
                    singleDigits.Add(i.ToString());
                    // Padding applies only below 10, so doubleDigits[5] is 05 while
                    // doubleDigits[15] is 15.
                    doubleDigits.Add("0" + i.ToString());
                    laps.Add("LAP #" + i.ToString());
                }
                else if (i < 64)
                {
                    singleDigits.Add(i.ToString());
                    doubleDigits.Add(i.ToString());
                    laps.Add("LAP #" + i.ToString());
                }
                else
                    doubleDigits.Add(i.ToString());
            }
            // Character codes 0 to 127, so Ascii[65] is the string A.
            Ascii = new List<string>();
            for (int i = 0; i < 128; i++)
            {
                // Control codes below 32 are included as well, so the index always equals the
                // code.
                Ascii.Add(((char)i).ToString());
            }
        }
    }
}
