/*
 * Four attachment kinds valued 0 to 3, with region as the zero default.
 */
namespace Spine
{
	public enum AttachmentType
	{
		region,
		boundingbox,
		mesh,
		skinnedmesh
	}
}
