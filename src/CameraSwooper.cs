/*
 * Holds the camera straight overhead at (0, 15, 6), then swoops it to the pose it had in the
 * scene. Start records that scene pose as the target before overwriting it.
 */
using UnityEngine;

public class CameraSwooper : MonoBehaviour {
    private Vector3 _startingPostion;
    private Vector3 _targetPosition;
    private Quaternion _startingRotation;
    private Quaternion _targetRotation;

	// Use this for initialization
	private void Start ()
    {
        _targetPosition = transform.position;
        _targetRotation = transform.rotation;

        _startingPostion = new Vector3(0, 15, 6);
        _startingRotation = Quaternion.Euler(90, 0, 0);

        transform.localPosition = _startingPostion;
        transform.localRotation = _startingRotation;
    }
	
	// Update is called once per frame
	private void Update ()
    {
        int swoopDelay = 10;

        if (Time.timeSinceLevelLoad > swoopDelay)
        {
            // The blend starts 10 s after level load and takes 2 s; Lerp and Slerp clamp t, so
            // after 12 s the camera stays at the target.
            transform.localPosition = Vector3.Lerp(_startingPostion, _targetPosition, (Time.timeSinceLevelLoad - swoopDelay) / 2.0f);
            transform.localRotation = Quaternion.Slerp(_startingRotation, _targetRotation, (Time.timeSinceLevelLoad - swoopDelay) / 2.0f);
        }
	}
}
