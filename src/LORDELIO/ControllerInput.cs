/*
 * Lets gamepads stand in for keyboard keys. SetControllingPlayer picks the first of four pads that
 * shows input and records it in GameData as the controlling player. IsEquivalentPressed reports
 * whether a pad is giving the input that matches a key. Both read FlatRedBall's Xbox360GamePads.
 * Stick input is rate-limited through lastTimeMoved, so a held stick fires at most once per
 * repeatRate. All state is static and shared by every caller.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using FlatRedBall.Input;

namespace LORDELIO
{
    public class ControllerInput
    {
        /// <summary>
        /// Holds the time, in TimeManager.CurrentTime units, of the last stick move accepted for
        /// each pad index. The Any mode writes slot 0 for every pad, so it shares that slot with
        /// pad 0. All slots start at 0, so the first move is accepted once CurrentTime passes
        /// repeatRate.
        /// </summary>
        public static double[] lastTimeMoved = new double[4];
        /// <summary>
        /// Sets the minimum gap between accepted stick moves in one slot. The test is strict, so a
        /// move exactly repeatRate later is still refused.
        /// </summary>
        public static double repeatRate = 0.2;

        /// <summary>
        /// Acts as a dead zone: a stick axis must go strictly beyond ±0.5 to count.
        /// </summary>
        public static float minMove = 0.5f;
        /// <summary>
        /// Pad indices that have taken control. The list is reset only when SetControllingPlayer is
        /// asked to clear it.
        /// </summary>
        public static List<int> usedControllers = new List<int>(4);

        /// <summary>
        /// Apart from the optional reset, this does nothing while GameData.usingController is
        /// already true. Otherwise it scans pads 0 to 3 in order. The first pad whose stick leaves
        /// the dead zone, or that pushes a d-pad, face, Back, Start or shoulder button, becomes
        /// GameData.controllingPlayer and ends the scan. A lower index therefore wins when two pads
        /// act in the same frame.
        /// </summary>
        public static void SetControllingPlayer(bool clearUsedControllers)
        {
            if (clearUsedControllers)
                usedControllers = new List<int>(4);
            if (!GameData.usingController)
                    for (int i = 0; i < 4; i++)
                    {
                        FlatRedBall.Input.Xbox360GamePad c = FlatRedBall.Input.InputManager.Xbox360GamePads[i];
                        // The stick is read by position with no repeat gate, so simply holding it
                        // past the dead zone is enough. Buttons count only through ButtonPushed.
                        if (c.LeftStick.Position.Y > minMove || c.LeftStick.Position.Y < -minMove || c.LeftStick.Position.X > minMove || c.LeftStick.Position.X < -minMove)
                        {
                            GameData.usingController = true;
                            GameData.controllingPlayer = (PlayerIndex)i;
                            // All three branches do the same thing, and an index is added only
                            // when absent, so usedControllers never holds duplicates.
                            if (usedControllers.Contains(i))
                            {
                                break;
                            }
                            else
                            {
                                usedControllers.Add(i);
                                break;
                            }
                        }
                        else if (c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.DPadUp) ||
                            c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.DPadDown) ||
                             c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.DPadLeft) ||
                             c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.DPadRight))
                        {
                            GameData.usingController = true;
                            GameData.controllingPlayer = (PlayerIndex)i;
                            if (usedControllers.Contains(i))
                            {
                                break;
                            }
                            else
                            {
                                usedControllers.Add(i);                          
                                break;
                            }
                        }
                        else if (c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.A) ||
                            c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.B) ||
                            c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.X) ||
                            c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.Y) ||
                            c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.Back) ||
                            c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.Start) ||
                            c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.LeftShoulder) ||
                            c.ButtonPushed(FlatRedBall.Input.Xbox360GamePad.Button.RightShoulder))
                        {
                            GameData.usingController = true;
                            GameData.controllingPlayer = (PlayerIndex)i;
                            if (usedControllers.Contains(i))
                            {
                                break;
                            }
                            else
                            {
                                usedControllers.Add(i);
                                break;
                            }
                        }
                    }
        }

        /// <summary>
        /// Casts the PlayerIndex straight to Controller by its underlying value and forwards the
        /// call.
        /// </summary>
        public static bool IsEquivalentPressed(Keys key, PlayerIndex player)
        {
            return IsEquivalentPressed(key, (Controller)player);
        }
        /// <summary>
        /// Arrow keys map to the left stick or the d-pad, Enter and Space map to A or Start, and
        /// Back and Escape map to Back or B. Any other key returns false. Controller.Any checks
        /// every pad and returns on the first match. Any other value indexes Xbox360GamePads by its
        /// integer value.
        /// </summary>
        public static bool IsEquivalentPressed(Keys key, Controller controller)
        {
            switch (key)
            {
                case Keys.Up:
                    if (controller == Controller.Any)
                        foreach (FlatRedBall.Input.Xbox360GamePad c in FlatRedBall.Input.InputManager.Xbox360GamePads)
                        {
                            // Stick moves pass a repeat gate. With a last move at 10.0 and
                            // repeatRate 0.2, a held stick is refused at 10.1 and accepted at
                            // 10.25, which becomes the new last time. The d-pad check below has no
                            // gate.
                            if ((c.LeftStick.Position.Y > minMove && lastTimeMoved[0] + repeatRate < FlatRedBall.TimeManager.CurrentTime))
                            {
                                // Because all pads share slot 0 in Any mode, a move on one pad
                                // also holds back every other pad's stick for repeatRate.
                                lastTimeMoved[0] = FlatRedBall.TimeManager.CurrentTime;
                                return true;
                            }
                            if (c.ButtonPushed(Xbox360GamePad.Button.DPadUp))
                                return true;
                        }
                    else
                    {
                        // Applies the same gate, but uses this controller's own slot.
                        if ((FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].LeftStick.Position.Y > ControllerInput.minMove && ControllerInput.lastTimeMoved[(int)controller] + ControllerInput.repeatRate < FlatRedBall.TimeManager.CurrentTime))
                        {
                            ControllerInput.lastTimeMoved[(int)controller] = FlatRedBall.TimeManager.CurrentTime;
                            return true;
                        }
                        if (FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].ButtonPushed(Xbox360GamePad.Button.DPadUp))
                            return true;
                    }
                    break;
                case Keys.Down:
                    if (controller == Controller.Any)
                    foreach (FlatRedBall.Input.Xbox360GamePad c in FlatRedBall.Input.InputManager.Xbox360GamePads)
                    {
                        // Stick Y above zero counts as up and below zero as down; the X cases use
                        // the same sign rule for right and left.
                        if ((c.LeftStick.Position.Y < -minMove && lastTimeMoved[0] + repeatRate < FlatRedBall.TimeManager.CurrentTime))
                        {
                            lastTimeMoved[0] = FlatRedBall.TimeManager.CurrentTime;
                            return true;
                        }
                        if (c.ButtonPushed(Xbox360GamePad.Button.DPadDown))
                            return true;
                    }
                    else
                    {
                        if ((FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].LeftStick.Position.Y < -ControllerInput.minMove && ControllerInput.lastTimeMoved[(int)controller] + ControllerInput.repeatRate < FlatRedBall.TimeManager.CurrentTime))
                        {
                            ControllerInput.lastTimeMoved[(int)controller] = FlatRedBall.TimeManager.CurrentTime;
                            return true;
                        }
                        if (FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].ButtonPushed(Xbox360GamePad.Button.DPadDown))
                        return true;
                    }
                    break;
                case Keys.Left:
                    if (controller == Controller.Any)
                    foreach (FlatRedBall.Input.Xbox360GamePad c in FlatRedBall.Input.InputManager.Xbox360GamePads)
                    {
                        if ((c.LeftStick.Position.X < -minMove && lastTimeMoved[0] + repeatRate < FlatRedBall.TimeManager.CurrentTime))
                        {
                            lastTimeMoved[0] = FlatRedBall.TimeManager.CurrentTime;
                            return true;
                        }
                        if (c.ButtonPushed(Xbox360GamePad.Button.DPadLeft))
                            return true;
                    }
                    else
                    {
                        if ((FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].LeftStick.Position.X < -ControllerInput.minMove && ControllerInput.lastTimeMoved[(int)controller] + ControllerInput.repeatRate < FlatRedBall.TimeManager.CurrentTime))
                        {
                            ControllerInput.lastTimeMoved[(int)controller] = FlatRedBall.TimeManager.CurrentTime;
                            return true;
                        }
                        if (FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].ButtonPushed(Xbox360GamePad.Button.DPadLeft))
                            return true;
                    }
                    break;
                case Keys.Right:
                    if (controller == Controller.Any)
                    foreach (FlatRedBall.Input.Xbox360GamePad c in FlatRedBall.Input.InputManager.Xbox360GamePads)
                    {
                        if ((c.LeftStick.Position.X > minMove && lastTimeMoved[0] + repeatRate < FlatRedBall.TimeManager.CurrentTime))
                        {
                            lastTimeMoved[0] = FlatRedBall.TimeManager.CurrentTime;                            
                            return true;
                        }
                        if (c.ButtonPushed(Xbox360GamePad.Button.DPadRight))
                            return true;
                    }
                    else
                    {
                        if ((FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].LeftStick.Position.X > ControllerInput.minMove && ControllerInput.lastTimeMoved[(int)controller] + ControllerInput.repeatRate < FlatRedBall.TimeManager.CurrentTime))
                        {
                            ControllerInput.lastTimeMoved[(int)controller] = FlatRedBall.TimeManager.CurrentTime;
                            return true;
                        }
                        if (FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].ButtonPushed(Xbox360GamePad.Button.DPadRight))
                            return true;
                    }
                    break;
                case Keys.Enter:
                case Keys.Space:
                    if (controller == Controller.Any)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // In Any mode a confirm press also claims control: if no pad is in use
                            // yet, the pressing pad becomes GameData.controllingPlayer.
                            // usedControllers is left untouched here.
                            if (FlatRedBall.Input.InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.A) ||
                                FlatRedBall.Input.InputManager.Xbox360GamePads[i].ButtonPushed(Xbox360GamePad.Button.Start))
                            {
                                if (!GameData.usingController)
                                {
                                    GameData.usingController = true;
                                    GameData.controllingPlayer = (PlayerIndex)i;
                                }
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].ButtonPushed(Xbox360GamePad.Button.A) ||
                            FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].ButtonPushed(Xbox360GamePad.Button.Start))
                            return true;
                    }
                    break;
                case Keys.Back:
                case Keys.Escape:
                    if (controller == Controller.Any)
                    {
                        // Back and B count only as button pushes, with no repeat gate.
                        foreach (FlatRedBall.Input.Xbox360GamePad c in FlatRedBall.Input.InputManager.Xbox360GamePads)
                        {
                            if (c.ButtonPushed(Xbox360GamePad.Button.Back) ||
                                c.ButtonPushed(Xbox360GamePad.Button.B))
                                return true;
                        }
                    }
                    else
                        if (FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].ButtonPushed(Xbox360GamePad.Button.Back) ||
                            FlatRedBall.Input.InputManager.Xbox360GamePads[(int)controller].ButtonPushed(Xbox360GamePad.Button.B))
                            return true;
                    break;
            }
            // Reached for unmapped keys and whenever no pad gave the matching input.
            return false;
        }
    }
}
