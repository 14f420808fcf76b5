/*
 * Implementers load a texture for an AtlasPage from a path and unload a texture object.
 */
using System.Runtime.CompilerServices;

namespace Spine
{
	public interface TextureLoader
	{
		void Load(AtlasPage page, string path);

		void Unload(object texture);
	}
}
