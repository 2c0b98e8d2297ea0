using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns completed single-finger strokes into four-way swipe events.
/// </summary>
public class MiniGestureRecognizer : MonoBehaviour
{
	Vector2 lastPosition;

	// Events
	public static event Action<SwipeDirection> Swipe;
	public enum SwipeDirection
	{
		Up,
		Down,
		Right,
		Left,
        Random
	};

	Dictionary<int, Vector2> startPositions;

	// Initialize
	void Start () 
	{
		startPositions = new Dictionary<int, Vector2>();
	}

	// Update
	void Update () 
	{
		int count = Input.touchCount;
		if(count == 0)
			return;

		for(int i = 0; i < count; i++)
		{
			Touch item = Input.GetTouch(i);

			// Register first touch's position
			if(item.phase == TouchPhase.Began)
			{
				// Keyed by fingerId so simultaneous touches are tracked separately.
				startPositions[item.fingerId] = item.position;
			}

			// Handle the end of the touch
			if(item.phase == TouchPhase.Ended)
			{
				Vector2 end = item.position;

				// Calculate metrics
				float distance = Vector2.Distance(startPositions[item.fingerId], end);
				Vector2 dir = end - startPositions[item.fingerId];

				// Arguments are swapped so the angle runs clockwise from up, e.g. (1,0) gives 90,
				// which is Right.
				float angle = Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg;
				if (angle < 0)
					angle += 360;

				// The distance must be more than one pixel
				if(distance > 1)
				{
					// Up
					if(angle > 315 && angle < 360 || angle >= 0 && angle <= 45)
						Swipe(SwipeDirection.Up);

                    // Right
					if(angle > 45 && angle <= 135)
						Swipe(SwipeDirection.Right);

					// Down
					if(angle > 135 && angle <= 225)
						Swipe(SwipeDirection.Down);

                    // Left
                    if(angle > 225 && angle <= 315)
						Swipe(SwipeDirection.Left);
				}

				// Remove the touch
				startPositions.Remove(item.fingerId);
			}
		}
	}
}
