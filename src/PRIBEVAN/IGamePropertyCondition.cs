/*
 * Game property used as a condition; Operator has JSON order -2, so it serializes before
 * properties left at the default order -1.
 */
using Newtonsoft.Json;

using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	public interface IGamePropertyCondition : IGameProperty, ICondition
	{
		[JsonProperty(Order = -2)]
		ConditionalOperator Operator { get; }
	}
}
