/*
 * ScriptableObject asset grouping one character theme: a tk2d sprite collection, an id, audio
 * clips for movement and jump events, and a trail particle prefab.
 */
using UnityEngine;

public class CharacterTheme : ScriptableObject 
{
	public tk2dSpriteCollectionData ThemeCollectionData; 
	public string Id;
	
	public AudioClip Step;
	public AudioClip Fall;
	public AudioClip Greeting;
	public AudioClip HighJump;
	public AudioClip MediumJump;
	public AudioClip LowJump;
	public AudioClip Pause;
	
	public ParticleSystem TrailParticlePrefab;
}
