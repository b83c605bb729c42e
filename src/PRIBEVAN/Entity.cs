/*
 * Registers each entity with Game under the Entity type, after the base registration has run.
 */
namespace PRIBEVAN
{
    public abstract class Entity : MoveableBehaviour
    {
        protected override void OnRegister()
        {
            base.OnRegister();

            Game.Register<Entity>(this, false);
        }
    }
}
