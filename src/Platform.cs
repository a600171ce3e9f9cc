using UnityEngine;

/// <summary>
/// Marks a platform of a map; GameManager lists them when a level loads (respawn places).
/// </summary>
public class Platform : MonoBehaviour
{
}
