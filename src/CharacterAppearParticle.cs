/*
 * Serializable pairing of a name with the GameObject that holds its particle animation.
 */
using UnityEngine;

[System.Serializable]
public class CharacterAppearParticle 
{
	public string Name;
	public GameObject ParticleAnimation;	
}
