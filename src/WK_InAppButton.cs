/*
 * A component whose Update is empty, so it adds no behaviour.
 */
using UnityEngine;

public class WK_InAppButton : MonoBehaviour
{
	void Update()
	{
	}
}
