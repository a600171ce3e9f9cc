/// <summary>
/// A power that acts on every other racer (time freeze): who fired it and which power.
/// </summary>
public class NeutralizerObject
{
	public PlayerController m_Player;
	public PowerUpType m_PowerType;
}
