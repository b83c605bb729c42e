/*
 * Builds a JSON-serializable summary of the current dialogue: the file and start node that ran,
 * the day, visit totals per node colour, and the valid colour with the most visits. Colour name
 * lists come from two enums and are cached in static fields after first use, while the instance
 * properties are filled only by GetStatsFromVisitedNodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIBEVAN;
using Newtonsoft.Json;

public class DialogueTreeStatistics
{
	[JsonProperty]
	public string StartNode { get; private set; }
	[JsonProperty]
	public string File { get; private set; }
	[JsonProperty]
	public Dictionary<string, int> Amounts { get; private set; }
	[JsonProperty]
	public string Result { get; private set; }
	[JsonProperty]
	public int DateVisited { get; private set; }

	[JsonIgnore]
	private static string[] _allNames;
	[JsonIgnore]
	private static string[] _validNames;

	public static string[] GetNames()
	{
		if (!_allNames.IsNullOrEmpty())
		{
			return _allNames;
		}
		_allNames = Enum.GetNames(typeof(PRIBEVAN.Dialogue.NodeColor));
		return _allNames;
	}
	public static string[] GetValidNames()
	{
		if (!_validNames.IsNullOrEmpty())
		{
			return _validNames;
		}
		_validNames = Enum.GetNames(typeof(PRIBEVAN.Dialogue.ValidNodeColor));
		return _validNames;
	}
	public void GetStatsFromVisitedNodes(int day)
	{
		File = Dialogue.Instance.Filename;
		StartNode = Dialogue.Instance.StartingNode;
		DateVisited = day;
		Amounts = new Dictionary<string, int>();


		var valids = GetValidNames();
		var names = GetNames();

		// Every colour, valid or not, starts at zero so that later lookups and the result scan
		// find each key.
		foreach (var name in names)
		{
			Amounts.Add(name, 0);
		}

		// Each node is handled once. If several nodes share a colour, their Visits are
		// added together.
		foreach (var name in Dialogue.Instance.GetVisitedNodeNames().Distinct())
		{
			var node = Dialogue.Instance[name];
			if (node.color != Dialogue.NodeColor.None)
			{
				string colorName = Enum.GetName(typeof(Dialogue.NodeColor), node.color);
				if (colorName.EqualsAny(valids, StringComparison.CurrentCulture))
				{
					Amounts[colorName] += node.Visits;
					Log.VisualLogs.AddOrUpdate(colorName, colorName + "Visits: " + node.Visits);
				}
			}
		}

		int val = 0;
		string resultName = string.Empty;
		// Strict greater-than keeps the first colour met on a tie, and if every valid total is
		// zero, Result stays empty; for example, totals 3 and 3 pick whichever key is enumerated
		// first.
		foreach (string name in Amounts.Keys.ToArray())
		{
			if (valids.Contains(name))
			{
				var amount = Amounts[name];
				if (amount > val)
				{
					val = amount;
					resultName = name;
				}
			}
		}
		Result = resultName;
	}
}
