// Stand-in for the Spine runtime's AtlasPage, the one atlas type src names (in TextureLoader); no atlas files exist (own code, written from the game's callers).
namespace Spine
{
    public class AtlasPage
    {
        public string name;
        public TextureWrap uWrap = TextureWrap.ClampToEdge, vWrap = TextureWrap.ClampToEdge;
        public object rendererObject;
        public int width, height;
    }
}
