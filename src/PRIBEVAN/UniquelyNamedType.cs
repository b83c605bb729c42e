/*
 * Naming scope, Scene or Global, where Scene is the zero default.
 */
namespace PRIBEVAN
{
	public enum UniquelyNamedType
	{
		Scene,
		Global,
	}
}
