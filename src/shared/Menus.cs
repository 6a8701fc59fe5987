using System;
using System.Collections.Generic;
using System.Linq;

namespace LORDELIO
{
    /// <summary>
    /// A named menu holding its MenuItems in display order.
    /// </summary>
    public class Menus
    {
        public string MenuName = "";

        public List<MenuItems> items = new List<MenuItems>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public Menus()
        {
        }

        public Menus(string _name, List<string> _ItemDisplay, List<string> _ItemName)
        {
            Initialize(_name,_ItemDisplay,_ItemName);
        }

        public void Initialize(string _name, List<string> _ItemDisplay, List<string> _ItemName)
        {
            MenuName = _name;
            // A new list means re-initializing replaces earlier items instead of appending to
            // them.
            items = new List<MenuItems>();
            // If the counts differ, the menu silently ends up with no items. A null list throws
            // here.
            if (_ItemDisplay.Count == _ItemName.Count)
            {
                for (int i = 0; i < _ItemDisplay.Count; i++)
                {
                    //create the item and add it to the dynamic list
                    items.Add(new MenuItems(_ItemDisplay[i], _ItemName[i]));
                }
            }   //don't add any items if lists aren't the same size
        }

    }//end of menu class
}
