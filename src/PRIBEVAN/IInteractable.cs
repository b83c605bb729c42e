/*
 * Interface whose IsInteractable reports interactability as a bool.
 */
namespace PRIBEVAN
{
	public interface IInteractable
	{
		bool IsInteractable();
	}
}
