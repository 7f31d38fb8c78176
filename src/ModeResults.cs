/// <summary>
/// The outcome of one mission mode, handed to CurrentMissionResults.MissionFinished.
/// </summary>
public interface ModeResults
{
	/// <summary>
	/// Writes the outcome back to the campaign.
	/// </summary>
	void ApplyResults(bool teamExtracted);
	eModeResult GetResult(bool isUnlockMission);
	int GetProgress();
	int GetTarget();
	float GetRewardPercentage();
}
