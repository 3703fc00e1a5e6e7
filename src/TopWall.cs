/*
 * Tracks bubbles attached to the top wall, joining each to the wall's rigidbody and passing anchor
 * checks on to them.
 */
using System.Collections.Generic;
using UnityEngine;

public class TopWall : MonoBehaviour
{
	List<Bubble> _connectedBubbles;

	public TopWall ()
	{
		_connectedBubbles = new List<Bubble>();
	}

	public void AddBubble(Bubble bubble)
	{
		bubble.ConnectedToTop = true;
		bubble.ConnectTo(rigidbody);
		_connectedBubbles.Add(bubble);
	}

	public void RemoveBubble(Bubble bubble)
	{
		bubble.ConnectedToTop = false;
		_connectedBubbles.Remove(bubble);
	}
	
	public void AnchorCheck()
	{
		foreach (var bubble in _connectedBubbles) {
			bubble.AnchorCheck();
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.tag == "Bubble") {
			var pos = collision.transform.position;
			// Only bubbles more than 0.4 units below the wall's z count as hitting from beneath;
			// they get gravity, unit scale and a joint, and bomb bubbles start charging.
			if (pos.z < transform.position.z  - .4f) {
				var bubble = collision.gameObject.GetComponent<Bubble>();
				bubble.rigidbody.useGravity = true;
				bubble.transform.localScale = Vector3.one;
				AddBubble (bubble);
				
				if ((bubble.Powers & PowerFlags.Bomb) != 0) {
					bubble.ChargeExplosion();
				}
			}
		}
	}
}
