/*
 * Moves the wall frame toward negative z each frame and tracks the bubbles joined to its top and
 * side walls. Speed starts from the Speed property and ramps up once a grace period set by
 * ResetSpeed ends; Retreat and Overflow swap in a fixed speed and restart that grace period.
 */
using System.Collections.Generic;
using UnityEngine;

public class Walls : MonoBehaviour
{
	public bool BubblesFarAway { get; set; }
	public float Speed { get; set; }

	public float retreatSpeed = -15f;
	public float overflowSpeed = 5f;
	
	private GameObject _leftWall;
	private GameObject _rightWall;
	private GameObject _leftCorner;
	private GameObject _rightCorner;

	private TopWall _topWall;
	
	List<Bubble> _sideConnectedBubbles;
	
	bool _pullBubblesOn;

	float lastResetTime;

	public Walls()
	{
		_sideConnectedBubbles = new List<Bubble>();
	}
	
	void Awake()
	{
		_topWall = gameObject.GetComponentInChildren<TopWall>();
		_rightWall = transform.FindChild ("Right").gameObject;
		_leftWall = transform.FindChild ("Left").gameObject;
		_leftCorner = transform.FindChild ("LeftCorner").gameObject;
		_rightCorner = transform.FindChild ("RightCorner").gameObject;
	}
	
	void Update ()
	{
		var speed = Speed;
		if (Time.time > lastResetTime) {
			// Adds 20% of Speed per second past the reset time: with Speed 0.1, ten seconds later
			// this is 0.1 + 0.2 * 10 * 0.1 = 0.3.
			speed += 0.2f * (Time.time - lastResetTime) * Speed;
		}

		if (Input.GetButton ("Speed Up") || _pullBubblesOn) {
			speed = Mathf.Max (2, speed);
		}
		
		if (BubblesFarAway) {
			speed = Mathf.Max (1, speed);
		}
		
		// A negative speed, as Retreat sets, moves the frame toward positive z.
		transform.Translate(0, 0, -speed * Time.deltaTime);
	}
	
	public void PullBubblesOnChanged (bool newValue)
	{
		_pullBubblesOn = newValue;
	}
	
	public void AddBubbleToTopWall(Bubble bubble)
	{
		_topWall.AddBubble(bubble);
	}
	
	public void AddBubbleToLeftWall(Bubble bubble)
	{
		bubble.ConnectTo(_leftWall.rigidbody);
		_sideConnectedBubbles.Add(bubble);
	}

	public void AddBubbleToRightWall(Bubble bubble)
	{
		bubble.ConnectTo(_rightWall.rigidbody);
		_sideConnectedBubbles.Add(bubble);
	}
	
	public void AnchorCheck()
	{
		_topWall.AnchorCheck();
	}
	
	public void SetHeight(float height)
	{
		// Side walls are centred half the height back and corners sit at the far end, so with the
		// frame placed at z = height the corners land at the parent's z = 0.
		_leftWall.transform.localScale = new Vector3(1, height / 2, 1);
		_leftWall.transform.localPosition = new Vector3(-5.75f, 0, -height / 2);

		_rightWall.transform.localScale = new Vector3(1, height / 2, 1);
		_rightWall.transform.localPosition = new Vector3(5.75f, 0, -height / 2);

		_leftCorner.transform.localPosition = new Vector3(-5.75f, 0, -height);
		_rightCorner.transform.localPosition = new Vector3(5.75f, 0, -height);

		transform.localPosition = new Vector3(0, 0, height);
	}
	
	public void BubbleExploded (Bubble bubble)
	{
		_sideConnectedBubbles.Remove (bubble);
		_topWall.RemoveBubble (bubble);
	}
	
	public void Retreat()
	{
		audio.Play();
		Speed = retreatSpeed;

		ResetSpeed();
	}
	
	public void Overflow()
	{
		Speed = overflowSpeed;

		ResetSpeed();
	}

	public void ResetSpeed()
	{
		// Leaves four seconds at the set Speed before the ramp in Update begins.
		lastResetTime = Time.time + 4f;
	}
}
