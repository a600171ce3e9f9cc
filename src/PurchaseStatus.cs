/// <summary>
/// Store purchase outcome: a cancel gives Cancelled, an empty or missing receipt Failure, and
/// anything else Success.
/// </summary>
public enum PurchaseStatus
{
	Success,
	Failure,
	Cancelled
}
