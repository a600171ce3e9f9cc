/// <summary>
/// String constants naming the kinds of store item.
/// </summary>
public class StoreItemType
{
		public const string Consumable = "Consumable";
		public const string OneTime = "OneTime";
		public const string Local = "Local";
		public const string Offer = "Offer";
}
