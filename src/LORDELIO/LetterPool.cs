/*
 * Keeps a static pool of Letter objects bound to the scene's cube objects and runs them through
 * the game. It lays them out as the start-screen title, hands out letters from a pre-rolled random
 * order, places and respawns them at free rink points, and lets players pick them up through the
 * HUD. It also resolves bounces between letters, between letters and players, and between letters
 * and the rink. All state is static and shared: Letters, the letter order, the scale and two
 * scratch spheres. Initialize must therefore run first, and the start-screen and round methods
 * index 12 letters directly.
 */
using System.Collections.Generic;

using FlatRedBall;
using Microsoft.Xna.Framework;
using FlatRedBall.Math.Geometry;

using SynapseGaming.LightingSystem.Rendering;

using AvatarWordWave;

namespace LORDELIO
{
    public class LetterPool
    {
        /// <summary>
        /// Base letter size, which Enable uses to work out clearance radii; it is set by Initialize
        /// or SetScale.
        /// </summary>
        private static float ScaleLetters = 1;
        public static List<Letter> Letters;
        /// <summary>
        /// Each read takes the next entry of LetterOrder, so reading it twice yields two
        /// consecutive entries.
        /// </summary>
        public static char NextLetter
        {
            get
            {
                return LetterOrder[nextLetter];
            }
        }

        static List<char> LetterOrder;
        private static int _nextLetter = 0;
        /// <summary>
        /// Advances before returning: InitializeLetterOrder starts the counter at -1, so the first
        /// read returns index 0. After the last of the 250 entries it wraps to 0 and the order
        /// repeats.
        /// </summary>
        static int nextLetter
        {
            get
            {
                _nextLetter++;
                if (_nextLetter >= LetterOrder.Count)
                {
                    _nextLetter = 0;
                }
                return _nextLetter;
            }
        }

        /// <summary>
        /// Reused scratch spheres for the bounce tests in LetterPhysicsUpdate; they are created in
        /// Initialize, so physics needs Initialize first.
        /// </summary>
        static Sphere Letter1;
        static Sphere Letter2;

        public LetterPool()
        {}

        public static void Initialize(float scale, int totalLetters)
        {
        
            // Gives letter i its starting character; this string has 12 characters, so a
            // totalLetters above 12 throws.
            string order = ("PressStartOK");

            InitializeLetterOrder(250);

            ScaleLetters = scale;
            
            Letters = new List<Letter>(totalLetters);
            for (int i = 0; i < totalLetters; i++)
            {
				SceneObject s;
                // Looks up the scene object named Cube0, Cube1 and so on, one for each letter
                // index.
                AvatarWordWaveGame.instance.ActiveGameState.SunBurn.ObjectManager.Find<SynapseGaming.LightingSystem.Rendering.SceneObject>("Cube" + i, out s);
                Letters.Add(new Letter(s, scale, true, order[i]));
                Letters[i].Center = Rink.GetPointInRink(Letters[i].Scale);
            }

            Letter1 = new Sphere();
            Letter2 = new Sphere();
        }

        public static void UpdateForStartScreen()
        {
            string start = "pressstartok";

            Vector3 startpos = new Vector3(-6f, .5f, 2f);
            Vector3 dist = new Vector3(1.3f, 0f, .1f);
            Vector3 rowdist = Vector3.Zero;

            // Lays out 12 letters in three rows: 0-4 spell press, 5-9 start and 10-11 ok, with
            // each row shifted back and right. Example i = 7: Backward*2 (0,0,2) plus Right*1.5
            // (1.5,0,0) plus dist*2 (2.6,0,0.2) plus startpos gives (-1.9,0.5,4.2).
            for (int i = 0; i < 12; i++)
            {
                if (i < 5)
                {
                    rowdist = dist * i;
                }
                if (i >= 5 && i < 10)
                {
                    rowdist = Vector3.Backward * 2 + Vector3.Right * 1.5f + dist * (i - 5);
                }
                if (i >= 10)
                {
                    // dist*(i-8) puts the ok pair at column offsets 2 and 3.
                    rowdist = Vector3.Backward * 4 + Vector3.Right * 3 + dist * (i - 8);
                }

                // Only press and start are shown; the ok letters are placed but left disabled.
                if (i < 10)
                {
                    Letters[i].Enabled = true;
                }
                else
                {
                    Letters[i].Enabled = false;
                }
                Letters[i].Center = startpos + rowdist;
                
                Letters[i].UpdateTexture(start[i]);

                // The first row rises at half the speed of the others.
                if (i < 5)
                {
                    Letters[i].Velocity = Vector3.Up * .5f;
                }
                else
                {
                    Letters[i].Velocity = Vector3.Up;
                }

                Letters[i].Update();
            }
        }

        public static void RemoveFromVisibility()
        {
            for (int i = 0; i < 12; i++)
            {
                Letters[i].Enabled = false;
                Letters[i].Update();
            }
        }

        public static void UpdateForNewRound()
        {
            // Gives the first 12 letters the next 12 entries of the order and hides them.
            for (int i = 0; i < 12; i++)
            {
                Letters[i].UpdateTexture(NextLetter);
                Letters[i].Enabled = false;
                Letters[i].Update();
            }
        }

        public static void InitializeLetterOrder(int count)
        {
            _nextLetter = -1;
            LetterOrder = new List<char>(count);
            for (int i = 0; i < count; i++ )
            {
                // Each entry is rolled once here by Letter.GetFromFrequency; NextLetter then
                // replays this list in order.
                LetterOrder.Add(Letter.GetFromFrequency());
            }
        }

        /// <summary>
        /// Only enabled letters count, and the given radius is widened by 1.5; an empty pool
        /// returns false.
        /// </summary>
        public static bool CollidesWithAnyLetter(Vector3 position, float radius)
        {
            if (Letters.Count > 0)
            {
                for (int i = 0; i < Letters.Count; i++)
                {
                    if (Letters[i].Enabled && Letters[i].CollidesWith(position, radius * 1.5f))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        public static void SetScale(float scale)
        {
            ScaleLetters = scale;
        }
        public static float GetScale()
        {
            return ScaleLetters;
        }

        public static void Enable(Vector3 pos)
        {
            Vector3 letterPos = pos;
            
            // Starts at pos and draws a fresh random rink point for as long as the point is near
            // an enabled letter or a player. j stays 1, so the j != 1 test never keeps the loop
            // going. With scale 1 the letter check uses 2.5*1.5 = 3.75 and the player check uses
            // 1.5 plus the player's sphere radius.
            for (int j = 1; (CollidesWithAnyLetter(letterPos, GetScale() * 2.5f) || CollidesWithPlayer(letterPos, GetScale() * 1.5f) > -1 || j != 1); letterPos = Rink.GetPointInRink(GetScale() * 1.5f))
            {}
            int i = 0;
            // Puts the first letter whose IsUsed is false at the chosen point and resets its
            // trackSector; if every letter is in use, nothing is placed.
            for (i = 0; i < Letters.Count; i++)
            {
                if (!Letters[i].IsUsed)
                {
                    Letters[i].Enabled = true;
                    Letters[i].Center = letterPos;
                    Letters[i].trackSector = 0;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first player whose bounding sphere touches the given sphere
        /// (distance no more than the sum of radii), or -1 if none does.
        /// </summary>
        public static int CollidesWithPlayer(Vector3 position, float radius)
        {
            int collidingPlayer = -1;
            for (int i = 0; i < GameData.Player.Count; i++)
            {
                if (Vector3.Distance(position, GameData.Player[i].avatar.boundingSphere.Center) <= radius + GameData.Player[i].avatar.boundingSphere.Radius)
                {
                    collidingPlayer = i;
                    break;
                }
            }
            return collidingPlayer;
        }

        public static void Update()
        {
            for (int i = 0; i < Letters.Count;i++)
            {
                // Respawns a used letter once it is disabled and its timeToRespawn has passed, at
                // a random rink point and with the next letter from the order.
                if (Letters[i].IsUsed && (!Letters[i].Enabled && TimeManager.CurrentTime >= Letters[i].timeToRespawn))
                {
                    Letters[i].Center = Rink.GetPointInRink(Letters[i].Scale);
                    Letters[i].Enabled = true;
                    Letters[i].UpdateTexture(NextLetter);
                }

                for (int p = 0; p < GameData.Player.Count; p++)
                {
                    // Enabled is checked for each player, so once one player takes the letter,
                    // later players in the same frame cannot.
                    if (Letters[i].bSphere.Contains(GameData.Player[p].avatar.boundingSphere) != ContainmentType.Disjoint && Letters[i].Enabled)
                    {
                        // HUD.individual is indexed like GameData.Player; if the HUD refuses the
                        // letter, it stays enabled.
                        if (HUD.individual[p].PickUpLetter(Letters[i].LetterNum))
                        {
                            GameData.Player[p].avatar.targetPosition = Vector3.Zero;
                            Letters[i].Enabled = false;
                        }
                    }
                }

                Letters[i].BounceAndTwist();
            }
        }

        public static Vector3 GetRandomVisibleLetterPosition()
        {
            // Picks a random start and steps forward, wrapping to 0, for at most Count steps. With
            // 12 letters, start 10, and letters 10 and 11 disabled, it returns letter 0's center.
            // If no letter is enabled it returns Vector3.Zero.
            int l = FlatRedBallServices.Random.Next(Letters.Count);
            int attempt = 0;
            while (!Letters[l].Enabled && attempt < Letters.Count)
            {
                l++;
                attempt++;
                if (l >= Letters.Count)
                {
                    l = 0;
                }
            }

            if (Letters[l].Enabled)
                return Letters[l].Center;
            else
                return Vector3.Zero;
        }

        public static void LetterPhysicsUpdate()
        {
            // Each unordered pair is tested once (b > a). Letter1 carries the running result for
            // a, so several hits in one frame build on each other, and a is written back only
            // after every b.
            for (int a = 0; a < Letters.Count; a++)
            {
                if (Letters[a].IsUsed && a + 1 < Letters.Count)
                {
                    Letter1.Position = Letters[a].Center; Letter1.Velocity = Letters[a].Velocity; Letter1.Radius = Letters[a].Radius;
                    bool Collided = false;
                    for (int b = a + 1; b < Letters.Count; b++)
                    {
                        if (Letters[a].bSphere.Contains(Letters[b].bSphere) != ContainmentType.Disjoint)
                        {
                            Letter2.Position = Letters[b].Center; Letter2.Velocity = Letters[b].Velocity; Letter2.Radius = Letters[b].Radius;
                            // Both masses are 1 with elasticity 1; b receives its new position and
                            // velocity at once.
                            if (Letter1.CollideAgainstBounce(Letter2, 1, 1, 1))
                            {
                                Collided = true;
                                Letters[b].Center = Letter2.Position;
                                Letters[b].Velocity = Letter2.Velocity;
                            }
                        }
                    }
                    if (Collided)
                    {
                        Letters[a].Center = Letter1.Position;
                        Letters[a].Velocity = Letter1.Velocity;
                    }
                }
            }

            // The second pass handles players and the rink for every used letter, then moves it.
            for (int n = 0; n < Letters.Count; n++)
            {
                if (Letters[n].IsUsed)
                {
                    Letter1.Position = Letters[n].Center; Letter1.Velocity = Letters[n].Velocity; Letter1.Radius = Letters[n].Radius;
                    bool Collided = false;
                    for (int o = 0; o < GameData.Player.Count; o++)
                    {
                        if (Letters[n].bSphere.Contains(GameData.Player[o].avatar.boundingSphere) != ContainmentType.Disjoint)
                        {
                            // Takes X and Z from the torso center and gives the player side zero
                            // velocity; only the letter's results are written back, so players are
                            // not moved here.
                            Letter2.Position.X = GameData.Player[o].avatar.Torso.Center.X; Letter2.Position.Z = GameData.Player[o].avatar.Torso.Center.Z; Letter2.Velocity = Vector3.Zero;
                            if (Letter1.CollideAgainstBounce(Letter2, 0, 1, 1))
                            {
                                Collided = true;
                            }
                        }
                    }
                    if (Collided)
                    {
                        Letters[n].Center = Letter1.Position;
                        Letters[n].Velocity = Letter1.Velocity;
                    }

                    // Rink.pSphere is shared scratch state: it is loaded with this letter, tested
                    // against the rink, and read back only if it bounced.
                    Rink.pSphere.Position = Letters[n].Center; Rink.pSphere.Velocity = Letters[n].Velocity; Rink.pSphere.Radius = Letters[n].Radius;
                    if (Rink.CollideAgainstRinkBounce(0, 1, 1))
                    {
                        Letters[n].Velocity = Rink.pSphere.Velocity;
                        Letters[n].Center = Rink.pSphere.Position;
                    }

                    // Integrates position by frame time: velocity (0,1,0) over a 1/60 s frame
                    // moves the letter up by about 0.017.
                    Letters[n].Center += Letters[n].Velocity * TimeManager.SecondDifference;
                }
            }
        }

        /// <summary>
        /// Parks every letter at (0,-2,0); the letters stay in the pool.
        /// </summary>
        public static void RemoveFromManagers()
        {
                for (int i = Letters.Count - 1; i >= 0; i--)
                {
                    Letters[i].Center = new Vector3(0, -2, 0);
                }
        }

    }
}
