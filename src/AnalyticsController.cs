using UnityEngine;

/// <summary>
/// Hands on error reports while reporting is enabled. No analytics service is here, so the report
/// goes to the log.
/// </summary>
public class AnalyticsController : MonoBehaviour
{
	public bool reportingEnabled = true;

	public void reportException(string description, bool fatal)
	{
		if (reportingEnabled) {
			Debug.Log("Exception reported: " + description + (fatal ? " (fatal)" : ""));
		}
	}
}
