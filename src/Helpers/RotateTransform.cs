/*
 * Spins the object about its local Z axis at Speed degrees per second.
 */
using UnityEngine;

namespace Game.Helpers
{
	public class RotateTransform : MonoBehaviour {
	    public float Speed = 50f;

	    public void Update()
	    {
	        this.transform.Rotate(Vector3.forward, Time.deltaTime * Speed);
	    }
	}
}
