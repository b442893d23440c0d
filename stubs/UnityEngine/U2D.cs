// Stands in for the namespace UnityEngine.U2D, which a script imports but does not use.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }
}
