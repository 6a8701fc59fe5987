// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): FlatRedBall.Input - InputManager with the
// four Xbox 360 pads (over MonoGame's GamePad) and the keyboard, read once per engine update.
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XnaKeyboard = Microsoft.Xna.Framework.Input.Keyboard;

namespace FlatRedBall.Input
{
    /// <summary>
    /// InputManager here offers only the keyboard and the four pads, with no Mouse, unlike
    /// FlatRedBall's InputManager.
    /// </summary>
    public static class InputManager
    {
        public static Xbox360GamePad[] Xbox360GamePads { get; } =
        {
            new Xbox360GamePad(PlayerIndex.One), new Xbox360GamePad(PlayerIndex.Two),
            new Xbox360GamePad(PlayerIndex.Three), new Xbox360GamePad(PlayerIndex.Four)
        };
        public static Keyboard Keyboard { get; } = new Keyboard();

        internal static void Update()
        {
            Keyboard.Update();
            foreach (Xbox360GamePad pad in Xbox360GamePads) pad.Update();
        }
    }

    public class Xbox360GamePad
    {
        public enum Button { A, B, X, Y, LeftShoulder, RightShoulder, Back, Start, DPadUp, DPadDown, DPadLeft, DPadRight, LeftTrigger, RightTrigger }
        public enum DPadDirection { Up, Down, Left, Right }

        const float TriggerThreshold = 0.5f;
        readonly PlayerIndex index;
        GamePadState current, last;

        public AnalogStick LeftStick { get; } = new AnalogStick();
        public AnalogStick RightStick { get; } = new AnalogStick();

        internal Xbox360GamePad(PlayerIndex index) { this.index = index; }

        internal void Update()
        {
            last = current;
            current = GamePad.GetState(index);
            LeftStick.Update(current.ThumbSticks.Left);
            RightStick.Update(current.ThumbSticks.Right);
        }

        static bool Down(GamePadState state, Button button)
        {
            switch (button)
            {
                case Button.LeftTrigger: return state.Triggers.Left > TriggerThreshold;
                case Button.RightTrigger: return state.Triggers.Right > TriggerThreshold;
                case Button.A: return state.IsButtonDown(Buttons.A);
                case Button.B: return state.IsButtonDown(Buttons.B);
                case Button.X: return state.IsButtonDown(Buttons.X);
                case Button.Y: return state.IsButtonDown(Buttons.Y);
                case Button.LeftShoulder: return state.IsButtonDown(Buttons.LeftShoulder);
                case Button.RightShoulder: return state.IsButtonDown(Buttons.RightShoulder);
                case Button.Back: return state.IsButtonDown(Buttons.Back);
                case Button.Start: return state.IsButtonDown(Buttons.Start);
                case Button.DPadUp: return state.IsButtonDown(Buttons.DPadUp);
                case Button.DPadDown: return state.IsButtonDown(Buttons.DPadDown);
                case Button.DPadLeft: return state.IsButtonDown(Buttons.DPadLeft);
                default: return state.IsButtonDown(Buttons.DPadRight);
            }
        }

        public bool ButtonDown(Button button) { return Down(current, button); }
        public bool ButtonPushed(Button button) { return ButtonDown(button) && !Down(last, button); }
        public bool ButtonReleased(Button button) { return !Down(current, button) && Down(last, button); }
    }

    public class AnalogStick
    {
        const float DPadThreshold = 0.5f;
        Vector2 position, lastPosition;
        readonly double[] pushedTime = new double[4], lastRepeat = new double[4];

        public Vector2 Position { get { return position; } }
        public float Magnitude { get { return Position.Length(); } }
        // radians counterclockwise from the right, in [0, 2pi)
        public float Angle { get { return Math.MathFunctions.RegulateAngle((float)System.Math.Atan2(Position.Y, Position.X)); } }

        internal void Update(Vector2 newPosition)
        {
            lastPosition = position;
            position = newPosition;
            for (int d = 0; d < 4; d++)
                if (Toward(position, (Xbox360GamePad.DPadDirection)d) && !Toward(lastPosition, (Xbox360GamePad.DPadDirection)d))
                    pushedTime[d] = lastRepeat[d] = TimeManager.CurrentTime;
        }

        static bool Toward(Vector2 p, Xbox360GamePad.DPadDirection direction)
        {
            switch (direction)
            {
                case Xbox360GamePad.DPadDirection.Up: return p.Y > DPadThreshold;
                case Xbox360GamePad.DPadDirection.Down: return p.Y < -DPadThreshold;
                case Xbox360GamePad.DPadDirection.Left: return p.X < -DPadThreshold;
                default: return p.X > DPadThreshold;
            }
        }

        public bool AsDPadDown(Xbox360GamePad.DPadDirection direction)
        {
            return Toward(position, direction);
        }

        public bool AsDPadPushed(Xbox360GamePad.DPadDirection direction)
        {
            return AsDPadDown(direction) && !Toward(lastPosition, direction);
        }

        // pushed, then again every timeBetweenRepeating seconds once it has been held timeAfterPush seconds
        public bool AsDPadPushedRepeatRate(Xbox360GamePad.DPadDirection direction, double timeAfterPush, double timeBetweenRepeating)
        {
            if (AsDPadPushed(direction)) return true;
            if (!AsDPadDown(direction)) return false;
            int d = (int)direction;
            double now = TimeManager.CurrentTime;
            if (now - pushedTime[d] < timeAfterPush || now - lastRepeat[d] < timeBetweenRepeating) return false;
            lastRepeat[d] = now;
            return true;
        }
    }

    public class Keyboard
    {
        KeyboardState current, last;
        readonly StringBuilder typed = new StringBuilder();

        internal Keyboard() { }

        internal void Update()
        {
            last = current;
            // a key that feeds a virtual pad is that pad's, as on the console, where the game reads only the pads
            current = new KeyboardState(Array.FindAll(XnaKeyboard.GetState().GetPressedKeys(), k => !Stubs.VirtualGamePads.Feeds(k)));
            typed.Clear();
            bool shift = current.IsKeyDown(Keys.LeftShift) || current.IsKeyDown(Keys.RightShift);
            foreach (Keys key in current.GetPressedKeys())
            {
                if (last.IsKeyDown(key)) continue;
                // Only letters, digits and space become typed characters, on the frame their key
                // goes down, while FlatRedBall's GetStringTyped also turns punctuation keys into
                // characters.
                if (key >= Keys.A && key <= Keys.Z) typed.Append((char)((shift ? 'A' : 'a') + (key - Keys.A)));
                else if (key >= Keys.D0 && key <= Keys.D9) typed.Append((char)('0' + (key - Keys.D0)));
                else if (key == Keys.Space) typed.Append(' ');
            }
        }

        public bool KeyDown(Keys key) { return current.IsKeyDown(key); }
        public bool KeyPushed(Keys key) { return KeyDown(key) && !last.IsKeyDown(key); }

        // the characters typed this frame
        public string GetStringTyped() { return typed.ToString(); }
    }
}
