using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
	// What each Hiraishin way actually cashed in seals since the last report: how often it lands on something, and how much it spends when it does.
	public static class SealStats
	{
		private static readonly Dictionary<string, int[]> byWay = new Dictionary<string, int[]>();

		public static void Count(string way, int seals)
		{
			if (!byWay.TryGetValue(way, out var tally))
			{
				// Tally slots: 0 counts uses that cashed seals, 1 counts seals cashed, and 2
				// counts uses that cashed none.
				byWay[way] = tally = new int[3];
			}
			if (seals > 0)
			{
				tally[0]++;
				tally[1] += seals;
			}
			else
			{
				tally[2]++;
			}
		}

		public static string Report()
		{
			var text = new StringBuilder("\n    seals cashed:");
			foreach (var kvp in byWay)
			{
				// The average divides by at least 1, so a way with no cashing use prints 0.0.
				text.Append(' ').Append(kvp.Key).Append(' ').Append(kvp.Value[0]).Append("x, ").Append(kvp.Value[1]).Append(" seals (avg ").Append((kvp.Value[1] / (float)Mathf.Max(1, kvp.Value[0])).ToString("0.0")).Append("), none ").Append(kvp.Value[2]).Append("x;");
			}
			// Reporting resets all tallies, so each report covers only the time since the previous
			// one.
			byWay.Clear();
			return text.ToString();
		}
	}
}
