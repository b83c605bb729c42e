/*
 * Flag enum with one power-of-two bit per static option, from 1 up to 64.
 */
namespace PRIBEVAN
{
	[System.Flags]
	public enum StaticFlag
	{
		None = 0,
		Lightmap = 1,
		Occluder = 2,
		Batching = 4,
		Navigation = 8,
		Occludee = 16,
		OffMeshLink = 32,
		ReflectionProbe = 64,
	}
}
