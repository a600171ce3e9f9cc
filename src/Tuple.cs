/// <summary>
/// Mutable pair: First and Second can be set after construction (Minimap updates a racer's distance in place).
/// </summary>
public class Tuple<T1, T2>
{
	public T1 First;
	public T2 Second;

	public Tuple(T1 first, T2 second)
	{
		First = first;
		Second = second;
	}
}

/// <summary>
/// Mutable triple (purchase elements: id, currency, is-offer).
/// </summary>
public class Tuple<T1, T2, T3>
{
	public T1 First;
	public T2 Second;
	public T3 Third;

	public Tuple(T1 first, T2 second, T3 third)
	{
		First = first;
		Second = second;
		Third = third;
	}
}
