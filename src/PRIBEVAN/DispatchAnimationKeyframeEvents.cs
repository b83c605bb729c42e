/*
 * Fires named game events from a behaviour, with one overload for each argument count and a params
 * array that walks a list of names. Each name goes through FireInternal, which does nothing until
 * the game is loaded. It then skips empty names and names that GameEventService reports it cannot
 * fire. Each remaining name is fired globally with this behaviour as sender, and then dispatched
 * as an AnimationKeyframe to this object and its children.
 */
using PRIBEVAN.Events;

namespace PRIBEVAN
{
    public class DispatchAnimationKeyframeEvents : ManagedBehaviour
    {
        public void FireEvents(params string[] names)
        {
            foreach (var name in names)
            {
                FireInternal(name);
            }
        }

        /// <summary>
        /// Gate on IsGameLoaded. Names passed before loading are dropped, not queued.
        /// </summary>
        private void FireInternal(string name)
        {
            if (!IsGameLoaded)
            {
                return;
            }

            FireEventInternal(name);
        }

        private void FireEventInternal(string name)
        {
            if (string.IsNullOrEmpty(name) || !GameEventService.CanFire(name))
            {
                return;
            }

            // The global fire happens before the local dispatch, so service listeners see the
            // event before components on this object and its children do.
            GameEventService.Fire(name, this);
            this.DispatchTargetted<AnimationKeyframe>(DispatchMode.SelfAndChildren, DispatchTargetting.This, name);
        }

        public void FireEvent(string name)
        {
            FireInternal(name);
        }

        /// <summary>
        /// Fires both names in argument order. Each is filtered on its own, so an empty first name
        /// does not block the second.
        /// </summary>
        public void FireMultiple(string name1, string name2)
        {
            FireInternal(name1);
            FireInternal(name2);
        }

        public void FireMany(string name1, string name2, string name3)
        {
            FireInternal(name1);
            FireInternal(name2);
            FireInternal(name3);
        }

        public void FireAll(string name1, string name2, string name3, string name4, string name5)
        {
            FireInternal(name1);
            FireInternal(name2);
            FireInternal(name3);
            FireInternal(name4);
            FireInternal(name5);
        }
    }
}
