/*
 * Runs one screen at a time. Start builds a screen from a type name and initializes it, and
 * Activity calls it each frame, passing true only on the first call after Start. Once the screen
 * reports IsActivityFinished, it is destroyed and the screen named by its NextScreen is started in
 * its place.
 */
using System;

namespace AvatarWordWave.Screens
{
    public static class ScreenManager
    {
        private static Screen mCurrentScreen;
        private static bool mFirstTimeCalled;

        public static Screen CurrentScreen
        {
            get { return mCurrentScreen; }
        }

        public static void Start(string typeName)
        {
            mCurrentScreen = CreateScreen(typeName);
            mCurrentScreen.Initialize(true);
            mFirstTimeCalled = true;
        }

        public static void Activity()
        {
            if (mCurrentScreen == null)
                return;

            mCurrentScreen.Activity(mFirstTimeCalled);
            mFirstTimeCalled = false;

            if (mCurrentScreen.IsActivityFinished)
            {
                string nextScreen = mCurrentScreen.NextScreen;
                mCurrentScreen.Destroy();
                Start(nextScreen);
            }
        }

        internal static Screen CreateScreen(string typeName)
        {
            return (Screen)Activator.CreateInstance(Type.GetType(typeName), true);
        }
    }
}
