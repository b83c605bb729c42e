/*
 * Rule attribute whose parameterless form targets IDialogueGameEvent including child classes; the
 * other form passes its own type and flag to RuleAttribute.
 */
using UnityEngine;

namespace PRIBEVAN
{

    public class DialogueAttribute : RuleAttribute
    {
        public DialogueAttribute() : base(typeof(IDialogueGameEvent), true)
        {
        }
        
        public DialogueAttribute( System.Type type, bool includeChildClasses = false ) : base(type, includeChildClasses)
        {
        }
    }
}
