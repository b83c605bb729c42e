/*
 * The three states IService reports, where Asleep is the zero default.
 */
namespace PRIBEVAN
{
	public enum ServiceState
	{
		Asleep,
		Waking,
		Setup,
	}
}
