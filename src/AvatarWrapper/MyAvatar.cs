/*
 * Race-game avatar built on AvatarAW. It holds one player's movement and throwing attributes,
 * per-race statistics, power-up stock, and the sprites for its shadow, aim marker, snowballs and
 * word wave. Each attribute is a float kept between its MIN_ and MAX_ constants and shown as a
 * 9–99 rating. LoadAttributes seeds the attributes and then spends a point budget through
 * ChangeAbility, and Ability caches a single summary number. The constructor registers sprites,
 * shapes, text and sounds with the FlatRedBall managers, and Reinitialize resets per-race state
 * and sizes the per-player lists. ThrowingSnowball, FiringSecondary and UpdateWordWave each
 * advance a projectile by one step per call, reading and writing other avatars through
 * LORDELIO.GameData.Player by player index, and the Hit methods apply damage, animation and sounds
 * when a projectile connects.
 */
using System;
using FlatRedBall;
using FlatRedBall.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using FlatRedBall.Math.Geometry;
using LORDELIO;
using FlatRedBall.Graphics;

namespace AvatarWrapper
{
    public class MyAvatar : AvatarAW
    {
        public bool AutoMove = false;

        public LORDELIO.AvatarSounds MySounds;

        public int lastTrackPos = 0;
        public bool crossedWrongWay = false;
        public int finishedLineStatus = 0;
        /// <summary>
        /// When finished is set, the Hit methods still play the fall animation but apply no damage
        /// and return false, and the throw and fire methods start no new throws.
        /// </summary>
        public bool finished = false;

        public int curLap = 1;

        /// <summary>
        /// Stays null until Reinitialize replaces it with an empty list.
        /// </summary>
        public System.Collections.Generic.List<double> lapFinishedTime = null;
        public double finishedTime = 0;

        /// <summary>
        /// The AI only starts snowball or secondary attacks while this is greater than 1, so the
        /// leader never attacks on its own.
        /// </summary>
        public int currentPlace = 1;

        public float distanceToGo = 0;
        public float lapDistanceToGo = 0;
        public int trackSector = 0;

        #region Abilities
        /// <summary>
        /// Cached result of Ability(true). It holds 2 until the first recalculation, so
        /// Ability(false) returns 2 before any recalculation has run.
        /// </summary>
        private int _ability = 2;
        /// <summary>
        /// Unspent rating points. RandomUpdateAbility and IncrementallyUpdateAbility spend one
        /// point for each ChangeAbility call that succeeds, and they loop until this reaches 0.
        /// </summary>
        public int AvailableAttributes = 0;
        /// <summary>
        /// Set to the starting budget for human players in LoadAttributes; the AI branch leaves it
        /// at 0.
        /// </summary>
        public int OriginallyAvailableAttributes = 0;

        /// <summary>
        /// Sum of all seven ratings right after LoadAttributes spends its budget.
        /// TotalAbilityGained measures growth against this baseline.
        /// </summary>
        private int OriginalAttributes = 0;
        public int AbilityGained = 0;

        public int BonusTime = 0;
        public int BonusPrimary = 0;
        public int BonusSecondary = 0;
        public int BonusJump = 0;
        public int BonusPowerups = 0;

        /// <summary>
        /// Each attribute has a MIN_/MAX_ pair, and its float field starts at the minimum.
        /// GetAttributePercent, Ability, AbilityRating and ChangeAbility all map the MIN..MAX span
        /// linearly onto their own scales.
        /// </summary>
        public static readonly float MIN_MAXSPEED = 4.0f;
        public float MaxSpeed = MIN_MAXSPEED;
        public static readonly float MIN_TURNING = 3.0f;
        public float Turning = MIN_TURNING;
        public static readonly float MIN_ACCELERATE = 0.7f;
        public float Accelerate = MIN_ACCELERATE;
        public static readonly float MIN_ENDURANCE = 1.5f;
        public float Endurance = MIN_ENDURANCE;
        public static readonly float MIN_JUMP = 0.8f;
        public float Jump = MIN_JUMP;
        public static readonly float MIN_SPRINT = 1.5f;
        public float Sprint = MIN_SPRINT;
        public static readonly float MIN_THROW = 3.0f;
        public float Throw = MIN_THROW;

        /// <summary>
        /// Upper ends of the attribute spans. AdjustWordSpeed clamps Throw to MAX_THROW, and the
        /// projectile scale rates divide by it.
        /// </summary>
        public static readonly float MAX_MAXSPEED = 8.5f;
        public static readonly float MAX_TURNING = 7.5f;
        public static readonly float MAX_ACCELERATE = 1.6f;
        public static readonly float MAX_ENDURANCE = 2.7f;
        public static readonly float MAX_JUMP = 1.4f;
        public static readonly float MAX_SPRINT = 2.7f;
        public static readonly float MAX_THROW = 9.0f;

        /// <summary>
        /// Linear interpolation inside an attribute's span: percent 0 gives the minimum and 1 gives
        /// the maximum. For example, MaxSpeed at 0.5 gives (8.5 - 4.0) * 0.5 + 4.0 = 6.25. None and
        /// any unlisted value return 0. Values of percent outside 0..1 are not clamped.
        /// </summary>
        public static float GetAttributePercent(LORDELIO.PlayerAttribute attribute, float percent)
        {
            switch (attribute)
            {
                case LORDELIO.PlayerAttribute.Accelerate:
                    return (MAX_ACCELERATE - MIN_ACCELERATE) * percent + MIN_ACCELERATE;
                case LORDELIO.PlayerAttribute.Endurance:
                    return (MAX_ENDURANCE - MIN_ENDURANCE) * percent + MIN_ENDURANCE;
                case LORDELIO.PlayerAttribute.Jump:
                    return (MAX_JUMP - MIN_JUMP) * percent + MIN_JUMP;
                case LORDELIO.PlayerAttribute.MaxSpeed:
                    return (MAX_MAXSPEED - MIN_MAXSPEED) * percent + MIN_MAXSPEED;
                case LORDELIO.PlayerAttribute.None:
                    return 0;
                case LORDELIO.PlayerAttribute.Sprint:
                    return (MAX_SPRINT - MIN_SPRINT) * percent + MIN_SPRINT;
                case LORDELIO.PlayerAttribute.Throw:
                    return (MAX_THROW - MIN_THROW) * percent + MIN_THROW;
                case LORDELIO.PlayerAttribute.Turning:
                    return (MAX_TURNING - MIN_TURNING) * percent + MIN_TURNING;
                default:
                    return 0;
            }

        }

        /// <summary>
        /// Returns the cached summary; the seven attribute terms are recomputed only when recalc is
        /// true. ChangeAbility does not refresh the cache, so the update methods call Ability(true)
        /// after spending points.
        /// </summary>
        public int Ability(bool recalc)
        {
            if (recalc)
            {
                _ability = 2;
                // Each term is (int)(2 * (1 + 6 * fraction)), where fraction is the attribute's
                // position in its span. A term is 2 at the minimum and 14 at the maximum, so the
                // total runs from 16 to 100. With every attribute at its midpoint, each term is
                // (int)(2 * 4) = 8, giving 2 + 56 = 58.
                _ability += (int)(2 * (1 + (6 * ((MaxSpeed - MIN_MAXSPEED) / (MAX_MAXSPEED - MIN_MAXSPEED)))));
                _ability += (int)(2 * (1 + (6 * ((Turning - MIN_TURNING) / (MAX_TURNING - MIN_TURNING)))));
                _ability += (int)(2 * (1 + (6 * ((Accelerate - MIN_ACCELERATE) / (MAX_ACCELERATE - MIN_ACCELERATE)))));
                _ability += (int)(2 * (1 + (6 * ((Endurance - MIN_ENDURANCE) / (MAX_ENDURANCE - MIN_ENDURANCE)))));
                _ability += (int)(2 * (1 + (6 * ((Sprint - MIN_SPRINT) / (MAX_SPRINT - MIN_SPRINT)))));
                _ability += (int)(2 * (1 + (6 * ((Jump - MIN_JUMP) / (MAX_JUMP - MIN_JUMP)))));
                _ability += (int)(2 * (1 + (6 * ((Throw - MIN_THROW) / (MAX_THROW - MIN_THROW)))));
            }

            return _ability;
        }

        /// <summary>
        /// Rating is 9 + round(90 * fraction), which gives 9 at the minimum and 99 at the maximum.
        /// For example, Accelerate 1.15 is halfway through 0.7..1.6, so 15 * 6 * 0.5 = 45 and the
        /// rating is 54. ABILITY values not listed return 0.
        /// </summary>
        public int AbilityRating(ABILITY ability)
        {
            //range of 9 to 99
            switch (ability)
            {
                case ABILITY.Accelerate:
                    return 9 + (int)System.Math.Round(15f * (6 * ((Accelerate - MIN_ACCELERATE) / (MAX_ACCELERATE - MIN_ACCELERATE))));
                case ABILITY.Cornering:
                    return 9 + (int)System.Math.Round(15f * (6 * ((Turning - MIN_TURNING) / (MAX_TURNING - MIN_TURNING))));
                case ABILITY.Endurance:
                    return 9 + (int)System.Math.Round(15f * (6 * ((Endurance - MIN_ENDURANCE) / (MAX_ENDURANCE - MIN_ENDURANCE))));
                case ABILITY.Jump:
                    return 9 + (int)System.Math.Round(15f * (6 * ((Jump - MIN_JUMP) / (MAX_JUMP - MIN_JUMP))));
                case ABILITY.Sprint:
                    return 9 + (int)System.Math.Round(15f * (6 * ((Sprint - MIN_SPRINT) / (MAX_SPRINT - MIN_SPRINT))));
                case ABILITY.Throw:
                    return 9 + (int)System.Math.Round(15f * (6 * ((Throw - MIN_THROW) / (MAX_THROW - MIN_THROW))));
                case ABILITY.TopSpeed:
                    return 9 + (int)System.Math.Round(15f * (6 * ((MaxSpeed - MIN_MAXSPEED) / (MAX_MAXSPEED - MIN_MAXSPEED))));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Moves one ability by moved rating points and reports whether it did. When the move is
        /// rejected, the attribute is left unchanged and false is returned.
        /// </summary>
        public bool ChangeAbility(ABILITY ability, int moved)
        {
            // The move is accepted only if the resulting rating stays within 9..99. A negative
            // moved value can lower an ability as long as the rating stays at 9 or above.
            if ((AbilityRating(ability) + moved <= 99) && (AbilityRating(ability) + moved >= 9))
            {
                switch (ability)
                {
                    case ABILITY.Accelerate:
                        // One rating point is one ninetieth of the span, matching the 90-point
                        // spread of AbilityRating. For Accelerate, one point is 0.9 / 90 = 0.01.
                        Accelerate += moved * (MAX_ACCELERATE - MIN_ACCELERATE) / 90f;
                        break;
                    case ABILITY.Cornering:
                        Turning += moved * (MAX_TURNING - MIN_TURNING) / 90f;
                        break;
                    case ABILITY.Endurance:
                        Endurance += moved * (MAX_ENDURANCE - MIN_ENDURANCE) / 90f;
                        break;
                    case ABILITY.Jump:
                        Jump += moved * (MAX_JUMP - MIN_JUMP) / 90f;
                        break;
                    case ABILITY.Sprint:
                        Sprint += moved * (MAX_SPRINT - MIN_SPRINT) / 90f;
                        break;
                    case ABILITY.Throw:
                        Throw += moved * (MAX_THROW - MIN_THROW) / 90f;
                        break;
                    case ABILITY.TopSpeed:
                        MaxSpeed += moved * (MAX_MAXSPEED - MIN_MAXSPEED) / 90f;
                        break;
                    default:
                        break;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Spends the whole budget one point at a time on randomly chosen abilities, then refreshes
        /// the Ability cache.
        /// </summary>
        public void RandomUpdateAbility()
        {
            while (AvailableAttributes > 0)
            {
                // Next(1, 8) excludes its upper bound, so abilityType is 1..7. These are the same
                // seven ABILITY values that the other update methods walk through.
                int abilityType = FlatRedBallServices.Random.Next(1, 8);
                if (ChangeAbility((ABILITY)abilityType, 1) == true)
                    AvailableAttributes--;
            }
            Ability(true);
        }

        /// <summary>
        /// Spends the budget round-robin over ABILITY values 1..7, starting at 1, so points are
        /// spread evenly. Seventeen points give two points to every ability plus a third point to
        /// abilities 1, 2 and 3. A rejected change still advances to the next ability without
        /// spending a point.
        /// </summary>
        public void IncrementallyUpdateAbility()
        {
            int abilityType = 1;
            while (AvailableAttributes > 0)
            {
                if (ChangeAbility((ABILITY)abilityType, 1) == true)
                    AvailableAttributes--;
                abilityType++;
                if (abilityType > 7)//jump is not on player controlled so don't be as close to it
                    abilityType = 1;
            }

            Ability(true);
        }

        /// <summary>
        /// Adds one point to each of the seven abilities without touching AvailableAttributes. Any
        /// ability already at 99 is skipped by ChangeAbility's bounds check.
        /// </summary>
        public void UpdateAllAbility()
        {
            for (int i = 1; i < 8; i++)
            {
                ChangeAbility((ABILITY)i, 1);
            }

            Ability(true);
        }

        #endregion

        #region Stats
        /// <summary>
        /// Cap on held boosts; AddPowerUp and CollectedPowerUp stop raising booster once it reaches
        /// this value.
        /// </summary>
        private static int MAX_BOOSTER = 5;
        public float health = 100;

        public float Braking = 0;
        public float curSpeed = 0;

        public bool isSprinting = false;
        public double StartSprintAt = 999999;

        public int coins = 0;
        public float booster = 0;
        public int boosterCollected = 0;

        /// <summary>
        /// The default of 30 equals what UpdateBoostAmount computes for ranking 1.
        /// </summary>
        private int _boostAmount = 30;
        public int boostAmount
        {
            get { return _boostAmount; }
        }

        /// <summary>
        /// The boost amount scales with the player's ranking: 5 * ranking + 25, so ranking 3 gives
        /// 40.
        /// </summary>
        public void UpdateBoostAmount(int pNum)
        {
            _boostAmount = 5 * (int)LORDELIO.GameData.Player[pNum].ranking + 25;
        }

        /// <summary>
        /// Sums the first three periods, so GameStat.Period needs at least three entries.
        /// AdjustWordSpeed and the scoring of other avatars read this total.
        /// </summary>
        public int score
        {
            get { return GameStat.Period[0].Score + GameStat.Period[1].Score + GameStat.Period[2].Score; }
        }

        /// <summary>
        /// Caps on held ammo; a pickup above a cap is turned into coins by CollectedPowerUp.
        /// </summary>
        private static int MAX_PRIMARYAMMO = 5;
        private static int MAX_SECONDARYAMMO = 5;
        public int primaryAmmo = 0;
        public int secondaryAmmo = 0;
        public int primaryCollected = 0;
        public int secondaryCollected = 0;

        public int shots = 0;
        public int hits = 0;
        public int falls = 0;
        public int secondaryUsed = 0;

        /// <summary>
        /// The constructor arguments only reserve capacity, so both lists start empty. Reinitialize
        /// fills LongestWord with three zeros and lastWaveAvoided with four false entries. Until
        /// then, the lastWaveAvoided[owner] lookups in ExecuteWordWave and UpdateWordWave would
        /// throw.
        /// </summary>
        public System.Collections.Generic.List<int> LongestWord = new System.Collections.Generic.List<int>(3);
        public System.Collections.Generic.List<bool> lastWaveAvoided = new System.Collections.Generic.List<bool>(4); //set true when someone else's word wave passes
        public int jumpLength = 0;
        public int jumpsCompleted = 0;
        public int jumpsAttempted = 0;

        /// <summary>
        /// Three-entry per-round flags that Reinitialize resets: tsunami to false, and No3 and
        /// RideAll to true.
        /// </summary>
        public bool[] tsunami = new bool[3];
        public bool[] No3 = new bool[] { true, true, true };

        public bool[] RideAll = new bool[] { true, true, true };
        public int wavesRidden = 0;
        public int wavesRiddenInARow = 0;
        #endregion


        /// <summary>
        /// Replaced in Reinitialize with a fresh instance tagged with the player's name and the
        /// current time.
        /// </summary>
        public LORDELIO.GameStats GameStat = new LORDELIO.GameStats();
        public LORDELIO.Awards Awarded = new LORDELIO.Awards();

        /// <summary>
        /// Sets the owner index, initializes the avatar with the camera's current view and
        /// projection, then creates the sounds and registers all managed objects.
        /// </summary>
        public MyAvatar(AvatarDescription desc, int player)
        {
            owner = player;
            AvatarInitializer(desc, FlatRedBall.SpriteManager.Camera.View, FlatRedBall.SpriteManager.Camera.Projection);
            // AddObjectsToManagers calls MySounds.AttachAllTo, so MySounds must exist before it
            // runs or that call would hit a null reference.
            AddSounds(); //must come first
            AddObjectsToManagers();
        }

        /// <summary>
        /// Resets per-race state for the player at index player. It does not touch the attribute
        /// floats, AvailableAttributes or the managed sprites, so stats loaded by LoadAttributes
        /// carry over.
        /// </summary>
        public void Reinitialize(int player)
        {
            owner = player;

            lastTrackPos = 0;
            inBounds = true;
            lastInBounds = Vector3.Zero;
            crossedWrongWay = false;
            finishedLineStatus = 0;
            curLap = 1;
            finished = false;
            // A new list is created rather than cleared, so any earlier reference to the old list
            // keeps its lap times.
            lapFinishedTime = new System.Collections.Generic.List<double>();
            finishedTime = 0;

            distanceToGo = 0;
            lapDistanceToGo = 0;
            currentPlace = 1;
            trackSector = 0;
            StartSprintAt = 999999;
            isSprinting = false;
            Braking = 0;
            curSpeed = 0;

            //target = players who aren't me
            primaryTarget = -1;
            secondaryTarget = -1;

            autoAimAdjustment = 0;
            autoAimChangedAt = 0;

            health = 100;
            coins = 0;
            booster = 0;
            boosterCollected = 0;
            primaryAmmo = 0;
            secondaryAmmo = 0;
            primaryCollected = 0;
            secondaryCollected = 0;
            shots = 0;
            hits = 0;
            falls = 0;

            // GameStat is rebuilt and tagged with the player's name and the current time.
            GameStat = new LORDELIO.GameStats();
            GameStat.gamertag = LORDELIO.GameData.Player[player].Name;
            GameStat.timestamp = System.DateTime.Now;

            Awarded = new LORDELIO.Awards();
            // For non-AI players, awards already earned in the saved career are loaded into the
            // fresh Awards object, so UpdateWordWave's SetAward calls start from that history.
            if (LORDELIO.GameData.Player[player].playerType != LORDELIO.PlayerType.AI)
            {
                LORDELIO.Career career = LORDELIO.Statistics.GetCareer(LORDELIO.GameData.Player[player].Name);
                if (career != null)
                {
                    Awarded.UpdateAwards(career.AwardsEarned, false);
                }
            }
            // Fixed sizes: three LongestWord slots and four lastWaveAvoided slots. The
            // lastWaveAvoided list is indexed by another avatar's owner, so player indices must
            // stay within 0..3.
            LongestWord.Clear();
            LongestWord.Add(0);
            LongestWord.Add(0);
            LongestWord.Add(0);
            lastWaveAvoided.Clear();
            lastWaveAvoided.Add(false);
            lastWaveAvoided.Add(false);
            lastWaveAvoided.Add(false);
            lastWaveAvoided.Add(false);

            wavesRidden = 0;
            wavesRiddenInARow = 0;


            // The same three per-round flag sets the field initializers establish.
            tsunami[0] = tsunami[1] = tsunami[2] = false;
            No3[0] = No3[1] = No3[2] = true;

            RideAll[0] = RideAll[1] = RideAll[2] = true; //so he wins by default (all lower levels will lose this bonus)
            secondaryUsed = 0;
            jumpLength = 0;
            jumpsCompleted = 0;
            jumpsAttempted = 0;

            heading = Vector3.Zero;
            collided = false;

            jumping = false;
            startJumpPos = Vector3.Zero;
            startJumpRotation = Vector3.Zero;
            startJumpForward = Vector3.Forward;
            jumpRotated = Vector3.Zero;
            jumpDirection = 0;
            lastJumpLanded = 0;
            jumpRecorded = false;

            returningToLastPos = false;

            secondaryLastTrackPos = -1;
            throwingPrimary = false;
            launchingSecondary = false;

            falling = false;

            lastHitBySecondary = 0;

            lastHitByPunch = 0;

            targetRot = Vector3.Zero;

            // Per-race bonus tallies start from zero.
            AbilityGained = 0;
            BonusTime = 0;
            BonusPrimary = 0;
            BonusSecondary = 0;
            BonusJump = 0;
            BonusPowerups = 0;
        }

        /// <summary>
        /// This avatar's index in LORDELIO.GameData.Player, set by the constructor and by
        /// Reinitialize. The index p passed to most methods is the acting player, which can differ
        /// from owner in the Hit methods.
        /// </summary>
        private int owner = -1;

        public bool inBounds = true;
        public Vector3 lastInBounds = Vector3.Zero;

        /// <summary>
        /// Player indices; -1 means no target. GetTarget clears primaryTarget before searching.
        /// </summary>
        public int primaryTarget = -1;
        public int secondaryTarget = -1;
        public Vector3 heading = Vector3.Zero;

        public bool jumping = false;
        public double startJumpTime = 0;
        public Vector3 startJumpPos = Vector3.Zero;
        public Vector3 startJumpRotation = Vector3.Zero;
        public Vector3 startJumpForward = Vector3.Forward;
        public Vector3 jumpRotated = Vector3.Zero;
        public float jumpDirection = 0;
        public double lastJumpLanded = 0;
        public bool jumpRecorded = false;

        public bool returningToLastPos = false;
        public Vector3 targetPosition = Vector3.Zero;
        public Vector3 targetRot = Vector3.Zero;

        /// <summary>
        /// shadow and aim are created in AddObjectsToManagers, and aim also carries the word wave.
        /// primary and secondary are the snowball and secondary projectile sprites; these methods
        /// move and hide them but do not create them.
        /// </summary>
        public Sprite shadow;
        public Sprite aim;
        public Sprite primary;
        public Sprite secondary;
        public LORDELIO.WordWave wave;
        public Text text;

        public double lastTargetCheck = 0;
        public bool throwingPrimary = false;
        public bool launchingSecondary = false;
        /// <summary>
        /// -1 means none. LaunchSecondary sets it to lastTrackPos + 1.
        /// </summary>
        public int secondaryLastTrackPos = -1;

        public bool falling = false;
        /// <summary>
        /// Timestamps compared against TimeManager.CurrentTime. lastHitBySecondary blocks word-wave
        /// hits for 3 seconds and secondary hits for 0.5 seconds. lastHitByPunch gates HitByPunch
        /// with a 3-second window.
        /// </summary>
        public double lastHitBySecondary = 0;
        public double lastHitByPunch = 0;

        /// <summary>
        /// Seeds all seven attributes and spends a starting budget, but only when randomize is
        /// true; otherwise the attributes are left unchanged. The AI and human branches differ in
        /// how they pick starting percents and in budget size.
        /// </summary>
        public void LoadAttributes(LORDELIO.Ranking difficulty, bool randomize, LORDELIO.PlayerType pType, int level)
        {

            #region Load Stats

            if (randomize)
            {
                if (pType == LORDELIO.PlayerType.AI)
                {
                    int newRand;
                    // Next excludes its upper bound, so the draw is (20 - d)..(34 - d). Adding d
                    // back gives 20..34 whatever the difficulty, which is 20%–34% of the span. The
                    // same draw repeats for each attribute.
                    newRand = FlatRedBallServices.Random.Next(20 - (int)difficulty, 35 - (int)difficulty) + (int)difficulty;
                    MaxSpeed = GetAttributePercent(LORDELIO.PlayerAttribute.MaxSpeed, ((float)newRand) / 100);

                    newRand = FlatRedBallServices.Random.Next(20 - (int)difficulty, 35 - (int)difficulty) + (int)difficulty;
                    Turning = GetAttributePercent(LORDELIO.PlayerAttribute.Turning, ((float)newRand) / 100);

                    newRand = FlatRedBallServices.Random.Next(20 - (int)difficulty, 35 - (int)difficulty) + (int)difficulty;
                    Accelerate = GetAttributePercent(LORDELIO.PlayerAttribute.Accelerate, ((float)newRand) / 100);

                    newRand = FlatRedBallServices.Random.Next(20 - (int)difficulty, 35 - (int)difficulty) + (int)difficulty;
                    Jump = GetAttributePercent(LORDELIO.PlayerAttribute.Jump, ((float)newRand) / 100);

                    newRand = FlatRedBallServices.Random.Next(20 - (int)difficulty, 35 - (int)difficulty) + (int)difficulty;
                    Endurance = GetAttributePercent(LORDELIO.PlayerAttribute.Endurance, ((float)newRand) / 100);

                    newRand = FlatRedBallServices.Random.Next(20 - (int)difficulty, 35 - (int)difficulty) + (int)difficulty;
                    Sprint = GetAttributePercent(LORDELIO.PlayerAttribute.Sprint, ((float)newRand) / 100);

                    newRand = FlatRedBallServices.Random.Next(20 - (int)difficulty, 35 - (int)difficulty) + (int)difficulty;
                    Throw = GetAttributePercent(LORDELIO.PlayerAttribute.Throw, ((float)newRand) / 100);

                    // The AI budget is seven points per level, so the round-robin spend adds level
                    // points to each ability, unless an ability reaches 99.
                    AvailableAttributes = level * 7;

                    IncrementallyUpdateAbility();
                    // The AI reports no originally available points, even though it has just spent
                    // some.
                    OriginallyAvailableAttributes = 0;

                    // The baseline is taken after spending, so TotalAbilityGained counts only
                    // later growth.
                    OriginalAttributes = TotalAttributes();
                }
                else
                {
                    // Human players start every attribute at the same percent, (15 + d) / 100.
                    // With d = 2 that is 0.17, so MaxSpeed becomes 4.0 + 4.5 * 0.17 = 4.765.
                    MaxSpeed = GetAttributePercent(LORDELIO.PlayerAttribute.MaxSpeed, (15 + (int)difficulty) * 0.01f);
                    Turning = GetAttributePercent(LORDELIO.PlayerAttribute.Turning, (15 + (int)difficulty) * 0.01f);
                    Accelerate = GetAttributePercent(LORDELIO.PlayerAttribute.Accelerate, (15 + (int)difficulty) * 0.01f);
                    Jump = GetAttributePercent(LORDELIO.PlayerAttribute.Jump, (15 + (int)difficulty) * 0.01f);
                    Endurance = GetAttributePercent(LORDELIO.PlayerAttribute.Endurance, (15 + (int)difficulty) * 0.01f);
                    Sprint = GetAttributePercent(LORDELIO.PlayerAttribute.Sprint, (15 + (int)difficulty) * 0.01f);
                    Throw = GetAttributePercent(LORDELIO.PlayerAttribute.Throw, (15 + (int)difficulty) * 0.01f);

                    // Level 3 at difficulty 2 gives 3 + 14 = 17 points.
                    AvailableAttributes = level + (int)difficulty * 7;

                    // Recorded before IncrementallyUpdateAbility, because that call drains
                    // AvailableAttributes to 0.
                    OriginallyAvailableAttributes = AvailableAttributes;
                    IncrementallyUpdateAbility();

                    OriginalAttributes = TotalAttributes();
                }
            }
            #endregion
        }

        /// <summary>
        /// Sum of the seven 9–99 ratings, so the total ranges from 63 to 693.
        /// </summary>
        public int TotalAttributes()
        {
            int total = 0;
            total += AbilityRating(ABILITY.Accelerate);
            total += AbilityRating(ABILITY.Cornering);
            total += AbilityRating(ABILITY.Endurance);
            total += AbilityRating(ABILITY.Jump);
            total += AbilityRating(ABILITY.Sprint);
            total += AbilityRating(ABILITY.Throw);
            total += AbilityRating(ABILITY.TopSpeed);
            return total;
        }

        /// <summary>
        /// Can be negative if ratings were lowered below the baseline set in LoadAttributes.
        /// </summary>
        public int TotalAbilityGained()
        {
            int total = TotalAttributes();
            return total - OriginalAttributes;
        }

        /// <summary>
        /// Rescales Throw from how this avatar's score compares with the mean score of the non-AI
        /// players, then clamps it to MIN_THROW..MAX_THROW.
        /// </summary>
        public void AdjustWordSpeed()
        {
            int scores = 0;
            int avgPlayers = 0;
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                if (LORDELIO.GameData.Player[i].playerType != LORDELIO.PlayerType.AI)
                {
                    scores += LORDELIO.GameData.Player[i].avatar.score;
                    avgPlayers++;
                }
            }


            // Distance above a floor of MIN_THROW - 0.1. This is at least 0.1 whenever Throw is at
            // or above its minimum.
            float diff = Throw - (MIN_THROW - .1f);

            if (score == 0)//the best
            {
                // A zero own score raises Throw by half its distance above the floor. Testing this
                // case first also keeps the later division away from a zero score.
                Throw += diff * .5f;
            }
            else
                if (scores > 0)
            {
                // scores > 0 implies at least one non-AI player was counted, so avgPlayers is
                // nonzero. For example, with Throw 5.9 (diff 3.0), a human mean of 200 and an own
                // score of 100, avg is 2 and Throw becomes 2.9 + 6.0 = 8.9. An own score of 400
                // gives avg 0.5 and Throw 4.4.
                float avg = ((float)scores / avgPlayers) / score;

                Throw = MIN_THROW - .1f + (diff * avg);
            }
            else
            {
                // When no non-AI player has scored, Throw loses a quarter of its distance above
                // the floor.
                Throw -= diff * .25f;
            }

            // The clamp also catches results from the avg branch, which can fall below the floor
            // when the own score is far above the mean.
            if (Throw > MAX_THROW)
                Throw = MAX_THROW;
            if (Throw < MIN_THROW)
                Throw = MIN_THROW;

        }

        /// <summary>
        /// Must run before AddObjectsToManagers, which attaches these sounds to the avatar.
        /// </summary>
        public void AddSounds()
        {
            MySounds = new LORDELIO.AvatarSounds();
        }

        #region Manage Frb Sphere/other
        /// <summary>
        /// Removes the shadow, aim, sphere, text and word wave from the managers they were added
        /// to. The wave is destroyed before it is removed as a positioned object.
        /// </summary>
        public void RemoveObjectsFromManagers()
        {
            FlatRedBall.SpriteManager.RemoveSprite(shadow);
            FlatRedBall.SpriteManager.RemoveSprite(aim);

            FlatRedBall.Math.Geometry.ShapeManager.Remove(frbSphere);
            TextManager.RemoveText(text);

            if (wave != null)
            {
                wave.Destroy();
                FlatRedBall.SpriteManager.RemovePositionedObject(wave);
            }
        }

        /// <summary>
        /// Creates and registers the shadow and aim sprites, the word wave, the collision sphere
        /// and the text, and sizes every body sphere from Scale. It relies on MySounds already
        /// existing.
        /// </summary>
        public void AddObjectsToManagers()
        {
            shadow = SpriteManager.AddSprite("Content\\shadow");
            shadow.ScaleX = Scale / 4.0f;
            shadow.ScaleY = Scale / 4.0f;
            // A quarter turn about X lays the shadow sprite into the horizontal plane.
            shadow.RotationX = (float)(System.Math.PI / 2.0f);
            shadow.Alpha = 0.4f;

            aim = SpriteManager.AddSprite("Content\\gclogo_lg");
            aim.ScaleX = Scale / 5.0f;
            aim.ScaleY = Scale / 5.0f;
            aim.Visible = false;

            aim.Position = base.Position;
            aim.Alpha = .5f;

            
            // The wave starts at the avatar with the shadow's flat rotation. Attaching it to aim
            // makes it follow the aim sprite, which ExecuteWordWave moves to the torso.
            wave = new WordWave(Position, shadow.RotationMatrix, Scale, Torso.Radius);
            wave.AttachTo(aim, true);


            // Hidden sphere sized to a third of Scale. UpdateSphere moves it and SphereColor
            // recolors it.
            frbSphere = ShapeManager.AddSphere();
            frbSphere.Position = this.Position;
            frbSphere.Radius = Scale / 3.0f;
            frbSphere.Visible = false;

            // These bone sphere radii are what the snowball and secondary hit tests measure
            // against, through Torso, Head and the feet.
            LeftFoot.Radius = Scale / 10.0f;
            RightFoot.Radius = Scale / 10.0f;
            Head.Radius = Scale / 10.0f;
            LeftHand.Radius = Scale / 10.0f;
            RightHand.Radius = Scale / 10.0f;
            torso.Radius = Scale / 2.0f;

            text = new Text();
            TextManager.AddText(text);

            // The secondary sound is tied to whatever sprite the secondary field holds at this
            // point.
            MySounds.AttachAllTo(this);
            MySounds.AttachTo(LORDELIO.PlayerSounds.Secondary, secondary);
        }

        public void UpdateSphere(Vector3 pos)
        {
            frbSphere.Position = pos;
        }

        /// <summary>
        /// Reading this property has a side effect: it first refreshes RightHand.Center from the
        /// hand bone's world position, then returns that value. Projectiles are snapped to it while
        /// a throw winds up.
        /// </summary>
        public Vector3 RightHandPos
        {
            get
            {
                RightHand.Center = GetBonePositionInWorld(AvatarBone.HandRight);
                return RightHand.Center;
            }
        }

        #endregion

        #region Current Rotation/Position

        /// <summary>
        /// Measures the world angle from the avatar to moveTowards, rotates the camera's flattened
        /// forward by that angle, and turns the avatar toward a point three units along the result.
        /// </summary>
        public void SetCurrentRotation(Vector3 moveTowards)
        {
            float newDegree = 0.0f;

            newDegree = (float)(System.Math.PI * 1.5f) - (float)System.Math.Atan2(moveTowards.Z - Position.Z, moveTowards.X - Position.X);

            Matrix viewRotations = Matrix.CreateRotationY(newDegree);
            Vector3 zDir = SpriteManager.Camera.RotationMatrix.Forward;
            zDir.Y = 0.0f;
            // Zeroing Y flattens the camera direction onto the ground plane. The zero check skips
            // Normalize when the camera looks straight up or down, which would otherwise divide by
            // zero.
            if (zDir != Vector3.Zero)
                zDir.Normalize();

            Vector3 rotatedZDir = Vector3.Transform(zDir, viewRotations);
            Vector3 lookAtPosition = Position + (rotatedZDir * 3);

            float newRot = (float)((System.Math.PI / 2) - System.Math.Atan2(lookAtPosition.Z - Position.Z, lookAtPosition.X - Position.X));

            // The extra pi turns the avatar half a revolution from the look-at heading computed
            // above.
            base.RotationY = newRot + (float)System.Math.PI;
        }

        public void SphereColor(Color color)
        {
            frbSphere.Color = color;
        }

        #endregion

        #region PowerUps
        /// <summary>
        /// Adds one unit of the given power-up up to its cap, without touching the collected
        /// counters. Random and unlisted types do nothing.
        /// </summary>
        public void AddPowerUp(LORDELIO.PowerUpType powerup)
        {
            switch (powerup)
            {
                case LORDELIO.PowerUpType.Boost:
                    if (booster < MAX_BOOSTER)
                        booster++;
                    break;
                case LORDELIO.PowerUpType.Coin:
                    coins++;
                    break;
                case LORDELIO.PowerUpType.PrimaryAmmo:
                    if (primaryAmmo < MAX_PRIMARYAMMO)
                        primaryAmmo++;
                    break;
                case LORDELIO.PowerUpType.Random:
                    break;
                case LORDELIO.PowerUpType.SecondaryAmmo:
                    if (secondaryAmmo < MAX_SECONDARYAMMO)
                        secondaryAmmo++;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Applies a picked-up power-up and returns the type actually granted. A full boost or ammo
        /// slot is turned into 10 coins, and Coin is returned so the caller sees the substitution.
        /// Random falls through to default and is returned unchanged with no effect.
        /// </summary>
        public LORDELIO.PowerUpType CollectedPowerUp(LORDELIO.PowerUpType powerup)
        {

            switch (powerup)
            {
                case LORDELIO.PowerUpType.Boost:
                    boosterCollected++;
                    if (booster < MAX_BOOSTER)
                        booster++;
                    else
                    {
                        // The collected counter was already raised above, so an overflow pickup
                        // still counts as collected.
                        coins += 10;
                        return LORDELIO.PowerUpType.Coin;
                    }
                    break;
                case LORDELIO.PowerUpType.Coin:
                    // A coin pickup is worth 100 coins, ten times an overflow conversion.
                    coins += 100;
                    break;
                case LORDELIO.PowerUpType.PrimaryAmmo:
                    primaryCollected++;
                    if (primaryAmmo < MAX_PRIMARYAMMO)
                        primaryAmmo++;
                    else
                    {
                        coins += 10;
                        return LORDELIO.PowerUpType.Coin;
                    }
                    break;
                case LORDELIO.PowerUpType.SecondaryAmmo:
                    secondaryCollected++;
                    if (secondaryAmmo < MAX_SECONDARYAMMO)
                        secondaryAmmo++;
                    else
                    {
                        coins += 10;
                        return LORDELIO.PowerUpType.Coin;
                    }
                    break;
                default:
                    break;

            }

            return powerup;
        }
        #endregion

        #region Falling/Hit/Ammo/Collision
        /// <summary>
        /// Fall animation and the falling flag are applied even after the race is finished; damage
        /// and the true result apply only before it. Sounds play through the attacker p's avatar,
        /// and only when p is not AI.
        /// </summary>
        public bool HitByPrimaryAmmo(int p)
        {
            RestartAnimation(MyAnimations.strFall, false, 1.0f);
            falling = true;
            if (LORDELIO.GameData.SoundVolume > 0 && LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)//fall before hit
                LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.Fall);
            if (!finished)
            {
                // Damage uses this avatar's ranking, not the attacker's: (6 - ranking) * 5, so
                // ranking 2 loses 20 health. Health is floored at 0.
                health -= (6 - (int)LORDELIO.GameData.Player[owner].ranking) * 5;
                if (health <= 0)
                    health = 0;
                if (LORDELIO.GameData.SoundVolume > 0 && LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)
                    LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.Hit);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A secondary hit zeroes health outright instead of subtracting from it.
        /// </summary>
        public bool HitBySecondaryAmmo(int p)
        {
            RestartAnimation(MyAnimations.strFall, false, 1.0f);
            falling = true;
            if (LORDELIO.GameData.SoundVolume > 0 && LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)//fall before hit
                LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.Fall);
            if (!finished)
            {
                health = 0;
                // This timestamp makes HitByWordWave ignore this avatar for 3 seconds and
                // FiringSecondary skip it for 0.5 seconds.
                lastHitBySecondary = TimeManager.CurrentTime;

                if (LORDELIO.GameData.SoundVolume > 0 && LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)
                    LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.Hit);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ignored entirely, with no animation, within 3 seconds of lastHitByPunch. Before the race
        /// ends, it costs a letter on this avatar's HUD panel, passing false, plus the same
        /// ranking-based damage as a snowball.
        /// </summary>
        public bool HitByPunch(int p)
        {
            if (TimeManager.CurrentTime > lastHitByPunch + 3)//punched
            {
                RestartAnimation(MyAnimations.strFall, false, 1.0f);
                falling = true;
                if (LORDELIO.GameData.SoundVolume > 0 && LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)//fall before hit
                    LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.Fall);
                if (!finished)
                {
                    HUD.individual[owner].LoseLetter(false);
                    health -= (6 - (int)LORDELIO.GameData.Player[owner].ranking) * 5;
                    if (health <= 0)
                        health = 0;
                    if (LORDELIO.GameData.SoundVolume > 0 && LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)
                        LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.Hit);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ignored within 3 seconds of lastHitBySecondary, and it refreshes that time when it
        /// lands. Unlike the other hits, its sounds play whenever volume is on, even when p is an
        /// AI player.
        /// </summary>
        public bool HitByWordWave(int p)
        {
            if (TimeManager.CurrentTime > lastHitBySecondary + 3)//hit by wave
            {
                RestartAnimation(MyAnimations.strFall, false, 1.0f);
                falling = true;
                if (LORDELIO.GameData.SoundVolume > 0)//fall before hit
                {
                    LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.Fall);
                    LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.CrowdBoo);
                }
                if (!finished)
                {
                    // A wave hit costs a letter with true passed to LoseLetter, where punches pass
                    // false.
                    HUD.individual[owner].LoseLetter(true);
                    health = 0;
                    lastHitBySecondary = TimeManager.CurrentTime;

                    if (LORDELIO.GameData.SoundVolume > 0)
                        LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.Hit);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same fall, damage and sound path as a snowball hit, with no result value. The letter is
        /// taken from HUD panel p, while the damage still uses the owner's ranking.
        /// </summary>
        public void FallDown(int p)
        {
            RestartAnimation(MyAnimations.strFall, false, 1.0f);
            falling = true;
            if (LORDELIO.GameData.SoundVolume > 0 && LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)
            {
                LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.Fall);
                LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.CrowdBoo);
            }
            if (!finished)
            {
                HUD.individual[p].LoseLetter(false);
                health -= (6 - (int)LORDELIO.GameData.Player[owner].ranking) * 5;
                if (health <= 0)
                    health = 0;
                if (LORDELIO.GameData.SoundVolume > 0 && LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)
                    LORDELIO.GameData.Player[p].avatar.MySounds.Play(LORDELIO.PlayerSounds.Hit);
            }
        }

        #endregion

        #region Word Wave

        /// <summary>
        /// Starts this avatar's word wave from chest height and marks every other player as having
        /// avoided it. UpdateWordWave later credits those still marked once the aim sprite fades
        /// out.
        /// </summary>
        public void ExecuteWordWave(float speed, float decrease)
        {
            aim.Position = Torso.Center;
            // The aim sprite becomes the wave's anchor, because the wave is attached to it.
            aim.Position.Y += .21f;
            aim.Visible = true;
            aim.Alpha = 1;
            // Alpha starts at 1 and falls at rate decrease, so the fade length is set by decrease.
            // UpdateWordWave ends the wave once alpha reaches 0.
            aim.AlphaRate = -decrease;
            // The wave itself travels at half the requested speed.
            wave.StartWave(aim.Position, speed * .5f, decrease);

            if (LORDELIO.GameData.SoundVolume > 0)
                MySounds.Play(PlayerSounds.Secondary);

            // Each other player's flag is stored at this avatar's owner index, so a player can
            // carry flags for several waves at once.
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                if (i != owner)
                    LORDELIO.GameData.Player[i].avatar.lastWaveAvoided[owner] = true;
            }
    
        }

        /// <summary>
        /// Advances the wave while the aim sprite is visible. Once the aim has faded out, it hides
        /// and resets the wave and awards every other player whose flag for this owner is still
        /// true.
        /// </summary>
        public void UpdateWordWave()
        {
            if (aim.Visible)
            {
                wave.Update(owner);

                // Restoring alpha to 1 and stopping the fade leaves aim ready for the next
                // ExecuteWordWave or throw.
                if (aim.Alpha <= 0)
                {
                    aim.Alpha = 1;
                    aim.AlphaRate = 0;
                    aim.Visible = false;
                    wave.Reset();
                    
                    for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
                    {
                        // The flag is read but not cleared here, so it stays true until
                        // ExecuteWordWave or Reinitialize sets it again.
                        if (i != owner && LORDELIO.GameData.Player[i].avatar.lastWaveAvoided[owner])
                        {
                            //ride award (don't set score now because of way GetScores works)
                            LORDELIO.GameData.Player[i].avatar.wavesRidden++;
                            LORDELIO.GameData.Player[i].avatar.wavesRiddenInARow++;
                            // curRound is 1-based, so round 1 credits Period[0].
                            LORDELIO.GameData.Player[i].avatar.GameStat.Period[LORDELIO.GameData.curRound - 1].Defense += 1;
                            LORDELIO.GameData.Player[i].avatar.GameStat.Period[LORDELIO.GameData.curRound - 1].Experience += 1;
                            if (LORDELIO.GameData.Player[i].avatar.Awarded.SetAward(LORDELIO.Award.RideAWave, true))
                            {
                                LORDELIO.HUD.individual[i].AddToAwardQueue(LORDELIO.Award.RideAWave);
                                LORDELIO.GameData.Player[i].avatar.GameStat.AddToExperienceForAward(LORDELIO.GameData.Player[i].Level
                                    , LORDELIO.GameData.Player[i].Experience, LORDELIO.GameData.curRound - 1);
                            }
                            // The equality means the RideTheWaves attempt happens only on the
                            // third consecutive ride, not on later ones.
                            if (LORDELIO.GameData.Player[i].avatar.wavesRiddenInARow == 3)
                            {
                                if (LORDELIO.GameData.Player[i].avatar.Awarded.SetAward(LORDELIO.Award.RideTheWaves, true))
                                {
                                    LORDELIO.HUD.individual[i].AddToAwardQueue(LORDELIO.Award.RideTheWaves);
                                    LORDELIO.GameData.Player[i].avatar.GameStat.AddToExperienceForAward(LORDELIO.GameData.Player[i].Level
                                        , LORDELIO.GameData.Player[i].Experience, LORDELIO.GameData.curRound - 1);
                                }
                            }

                        }//end ride
                    }
                }
            }
        }
        #endregion

        #region Snowball Throw

        /// <summary>
        /// One step of the snowball for thrower p. A flying snowball is grounded or tested against
        /// every other player. A throw is then started or steered, depending on whether a throw
        /// animation exists. The thrower is looked up by p, while targeting and the aiming bar use
        /// this avatar's own fields.
        /// </summary>
        public void ThrowingSnowball(int p)
        {
            MyAvatar thrower = LORDELIO.GameData.Player[p].avatar;
            Sprite snowball = thrower.primary;

            if (snowball.Visible)
            {
                // The ground test treats ScaleX as the ball's radius. Landing restores the
                // starting size, stops all motion and hides the ball without any hit.
                if (snowball.Position.Y <= snowball.ScaleX)
                {//reached the ground
                    snowball.ScaleXVelocity = 0;
                    snowball.ScaleYVelocity = 0;
                    snowball.ScaleX = Scale / 10.0f;
                    snowball.ScaleY = Scale / 10.0f;
                    snowball.Acceleration = Vector3.Zero;
                    snowball.Velocity = Vector3.Zero;
                    snowball.Visible = false;
                }
                else if (snowball.Velocity != Vector3.Zero)
                {
                    // Growth set at release stops once the ball reaches 0.3.
                    if (snowball.ScaleX >= 0.3)
                    {
                        snowball.ScaleX = 0.3f;
                        snowball.ScaleY = 0.3f;
                        snowball.ScaleXVelocity = 0;
                        snowball.ScaleYVelocity = 0;
                    }

                    //hit player
                    for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
                    {
                        MyAvatar target = LORDELIO.GameData.Player[i].avatar;
                        // Broad phase: the ball's radius must touch the target's bounding sphere
                        // before the finer body-part checks run.
                        if (p != i && Vector3.Distance(snowball.Position, target.boundingSphere.Center) <=
                            snowball.ScaleX + target.boundingSphere.Radius)
                        {
                            // Narrow phase: the ball counts as a hit if it lies within twice its
                            // scale plus the thrower's torso radius of the target's torso, head or
                            // either foot.
                            float size = snowball.ScaleX * 2 + thrower.Torso.Radius;
                            bool didHitPlayer = Vector3.Distance(snowball.Position, target.Torso.Center) <= size
                                || Vector3.Distance(snowball.Position, target.Head.Center) <= size
                                || Vector3.Distance(snowball.Position, target.LeftFoot.Center) <= size
                                || Vector3.Distance(snowball.Position, target.RightFoot.Center) <= size;

                            if (didHitPlayer)
                            {
                                if (target.HitByPrimaryAmmo(p))
                                {
                                    // Coins and a hit are credited only when HitByPrimaryAmmo
                                    // returns true, which means the target had not finished.
                                    // Rankings 2 and 3 give (2 + 3) * 10 = 50 coins.
                                    thrower.coins += ((int)LORDELIO.GameData.Player[p].ranking + (int)LORDELIO.GameData.Player[i].ranking) * 10;
                                    thrower.hits++;
                                }
                                snowball.ScaleXVelocity = 0;
                                snowball.ScaleYVelocity = 0;
                                snowball.ScaleX = Scale / 10.0f;
                                snowball.ScaleY = Scale / 10.0f;
                                snowball.Acceleration = Vector3.Zero;
                                snowball.Velocity = Vector3.Zero;
                                snowball.Visible = false;
                                // The ball is spent after one hit, so it can never hit two
                                // players.
                                break;
                            }
                        }
                    }//end players for loop
                }
            }

            // No new throw starts while a secondary launch is winding up, which keeps the shared
            // throw animation from being restarted.
            if (!thrower.finished)
            {
                if (!launchingSecondary)
                {
                    // mcaTest is static, so all avatars share it. It is reassigned here before
                    // each use; null means no throw animation is running yet.
                    mcaTest = thrower.MultiAnimationExists(MyAnimations.strThrow);
                    if (mcaTest == null)
                        StartThrow(p);
                    else
                        AutoAimAndThrow(p);
                }
            }
            else
            {
                // A finished thrower only hides the aim marker and aiming bar.
                if (thrower.aim.Visible)
                    thrower.aim.Visible = false;
                if (thrower.AimingBar.Visible)
                    thrower.AimingBar.SetVisible(false, p);
            }
        }

        /// <summary>
        /// Humans begin a throw by pressing the right trigger while holding ammo. An AI not in
        /// first place with ammo tries only when the millisecond part of the current time is at
        /// most 10, then needs a roll of 0..99 above 65 + 5 * ranking. Ranking 2 needs 76..99, a
        /// 24% chance.
        /// </summary>
        private void StartThrow(int p)
        {
            if (LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)
            {
                if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.Player[p].pIndex].ButtonPushed(Xbox360GamePad.Button.RightTrigger)
                    && primaryAmmo > 0)
                {
                    GetTarget(p, true, true);
                }
            }
            else
                if (LORDELIO.GameData.Player[p].avatar.currentPlace > 1 && primaryAmmo > 0 && System.Math.Round(TimeManager.CurrentTime, 3) * 1000 % 1000 <= 10 &&
                FlatRedBallServices.Random.Next(0,100) > 65 + (5 * (int)LORDELIO.GameData.Player[p].ranking))
            {
                GetTarget(p, true, true);
            }
        }

        /// <summary>
        /// Picks the nearest other player within 50 units and inside a 60-degree cone either side
        /// of this avatar's facing, and places aim above that player. When startAnimationOver is
        /// set it restarts the throw animation; when useAmmo is set it spends one ammo and counts a
        /// shot. Nothing changes beyond clearing primaryTarget when no one qualifies.
        /// </summary>
        private void GetTarget(int p, bool startAnimationOver, bool useAmmo)
        {
            float rangeTarget = 50;
            primaryTarget = -1;

            //get closest player in line of sight
            for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
            {
                if (p != i)
                {
                    float distTarget = Vector3.Distance(Position, LORDELIO.GameData.Player[i].avatar.Position);

                    if (distTarget < rangeTarget)
                    {
                        //within 1/3 pi radians = 60 degrees +/- each side
                        float degreeTarget = (float)((Math.PI * 1.5f) - Math.Atan2(LORDELIO.GameData.Player[i].avatar.Position.Z - Position.Z, LORDELIO.GameData.Player[i].avatar.Position.X - Position.X));
                        // Both angles use the same 1.5 pi minus atan2 form, so the offset cancels
                        // when the difference between them is compared with pi / 3.
                        float degreeMe = (float)((Math.PI * 1.5f) - Math.Atan2(RotationMatrix.Forward.Z, RotationMatrix.Forward.X));
                        if (Math.Abs(FlatRedBall.Math.MathFunctions.AngleToAngle(degreeMe, degreeTarget)) < (Math.PI / 3.0f))
                        {//set aim position (only happens outside the time check for new target - which is what we want)
                            aim.Position.X = LORDELIO.GameData.Player[i].avatar.Position.X;
                            aim.Position.Z = LORDELIO.GameData.Player[i].avatar.Position.Z;
                            // The marker floats two and a half bounding-sphere radii above the
                            // target.
                            aim.Position.Y = LORDELIO.GameData.Player[i].avatar.Position.Y + (LORDELIO.GameData.Player[i].avatar.boundingSphere.Radius * 2.5f);

                            // Shrinking the range to the candidate's distance leaves aim on the
                            // closest qualifying player when the loop ends.
                            rangeTarget = distTarget;
                            primaryTarget = i;
                        }
                    }
                }//end corner formula
            }//end for loop

            if (primaryTarget != -1)
            {

                if (startAnimationOver)
                {
                    // The throw animation restarts at speed 0.33. The aiming phase in
                    // AutoAimAndThrow lasts until the animation reaches 60%.
                    RestartAnimation(MyAnimations.strThrow, false, .33);
                    if (LORDELIO.GameData.SoundVolume > 0 && LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)
                        LORDELIO.GameData.Player[p].avatar.MySounds.Play(PlayerSounds.StartThrow);
                }
                if (useAmmo)
                {
                    // Ammo is spent only after a target was found, so a throw with no one in range
                    // costs nothing.
                    primaryAmmo--;
                    shots++;
                }
                primary.Position = LORDELIO.GameData.Player[p].avatar.RightHandPos;
                primary.Visible = true;
                aim.Visible = true;
                primary.ScaleXVelocity = 0;
                primary.ScaleYVelocity = 0;
                primary.ScaleX = Scale / 10.0f;
                primary.ScaleY = Scale / 10.0f;
                primary.Acceleration = Vector3.Zero;
                primary.Velocity = Vector3.Zero;

                // Clearing the throttle time lets the player switch targets immediately.
                autoAimChangedAt = 0;
                autoAimAdjustment = 0;

                // The aiming bar takes the color of the targeted player.
                AimingBar.UpdateColor(LORDELIO.GameData.Player[primaryTarget].color);
                AimingBar.SetVisible(true, p);

                throwingPrimary = true;
            }

        }


        /// <summary>
        /// Static handles shared by every avatar. mcaTest is reassigned from the acting player's
        /// animation at each step before it is read.
        /// </summary>
        private static MultiCustomAnimation mcaTest = null;
        private static MultiCustomAnimation mcaTest2 = null;
        /// <summary>
        /// Time of the last manual target switch. Switches are throttled to one every 0.1 seconds.
        /// </summary>
        private double autoAimChangedAt = 0;
        private float autoAimAdjustment = 0;
        public bool collided = false;
        /// <summary>
        /// Aiming bar shown from target pickup until release. Its Accuracy value feeds the release
        /// velocity.
        /// </summary>
        private MyAim AimingBar;

        /// <summary>
        /// Runs the throw once its animation exists. Below 60% progress it is the aiming phase: the
        /// target can be switched and the snowball rides in the hand. From 60% onward it releases
        /// the snowball once, with a velocity computed from the distance to the aim point, target
        /// leading and the aiming bar's accuracy.
        /// </summary>
        private void AutoAimAndThrow(int p)
        {
            if ((float)mcaTest.CurrentPercentage() < .6)
            {
                int controllerChange = 0;
                if (LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)
                {
                    // Releasing the trigger doubles the animation speed, locks the bar's current
                    // reading and hides the bar, which hurries the throw toward release.
                    if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.Player[p].pIndex].ButtonReleased(Xbox360GamePad.Button.RightTrigger))
                    {
                        mcaTest.speedFactor = 2.0f;
                        AimingBar.SetCurrentRelativeY();
                        AimingBar.SetVisible(false, p);
                    }
                    // The stick's X past ±0.5 asks for a switch up to 50 world units toward
                    // positive or negative X.
                    if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.Player[p].pIndex].RightStick.Position.X > 0.5)
                    {
                        controllerChange = 50;
                    }
                    else if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.Player[p].pIndex].RightStick.Position.X < -0.5)
                    {
                        controllerChange = -50;
                    }
                }
                else
                    if (AimingBar.Visible)
                    {
                        // The AI locks the bar once the animation passes 30%.
                        if ((float)mcaTest.CurrentPercentage() > .3)
                        {
                            mcaTest.speedFactor = 2.0f;
                            AimingBar.SetCurrentRelativeY();
                            AimingBar.SetVisible(false, p);
                        }
                    }

                // A switch needs a stick push, 0.1 seconds since the last switch, and an existing
                // target.
                if (controllerChange != 0 && (TimeManager.CurrentTime >= autoAimChangedAt + .1) && primaryTarget != -1)
                {
                    float dist2Target = 50;
                    int newTarget = -1;

                    //see if another target is closiest to left of current to right of current
                    for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
                    {
                        if (p != i && i != primaryTarget)
                        {
                            float distTarget = Vector3.Distance(LORDELIO.GameData.Player[primaryTarget].avatar.Position, LORDELIO.GameData.Player[i].avatar.Position);

                            if (distTarget < dist2Target)
                            {
                                // The candidate's X must lie strictly between the current target's
                                // X and that X plus controllerChange. With the target at X 10 and
                                // a push to +50, candidates between 10 and 60 qualify, and the
                                // nearest to the current target wins.
                                if ((LORDELIO.GameData.Player[i].avatar.Position.X > LORDELIO.GameData.Player[primaryTarget].avatar.Position.X &&
                                    LORDELIO.GameData.Player[i].avatar.Position.X < LORDELIO.GameData.Player[primaryTarget].avatar.Position.X + controllerChange)
                                    || (LORDELIO.GameData.Player[i].avatar.Position.X < LORDELIO.GameData.Player[primaryTarget].avatar.Position.X &&
                                    LORDELIO.GameData.Player[i].avatar.Position.X > LORDELIO.GameData.Player[primaryTarget].avatar.Position.X + controllerChange))
                                {
                                    //within 1/3 pi radians = 60 degrees +/- each side
                                    float degreeTarget = (float)((Math.PI * 1.5f) - Math.Atan2(LORDELIO.GameData.Player[i].avatar.Position.Z - Position.Z, LORDELIO.GameData.Player[i].avatar.Position.X - Position.X));
                                    float degreeMe = (float)((Math.PI * 1.5f) - Math.Atan2(RotationMatrix.Forward.Z, RotationMatrix.Forward.X));
                                    if (Math.Abs(FlatRedBall.Math.MathFunctions.AngleToAngle(degreeMe, degreeTarget)) < (Math.PI / 3.0f))
                                    {
                                        //set aim position (only happens outside the time check for new target - which is what we want)
                                        aim.Position.X = LORDELIO.GameData.Player[i].avatar.Position.X;
                                        aim.Position.Z = LORDELIO.GameData.Player[i].avatar.Position.Z;
                                        aim.Position.Y = LORDELIO.GameData.Player[i].avatar.Position.Y + (LORDELIO.GameData.Player[i].avatar.boundingSphere.Radius * 2.5f);

                                        dist2Target = distTarget;
                                        newTarget = i;
                                        autoAimChangedAt = TimeManager.CurrentTime;
                                        autoAimAdjustment = 0;
                                    }
                                }
                            }
                        }//end corner formula
                    }//end for loop

                    // With no candidate found, the current target is kept.
                    if (newTarget != -1)
                    {
                        primaryTarget = newTarget;
                    }
                }

                //align my aim with target
                if (primaryTarget != -1)
                {
                    // Only X and Z follow the target; the height set when the target was picked is
                    // kept.
                    aim.Position.X = LORDELIO.GameData.Player[primaryTarget].avatar.Position.X;
                    aim.Position.Z = LORDELIO.GameData.Player[primaryTarget].avatar.Position.Z;
                }
                else
                {
                    // Losing the target triggers a free re-search that neither restarts the
                    // animation nor spends ammo.
                    GetTarget(p, false, false);
                }

                AimingBar.Update();
                primary.Position = RightHandPos;

            }
            else
            {
                // Release happens once: a moving ball or a hidden aim marker means the snowball
                // has already been thrown.
                if (primary.Velocity.Length() == 0 && aim.Visible)
                {
                    //calculate aiming
                    aim.Position.Y = RightHandPos.Y;
                    // A higher Throw shrinks the bar's influence. With Throw 6 the bar's Accuracy
                    // is halved, and 1 is added so the factor stays positive for a non-negative
                    // Accuracy.
                    float accuracy = (AimingBar.Accuracy / (Throw / MIN_THROW)) + 1;
                    // Base speed is Throw squared over two plus the greater of MaxSpeed and
                    // curSpeed. Throw 6 with MaxSpeed 6 above curSpeed gives 18 + 6 = 24.
                    float throwSpeed = Throw * Throw / 2;
                    if (MaxSpeed > curSpeed)
                        throwSpeed += MaxSpeed;
                    else
                        throwSpeed += curSpeed;
                    float yVelocity = Vector3.Distance(aim.Position, primary.Position) / throwSpeed;
                    // This estimate is used as a flight time. For a distance of 24 at speed 24,
                    // yVelocity is 1, the square root of 2 * (1 + 144) is about 17.03, doubling
                    // gives 34.06, and dividing by 24 gives about 1.42.
                    double quadraticFormulaPart = (2.0f * Math.Sqrt((2.0f) * (Math.Pow(yVelocity, 2.0) + Math.Pow(Vector3.Distance(aim.Position, primary.Position) / 2.0f, 2.0))));
                    double finalCalc = quadraticFormulaPart / throwSpeed;
                    //lead the target
                    if (primaryTarget != -1)
                    {
                        // Leads a moving target by its forward direction times its speed times the
                        // squared time estimate, then recomputes the height and time for the
                        // shifted point.
                        Vector3 newAim = aim.Position + (LORDELIO.GameData.Player[primaryTarget].avatar.World.Forward * LORDELIO.GameData.Player[primaryTarget].avatar.curSpeed * (float)(finalCalc * finalCalc));
                        aim.Position = newAim;
                        yVelocity = Vector3.Distance(aim.Position, primary.Position) / throwSpeed;
                        quadraticFormulaPart = (2.0f * Math.Sqrt((2.0f) * (Math.Pow(yVelocity, 2.0) + Math.Pow(Vector3.Distance(aim.Position, primary.Position) / 2.0f, 2.0))));
                        finalCalc = quadraticFormulaPart / throwSpeed;
                    }
                    //final middle
                    aim.Position = Vector3.Lerp(aim.Position, primary.Position, 0.5f);
                    // The aim point becomes the midpoint between hand and target, lifted by
                    // yVelocity, so the ball is launched toward a raised middle point.
                    aim.Position.Y += yVelocity;

                    //end calc
                    finalCalc = Vector3.Distance(aim.Position, primary.Position) / throwSpeed;
                    // Dividing the offset by distance over speed makes the launch speed accuracy
                    // times throwSpeed, pointed at the raised midpoint.
                    primary.Velocity = accuracy * (aim.Position - primary.Position) / (float)finalCalc;
                    // Gravity then bends the straight launch into an arc.
                    primary.Acceleration.Y = -9.80f;//gravity
                    // The ball grows at Throw / 18 per unit of time until ThrowingSnowball caps it
                    // at 0.3.
                    primary.ScaleXVelocity = Throw / (MAX_THROW * 2.0f);
                    primary.ScaleYVelocity = Throw / (MAX_THROW * 2.0f);

                    aim.Visible = false;
                    AimingBar.SetVisible(false, p);
                    // The animation returns to its normal 0.33 speed after a release that the
                    // trigger may have hurried.
                    mcaTest.speedFactor = .33;
                    throwingPrimary = false;

                    if (LORDELIO.GameData.SoundVolume > 0)
                        LORDELIO.GameData.Player[p].avatar.MySounds.Play(PlayerSounds.Throw);
                }
            }

        }

        /// <summary>
        /// After this avatar turns, a visible aim marker that has drifted outside the 60-degree
        /// cone causes a free retarget. GetTarget neither restarts the animation nor spends ammo
        /// here.
        /// </summary>
        public void AdjustAimForAvatarRotationChange(int p, float prevCurRotY)
        {
            if (RotationY != prevCurRotY)
            {
                if (aim.Visible)
                {
                    float degreeTarget = (float)((Math.PI * 1.5f) - Math.Atan2(aim.Position.Z - Position.Z, aim.Position.X - Position.X));
                    float degreeMe = (float)((Math.PI * 1.5f) - Math.Atan2(RotationMatrix.Forward.Z, RotationMatrix.Forward.X));
                    if (Math.Abs(FlatRedBall.Math.MathFunctions.AngleToAngle(degreeMe, degreeTarget)) >= (Math.PI / 3.0f))
                    {//new target
                        GetTarget(p, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Manual aiming for player p. Below 60% of the animation, the right stick steers the aim
        /// marker relative to the camera, or the marker drifts forward with the avatar. After that
        /// the snowball is released once, toward the marker.
        /// </summary>
        private void ControlledAimAndThrow(int p)
        {
            if (mcaTest.CurrentPercentage() < .6)
            {
                if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.Player[p].pIndex].ButtonPushed(Xbox360GamePad.Button.RightTrigger))
                {
                    mcaTest.speedFactor = 2.0f;
                }
                if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.Player[p].pIndex].RightStick.Magnitude > 0)
                {
                    // The stick angle, offset by a quarter turn, rotates the camera's flattened
                    // forward, so pushing up moves the aim away from the camera.
                    float RotationToMove = -(float)(Math.PI / 2) + InputManager.Xbox360GamePads[(int)LORDELIO.GameData.Player[p].pIndex].RightStick.Angle;
                    Matrix viewRotations = Matrix.CreateRotationY(RotationToMove);
                    Vector3 zDir = SpriteManager.Camera.RotationMatrix.Forward;
                    zDir.Y = 0.0f;
                    if (zDir != Vector3.Zero)
                        zDir.Normalize();
                    Vector3 rotatedZDir = Vector3.Transform(zDir, viewRotations);
                    if (rotatedZDir != Vector3.Zero)
                        rotatedZDir.Normalize();
                    // Each step moves the marker Throw units per second along the stick direction.
                    // The move is kept only if the marker stays inside the 60-degree cone.
                    rotatedZDir = LORDELIO.GameData.Player[p].avatar.aim.Position + (rotatedZDir * FlatRedBall.TimeManager.SecondDifference * LORDELIO.GameData.Player[p].avatar.Throw);
                    float degreeTarget = (float)((Math.PI * 1.5f) - Math.Atan2(rotatedZDir.Z - LORDELIO.GameData.Player[p].avatar.Position.Z, rotatedZDir.X - LORDELIO.GameData.Player[p].avatar.Position.X));
                    float degreeMe = (float)((Math.PI * 1.5f) - Math.Atan2(LORDELIO.GameData.Player[p].avatar.RotationMatrix.Forward.Z, LORDELIO.GameData.Player[p].avatar.RotationMatrix.Forward.X));
                    if (Math.Abs(FlatRedBall.Math.MathFunctions.AngleToAngle(degreeMe, degreeTarget)) < (Math.PI / 3.0f))
                    {
                        LORDELIO.GameData.Player[p].avatar.aim.Position.X = rotatedZDir.X;
                        LORDELIO.GameData.Player[p].avatar.aim.Position.Z = rotatedZDir.Z;
                    }//end corner formula
                }//end if x and y <> 0
                else
                {
                    // With the stick centered, the marker travels with the avatar at its current
                    // speed.
                    LORDELIO.GameData.Player[p].avatar.aim.Position += LORDELIO.GameData.Player[p].avatar.World.Forward * LORDELIO.GameData.Player[p].avatar.curSpeed * FlatRedBall.TimeManager.SecondDifference;
                }
                //end adjust aim
                LORDELIO.GameData.Player[p].avatar.primary.Position = LORDELIO.GameData.Player[p].avatar.RightHandPos;
            }
            else
            {
                if (LORDELIO.GameData.Player[p].avatar.primary.Velocity.Length() == 0)
                {
                    // Horizontal velocity is the whole offset from avatar to marker, with a fixed
                    // upward speed of 4.1 and gravity applied.
                    LORDELIO.GameData.Player[p].avatar.primary.Velocity = LORDELIO.GameData.Player[p].avatar.aim.Position - LORDELIO.GameData.Player[p].avatar.Position;
                    LORDELIO.GameData.Player[p].avatar.primary.Velocity.Y = 4.1f;
                    LORDELIO.GameData.Player[p].avatar.primary.Acceleration.Y = -9.80f;//gravity
                    LORDELIO.GameData.Player[p].avatar.aim.Visible = false;
                    mcaTest.speedFactor = .33;
                }
            }//end check released

        }

        #endregion

        #region Secondary Shot

        /// <summary>
        /// One step of the secondary projectile for player p. A slowed projectile is stopped and
        /// hidden; a moving one wobbles, stays near the ground, and tests every other player for a
        /// hit. Then, unless a snowball throw is in progress, a new launch is started or the
        /// pending one is released.
        /// </summary>
        public void FiringSecondary(int p)
        {

            if (LORDELIO.GameData.Player[p].avatar.secondary.Visible)
            {
                // Drag set at launch slows the projectile until its speed falls to 0.5 or below,
                // which ends its flight. The check is skipped during the wind-up, when velocity is
                // zero on purpose.
                if (LORDELIO.GameData.Player[p].avatar.secondary.Velocity.Length() <= .5 && !launchingSecondary)
                {
                    secondary.ScaleXVelocity = 0;
                    secondary.ScaleYVelocity = 0;
                    secondary.ScaleX = Scale / 10.0f;
                    secondary.ScaleY = Scale / 10.0f;
                    secondary.Acceleration = Vector3.Zero;
                    secondary.Velocity = Vector3.Zero;
                    secondary.Visible = false;
                    if (LORDELIO.GameData.SoundVolume > 0)
                    {
                        LORDELIO.GameData.Player[p].avatar.MySounds.StopImmediately(PlayerSounds.Secondary);
                    }
                }
                else
                {
                    if (secondary.Velocity != Vector3.Zero)
                    {
                        int m = secondaryLastTrackPos;
                        if (m != -1)
                        {
                            secondaryLastTrackPos = m;
                        }

                        Vector3 newdirection = secondary.Position;
                        // Each step turns the heading by a random -30..29 degrees from the
                        // projectile's own spinning orientation. The speed is kept, so only the
                        // direction changes.
                        newdirection += (secondary.RotationMatrix * Matrix.CreateRotationY(MathHelper.ToRadians(FlatRedBallServices.Random.Next(-30, 30)))).Forward;

                        float speed = secondary.Velocity.Length();
                        Vector3 direction = newdirection - secondary.Position;

                        //don't move in y
                        if (secondary.Position.Y <= .33f)
                        {
                            // At or below 0.33 the projectile is held at that height and its
                            // vertical motion is dropped.
                            direction.Y = 0;
                            secondary.Position.Y = .33f;
                        }

                        // Normalize would fail on a zero direction, which this step relies on
                        // never occurring for a moving projectile.
                        secondary.Velocity = Vector3.Normalize(direction) * speed;

                        if (secondary.ScaleX >= 0.3)
                        {
                            secondary.ScaleX = 0.3f;
                            secondary.ScaleY = 0.3f;
                            secondary.ScaleXVelocity = 0;
                            secondary.ScaleYVelocity = 0;
                        }
                        //hit player
                        for (int i = 0; i < LORDELIO.GameData.Player.Count; i++)
                        {
                            // Targets that are falling, or were hit by a secondary within the last
                            // 0.5 seconds, are skipped. The rest pass the same bounding-sphere
                            // broad phase as snowballs.
                            if (p != i && !LORDELIO.GameData.Player[i].avatar.falling
                                && TimeManager.CurrentTime > LORDELIO.GameData.Player[i].avatar.lastHitBySecondary + .5f
                                && Vector3.Distance(LORDELIO.GameData.Player[p].avatar.secondary.Position, LORDELIO.GameData.Player[i].avatar.boundingSphere.Center) <=
                                LORDELIO.GameData.Player[p].avatar.secondary.ScaleX + LORDELIO.GameData.Player[i].avatar.boundingSphere.Radius)
                            {
                                bool didHitPlayer = false;
                                // The same body-part test as snowballs, using the projectile's
                                // scale and the thrower's torso radius.
                                float size = LORDELIO.GameData.Player[p].avatar.secondary.ScaleX * 2 + LORDELIO.GameData.Player[p].avatar.Torso.Radius;
                                if (Vector3.Distance(LORDELIO.GameData.Player[p].avatar.secondary.Position, LORDELIO.GameData.Player[i].avatar.Torso.Center) <=
                                    size)
                                {
                                    didHitPlayer = true;
                                }
                                else
                                    if (Vector3.Distance(LORDELIO.GameData.Player[p].avatar.secondary.Position, LORDELIO.GameData.Player[i].avatar.Head.Center) <=
                                    size)
                                {
                                    didHitPlayer = true;
                                }
                                else
                                if (Vector3.Distance(LORDELIO.GameData.Player[p].avatar.secondary.Position, LORDELIO.GameData.Player[i].avatar.LeftFoot.Center) <=
                                size)
                                {
                                    didHitPlayer = true;
                                }
                                else
                                    if (Vector3.Distance(LORDELIO.GameData.Player[p].avatar.secondary.Position, LORDELIO.GameData.Player[i].avatar.RightFoot.Center) <=
                                    size)
                                {
                                    didHitPlayer = true;
                                }
                                if (didHitPlayer)
                                {
                                    // There is no break and the projectile stays visible, so one
                                    // projectile can hit several players in a single step.
                                    if (LORDELIO.GameData.Player[i].avatar.HitBySecondaryAmmo(p))
                                    {
                                        LORDELIO.GameData.Player[p].avatar.coins += ((int)LORDELIO.GameData.Player[p].ranking + (int)LORDELIO.GameData.Player[i].ranking) * 10;
                                    }
                                }
                            }
                        }//end players for loop
                    }
                }
            }
            // The shared throw animation drives both weapons, so no secondary starts while
            // throwingPrimary is set.
            if (!LORDELIO.GameData.Player[p].avatar.finished && !throwingPrimary)
            {
                mcaTest = LORDELIO.GameData.Player[p].avatar.MultiAnimationExists(MyAnimations.strThrow);
                if (mcaTest == null)
                    StartSecondaryFire(p);
                else
                    if (mcaTest.CurrentPercentage() <= .7 && secondary.Velocity.Length() == 0)

                    LaunchSecondary(p);
            }//end finished check
        }//end method

        /// <summary>
        /// Humans launch with the left trigger while holding secondary ammo. An AI not in first
        /// place with ammo tries in the same first-10-milliseconds window as snowballs, but needs a
        /// roll above 75 + 4 * ranking. Ranking 2 needs 84..99, a 16% chance.
        /// </summary>
        private void StartSecondaryFire(int p)
        {
            bool launch = false;

            if (LORDELIO.GameData.Player[p].playerType != LORDELIO.PlayerType.AI)
            {
                if (InputManager.Xbox360GamePads[(int)LORDELIO.GameData.Player[p].pIndex].ButtonPushed(Xbox360GamePad.Button.LeftTrigger)
                    && secondaryAmmo > 0)
                {
                    launch = true;
                }
            }
            else
            {
                if (LORDELIO.GameData.Player[p].avatar.currentPlace > 1 && secondaryAmmo > 0 && System.Math.Round(TimeManager.CurrentTime, 3) * 1000 % 1000 <= 10 &&
                    FlatRedBallServices.Random.Next(0, 100) > 75 + (4 * (int)LORDELIO.GameData.Player[p].ranking))
                    launch = true;
            }

            if (launch)
            {
                // The throw animation plays at full speed for a secondary, faster than the 0.33
                // used for snowballs.
                RestartAnimation(MyAnimations.strThrow, false, 1.0);

                secondaryAmmo--;
                secondaryUsed++;
                secondary.Position = LORDELIO.GameData.Player[p].avatar.RightHandPos;
                secondary.Visible = true;
                secondary.ScaleXVelocity = 0;
                secondary.ScaleYVelocity = 0;
                secondary.RotationXVelocity = 0;
                secondary.RotationYVelocity = 0;
                secondary.RotationY = 0.0f;
                secondary.RotationX = 0.0f;
                secondary.ScaleX = Scale / 10.0f;
                secondary.ScaleY = Scale / 10.0f;
                secondary.Acceleration = Vector3.Zero;
                secondary.Velocity = Vector3.Zero;
                // This flag keeps FiringSecondary from hiding the stationary projectile and blocks
                // ThrowingSnowball until LaunchSecondary clears it.
                launchingSecondary = true;
                if (LORDELIO.GameData.SoundVolume > 0)
                    LORDELIO.GameData.Player[p].avatar.MySounds.Play(PlayerSounds.StartThrow);
            }
        }

        /// <summary>
        /// Before 60% of the animation the projectile stays in the hand. FiringSecondary calls this
        /// only at or below 70%, so release happens between 60% and 70%, and only while the
        /// projectile is still stationary.
        /// </summary>
        private void LaunchSecondary(int p)
        {
            if (mcaTest.CurrentPercentage() >= .6)
            {
                if (secondary.Velocity.Length() == 0)
                {
                    // Launch speed is Throw squared plus the greater of MaxSpeed and curSpeed.
                    // Throw 3 with MaxSpeed 4 above curSpeed gives 13.
                    float throwSpeed = Throw * Throw;
                    if (MaxSpeed > curSpeed)
                        throwSpeed += MaxSpeed;
                    else
                        throwSpeed += curSpeed;
                    // Stores the track position one ahead of the avatar's last one.
                    secondaryLastTrackPos = lastTrackPos + 1;
                    Vector3 newVelocity = World.Forward * throwSpeed;
                    newVelocity.Y = 0;
                    secondary.Velocity = newVelocity;
                    // Drag wears the speed down to the 0.5 threshold at which FiringSecondary ends
                    // the flight.
                    secondary.Drag = 0.5f;
                    secondary.ScaleXVelocity = Throw / (MAX_THROW * 2.0f);
                    secondary.ScaleYVelocity = Throw / (MAX_THROW * 2.0f);
                    // A half turn per unit of time about Y and X, which also spins the orientation
                    // that the wobble step reads its forward from.
                    secondary.RotationYVelocity = (float)(Math.PI * 1);
                    secondary.RotationXVelocity = (float)(Math.PI * 1);

                    launchingSecondary = false;

                    if (LORDELIO.GameData.SoundVolume > 0)
                    {
                        LORDELIO.GameData.Player[p].avatar.MySounds.Play(PlayerSounds.Throw2);
                        LORDELIO.GameData.Player[p].avatar.MySounds.Play(PlayerSounds.Secondary);
                    }
                }
            }
            else
            {
                // Until release, the projectile is kept at the right hand.
                secondary.Position = LORDELIO.GameData.Player[p].avatar.RightHandPos;
            }
        }
        #endregion

        #region Stored BodyType

        /// <summary>
        /// NextDouble returns values in [0, 1), so the result is Male with probability about
        /// percentMale. A value of 1 or more always gives Male, and a negative value always gives
        /// Female.
        /// </summary>
        public static AvatarBodyType BodyType(float percentMale)
        {
            if (FlatRedBallServices.Random.NextDouble() <= percentMale)
                return AvatarBodyType.Male;
            return AvatarBodyType.Female;

        }

        #endregion

    }
}
