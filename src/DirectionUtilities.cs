/*
 * Conversions between Directions flags and vectors on the board's x/z plane: Right is +x, Left -x,
 * Up +z and Down -z; combined flags add up (Up | Right gives (1, 0, 1)).
 */
using UnityEngine;

public static class DirectionUtilities
{
	public static Vector3 DirectionToVector(this Directions direction)
	{
		float x = 0f;
		float z = 0f;

		if ((direction & Directions.Right) != 0)
		{
			x += 1f;
		}
		if ((direction & Directions.Left) != 0)
		{
			x -= 1f;
		}
		if ((direction & Directions.Up) != 0)
		{
			z += 1f;
		}
		if ((direction & Directions.Down) != 0)
		{
			z -= 1f;
		}

		return new Vector3(x, 0f, z);
	}

	// Every axis the vector moves along gives its flag, so diagonals give two flags.
	public static Directions VectorToDirection(Vector3 vector)
	{
		Directions direction = Directions.None;

		if (vector.x > 0f)
		{
			direction |= Directions.Right;
		}
		else if (vector.x < 0f)
		{
			direction |= Directions.Left;
		}

		if (vector.z > 0f)
		{
			direction |= Directions.Up;
		}
		else if (vector.z < 0f)
		{
			direction |= Directions.Down;
		}

		return direction;
	}

	// Only the dominant axis counts (z wins a tie, as in MoveController.Displace); None when
	// neither axis goes beyond the threshold.
	public static Directions VectorToDirectionStrict(Vector3 vector, float threshold = 0.1f)
	{
		float absX = Mathf.Abs(vector.x);
		float absZ = Mathf.Abs(vector.z);

		if (Mathf.Max(absX, absZ) <= threshold)
		{
			return Directions.None;
		}

		if (absX > absZ)
		{
			return vector.x > 0f ? Directions.Right : Directions.Left;
		}

		return vector.z > 0f ? Directions.Up : Directions.Down;
	}

	public static Directions GetOpposite(Directions direction)
	{
		Directions opposite = Directions.None;

		if ((direction & Directions.Right) != 0)
		{
			opposite |= Directions.Left;
		}
		if ((direction & Directions.Left) != 0)
		{
			opposite |= Directions.Right;
		}
		if ((direction & Directions.Up) != 0)
		{
			opposite |= Directions.Down;
		}
		if ((direction & Directions.Down) != 0)
		{
			opposite |= Directions.Up;
		}

		return opposite;
	}
}
