using UnityEngine;

namespace Lanvivia
{
	public class InputSwipeData
	{
		//a swipe motion is achieved within 0.3 seconds
		public const float SwipeDuration = 0.3f;
		//a swipe amount must travel 15 pixels
		public const float SwipeDistance = 15;

		//an index is used for the timer, but also a way to differentiate how long the touch has been active
		public float swipeTimer = 0;
		//sometimes we need to pass custom swipe data in, so lets just do it easily
		private Direction definedDirection = Direction.Unknown;

		public InputSwipeData(Direction direction)
		{
			this.definedDirection = direction;
		}
		
		public InputSwipeData()
		{
			touchPositions = new Lanvivia.Collections.Generic.List<Vector2>();
			swipeTimer = 0;
		}

		//each touch positions stored, should be on two indexes, the start and the end position.
		//this can be useful in determining the velocity as well
		public Lanvivia.Collections.Generic.List<Vector2>		touchPositions { get; private set; }
		public Direction									SwipeDirection
		{
			get 
			{
				//if the direction was set manually, not be a pixel movement distance, then return it
				if (definedDirection != Direction.Unknown)
				{
					return definedDirection;
				}
				else
				{
					return CalculateDirection();
				}
			}
		}

		private Direction	CalculateDirection()
		{
			// Needs at least two stored positions; index 0 is the start, index 1 the end, and
			// later entries are ignored.
			Vector2 startPosition = touchPositions[0];
			Vector2 endPosition = touchPositions[1];
			Vector2 differenceVector = (endPosition - startPosition).normalized;
			// Vector2.Angle is unsigned, 0 to 180, so the sign of y picks Up or Down; 45 and 135
			// split the sectors, so a move at 100 degrees upward reads as Up.
			float angleBetween = Vector2.Angle(differenceVector, Vector2.right);
			Direction oDirection;
			if (differenceVector.y > 0)
			{
				if (angleBetween < 45)
					oDirection = Direction.Right;
				else if (angleBetween < 135)
					oDirection = Direction.Up;
				else
					oDirection = Direction.Left;
			}
			else
			{
				if (angleBetween < 45)
					oDirection = Direction.Right;
				else if (angleBetween < 135)
					oDirection = Direction.Down;
				else
					oDirection = Direction.Left;
			}
			
			return oDirection;
		}
		
		/// <summary>
		/// Unknown marks an unset direction for the getter, but it is not the enum default;
		/// default(Direction) is Left.
		/// </summary>
		public enum Direction
		{
			Left,
			Right,
			Up,
			Down,
			Unknown
		}
	}
}
