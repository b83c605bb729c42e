/*
 * Logic gate operators And, Or and Not, where And is the zero default.
 */
namespace PRIBEVAN
{
	public enum LogicGateOperator
	{
		And,
		Or,
		Not,
	}
}
