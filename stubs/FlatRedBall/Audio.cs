// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): FlatRedBall.Audio - XACT sounds through
// MonoGame's AudioEngine when the XACT files are there; without them every Sound is silent.
using Microsoft.Xna.Framework.Audio;

namespace FlatRedBall.Audio
{
    public static class AudioManager
    {
        static AudioEngine engine;
        static WaveBank waveBank;
        internal static SoundBank SoundBank;

        public static PositionedObject SoundListener { get; } = new PositionedObject();

        public static void Initialize(string settingsFile, string waveBankFile, string soundBankFile)
        {
            string settings = FlatRedBallServices.FindFile(settingsFile, ""), waves = FlatRedBallServices.FindFile(waveBankFile, ""),
                sounds = FlatRedBallServices.FindFile(soundBankFile, "");
            if (settings == null || waves == null || sounds == null) return;
            engine = new AudioEngine(settings);
            waveBank = new WaveBank(engine, waves);
            SoundBank = new SoundBank(engine, sounds);
        }

        public static Sound GetSound(string cueName) { return new Sound(cueName); }

        internal static void Update() { engine?.Update(); }
    }

    public class Sound
    {
        readonly string cueName;
        Cue cue;

        internal Sound(string cueName) { this.cueName = cueName; }

        public void Play()
        {
            if (AudioManager.SoundBank == null) return;
            cue = AudioManager.SoundBank.GetCue(cueName);
            cue.Play();
        }

        public void Stop() { StopAsAuthored(); }
        public void StopAsAuthored() { cue?.Stop(AudioStopOptions.AsAuthored); }
        public void StopImmediately() { cue?.Stop(AudioStopOptions.Immediate); }
    }
}
