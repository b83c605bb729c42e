/*
 * Registers a player under the Player type, after the Entity registration in base.
 */
namespace PRIBEVAN
{
    public class Player : Entity
    {
        protected override void OnRegister()
        {
            base.OnRegister();

            Game.Register<Player>(this, true);
        }

    }
}
