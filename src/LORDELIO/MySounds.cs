/*
 * Maps sound names to FlatRedBall audio sounds. MySounds holds the string names and translates a
 * PlayerSounds value to one, AvatarSounds caches five sounds per instance, and GameSounds keeps
 * static lists of menu sounds and level sounds. AvatarSounds.Play indexes its own list by the
 * enum's integer value and hands any larger value to GameSounds.PlaySound, whose LevelSounds list
 * is filled by passing 0 through 23 to MySounds.Sound. GameSounds.Initialize has to run before
 * PlaySound, or the null list throws inside the try and nothing plays. Every play and stop method
 * swallows exceptions, so a bad index or a missing sound stays silent.
 */
using FlatRedBall;
using FlatRedBall.Audio;
using System.Collections.Generic;

namespace LORDELIO
{
    internal class MySounds
    {
        /// <summary>
        /// Covers 24 enum values, the same count that GameSounds.Initialize loops over. BeginRace,
        /// the menu names, Startup, Three, Two and One have no case here.
        /// </summary>
        public static string Sound(PlayerSounds Player_Sound)
        {
            switch (Player_Sound)
            {
                case PlayerSounds.JumpStart: return MySounds.JumpStart;
                case PlayerSounds.JumpUp: return MySounds.JumpUp;
                case PlayerSounds.JumpDown: return MySounds.JumpDown;
                case PlayerSounds.almostFinished: return MySounds.almostFinished;
                case PlayerSounds.almostFinishedRace: return MySounds.almostFinishedRace;
                case PlayerSounds.Finished: return MySounds.Finished;
                case PlayerSounds.Ready: return MySounds.Ready;
                case PlayerSounds.Start: return MySounds.Start;
                case PlayerSounds.BestLap: return MySounds.BestLap;
                case PlayerSounds.Booster: return MySounds.Booster;
                case PlayerSounds.Endurance: return MySounds.Endurance;
                case PlayerSounds.Fall: return MySounds.Fall;
                case PlayerSounds.Hit: return MySounds.Hit;
                case PlayerSounds.pickupBooster: return MySounds.pickupBooster;
                case PlayerSounds.pickupCoin: return MySounds.pickupCoin;
                case PlayerSounds.pickupPrimary: return MySounds.pickupPrimary;
                case PlayerSounds.pickupSecondary: return MySounds.pickupSecondary;
                case PlayerSounds.Secondary: return MySounds.Secondary;
                case PlayerSounds.StartThrow: return MySounds.StartThrow;
                case PlayerSounds.Throw: return MySounds.Throw;
                case PlayerSounds.Throw2: return MySounds.Throw2;
                case PlayerSounds.CrowdBoo: return MySounds.CrowdBoo;
                case PlayerSounds.CrowdCheer: return MySounds.CrowdCheer;
                case PlayerSounds.CrowdClapCheer: return MySounds.CrowdClapCheer;
            }
            // Any value without a case gets an empty name, including integers cast to the enum
            // that name no member.
            return "";
        }
        /// <summary>
        /// Introduction Animation Sounds
        /// </summary>

        public static readonly string almostFinished = "almostFinished";
        public static readonly string almostFinishedRace = "almostFinishedRace";
        public static readonly string BeginRace = "BeginRace";
        /// <summary>
        /// Game Sounds
        /// </summary>
        public static readonly string BestLap = "BestLap";
        public static readonly string Booster = "Booster";
        public static readonly string Endurance = "Endurance";
        public static readonly string Fall = "Fall";
        public static readonly string Finished = "Finished";
        public static readonly string Hit = "Hit";
        public static readonly string JumpDown = "JumpDown";
        public static readonly string JumpStart = "JumpStart";
        public static readonly string JumpUp = "JumpUp";
        /// <summary>
        /// Menu Sound Fx
        /// </summary>
        public static readonly string MenuAccept = "MenuAccept";
        public static readonly string MenuLeftRight = "MenuLeftRight";
        public static readonly string MenuReject = "MenuReject";
        public static readonly string MenuUpDown = "MenuUpDown";
        public static readonly string pickupBooster = "pickupBooster";
        public static readonly string pickupCoin = "pickupCoin";
        public static readonly string pickupPrimary = "pickupPrimary";
        public static readonly string pickupSecondary = "pickupSecondary";
        public static readonly string Ready = "Ready";
        public static readonly string Secondary = "Secondary";
        public static readonly string Start = "Start";
        public static readonly string StartThrow = "StartThrow";
        public static readonly string Throw = "Throw";
        public static readonly string Throw2 = "Throw2";
        /// <summary>
        /// Game Module Sounds
        /// </summary>
        public static readonly string Startup = "Startup";
        public static readonly string CrowdBoo = "CrowdBoo";
        public static readonly string CrowdCheer = "CrowdCheer";
        public static readonly string CrowdClapCheer = "CrowdClapCheer";
        /// <summary>
        /// Three, Two and One are reached only through GameSounds.Initialize, which loads them
        /// after Start. Their string values are used as they stand.
        /// </summary>
        public static readonly string Three = "THREEM";
        public static readonly string Two = "TWOM";
        public static readonly string One = "ONEM";
        /// <summary>
        /// A static, writable flag shared by all callers. Nothing in this class reads or sets it.
        /// </summary>
        public static bool PlayedIntro = false;
    }
    /// <summary>
    /// Avatar Sounds...for graphical objects
    /// </summary>
    public class AvatarSounds
    {
        /// <summary>
        /// Play and the Stop methods index this list by the enum's integer value. The five entries
        /// must keep the order the constructor adds them in, or they will no longer line up with
        /// those values.
        /// </summary>
        List<FlatRedBall.Audio.Sound> Sounds;

        public AvatarSounds()
        {
            Sounds = new List<Sound>();
            Sounds.Add(AudioManager.GetSound(MySounds.JumpStart));
            Sounds.Add(AudioManager.GetSound(MySounds.JumpUp));
            Sounds.Add(AudioManager.GetSound(MySounds.JumpDown));
            Sounds.Add(AudioManager.GetSound(MySounds.almostFinished));
            Sounds.Add(AudioManager.GetSound(MySounds.almostFinishedRace));
        }
        /// <summary>
        /// Sets each entry to null but keeps the count. Later Play calls with a value below five
        /// hit a null, throw inside the try and play nothing, and they do not fall back to
        /// GameSounds.
        /// </summary>
        public void RemoveAll()
        {
            for (int i = Sounds.Count - 1; i >= 0; i--)
            {
                Sounds[i] = null;
            }
        }
        public void AttachAllTo(PositionedObject posObject)
        {
        }
        public void AttachTo(PlayerSounds sound, PositionedObject posObject)
        {
        }

        /// <summary>
        /// Example: an enum value whose integer is 3 plays the fourth entry, almostFinished. A
        /// value of 10 is not below the count of five, so it goes to GameSounds.PlaySound(10) and
        /// plays LevelSounds[10]. A negative cast value passes the check and then throws on the
        /// index, and the catch absorbs that.
        /// </summary>
        public void Play(PlayerSounds sound)
        {
            try
            {
                if ((int)sound < Sounds.Count)
                {
                    Sounds[(int)sound].Play();
                }
                else
                {
                    GameSounds.PlaySound((int)sound);
                }
            }
            catch { }
        }
        /// <summary>
        /// Looks the sound up again by name through AudioManager instead of using the cached list,
        /// so names outside the list can be played too.
        /// </summary>
        public void RePlay(string sound)
        {
            try
            {
                AudioManager.GetSound(sound).Play();
            }
            catch { }
        }
        /// <summary>
        /// Unlike Play, the Stop methods have no fallback. Values at or above five throw on the
        /// index and are ignored, so sounds started through GameSounds cannot be stopped here.
        /// </summary>
        public void Stop(PlayerSounds sound)
        {
            try
            {
                Sounds[(int)sound].Stop();
            }
            catch { }
        }
        public void StopAsAuthored(PlayerSounds sound)
        {
            try
            {
                Sounds[(int)sound].StopAsAuthored();
            }
            catch { }
        }
        public void StopImmediately(PlayerSounds sound)
        {
            try
            {
                Sounds[(int)sound].StopImmediately();
            }
            catch { }
        }
    }
    public class GameSounds
    {
        /// <summary>
        /// Holds the menu sounds in the fixed order Initialize adds them. Nothing in this file
        /// indexes it.
        /// </summary>
        static public List<FlatRedBall.Audio.Sound> Sounds;
        /// <summary>
        /// Index i holds the sound named by MySounds.Sound((PlayerSounds)i). AvatarSounds.Play
        /// relies on this when it forwards the enum's integer value.
        /// </summary>
        static public List<FlatRedBall.Audio.Sound> LevelSounds;

        static public void Initialize()
        {
            Sounds = new List<Sound>();
            Sounds.Add(AudioManager.GetSound(MySounds.MenuAccept));
            Sounds.Add(AudioManager.GetSound(MySounds.MenuLeftRight));
            Sounds.Add(AudioManager.GetSound(MySounds.MenuReject));
            Sounds.Add(AudioManager.GetSound(MySounds.MenuUpDown));
            Sounds.Add(AudioManager.GetSound(MySounds.BeginRace));
            Sounds.Add(AudioManager.GetSound(MySounds.Finished));
            Sounds.Add(AudioManager.GetSound(MySounds.Ready));
            Sounds.Add(AudioManager.GetSound(MySounds.Start));
            Sounds.Add(AudioManager.GetSound(MySounds.Three));
            Sounds.Add(AudioManager.GetSound(MySounds.Two));
            Sounds.Add(AudioManager.GetSound(MySounds.One));
            Sounds.Add(AudioManager.GetSound(MySounds.Startup));
            LevelSounds = new List<Sound>();
            // 24 matches the number of cases in MySounds.Sound. Any integer in this range without
            // a case is looked up by the empty name.
            for (int i = 0; i < 24; i++)
            {
                LevelSounds.Add(AudioManager.GetSound(MySounds.Sound((PlayerSounds)i)));
            }
        }
        /// <summary>
        /// Takes the raw integer, not the enum. An index outside 0 to 23, or a call before
        /// Initialize, throws and is swallowed.
        /// </summary>
        static public void PlaySound(int sound)
        {
            try
            {
                LevelSounds[sound].Play();
            }
            catch { }
        }
        static public void RePlay(string sound)
        {
            try
            {
                AudioManager.GetSound(sound).Play();
            }
            catch { }
        }
    }

}
