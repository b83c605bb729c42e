/*
 * Enum of five dispatch targets, where This is the zero default.
 */
namespace PRIBEVAN.Events
{
	public enum DispatchTargetting
	{
		This,
		Player,
		WorldCamera,
		UICamera,
		SpecificGameObject,
	}
}
