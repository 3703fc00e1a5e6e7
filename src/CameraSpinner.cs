using UnityEngine;

/// <summary>
/// Starts the object at a random orientation and spins it about a random axis at 4 degrees per
/// second.
/// </summary>
public class CameraSpinner : MonoBehaviour
{
    private Vector3 _spinDirection;

	// Use this for initialization
	private void Start ()
    {
        transform.localRotation = Random.rotationUniform;
        _spinDirection = 4 * Random.onUnitSphere;
	}
	
	// Update is called once per frame
	private void Update ()
    {
        transform.Rotate(
            _spinDirection.x * Time.deltaTime,
            _spinDirection.y * Time.deltaTime,
            _spinDirection.z * Time.deltaTime
            );
	}
}
