/// <summary>
/// Kinds of Popup: the buttons and header it shows.
/// </summary>
public enum PopUpType
{
	StandardPopup,
	JadesPurchasePopup,
	CoinsPurchasePopup,
	MessagePopup
}
