// Stand-in for SunBurn's SynapseGaming.LightingSystem.Editor.LightingSystemEditor: the in-game editor is never attached.
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Editor
{
    public class LightingSystemEditor
    {
        public LightingSystemEditor(GraphicsDeviceManager graphics, SceneInterface scene) { }

        public bool EditorAttached { get { return false; } }
    }
}
