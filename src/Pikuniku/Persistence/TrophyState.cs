/*
 * Where a trophy stands in the current slot: not found, found, or found and looked at in the
 * trophy viewer.
 */
namespace Pikuniku.Persistence
{
	public enum TrophyState
	{
		None,
		Collected,
		CollectedAndSeen
	}
}
