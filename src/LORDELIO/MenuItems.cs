/*
 * Holds one menu entry: the text shown to the player and the name code matches on.
 */
namespace LORDELIO
{
    public class MenuItems
    {
        public string DisplayText;
        public string Name;

        public MenuItems()
        {
        }
        public MenuItems(string _displayText, string _name)
        {
            DisplayText = _displayText;
            Name = _name;
        }
    }//end of MenuItems
}
