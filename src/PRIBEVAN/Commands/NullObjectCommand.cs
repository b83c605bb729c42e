/*
 * A command that does nothing and may always run; its constructor ignores the target.
 */
namespace PRIBEVAN.Commands
{
	public class NullObjectCommand : AbstractCommand
	{
		public NullObjectCommand(object target)
			: base(null)
		{
		}

		protected override bool CanRun()
		{
			return true;
		}

		protected override void RunInternal()
		{
		}
	}
}
