// Stand-in for FlatRedBall (the 2D/3D engine the game was written on): FlatRedBall.Graphics.Model - the model
// type the game declares fields of (it never creates one; its 3D is drawn by SunBurn).
namespace FlatRedBall.Graphics.Model
{
    public class PositionedModel : PositionedObject
    {
        public enum LightingType { }
    }
}
