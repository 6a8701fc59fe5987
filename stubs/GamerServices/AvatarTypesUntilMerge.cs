// TEMPORARY placeholders for Microsoft.Xna.Framework.GamerServices AvatarDescription and AvatarExpression, so that the
// SunBurn Avatar (stubs/SunBurn/Rendering.cs) compiles on this branch. H-gamer's stand-ins replace them: delete this
// file when merging H-gamer's branch.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription { }

    public struct AvatarExpression { }
}
