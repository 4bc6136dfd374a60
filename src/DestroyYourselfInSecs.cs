/*
 * Destroys its own GameObject countDown seconds after DestroyInSec is called.
 */
using UnityEngine;

public class DestroyYourselfInSecs : MonoBehaviour {


	public void DestroyInSec(float countDown)
	{
		this.Invoke("DestroyMe", countDown);
	}


	void DestroyMe()
	{
		Destroy(this.gameObject);
	}
}
