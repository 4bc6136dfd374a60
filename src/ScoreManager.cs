/*
 * A ScoreManager singleton type with only an empty constructor.
 */
using UnityEngine;

public class ScoreManager : WonderSingletonLazy<ScoreManager>
{
	public ScoreManager()
	{
	}
}
