/*
 * Tracks the platform guide overlay in static fields: which screen was requested, from which
 * controller, for which gamers, and whether one is showing. RunGuideScreen pauses the FlatRedBall
 * engine, records that state, and opens the Marketplace or the sign-in pane. EndCurrentGuideScreen
 * clears the visible flag and unpauses the engine. Initialize resets the fields and returns a new
 * GamerServicesComponent for the game.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace LORDELIO
{
    public class GuideState
    {
        //I just need to know if the guide has been showed!
        private static bool _wasVisible;
        public static bool wasVisible { get { return _wasVisible; } }

        //Also need to know what guide is being shown
        private static GuideScreen _curGuide;
        public static GuideScreen curGuide { get { return _curGuide; } }


        //Required to keep up with who called the screen and who the recpients are
        private static Controller _callingIndex;
        private static IEnumerable<Gamer> _recipients;
        public static Controller callingIndex { get { return _callingIndex; } }
        public static IEnumerable<Gamer> recipients { get { return _recipients; } }

        /// <summary>
        /// Recipients starts as an empty list here. RunGuideScreen later stores whatever it is
        /// given, including null from the PlayerIndex overload.
        /// </summary>
        public static GamerServicesComponent Initialize(Microsoft.Xna.Framework.Game _game)
        {
            _wasVisible = false;
            _curGuide = GuideScreen.None;
            _callingIndex = Controller.None;
            _recipients = new List<Gamer>(); ;

            return new GamerServicesComponent(_game);
        }

        public static void ClearGuideScreen(GuideScreen screen)
        {
            // Leaves the current screen in place if a different one was started since.
            if (screen == curGuide)
                _curGuide = GuideScreen.None;
        }

        public static string lastChange = "";

        public static void RunGuideScreen(GuideScreen screen, PlayerIndex index)
        {
            RunGuideScreen(screen, (Controller)index, null);
        }
        /// <summary>
        /// The pause sits in a try block so that an idle engine cannot stop the state update. The
        /// fields are set before the switch, so they change even for screens that open nothing.
        /// </summary>
        public static void RunGuideScreen(GuideScreen screen, Controller index, IEnumerable<Gamer> Recipients = null)
        {
            //We want to pause the engine, but not freak out if we're in a non-engine state
            try
            {
                FlatRedBall.Instructions.InstructionManager.PauseEngine();
            }
            catch (Exception) { }

            _wasVisible = true;
            _curGuide = screen;
            _callingIndex = index;
            _recipients = Recipients;

            // Cleared on every run; nothing else in this class writes to it.
            lastChange = "";

            // Only ShowMarketplace and ShowSignIn open anything. The default return has the same
            // effect as break, since nothing follows the switch.
            switch (screen)
            {
                case GuideScreen.None:
                    break;
                case GuideScreen.ShowComposeMessage:
                    break;
                case GuideScreen.ShowFriendRequest:
                    break;
                case GuideScreen.ShowFriends:
                    break;
                case GuideScreen.ShowGameInvite:
                    break;
                case GuideScreen.ShowGamerCard:
                    break;
                case GuideScreen.ShowMarketplace:
                    PlayerIndex? p=null;
                    // Looks for a signed-in gamer on the calling controller's PlayerIndex who is
                    // on Xbox Live and may buy content. If there is none, an alert with one OK
                    // button is shown instead, and any exception is swallowed.
                    for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                    {
                        if (Gamer.SignedInGamers[i].PlayerIndex == (PlayerIndex)index && Gamer.SignedInGamers[i].IsSignedInToLive && Gamer.SignedInGamers[i].Privileges.AllowPurchaseContent)
                        {
                            p = (PlayerIndex)index;
                        }
                    }

                    try
                    {
                        if (!p.HasValue)
                            Guide.BeginShowMessageBox("Cannot open Marketplace", "To purchase the game, you must sign in a gamer with an Xbox Live account.", new List<string>() { "OK" } as IEnumerable<string>, 0, MessageBoxIcon.Alert, null, null);
                        else
                            Guide.ShowMarketplace((PlayerIndex)p);
                    }
                    catch (Exception E) { }
                    break;
                case GuideScreen.ShowMessages:
                    break;
                case GuideScreen.ShowParty:
                    break;
                case GuideScreen.ShowPartySessions:
                    break;
                case GuideScreen.ShowPlayerReview:
                    break;
                case GuideScreen.ShowPlayers:
                    break;
                case GuideScreen.ShowSignIn:
                    try
                    {
                        // Asks for up to four sign-in panes without requiring online profiles.
                        Guide.ShowSignIn(4, false);
                    }
                    catch (Exception) { }
                    break;
                case GuideScreen.Unknown:
                    break;
                default:
                    return;
            }
        }

        public static void EndCurrentGuideScreen()
        {
            // Every case only breaks, so the reset below runs whatever screen was current.
            // curGuide stays set until ClearGuideScreen is called.
            switch (curGuide)
            {
                case GuideScreen.None:
                    break;
                case GuideScreen.ShowComposeMessage:
                    break;
                case GuideScreen.ShowFriendRequest:
                    break;
                case GuideScreen.ShowFriends:
                    break;
                case GuideScreen.ShowGameInvite:
                    break;
                case GuideScreen.ShowGamerCard:
                    break;
                case GuideScreen.ShowMarketplace:
                    break;
                case GuideScreen.ShowMessages:
                    break;
                case GuideScreen.ShowParty:
                    break;
                case GuideScreen.ShowPartySessions:
                    break;
                case GuideScreen.ShowPlayerReview:
                    break;
                case GuideScreen.ShowPlayers:
                    break;
                case GuideScreen.ShowSignIn:
                    break;
                case GuideScreen.Unknown:
                    break;
            }

            _wasVisible = false;
            // This call is not in a try block, unlike the pause in RunGuideScreen, so any
            // exception from it reaches the caller.
            FlatRedBall.Instructions.InstructionManager.UnpauseEngine();
        }
    }
}
