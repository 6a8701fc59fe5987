// Stand-in for the Xbox 360 controller (a device): when no pad is plugged in, SDL virtual game controllers are
// attached and set from the keyboard each frame, so MonoGame's GamePad sees pad One (and pad Two).
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Stubs
{
    public static class VirtualGamePads
    {
        // SDL's standard game controller layout, which SDL gives a virtual game controller
        enum Button { A, B, X, Y, Back, Guide, Start, LeftStick, RightStick, LeftShoulder, RightShoulder,
            DPadUp, DPadDown, DPadLeft, DPadRight, Count }
        enum Axis { LeftX, LeftY, RightX, RightY, TriggerLeft, TriggerRight, Count }

        const int JoystickTypeGameController = 1;
        static IntPtr padOne, padTwo;

        static VirtualGamePads()
        {
            NativeLibrary.SetDllImportResolver(typeof(VirtualGamePads).Assembly, ResolveSdl);
        }

        /// <summary>At start: attaches a virtual pad One when no pad is plugged in, and a pad Two when no second one is.</summary>
        public static void Attach()
        {
            int pads = 0;
            for (int i = 0; i < SDL_NumJoysticks(); i++)
                if (SDL_IsGameController(i) != 0)
                    pads++;
            if (pads < 1)
                padOne = AttachOne();
            if (pads < 2)
                padTwo = AttachOne();
        }

        static readonly Keys[] padOneKeys = { Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.J, Keys.L, Keys.I, Keys.K,
            Keys.Z, Keys.C, Keys.Enter, Keys.Escape, Keys.X, Keys.Y, Keys.P, Keys.Back, Keys.Q, Keys.E };
        static readonly Keys[] padTwoKeys = { Keys.D1, Keys.D2, Keys.D3, Keys.D4 };

        /// <summary>Whether the key is a virtual pad's: such a key is that pad's and no longer the keyboard's.</summary>
        public static bool Feeds(Keys key)
        {
            return (padOne != IntPtr.Zero && Array.IndexOf(padOneKeys, key) >= 0)
                || (padTwo != IntPtr.Zero && Array.IndexOf(padTwoKeys, key) >= 0);
        }

        /// <summary>Where the keys come from: the keyboard, or a test's own keys.</summary>
        public static Func<KeyboardState> ReadKeyboard = Keyboard.GetState;

        /// <summary>Every frame, before the game reads the pads: sets the virtual pads from the keyboard.</summary>
        public static void Update()
        {
            if (padOne == IntPtr.Zero && padTwo == IntPtr.Zero)
                return;
            KeyboardState k = ReadKeyboard();
            if (padOne != IntPtr.Zero)
            {
                SetLeftStick(padOne, k);
                SetAxis(padOne, Axis.RightX, k, Keys.J, Keys.L);
                SetAxis(padOne, Axis.RightY, k, Keys.I, Keys.K);
                // Triggers here are only fully released or fully pressed, unlike a real pad's
                // analog triggers.
                SetTrigger(padOne, Axis.TriggerLeft, k, Keys.Z);
                SetTrigger(padOne, Axis.TriggerRight, k, Keys.C);
                // Guide, the stick clicks and the D-pad buttons are never set, so they always read
                // released.
                SetButton(padOne, Button.A, k, Keys.Enter);
                SetButton(padOne, Button.B, k, Keys.Escape);
                SetButton(padOne, Button.X, k, Keys.X);
                SetButton(padOne, Button.Y, k, Keys.Y);
                SetButton(padOne, Button.Start, k, Keys.P);
                SetButton(padOne, Button.Back, k, Keys.Back);
                SetButton(padOne, Button.LeftShoulder, k, Keys.Q);
                SetButton(padOne, Button.RightShoulder, k, Keys.E);
            }
            if (padTwo != IntPtr.Zero)
            {
                // Pad Two gets only Start, Back, A and Y; its sticks, triggers and other buttons
                // stay at rest.
                SetButton(padTwo, Button.Start, k, Keys.D1);
                SetButton(padTwo, Button.Back, k, Keys.D2);
                SetButton(padTwo, Button.A, k, Keys.D3);
                SetButton(padTwo, Button.Y, k, Keys.D4);
            }
            SDL_JoystickUpdate();   // the new values are read at once, not after the next event pump
        }

        static IntPtr AttachOne()
        {
            int index = SDL_JoystickAttachVirtual(JoystickTypeGameController, (int)Axis.Count, (int)Button.Count, 0);
            return index < 0 ? IntPtr.Zero : SDL_JoystickOpen(index);
        }

        // SDL's Y axes point down
        static void SetAxis(IntPtr pad, Axis axis, KeyboardState k, Keys negative, Keys positive)
        {
            int value = (k.IsKeyDown(positive) ? short.MaxValue : 0) - (k.IsKeyDown(negative) ? short.MaxValue : 0);
            SDL_JoystickSetVirtualAxis(pad, (int)axis, (short)value);
        }

        // the left stick rolls round from one arrow direction to the next, as a thumbstick does, at most 15 degrees
        // a frame (the game counts a jump's twirls from the stick's turn between frames); let go, it springs back
        static double leftAngle;
        static bool leftHeld;

        static void SetLeftStick(IntPtr pad, KeyboardState k)
        {
            int x = (k.IsKeyDown(Keys.Right) ? 1 : 0) - (k.IsKeyDown(Keys.Left) ? 1 : 0);
            int y = (k.IsKeyDown(Keys.Down) ? 1 : 0) - (k.IsKeyDown(Keys.Up) ? 1 : 0);
            double target = Math.Atan2(y, x), turn = Math.PI / 12;
            if (leftHeld)
                leftAngle += Math.Clamp(Math.IEEERemainder(target - leftAngle, 2 * Math.PI), -turn, turn);
            else
                leftAngle = target;
            leftHeld = x != 0 || y != 0;
            // A held stick is always fully tilted; it never gives a partial tilt.
            SDL_JoystickSetVirtualAxis(pad, (int)Axis.LeftX, (short)(leftHeld ? short.MaxValue * Math.Cos(leftAngle) : 0));
            SDL_JoystickSetVirtualAxis(pad, (int)Axis.LeftY, (short)(leftHeld ? short.MaxValue * Math.Sin(leftAngle) : 0));
        }

        // a trigger's joystick axis runs from released (minimum) to pressed (maximum)
        static void SetTrigger(IntPtr pad, Axis axis, KeyboardState k, Keys key)
        {
            SDL_JoystickSetVirtualAxis(pad, (int)axis, k.IsKeyDown(key) ? short.MaxValue : short.MinValue);
        }

        static void SetButton(IntPtr pad, Button button, KeyboardState k, Keys key)
        {
            SDL_JoystickSetVirtualButton(pad, (int)button, (byte)(k.IsKeyDown(key) ? 1 : 0));
        }

        // the SDL that MonoGame loaded: its own copy next to the program (x64), else the system's (arm64: Debian's)
        static IntPtr ResolveSdl(string name, Assembly assembly, DllImportSearchPath? path)
        {
            if (name != "SDL2")
                return IntPtr.Zero;
            string rid = "linux-" + RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();
            string own = Path.Combine(AppContext.BaseDirectory, "runtimes", rid, "native", "libSDL2-2.0.so.0");
            IntPtr handle;
            if (File.Exists(own) && NativeLibrary.TryLoad(own, out handle))
                return handle;
            if (NativeLibrary.TryLoad("libSDL2-2.0.so.0", out handle))
                return handle;
            return IntPtr.Zero;
        }

        [DllImport("SDL2")] static extern int SDL_NumJoysticks();
        [DllImport("SDL2")] static extern int SDL_IsGameController(int index);
        [DllImport("SDL2")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("SDL2")] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("SDL2")] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport("SDL2")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("SDL2")] static extern void SDL_JoystickUpdate();
    }
}
