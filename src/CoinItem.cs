/// <summary>
/// Plain data for a coin pack: name, sprite, coin amount and price.
/// </summary>
public class CoinItem
{
	public string Name;
	public string SpriteName;
	public int Amount;
	public float Price;
}
