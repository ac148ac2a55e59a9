using PerformanceManager.Interfaces;
using RecommendationProvider.Model.Enums;

namespace RecommendationProvider.Model
{
	/// <summary>
	/// Pairs the proposed action with the reason text shown to the user for it.
	/// </summary>
	public class RecommendedActionScope
	{
		public Enums.RecommendationSuggestion ActionSuggestion { get; set; }

		//holds the reason why this service is recommended (e.g. recommended==>"not relevant in a gaming context")
		public string Reason { get; set; }
	}
}
