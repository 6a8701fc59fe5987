using System.Collections.Generic;
using LORDELIO;

namespace LORDELIO
{
    /// <summary>
    /// My own menuing system.  It doesn't use controls, just a list of items displayed on the screen for now
    /// </summary>
    public class GameMenus
    {
        /// <summary>
        /// The list of all of the menus and their items
        /// </summary>
        public List<Menus> Menu;

        /// <summary>
        /// Menu Manager Constructor
        /// </summary>
        public GameMenus()
        {
            // The menus are built as soon as the object is created. Calling Initialize again
            // replaces the whole list. The Settings labels read GameData once here, so they show
            // the values from the time this runs.
            Initialize();
        }

        /// <summary>
        /// Initializes the menus and their items
        /// </summary>
        public void Initialize()
        {
            //
            // Allocate a new List for all of the menus.
            //
            Menu = new List<Menus>();

            // Add/Assign the items for the menu

            // Main Menu
            Menu.Add(new Menus("Main",
                new List<string>{"Start Match",
                    "Careers",
                    "Awards",
                    "Hall of Fame",
                    "Change AI Avatars",
                    "Sound FX: ON",
                    "How to Play",
                    "Exit Game"},
                new List<string>{"StartMatch",
                    "Career",
                    "Awards",
                    "Hall",
                    "Change AI",
                    "Sound",
                    "How",
                    "Exit"}));

            // Settings Menu
            Menu.Add(new Menus("Settings",
                new List<string>{"Sound FX: " + GameData.SoundVolume,
                    "Music Volume: " + GameData.MusicVolume,
                    "Back to Main Menu"},
                new List<string>{"Sound",
                    "Music",
                    "Back"}));
        }

        /// <summary>
        ///  Given the menu to look for, search for the menu and return it.
        /// </summary>
        /// <param name="menuName"></param>
        /// <returns></returns> 
        public Menus FindMenu(string menuName)
        {
            // Exact, case-sensitive match on MenuName. The first match wins if names repeat.
            for (int i = 0; i < Menu.Count; i++)
            {
                if (Menu[i].MenuName == menuName)
                {
                    return Menu[i];
                }
            }
            // Callers must handle null when no menu has that name.
            return null;//returns null if no menu found
        }

        /// <summary>
        /// Given the Menu name, finds the number of that menu
        /// </summary>
        /// <param name="menuName"></param>
        /// <returns></returns>
        public int FindMenuNumber(string menuName)
        {
            // Returns the list index of the same menu FindMenu would return: 0 for "Main", 1 for
            // "Settings", -1 if not found.
            for (int i = 0; i < Menu.Count; i++)
            {
                if (Menu[i].MenuName == menuName)
                {
                    return i;
                }
            }
            return -1;
        }

    } //end of GameMenus Class

}
