// Stand-in for the Indiefreaks Game Framework's input manager (Indiefreaks.Xna.Input): the game switches it off and
// reads its input through FlatRedBall and XNA instead, so it only holds the switch.
namespace Indiefreaks.Xna.Input
{
    public class InputManager
    {
        public bool Enabled = true;
    }
}
