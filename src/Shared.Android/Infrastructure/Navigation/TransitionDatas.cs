namespace Shared.Android.Infrastructure.Navigation
{
	/// <summary>
	/// Container class used to store off all data and parameters for navigating and activity.
	/// </summary>
	public class TransitionNavData
	{
		/// <summary>
		/// Constructor for the navigation data.
		/// </summary>
		/// <param name="inTransitionResourceId"></param>
		/// <param name="outTransitionResourceId"></param>
		public TransitionNavData(int inTransitionResourceId = 0, int outTransitionResourceId = 0)
		{
			InTransitionResourceId = inTransitionResourceId;
			OutTransitionResourceId = outTransitionResourceId;
		}

		public int InTransitionResourceId { get; }

		public int OutTransitionResourceId { get; }
	}
}
