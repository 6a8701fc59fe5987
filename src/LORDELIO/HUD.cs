/*
 * Builds and drives a static on-screen display. Initialize creates the scoreboard sprite, a set of
 * text objects cloned from one timer text, generated and loaded textures, and one IndividualHUD
 * per player laid out along the top of the view. Update passes the display time to every
 * per-player panel and, when enabled, rewrites the minute and second text and the memory and rate
 * readouts. ShowTime, ResetStart and UpdateStart restyle the shared texts for the clock and the
 * start countdown. All state is static, so Initialize must run before the other members, and
 * Update indexes the Strings tables, which must already be filled.
 */
#region
using System;
using System.Collections.Generic;
using FlatRedBall;
using AvatarWordWave;
using FlatRedBall.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



#endregion

namespace LORDELIO
{
    public class HUD
    {
        /// <summary>
        /// A 16x16 texture generated in Initialize rather than loaded, filled entirely with white.
        /// </summary>
        public static Texture2D bar;

        public static Texture2D outline;
        public static Texture2D letterOutline;
        public static Texture2D coin;
        public static Texture2D booster;
        public static Texture2D gem;
        public static Texture2D shadow;
        public static Texture2D primaryAmmo;
        public static Texture2D secondaryAmmo;
        public static Texture2D wordWaveOut;
        public static Texture2D wordWaveIn;

        static Text timeMin;
        static Text timeSec;
        static Text timePeriod;
        static Text titles;
        static Sprite scoreboard;

        /// <summary>
        /// Clock parts derived from the display time in Update and from the round length in
        /// ShowTime and ResetStart; hun holds hundredths of a second.
        /// </summary>
        static int min;
        static int sec;
        static int hun;

        /// <summary>
        /// Gates the clock rewrite in Update; either ShowTime overload sets it and Initialize
        /// clears it.
        /// </summary>
        public static bool showTime = false;

        static Text memoryUsed;
        static Text updateFPS;

        /// <summary>
        /// Size factor applied to text scale, spacing and layout offsets; Initialize sets it to 35.
        /// </summary>
        public static float scale;
        /// <summary>
        /// One panel per player, in the same order as the player list passed to Initialize.
        /// </summary>
        public static List<IndividualHUD> individual;
        public HUD()
        { }
        /// <summary>
        /// Order matters here: timeSec is fully styled before the other texts are cloned from it.
        /// Every clone therefore inherits its font, white colour, centred alignment and scaled
        /// size, and is then offset and restyled on its own.
        /// </summary>
        public static void Initialize(Camera cam, List<Players> player)
        {
            showTime = false;
            scale = 35f;

            scoreboard = SpriteManager.AddSprite("Content\\scoreboard", "HUD", cam.Layer);
            // Integer division gives a scale of 120 by 60.
            scoreboard.ScaleX = 1200/10;
            scoreboard.ScaleY = 600/10;
            scoreboard.Position = new Vector3(0f, -160f, 0f);
            timeSec = new Text(MyFonts.FindByName("DryGultchBlack"));
            timeSec.DisplayText = "";
            timeSec.Red = 1f; timeSec.Green = 1f; timeSec.Blue = 1f;
            timeSec.HorizontalAlignment = HorizontalAlignment.Center;
            timeSec.Position = new Vector3(0f, 0f, 0f)*scale;
            timeSec.Scale *= scale;
            timeSec.Spacing *= scale;
            TextManager.AddText(timeSec,cam.Layer); 
            titles = timeSec.Clone();
            TextManager.AddText(titles, cam.Layer);
            timeMin = timeSec.Clone();
            // Offsets are multiples of scale: with scale 35 the minutes sit 54.25 units left of
            // the seconds and the round number 143.5 units left.
            timeMin.Position += Vector3.Left*scale*1.55f;
            timeMin.HorizontalAlignment = HorizontalAlignment.Right;
            TextManager.AddText(timeMin, cam.Layer);
            // Attaching after positioning keeps the current offset, so when ShowTime moves
            // timeSec, the minutes, round number and debug readouts move with it; titles is not
            // attached.
            timeMin.AttachTo(timeSec, true);
            timePeriod = timeSec.Clone();
            timePeriod.Position += Vector3.Left*scale*4.100f;
            timePeriod.HorizontalAlignment = HorizontalAlignment.Center;
            TextManager.AddText(timePeriod, cam.Layer);
            timePeriod.AttachTo(timeSec, true);

            memoryUsed = timeSec.Clone();
            memoryUsed.Red = 0; memoryUsed.Blue = 0;
            memoryUsed.Position += Vector3.Right*scale*3;
            TextManager.AddText(memoryUsed, cam.Layer);
            memoryUsed.AttachTo(timeSec, true);
            updateFPS = timeSec.Clone();
            updateFPS.Red = 0; updateFPS.Blue = 0;
            updateFPS.Position += Vector3.Left*scale*7f;
            TextManager.AddText(updateFPS, cam.Layer);
            updateFPS.AttachTo(timeSec, true);
            // The debug readouts are created in every case and only hidden when the frame-rate
            // flag is off.
            if (!AvatarWordWaveGame.showFPS)
            {
                memoryUsed.Visible = false;
                updateFPS.Visible = false;
            }

            bar = new Texture2D(FlatRedBallServices.GraphicsDevice, 16, 16);
            // Every element is white, so the x*16+y order across all 256 entries makes no
            // difference.
            Color[] data = new Color[16*16];
            for (int x = 0; x < 16; x++)
                for (int y = 0; y < 16; y++)
                    data[x * 16 + y] = Color.White;
            bar.SetData(data);

            letterOutline = FlatRedBallServices.Load<Texture2D>("Content\\letterSelector");
            coin = FlatRedBallServices.Load<Texture2D>("Content\\gem");
            booster = FlatRedBallServices.Load<Texture2D>("Content\\booster");
            primaryAmmo = FlatRedBallServices.Load<Texture2D>("Content\\multiply2");
            secondaryAmmo = FlatRedBallServices.Load<Texture2D>("Content\\multiply3");
            gem = FlatRedBallServices.Load<Texture2D>("Content\\gem");
            wordWaveOut = FlatRedBallServices.Load<Texture2D>("Content\\wordwaveouter");
            wordWaveIn = FlatRedBallServices.Load<Texture2D>("Content\\wordwaveinner");
            shadow = FlatRedBallServices.Load<Texture2D>("Content\\shadow");

            // The list is rebuilt on each Initialize, and each panel receives its player index i.
            individual = new List<IndividualHUD>();
            for (int i = 0; i < player.Count; i++)
            {
                individual.Add(new IndividualHUD(cam, i, player[i]));
            }

            // The panels' centre is taken 12 units along the camera's forward Z. Left minus right,
            // halved, plus right is the midpoint of the two edges at that depth, and the centre
            // sits 1.75 units below the top edge.
            Vector3 center = Vector3.Zero;
            center.Z = cam.Position.Z + cam.RotationMatrix.Forward.Z * 12f;
            center.X = (cam.AbsoluteLeftXEdgeAt(center.Z) - cam.AbsoluteRightXEdgeAt(center.Z))/2f + cam.AbsoluteRightXEdgeAt(center.Z);
            center.Y = cam.AbsoluteTopYEdgeAt(center.Z) - 1.75f;
            for (int i = 0; i < individual.Count; i++)
            {
                // Panels are spread symmetrically 6.05 units apart. For 4 players the factor i
                // minus 1.5 gives -1.5, -0.5, 0.5 and 1.5, so offsets run from -9.075 to 9.075; a
                // single player lands on the centre.
                individual[i].SetCenter(cam, center + cam.RotationMatrix.Right*6.05f*(i - (-0.5f + 0.5f*individual.Count)));
            }
        }
        /// <summary>
        /// Per-player panels are updated on every call, before the optional clock and debug text.
        /// </summary>
        public static void Update(double displayTime)
        {
            for (int i = 0; i < individual.Count; i++)
            {
                individual[i].Update(displayTime);
            }

            if (showTime)
            {
                // Worked example: a displayTime of 65.5 gives min 1, sec 5 and hun 50.
                min = (int)System.Math.Floor(displayTime / 60f);
                sec = (int)System.Math.Floor(displayTime % 60f);
                hun = (int)((displayTime - System.Math.Floor(displayTime))*100);

                // If the fraction exceeds one frame's worth of hundredths, seconds round up and
                // carry into minutes at 60. With a frame time of 0.016 s, 65.5 shows 1:06, and
                // 59.5 turns sec 60 into 0 with min 1.
                if (hun > TimeManager.SecondDifference*100)
                {
                    sec++;
                    if (sec == 60)
                    {
                        sec = 0;
                        min++;
                    }
                }
                // A negative display time would yield negative table indexes, so both parts are
                // held at zero.
                if (min < 0)
                    min = 0;
                if (sec < 0)
                    sec = 0;

                // singleDigits covers 0 to 63, and doubleDigits pads 0 to 9 with a leading zero,
                // so seconds always show two characters.
                timeMin.DisplayText = Strings.singleDigits[min];
                timeSec.DisplayText = Strings.doubleDigits[sec];
            }
            if (AvatarWordWaveGame.showFPS)
            {
                // Memory is shown in kilobytes through doubleDigits, whose entries run from 0 to
                // 65500.
                memoryUsed.DisplayText = Strings.doubleDigits[(int)(GC.GetTotalMemory(false) / 1024)];
                
                
                // The rate display is capped at 200; a value of zero or below leaves the previous
                // text in place.
                if(AvatarWordWaveGame.UpdateFPS>200)
                    updateFPS.DisplayText = Strings.doubleDigits[200];
                else if(AvatarWordWaveGame.UpdateFPS>0)
                    updateFPS.DisplayText = Strings.doubleDigits[AvatarWordWaveGame.UpdateFPS];
            }
        }
        /// <summary>
        /// Prepares the round clock. It stops any fade or growth on timeSec, moves it and its
        /// attached texts to 70, -155, colours minutes and seconds red and the round number green,
        /// and shows the full round length and the current round.
        /// </summary>
        public static void ShowTime()
        {
            showTime = true;
            timeSec.Alpha = 1f;
            timeSec.AlphaRate = 0;
            timeSec.Red = Color.Red.R;
            timeSec.Green = Color.Red.G;
            timeSec.Blue = Color.Red.B;
            timeSec.SpacingVelocity = 0;
            timeSec.ScaleVelocity = 0;
            timeSec.Scale = scale;
            timeSec.Spacing = scale;
            timeSec.X = 70;
            timeSec.Y = -155;

            timeMin.Red = Color.Red.R;
            timeMin.Green = Color.Red.G;
            timeMin.Blue = Color.Red.B;
            timePeriod.Red = Color.Green.R;
            timePeriod.Green = Color.Green.G;
            timePeriod.Blue = Color.Green.B;
            // With 90 seconds per round this gives min 1 and sec 30, shown as 1:30.
            min = (int)System.Math.Floor(GameData.secondsPerRound / 60f);
            sec = (int)System.Math.Floor(GameData.secondsPerRound % 60f);
            timeMin.DisplayText = Strings.singleDigits[min];
            timeSec.DisplayText = Strings.doubleDigits[sec];
            timePeriod.DisplayText = Strings.singleDigits[GameData.curRound];
        }
        /// <summary>
        /// Variant with caller-chosen scale, spacing, height and colour. It leaves X, the minute
        /// colour and the round text untouched and shows 00 in both minutes and seconds.
        /// </summary>
        public static void ShowTime(float SCALE, float SPACING, float Y, Color color)
        {
            showTime = true;
            timeSec.Alpha = 1f;
            timeSec.AlphaRate = 0;
            timeSec.Red = color.R;
            timeSec.Green = color.G;
            timeSec.Blue = color.B;
            timeSec.SpacingVelocity = 0;
            timeSec.ScaleVelocity = 0;
            timeSec.Scale = SCALE;
            timeSec.Spacing = SPACING;
            timeSec.Y = Y;
            timeMin.DisplayText = Strings.doubleDigits[0];
            timeSec.DisplayText = Strings.doubleDigits[0];
        }
        /// <summary>
        /// Reads false and ignores writes until Initialize has created titles.
        /// </summary>
        public static bool TitleVisible
        {
            get { return titles != null && titles.Visible; }
            set { if (titles != null)titles.Visible = value; }
        }
        /// <summary>
        /// Returns the centre title to a blank, fully opaque state at base scale with no growth,
        /// undoing the velocities UpdateStart sets. It also resets the clock text to the full round
        /// length and the current round.
        /// </summary>
        public static void ResetStart()
        {
            titles.Visible = true;
            titles.DisplayText = string.Empty;

            titles.Alpha = 1;
            titles.Scale = scale;
            titles.Spacing = scale;
            titles.ScaleVelocity = 0;
            titles.SpacingVelocity = 0;
            min = (int)System.Math.Floor(GameData.secondsPerRound / 60f);
            sec = (int)System.Math.Floor(GameData.secondsPerRound % 60f);
            timeMin.DisplayText = Strings.singleDigits[min];
            timeSec.DisplayText = Strings.doubleDigits[sec];
            timePeriod.DisplayText = Strings.singleDigits[GameData.curRound];
        }
        /// <summary>
        /// Shows one countdown step chosen by toDisplay: -6 clears the title, -5 shows the race
        /// name in blue, -4 keeps what is shown, -3 READY and -2 GET SET in red, -1 AND in yellow,
        /// and 0 GO! in green. Steps -3 to 0 also play a sound when the volume is above zero. Any
        /// other value only re-applies visibility, alpha and growth.
        /// </summary>
        public static void UpdateStart(int toDisplay)
        {
            titles.Visible = true;
            titles.Alpha = 1;
            // While the step is shown, scale and spacing keep growing at a rate equal to scale,
            // until ResetStart zeroes them.
            titles.ScaleVelocity = scale;
            titles.SpacingVelocity = scale;
            switch (toDisplay)
            {
                case -6:
                    titles.DisplayText = string.Empty;
                    break;
                case -5:
                    titles.DisplayText = Race.name;
                    titles.Red = 0; titles.Green = 0; titles.Blue = 1;
                    break;
                case -4:
                    break;
                case -3:
                    titles.DisplayText = Strings.ready;
                    titles.Red = 1; titles.Green = 0; titles.Blue = 0;
                    if (GameData.SoundVolume > 0)
                        GameSounds.Sounds[(int)MenuSounds.Three].Play();
                    break;
                case -2:
                    titles.DisplayText = Strings.getSet;
                    titles.Red = 1; titles.Green = 0; titles.Blue = 0;

                    if (GameData.SoundVolume > 0)
                        GameSounds.Sounds[(int)MenuSounds.Two].Play();
                    break;
                case -1:
                    titles.DisplayText = Strings.and;
                    titles.Red = 1; titles.Green = 1; titles.Blue = 0;
                    if (GameData.SoundVolume > 0)
                        GameSounds.Sounds[(int)MenuSounds.One].Play();
                    break;
                case 0:
                    titles.DisplayText = Strings.go;
                    titles.Red = 0; titles.Green = 1; titles.Blue = 0;
                    if (GameData.SoundVolume > 0)
                        GameSounds.Sounds[(int)MenuSounds.Start].Play();
                    break;
                default:
                    break;
            }

        }
    }
}
