/*
 * Static Unity extension helpers, most of them working on the horizontal XZ plane with y dropped:
 * flat distances, turning to face a target, nearest-object searches, side tests and step-by-step
 * movement and rotation. The many Nearest* overloads share one linear scan. Element 0 seeds the
 * result when it is non-null, then the rest are walked, skipping nulls and keeping the first
 * strictly smaller squared distance, so ties go to the earlier index and no square root is taken.
 * Around these sit small list statistics, angle wrapping, number grouping, a Russian plural label
 * and coroutine timers that run an action later on a given MonoBehaviour. The class has no fields
 * and keeps no state; methods only reuse the SqrDistance helpers and the List<float> Max defined
 * here.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static class AdditionalExtension
{

	#region Transform
	/// <summary>
	/// Поворот трансформы в сторону указанной точки
	/// </summary>
	public static void LookXZ(this Transform _transform, Transform look_point)
	{
		// Only x and z are kept, so a height difference never tilts the transform; the turn is
		// added to Euler y alone and the x and z Euler angles stay as they were.
		Vector2 vt = new Vector2(_transform.position.x, _transform.position.z);
		Vector2 vp = new Vector2(look_point.position.x, look_point.position.z);

		Vector2 v1 = (vp - vt);
		Vector2 v2 = new Vector2(_transform.forward.x, _transform.forward.z);


		// SignedAngle from the target direction to the flat forward is positive when forward lies
		// counter-clockwise of it, and a positive Euler y step turns clockwise seen from above, so
		// the sum lines forward up with the target. Example: at the origin facing (0,0,1) with the
		// target at (1,0,0), v1 is (1,0), v2 is (0,1), a is 90 and forward becomes (1,0,0).
		float a = Vector2.SignedAngle(v1, v2);
		_transform.eulerAngles = _transform.eulerAngles + Vector3.up * a;
	}
	/// <summary>
	/// Same turn as the Transform overload, taking a world point directly.
	/// </summary>
	public static void LookXZ(this Transform _transform, Vector3 look_point)
	{
		Vector2 vt = new Vector2(_transform.position.x, _transform.position.z);
		Vector2 vp = new Vector2(look_point.x, look_point.z);
		Vector2 v1 = (vp - vt);
		Vector2 v2 = new Vector2(_transform.forward.x, _transform.forward.z);


		float a = Vector2.SignedAngle(v1, v2);
		_transform.eulerAngles = _transform.eulerAngles + Vector3.up * a;

	}

	/// <summary>
	/// Flat distance: the y of both the transform and the point is ignored.
	/// </summary>
	public static float DistanceXZ(this Transform _transform, Vector3 _point)
	{
		Vector2 vt = new Vector2(_transform.position.x, _transform.position.z);
		Vector2 vp = new Vector2(_point.x, _point.z);
		return Vector2.Distance(vt, vp);
	}
	/// <summary>
	/// Если точка пренадлежит радиусу - возвращает true
	/// </summary>
	public static bool CheckPointInRadiusXZ(this Vector3 _center, float radius, Vector3 _point)
	{
		Vector2 vc = new Vector2(_center.x, _center.z);
		Vector2 vp = new Vector2(_point.x, _point.z);
		// Squared lengths are compared so no square root is needed; the boundary counts as inside,
		// and a negative radius acts like its absolute value because it is squared.
		return (vc - vp).sqrMagnitude <= radius * radius;
	}


	/// <summary>
	/// Also hands back the squared XZ distance through sqr_distance, written on every call whether
	/// the point is inside or not, so the caller can reuse it.
	/// </summary>
	public static bool CheckPointInRadiusXZ(this Vector3 _center, float radius, Vector3 _point, ref float sqr_distance)
	{
		Vector2 vc = new Vector2(_center.x, _center.z);
		Vector2 vp = new Vector2(_point.x, _point.z);
		sqr_distance = (vc - vp).sqrMagnitude;
		return sqr_distance <= radius * radius;
	}

	/// <summary>
	/// Does the same computation as LookXZ: the signed angle from the target direction to the flat
	/// forward is added to Euler y.
	/// </summary>
	public static void Rotate_LookTargetXZ(this Transform transform, Transform target)
	{
		Vector2 pointTo = new Vector2(transform.position.x, transform.position.z);
		Vector2 vp = new Vector2(target.position.x, target.position.z) - pointTo;
		Vector2 v = new Vector2(transform.forward.x, transform.forward.z);

		float angle = Vector2.SignedAngle(vp, v);
		transform.eulerAngles = transform.eulerAngles + Vector3.up * angle;
	}
	public static void Rotate_LookTargetXZ(this Transform transform, Vector3 target)
	{
		Vector2 pointTo = new Vector2(transform.position.x, transform.position.z);
		Vector2 vp = new Vector2(target.x, target.z) - pointTo;
		Vector2 v = new Vector2(transform.forward.x, transform.forward.z);

		float angle = Vector2.SignedAngle(vp, v);
		transform.eulerAngles = transform.eulerAngles + Vector3.up * angle;
	}
	/// <summary>
	/// Растояние между точками
	/// </summary>
	public static float Distance(this Vector3 point_1, Vector3 point_2)
	{
		return Vector3.Distance(point_1, point_2);
	}
	public static float DistanceXZ(this Vector3 point_1, Vector3 point_2)
	{
		Vector2 p1 = new Vector2(point_1.x, point_1.z);
		Vector2 p2 = new Vector2(point_2.x, point_2.z);
		return Vector2.Distance(p1, p2);
	}
	/// <summary>
	/// The Vector2 is read as (x, z) on the ground plane and compared with the x and z of the
	/// Vector3.
	/// </summary>
	public static float DistanceXZ(this Vector2 point_1, Vector3 point_2)
	{
		Vector2 p2 = new Vector2(point_2.x, point_2.z);
		return Vector2.Distance(point_1, p2);
	}
	/// <summary>
	/// Squared distances keep the order of real distances, which is why the nearest-object searches
	/// compare these instead of Distance.
	/// </summary>
	public static float SqrDistance(this Vector3 point_1, Vector3 point_2)
	{
		return Vector3.SqrMagnitude(point_1 - point_2);
	}
	public static float SqrDistanceXZ(this Vector3 point_1, Vector3 point_2)
	{
		Vector2 p1 = new Vector2(point_1.x, point_1.z);
		Vector2 p2 = new Vector2(point_2.x, point_2.z);

		return Vector2.SqrMagnitude(p1 - p2);
	}
	/// <summary>
	/// point_1 is again read as (x, z), so its y field stands for world z.
	/// </summary>
	public static float SqrDistanceXZ(this Vector2 point_1, Vector3 point_2)
	{
		Vector2 p1 = new Vector2(point_1.x, point_1.y);
		Vector2 p2 = new Vector2(point_2.x, point_2.z);

		return Vector2.SqrMagnitude(p1 - p2);
	}
	public static float SqrDistanceXZ(this Vector3 point_1, Vector2 point_2)
	{
		Vector2 p1 = new Vector2(point_1.x, point_1.z);
		return Vector2.SqrMagnitude(p1 - point_2);
	}

	/// <summary>
	/// Result is in degrees from 0 to 180 and carries no turning direction.
	/// </summary>
	public static float UnsignedAngleXZ(this Vector3 v1, Vector3 v2)
	{
		Vector2 p1 = new Vector2(v1.x, v1.z);
		Vector2 p2 = new Vector2(v2.x, v2.z);
		return Vector2.Angle(p1, p2);
	}

	/// <summary>
	/// return Vector3(x, point.y, point.z);
	/// </summary>
	public static Vector3 ToX(this Vector3 point, float x)
	{
		// Vector3 is a struct passed by value, so only the copy changes and the caller's vector is
		// untouched; the same holds for ToY and ToZ.
		point.x = x;
		return point;
	}
	/// <summary>
	/// return Vector3(point.x, y, point.z);
	/// </summary>
	public static Vector3 ToY(this Vector3 point, float y = 0)
	{
		// With the default of 0 the vector is dropped onto the ground plane, as
		// SmoothRotationToPoint does with its look direction.
		point.y = y;
		return point;
	}
	/// <summary>
	/// return Vector3(point.x, point.y, z);
	/// </summary>
	public static Vector3 ToZ(this Vector3 point, float z)
	{
		point.z = z;
		return point;
	}
	/// <summary>
	/// Turns the vector about the Y axis, counter-clockwise seen from above (x right, z up) for a
	/// positive angle; y is kept.
	/// </summary>
	public static Vector3 RotateFromY_Deg(this Vector3 v, float degrees)
	{
		float rad = degrees * Mathf.Deg2Rad;
		float cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
		return new Vector3(v.x * cos - v.z * sin, v.y, v.x * sin + v.z * cos);
	}
	/// <summary>
	/// Packs x and z into a Vector2's x and y, the layout the Vector2 overloads here expect.
	/// </summary>
	public static Vector2 ToVectorXZ(this Vector3 point)
	{
		return new Vector2(point.x, point.z);
	}
	/// <summary>
	/// Получить суммарное среднее арифметическое всех позиций (с проверкой на наличие элементов в листе).
	/// </summary>
	public static Vector3 AvgPosition(this List<Transform> list)
	{
		Vector3 result = Vector3.zero;
		// An empty list returns Vector3.zero instead of dividing by a count of zero.
		if (list.Count > 0)
		{
			foreach (var item in list)
			{
				result += item.position;
			}
			return result / list.Count;
		}
		else
		{
			return result;
		}
	}


	/// <summary>
	/// Необходимо учесть, что данная функция считает только в плоскости XZ
	/// </summary>
	public static Transform NearestTransformXZ(this Vector3 point, List<Transform> transforms)
	{
		// This starting value is overwritten whenever element 0 is usable; after a null element 0
		// the first usable one is taken whatever its distance.
		float square_min_distance = 100;
		Transform result = null;
		if (transforms.Count > 0)
		{
			if (transforms[0] != null)
			{
				// Seeding from element 0 means the starting 100 is never compared when that
				// element is usable.
				square_min_distance = point.SqrDistanceXZ(transforms[0].position);
				result = transforms[0];
			}
		}
		else
		{
			return null;
		}

		// The strict less-than keeps the earlier element on a tie. The result == null test lets
		// the first non-null element win after a null element 0. Unity's overloaded == also treats
		// destroyed objects as null, so they are skipped too, and an all-null list returns null.
		for (int i = 1; i < transforms.Count; i++)
		{
			if (transforms[i] == null)
				continue;
			float current = point.SqrDistanceXZ(transforms[i].position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = transforms[i];
			}
		}
		return result;
	}



	/// <summary>
	/// Позиция с самой маленьким расстоянием. Считает только в плоскости XZ. Если в массиве точек нет, то возвращает нулевой вектор
	/// </summary>
	public static Vector3 NearestXZ(this Vector3 point, List<Vector3> points)
	{
		float square_min_distance = 100;
		Vector3 result = Vector3.zero;

		// The first point seeds both the best distance and the result, so the starting 100 never
		// takes part in a comparison. An empty list returns Vector3.zero, which cannot be told
		// apart from a real point at the origin; the ref bool overload below reports that case.
		if (points.Count > 0)
		{
			square_min_distance = point.SqrDistanceXZ(points[0]);
			result = points[0];
		}
		else
		{

			return Vector3.zero;
		}

		for (int i = 1; i < points.Count; i++)
		{
			float current = point.SqrDistanceXZ(points[i]);
			if (current < square_min_distance)
			{
				square_min_distance = current;
				result = points[i];
			}
		}

		return result;
	}

	/// <summary>
	/// Позиция с самой маленьким расстоянием. Считает только в плоскости XZ. Если в массиве точек нет, то возвращает нулевой вектор и exsistPoint = false
	/// </summary>
	public static Vector3 NearestXZ(this Vector3 point, List<Vector3> points, ref bool exsistPoint)
	{
		float square_min_distance = 100;
		Vector3 result = Vector3.zero;

		if (points.Count > 0)
		{
			square_min_distance = point.SqrDistanceXZ(points[0]);
			result = points[0];
		}
		else
		{
			// exsistPoint is written on both paths, so its value before the call does not matter.
			exsistPoint = false;
			return Vector3.zero;
		}

		for (int i = 1; i < points.Count; i++)
		{
			float current = point.SqrDistanceXZ(points[i]);
			if (current < square_min_distance)
			{
				square_min_distance = current;
				result = points[i];
			}
		}

		exsistPoint = true;
		return result;
	}

	/// <summary>
	/// Позиция с самой маленьким расстоянием. Считает только в плоскости XZ. Если в массиве точек нет, то возвращает нулевой вектор и exsistPoint = false
	/// </summary>
	public static Vector2 NearestXZ(this Vector3 point, List<Vector2> points, ref bool exsistPoint)
	{
		float square_min_distance = 100;
		// Vector3.zero is converted to a Vector2 here. The entries are read as (x, z) through the
		// SqrDistanceXZ(Vector3, Vector2) overload, and the list entry itself is returned.
		Vector2 result = Vector3.zero;

		if (points.Count > 0)
		{
			square_min_distance = point.SqrDistanceXZ(points[0]);
			result = points[0];
		}
		else
		{
			exsistPoint = false;
			return Vector2.zero;
		}

		for (int i = 1; i < points.Count; i++)
		{
			float current = point.SqrDistanceXZ(points[i]);
			if (current < square_min_distance)
			{
				square_min_distance = current;
				result = points[i];
			}
		}

		exsistPoint = true;
		return result;
	}

	/// <summary>
	/// Необходимо учесть, что данная функция считает только в плоскости XZ
	/// </summary>
	public static Vector3 NearestXZ(this Vector3 point, List<Vector3> points, ref int indexNearest)
	{
		float square_min_distance = 100;
		Vector3 result = Vector3.zero;

		if (points.Count > 0)
		{
			square_min_distance = point.SqrDistanceXZ(points[0]);
			result = points[0];
			indexNearest = 0;
		}
		else
		{
			// On an empty list indexNearest is left as the caller passed it, unlike the GameObject
			// overloads, which reset their index to -1 first.
			return Vector3.zero;
		}

		for (int i = 1; i < points.Count; i++)
		{
			float current = point.SqrDistanceXZ(points[i]);
			if (current < square_min_distance)
			{
				square_min_distance = current;
				result = points[i];
				indexNearest = i;
			}
		}

		return result;
	}
	public static Transform NearestTransformXZ(this Vector3 point, MonoBehaviour[] scripts)
	{
		float square_min_distance = 100;
		Transform result = null;
		// Same scan as the List<Transform> version, measured to each script's transform; the
		// Transform is returned, not the script.
		if (scripts.Length > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistanceXZ(scripts[0].transform.position);
				result = scripts[0].transform;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Length; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistanceXZ(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i].transform;
			}
		}
		return result;
	}

	public static GameObject NearestGameObjectXZ(this Vector3 point, List<GameObject> scripts)
	{
		float square_min_distance = 100;
		GameObject result = null;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistanceXZ(scripts[0].transform.position);
				result = scripts[0];
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistanceXZ(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
			}
		}
		return result;
	}
	/// <summary>
	/// Returns the script itself rather than its Transform; distance is still measured flat in XZ.
	/// </summary>
	public static MonoBehaviour NearestMonobehaviourXZ(this Vector3 point, MonoBehaviour[] scripts)
	{
		float square_min_distance = 100;
		MonoBehaviour result = null;
		if (scripts.Length > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistanceXZ(scripts[0].transform.position);
				result = scripts[0];
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Length; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistanceXZ(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
			}
		}
		return result;
	}

	public static Transform NearestTransformXZ(this Vector3 point, List<MonoBehaviour> scripts)
	{
		float square_min_distance = 100;
		Transform result = null;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistanceXZ(scripts[0].transform.position);
				result = scripts[0].transform;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistanceXZ(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i].transform;
			}
		}
		return result;
	}

	public static GameObject NearestGameObjectXZ(this Vector3 point, List<GameObject> scripts, ref int nearestIndex)
	{
		float square_min_distance = 100;
		GameObject result = null;
		// The -1 stays when the list is empty or every entry is null, so callers can test the
		// index instead of the returned object.
		nearestIndex = -1;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistanceXZ(scripts[0].transform.position);
				result = scripts[0];
				nearestIndex = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistanceXZ(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
				nearestIndex = i;
			}
		}
		return result;
	}


	/// <summary>
	/// Full 3D version: height counts in the distance, unlike the XZ search above.
	/// </summary>
	public static GameObject NearestGameObject(this Vector3 point, List<GameObject> scripts, ref int nearestIndex)
	{
		float square_min_distance = 100;
		GameObject result = null;
		nearestIndex = -1;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
				nearestIndex = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
				nearestIndex = i;
			}
		}
		return result;
	}
	public static GameObject NearestGameObject(this Vector3 point, List<GameObject> scripts)
	{
		float square_min_distance = 100;
		GameObject result = null;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
			}
		}
		return result;
	}

	public static Transform NearestTransform(this Vector3 point, List<Transform> scripts, ref int nearestIndex)
	{
		float square_min_distance = 100;
		Transform result = null;
		nearestIndex = -1;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
				nearestIndex = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
				nearestIndex = i;
			}
		}
		return result;
	}

	public static Transform NearestTransform(this Vector3 point, List<Transform> scripts)
	{

		float square_min_distance = 100;
		Transform result = null;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
			}
		}
		return result;
	}
	/// <summary>
	/// Starts at index 0 with result null, so the first usable element replaces the seed value 100.
	/// An empty list, or one holding only nulls and except, returns null.
	/// </summary>
	public static Transform NearestTransform(this Vector3 point, List<Transform> scripts, Transform except)
	{

		float square_min_distance = 100;
		Transform result = null;

		for (int i = 0; i < scripts.Count; i++)
		{
			if (scripts[i] == null || scripts[i] == except)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
			}
		}
		return result;
	}

	/// <summary>
	/// except.Contains runs once per element, so the cost grows with the product of both list
	/// sizes; an empty except list makes this the plain nearest search.
	/// </summary>
	public static Transform NearestTransform(this Vector3 point, List<Transform> scripts, List<Transform> except)
	{
		float square_min_distance = 100;
		Transform result = null;

		for (int i = 0; i < scripts.Count; i++)
		{
			if (scripts[i] == null || except.Contains(scripts[i]))
				continue;

			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
			}
		}
		return result;
	}

	public static MonoBehaviour NearestMonobehaviour(this Vector3 point, List<MonoBehaviour> scripts, ref int nearestIndex)
	{
		float square_min_distance = 100;
		MonoBehaviour result = null;
		nearestIndex = -1;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
				nearestIndex = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
				nearestIndex = i;
			}
		}
		return result;
	}

	public static MonoBehaviour NearestMonobehaviour(this Vector3 point, List<MonoBehaviour> scripts)
	{
		float square_min_distance = 100;
		MonoBehaviour result = null;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
			}
		}
		return result;
	}

	public static MonoBehaviour NearestMonobehaviour(this Vector3 point, MonoBehaviour[] scripts, ref int nearestIndex)
	{
		float square_min_distance = 100;
		MonoBehaviour result = null;
		nearestIndex = -1;
		if (scripts.Length > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
				nearestIndex = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Length; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
				nearestIndex = i;
			}
		}
		return result;
	}
	public static MonoBehaviour NearestMonobehaviour(this Vector3 point, MonoBehaviour[] scripts)
	{
		float square_min_distance = 100;
		MonoBehaviour result = null;
		if (scripts.Length > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Length; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Distance is measured to the collider's transform position, not to its surface or bounds.
	/// </summary>
	public static Collider NearestCollider(this Vector3 point, List<Collider> scripts, ref int nearestIndex)
	{
		float square_min_distance = 100;
		Collider result = null;
		nearestIndex = -1;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
				nearestIndex = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
				nearestIndex = i;
			}
		}
		return result;
	}
	public static Collider NearestCollider(this Vector3 point, List<Collider> scripts)
	{
		float square_min_distance = 100;
		Collider result = null;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
			}
		}
		return result;
	}

	public static Collider NearestCollider(this Vector3 point, Collider[] scripts, ref int nearestIndex)
	{
		float square_min_distance = 100;
		Collider result = null;
		nearestIndex = -1;
		if (scripts.Length > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
				nearestIndex = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Length; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
				nearestIndex = i;
			}
		}
		return result;
	}
	public static Collider NearestCollider(this Vector3 point, Collider[] scripts)
	{
		float square_min_distance = 100;
		Collider result = null;
		if (scripts.Length > 0)
		{
			if (scripts[0] != null)
			{
				square_min_distance = point.SqrDistance(scripts[0].transform.position);
				result = scripts[0];
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Length; i++)
		{
			if (scripts[i] == null)
				continue;
			float current = point.SqrDistance(scripts[i].transform.position);
			if (current < square_min_distance || result == null)
			{
				square_min_distance = current;
				result = scripts[i];
			}
		}
		return result;
	}

	public static Transform MaxY(this List<Transform> scripts)
	{
		Transform result = null;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				result = scripts[0];
			}
		}
		else
		{
			return null;
		}

		// Ties keep the earlier transform, since the comparison is strictly greater.
		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			// A null first element leaves result unset until the first valid one.
			if (result == null || scripts[i].position.y > result.position.y)
			{
				result = scripts[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Mirror of MaxY with a strictly smaller test; an empty or all-null list returns null.
	/// </summary>
	public static Transform MinY(this List<Transform> scripts)
	{
		Transform result = null;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				result = scripts[0];
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			if (result == null || scripts[i].position.y < result.position.y)
			{
				result = scripts[i];
			}
		}
		return result;
	}

	/// <summary>
	/// index is only written when a transform is chosen, so on an empty or all-null list it keeps
	/// the caller's value.
	/// </summary>
	public static Transform MaxY(this List<Transform> scripts, ref int index)
	{
		Transform result = null;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				result = scripts[0];
				index = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			if (result == null || scripts[i].position.y > result.position.y)
			{
				result = scripts[i];
				index = i;
			}
		}
		return result;
	}

	public static Transform MinY(this List<Transform> scripts, ref int index)
	{
		Transform result = null;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				result = scripts[0];
				index = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			if (result == null || scripts[i].position.y < result.position.y)
			{
				result = scripts[i];
				index = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Heights come from syncList at the same index instead of from the transforms, so syncList
	/// must have at least as many entries as scripts or indexing throws; a null in scripts also
	/// skips its syncList entry.
	/// </summary>
	public static Transform MaxY(this List<Transform> scripts, List<Vector3> syncList, ref int index)
	{
		Transform result = null;
		// The starting 0 is only left in place when element 0 is null, and then result == null
		// forces the first valid height in whatever its value.
		float curentMaxHet = 0;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				result = scripts[0];
				curentMaxHet = syncList[0].y;
				index = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			if (result == null || syncList[i].y > curentMaxHet)
			{
				result = scripts[i];
				curentMaxHet = syncList[i].y;
				index = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Same as the synced MaxY but keeps the smaller height; curentMaxHet holds the current minimum
	/// here.
	/// </summary>
	public static Transform MinY(this List<Transform> scripts, List<Vector3> syncList, ref int index)
	{
		Transform result = null;
		float curentMaxHet = 0;
		if (scripts.Count > 0)
		{
			if (scripts[0] != null)
			{
				result = scripts[0];
				curentMaxHet = syncList[0].y;
				index = 0;
			}
		}
		else
		{
			return null;
		}

		for (int i = 1; i < scripts.Count; i++)
		{
			if (scripts[i] == null)
				continue;
			if (result == null || syncList[i].y < curentMaxHet)
			{
				result = scripts[i];
				curentMaxHet = syncList[i].y;
				index = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Из первого списка определяет ту точку, от которой высота до второго списка точек НАИБОЛЬШАЯ
	/// </summary>
	public static Vector3 ExtremumY(this List<Vector3> selection, List<Vector3> curve)
	{
		Vector3 result = Vector3.zero;
		int i, j;
		List<float> temp_heights = new List<float>();
		float curent_he = 0;
		// Starting at 0 means a point is only taken for a score above 0; if every gap is 0, or
		// curve is empty, Vector3.zero is returned.
		float max_he = 0;

		// Each selection point is scored by its largest absolute y gap to any curve point, and the
		// highest score wins. Example: selection heights 1 and 5 against curve heights 0 and 2
		// score 1 and 5, so the point at height 5 is returned.
		for (i = 0; i < selection.Count; i++)
		{
			for (j = 0; j < curve.Count; j++)
			{
				temp_heights.Add(Mathf.Abs(selection[i].y - curve[j].y));
			}
			// Max here is the List<float> extension in this class, which returns 0 for an empty
			// list.
			curent_he = temp_heights.Max();
			if (curent_he > max_he)
			{
				max_he = curent_he;
				result = selection[i];
			}
			temp_heights.Clear();
		}
		return result;
	}

	/// <summary>
	/// Из первого списка определяет ту точку, от которой высота до второго списка точек НАИМЕНЬШАЯ
	/// </summary>
	public static Vector3 AExtremumY(this List<Vector3> selection, List<Vector3> curve)
	{
		Vector3 result = Vector3.zero;
		int i, j;
		List<float> temp_heights = new List<float>();
		float curent_he = 0;
		// Starting at float.MaxValue lets the first selection point always be taken, even with an
		// empty curve where every score is 0; an empty selection returns Vector3.zero.
		float max_he = float.MaxValue;

		// Same per-point score, the largest gap to the curve, but the smallest score wins. With
		// heights 1 and 5 against 0 and 2 the scores are 1 and 5, so the point at height 1 is
		// returned.
		for (i = 0; i < selection.Count; i++)
		{
			for (j = 0; j < curve.Count; j++)
			{
				temp_heights.Add(Mathf.Abs(selection[i].y - curve[j].y));
			}
			curent_he = temp_heights.Max();
			if (curent_he < max_he)
			{
				max_he = curent_he;
				result = selection[i];
			}
			temp_heights.Clear();
		}
		return result;
	}

	/// <summary>
	/// return a MASK & (1 << offset) == MASK; проверяет на наличие бита в наборе битов
	/// </summary>
	public static bool CheckBitMask(this int _mask, int _type)
	{
		// OR-ing in bit _type leaves the mask unchanged only if that bit is already set. Example:
		// mask 5 (binary 101) with _type 2 gives 5, so true; with _type 1 it gives 7, so false. C#
		// uses only the low five bits of an int shift count, so _type 33 tests bit 1.
		return _mask == (_mask | (1 << _type));
	}
	public static void SetY(this Transform transform, float y)
	{
		// position returns a copy, so the copy is changed and assigned back; assigning
		// transform.position.y directly does not compile.
		Vector3 point = transform.position;
		point.y = y;
		transform.position = point;
	}
	#endregion
	#region GameObject
	public static bool ContainsGO(this List<Selectable> list, GameObject go)
	{
		// True when any Selectable in the list sits on go, whichever Selectable component it is.
		foreach (var item in list)
		{
			if (item.gameObject == go)
				return true;
		}
		return false;
	}
	public static bool IsVisible(this GameObject go)
	{
		// activeInHierarchy is true only when the object and all its parents are active.
		return go.activeSelf && go.activeInHierarchy;
	}
	#endregion
	#region List
	public static MonoBehaviour RandomItem(this List<MonoBehaviour> list)
	{
		if (list.Count == 0)
			return null;
		// Unity's integer Random.Range excludes the upper bound, so every index from 0 to Count -
		// 1 can be picked.
		return list[Random.Range(0, list.Count)];
	}
	public static string DebugString(this List<int> list)
	{
		// Each value is followed by one space, so the string ends with a space; an empty list
		// gives an empty string.
		string debugString = "";
		for (int i = 0; i < list.Count; i++)
		{
			debugString += list[i] + " ";
		}
		return debugString;
	}
	public static string DebugString(this List<float> list)
	{
		string debugString = "";
		for (int i = 0; i < list.Count; i++)
		{
			debugString += list[i] + " ";
		}
		return debugString;
	}
	public static string DebugString(this List<Vector2> list)
	{
		string debugString = "";
		for (int i = 0; i < list.Count; i++)
		{
			debugString += list[i] + " ";
		}
		return debugString;
	}
	public static string DebugString(this List<Vector3> list)
	{
		string debugString = "";
		for (int i = 0; i < list.Count; i++)
		{
			debugString += list[i] + " ";
		}
		return debugString;
	}
	public static float Moda(this List<float> list)
	{
		// moda holds each distinct value and repeating_times holds its count at the same index;
		// values are matched by exact float equality, and each Contains and IndexOf is a linear
		// search.
		List<float> moda = new List<float>();
		List<int> repeating_times = new List<int>();
		int max_repeating_time = 0;
		for (int i = 0; i < list.Count; i++)
		{
			if (moda.Contains(list[i]))
			{
				repeating_times[moda.IndexOf(list[i])] += 1;
			}
			else
			{
				moda.Add(list[i]);
				repeating_times.Add(1);
			}
		}
		float most_repeated = 0;
		// Strictly greater keeps the value seen first in the list on a tie: for 2, 3, 3, 2 both
		// appear twice and 2 is returned. An empty list returns 0.
		for (int i = 0; i < repeating_times.Count; i++)
		{
			if (repeating_times[i] > max_repeating_time)
			{
				max_repeating_time = repeating_times[i];
				most_repeated = moda[i];
			}
		}
		return most_repeated;
	}
	/// <summary>
	/// Arithmetic mean; an empty list returns 0 rather than dividing by zero.
	/// </summary>
	public static float ADV(this List<float> list)
	{
		if (list.Count == 0)
			return 0;
		float result = 0;
		for (int i = 0; i < list.Count; i++)
		{
			result += list[i];
		}
		result /= list.Count;
		return result;
	}
	public static float Max(this List<float> list)
	{
		// An empty list returns 0, which is also a possible real maximum, so callers that must
		// tell them apart check Count.
		if (list.Count == 0)
			return 0;
		float max = list[0];
		for (int i = 1; i < list.Count; i++)
		{
			if (list[i] > max)
				max = list[i];
		}
		return max;
	}
	#endregion
	#region Color32
	/// <summary>
	/// Compares all four channels including alpha, so colours differing only in transparency are
	/// not equal.
	/// </summary>
	public static bool IsEqual(this Color32 c1, Color32 c2)
	{
		if (c1.r != c2.r) return false;
		if (c1.g != c2.g) return false;
		if (c1.b != c2.b) return false;
		if (c1.a != c2.a) return false;
		return true;
	}
	#endregion
	#region int float
	/// <summary>
	/// Brings the angle into 0 to 360 inclusive: -30 gives 330 and 725 gives 5, while 360 and 720
	/// both end at 360 because the loop only subtracts above 360. Each pass moves one turn, so very
	/// large values take many passes.
	/// </summary>
	public static float NormalizeAngle(this float angle)
	{
		while (angle > 360)
			angle -= 360;
		while (angle < 0)
			angle += 360;
		return angle;
	}
	/// <summary>
	/// Keeps the sign and only removes whole turns beyond plus or minus 360: 400 gives 40, -400
	/// gives -40, and -90 stays -90.
	/// </summary>
	public static float NormalizeAngleSigned(this float angle)
	{
		while (angle > 360)
			angle -= 360;
		while (angle < -360)
			angle += 360;
		return angle;
	}
	/// <summary>
	/// Result lies in -180 to 180: 270 gives -90 and -190 gives 170, while exactly 180 and -180 are
	/// left as they are.
	/// </summary>
	public static float NormalizeAngleSigned180(this float angle)
	{
		while (angle > 180)
			angle -= 360;
		while (angle < -180)
			angle += 360;
		return angle;
	}
	#endregion
	#region Timers
	/// <summary>
	/// Таймер для только для Юнити движка
	/// </summary>
	public static Coroutine StartTimer(this MonoBehaviour monobeh, float time, UnityAction action)
	{
		// A zero or negative time returns null and the action is never run, not even at once.
		if (time <= 0 || action == null)
			return null;
		// The coroutine belongs to monobeh, so it stops if that object is deactivated or
		// destroyed; the returned Coroutine can be passed to StopCoroutine on the same
		// MonoBehaviour.
		return monobeh.StartCoroutine(Timer_Coroutine(time, action));
	}
	static IEnumerator Timer_Coroutine(float time, UnityAction action)
	{
		// WaitForSeconds counts scaled time, so a Time.timeScale of 0 holds the action back.
		yield return new WaitForSeconds(time);
		if (action != null)
			action();
	}
	/// <summary>
	/// Таймер для только для Юнити движка
	/// </summary>
	public static Coroutine StartTimerRealtime(this MonoBehaviour monobeh, float time, UnityAction action)
	{
		if (time <= 0 || action == null)
			return null;
		return monobeh.StartCoroutine(RealtimeTimer_Coroutine(time, action));
	}
	static IEnumerator RealtimeTimer_Coroutine(float time, UnityAction action)
	{
		// Unscaled time: the wait ends on schedule even with Time.timeScale at 0.
		yield return new WaitForSecondsRealtime(time);
		if (action != null)
			action();
	}
	/// <summary>
	/// Таймер для только для Юнити движка
	/// </summary>
	public static Coroutine StartTimerForEndOfFrame(this MonoBehaviour monobeh, UnityAction action)
	{
		if (action == null)
			return null;
		return monobeh.StartCoroutine(EndOfFrame_Coroutine(action));
	}
	static IEnumerator EndOfFrame_Coroutine(UnityAction action)
	{
		// Resumes after rendering of the current frame completes, so the action runs later in the
		// same frame.
		yield return new WaitForEndOfFrame();
		if (action != null)
			action();
	}
	#endregion

	/// <summary>
	/// Return true только в том случае, если имя материала отсекается до пробела
	/// </summary>
	public static bool AnalogMaterialName(this Material m1, Material m2)
	{
		int count = Mathf.Min(m1.name.Length, m2.name.Length); //минимально возможная совместимая длина строки
		// Names match when they agree up to the first space in either one, or up to the end of the
		// shorter one, so one name only needs to be a prefix of the other. Example: "truba R" and
		// "truba" give true, "truba" and "trubb" give false, and "tru" and "truba" give true.
		for (int i = 0; i < count; i++)
		{
			if (m1.name[i] == ' ' || m2.name[i] == ' ')
				break;
			// не слипшиеся имена, например "truba R" вторая содержит только "truba",
			//при просмотре символа пробела пройдет проверку в if ниже - но это не так

			if (m1.name[i] != m2.name[i])
				return false;
		}
		return true;
	}


	public static string ADLabel(int count)
	{
		// 5 to 20 of each hundred always take "реклам", which covers 11 to 14 and 111 to 114 whose
		// last digit would otherwise choose the wrong form.
		if (count % 100 >= 5 && count % 100 <= 20)
			return "реклам";
		// Otherwise the last digit picks the form: 1 and 21 give "реклама", 3 and 42 give
		// "рекламы", 7 and 30 give "реклам". A negative count has a negative remainder in C#, so
		// it always falls through to "реклам".
		int lastDigit = count % 10;
		if (lastDigit == 1)
			return "реклама";
		if (lastDigit >= 2 && lastDigit <= 4)
			return "рекламы";
		return "реклам";
	}

	public static void ActivateAllParents(this Transform script)
	{
		// Starts from the parent, so the transform's own GameObject keeps its active state while
		// every ancestor up to the root is switched on.
		Transform parent = script.parent;
		while (parent != null)
		{
			parent.gameObject.SetActive(true);
			parent = parent.parent;
		}
	}

	/// <summary>
	/// Возвращает строку из числа с учетом разделения строкового значения числа на группы по 3 символа в каждой
	/// </summary>
	public static string ToStringMoneyPoints(this int val)
	{
		string result = "";
		// Each pass peels off the lowest three digits, pads them to three with zeros and prepends
		// them with a dot. Example: 1234567 gives .567, then .234.567, and the last group 1 is
		// prepended unpadded to make 1.234.567; 1005 gives 1.005. Negative values skip the loop
		// and come back ungrouped.
		int tmp = val % 1000;
		while (val > 999)
		{
			if (tmp < 10) result = "." + "00" + tmp.ToString() + result;
			else if (tmp < 100) result = "." + "0" + tmp.ToString() + result;
			else result = "." + tmp.ToString() + result;
			val = (val - tmp) / 1000;
			tmp = val % 1000;
		}
		result = val.ToString() + result;
		return result;
	}

	public static bool IsLeft(this Vector3 forward, Vector3 vectorToPoint) //Левее ли точка чем данный вектор (в глобальных координатах)
	{
		// The sign of z - (forward.z / forward.x) * x tells which side of the line along forward a
		// vector lies on. The left perpendicular and the point are compared on it. Example:
		// forward (1,0,0) gives left (0,0,1) with sign 1, so (0,0,5) is left and (0,0,-5) is not.
		// Mathf.Sign returns 1 for zero, so a point on the line counts with the side whose sign is
		// 1.
		Vector3 leftForward = new Vector3(-forward.z, 0, forward.x); //Вектор, перпендикулярный данному слева
		float tmp = Mathf.Sign(-forward.z / forward.x * leftForward.x + leftForward.z); //Знак ф-ии перпендикуляра 
		if (Mathf.Sign(-forward.z / forward.x * vectorToPoint.x + vectorToPoint.z) == tmp) //Если знаки не отличаются, значит точка вышла за пределы 90 градусов
			return true;
		return false;
	}
	public static bool IsLeft(this Vector2 forward, Vector2 vectorToPoint) //Левее ли точка чем данный вектор (в глобальных координатах)
	{
		// The perpendicular is stored in x and z of a Vector3 with forward.y as the second axis,
		// so leftForward.z plays the part that vectorToPoint.y plays for the point.
		Vector3 leftForward = new Vector3(-forward.y, 0, forward.x); //Вектор, перпендикулярный данному слева
		float tmp = Mathf.Sign(-forward.y / forward.x * leftForward.x + leftForward.z); //Знак ф-ии перпендикуляра 
		if (Mathf.Sign(-forward.y / forward.x * vectorToPoint.x + vectorToPoint.y) == tmp) //Если знаки не отличаются, значит точка вышла за пределы 90 градусов
			return true;
		return false;
	}
	public static Vector3 Left(this Vector3 forward)
	{
		// Turns forward 90 degrees counter-clockwise seen from above with x right and z up, drops
		// y and keeps the length of the XZ part.
		return new Vector3(-forward.z, 0, forward.x); //Вектор, перпендикулярный данному слева
	}

	public static bool IsRight(this Vector3 forward, Vector3 vectorToPoint) //Правее ли точка чем данный вектор (в глобальных координатах)
	{
		// Same side test as IsLeft with the opposite perpendicular: for forward (1,0,0) the
		// reference is (0,0,-1) with sign -1, so points with negative z give true, and a point on
		// the forward line, having sign 1, gives false.
		Vector3 rightForward = new Vector3(forward.z, 0, -forward.x); //Вектор, перпендикулярный данному справа
		float tmp = Mathf.Sign(-forward.z / forward.x * rightForward.x + rightForward.z); //Знак ф-ии перпендикуляра 
		if (Mathf.Sign(-forward.z / forward.x * vectorToPoint.x + vectorToPoint.z) == tmp) //Если знаки не отличаются, значит точка вышла за пределы 90 градусов
			return true;
		return false;
	}
	public static bool IsRight(this Vector2 forward, Vector2 vectorToPoint) //Правее ли точка чем данный вектор (в глобальных координатах)
	{
		Vector3 rightForward = new Vector3(forward.y, 0, -forward.x); //Вектор, перпендикулярный данному справа
		float tmp = Mathf.Sign(-forward.y / forward.x * rightForward.x + rightForward.z); //Знак ф-ии перпендикуляра 
		if (Mathf.Sign(-forward.y / forward.x * vectorToPoint.x + vectorToPoint.y) == tmp) //Если знаки не отличаются, значит точка вышла за пределы 90 градусов
			return true;
		return false;
	}
	public static Vector3 Right(this Vector3 forward)
	{
		// Clockwise counterpart of Left; Left and Right of the same vector point opposite ways.
		return new Vector3(forward.z, 0, -forward.x); //Вектор, перпендикулярный данному справа
	}

	public static bool IsForward(this Vector3 forward, Vector3 vectorToPoint)
	{
		// The left of the right-hand perpendicular is forward itself, so this tests the half-plane
		// ahead. Example: forward (0,0,1) gives Right (1,0,0), whose left is (0,0,1), so points
		// with positive z count as forward.
		return forward.Right().IsLeft(vectorToPoint);
	}

	public static bool IsBackward(this Vector3 forward, Vector3 vectorToPoint)
	{
		// The right of the right-hand perpendicular points backward, so this tests the half-plane
		// behind.
		return forward.Right().IsRight(vectorToPoint);
	}

	public static bool IsLeft_Angle45(this Vector3 forward, Vector3 vectorToPoint)
	{
		// (left + forward) / 2 is the forward-left diagonal and (left - forward) / 2 the back-left
		// one. Lying left of the first and right of the second puts the point in the 90 degree
		// sector centred on the left side. Halving changes no side, since only the reference
		// vector's direction matters.
		if (((new Vector3(-forward.z, 0, forward.x) + forward) * 0.5f).IsLeft(vectorToPoint))
		{
			if (((new Vector3(-forward.z, 0, forward.x) - forward) * 0.5f).IsRight(vectorToPoint))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The point must lie right of the forward-left diagonal and left of the forward-right
	/// diagonal, which is the 90 degree sector centred on forward.
	/// </summary>
	public static bool IsForward_Angle45(this Vector3 forward, Vector3 vectorToPoint)
	{
		if (((new Vector3(-forward.z, 0, forward.x) + forward) * 0.5f).IsRight(vectorToPoint))
		{
			if (((new Vector3(forward.z, 0, -forward.x) + forward) * 0.5f).IsLeft(vectorToPoint))
			{
				return true;
			}
		}
		return false;
	}
	public static string DebugString(this List<string> list)
	{
		string debugString = "";
		for (int i = 0; i < list.Count; i++)
		{
			// Two spaces follow each entry, unlike the single space of the numeric versions; a
			// null entry adds only the spaces.
			debugString += list[i] + "  ";
		}
		return debugString;
	}

	/// <summary>
	/// Найдет точку пересечения двух прямых, обозначенных точками a1-a2 и b1-b2
	/// </summary>
	public static Vector2 IntersectionPoint(float ax1, float ay1, float ax2, float ay2, float bx1, float by1, float bx2, float by2)
	{
		Vector2 result;
		// Closed-form crossing of the two infinite lines, not segments, each drawn through its two
		// points. Example: a from (0,0) to (2,2) and b from (0,2) to (2,0) give 8 / 8 for x and -8
		// / -8 for y, so (1,1). Parallel or coincident lines make a denominator zero, which in
		// float arithmetic yields infinity or NaN instead of an exception.
		result.x = ((-bx1 * by2 + bx2 * by1) * (ax2 - ax1) + (ax1 * ay2 - ax2 * ay1) * (bx2 - bx1)) /
			((ay2 - ay1) * (bx2 - bx1) - (by2 - by1) * (ax2 - ax1));
		result.y = ((-bx2 * by1 + bx1 * by2) * (ay2 - ay1) + (ax2 * ay1 - ax1 * ay2) * (by2 - by1)) /
			((ax2 - ax1) * (by2 - by1) - (bx2 - bx1) * (ay2 - ay1));
		return (result);
	}

	public static bool SmoothRotationToPoint(this Transform transform, Vector3 targetLookPoint, float delta)
	{
		// The look direction is flattened with ToY(0), so only the heading turns and the transform
		// ends upright.
		Quaternion l = Quaternion.LookRotation((targetLookPoint - transform.position).ToY(0));
		if (transform.rotation == l)
			return true;

		// RotateTowards turns by at most delta degrees, so repeated calls, for example with a
		// speed times Time.deltaTime, advance step by step. True comes back once the target
		// rotation is reached, including when it already was.
		transform.rotation = Quaternion.RotateTowards(transform.rotation, l, delta);
		return transform.rotation == l;
	}
	public static bool SmoothRotationToVector(this Transform transform, Vector3 vector, float delta)
	{
		// Unlike the point version, the vector is not flattened, so a y part also pitches the
		// transform.
		Quaternion l = Quaternion.LookRotation(vector);
		if (transform.rotation == l)
			return true;

		transform.rotation = Quaternion.RotateTowards(transform.rotation, l, delta);
		return transform.rotation == l;
	}

	public static bool SmoothMoveToPoint(this Transform transform, Vector3 pos, float delta)
	{
		if (transform.position == pos)
			return true;

		// MoveTowards moves at most delta units and stops exactly on pos instead of overshooting,
		// so the equality check turns true on the final step.
		transform.position = Vector3.MoveTowards(transform.position, pos, delta);
		return transform.position == pos;
	}

	public static bool SmoothMoveToLocalPosition(this Transform transform, Vector3 localPos, float delta)
	{
		if (transform.localPosition == localPos)
			return true;

		// Works in the parent's space, so the goal moves along with the parent while the transform
		// is on its way.
		transform.localPosition = Vector3.MoveTowards(transform.localPosition, localPos, delta);
		return transform.localPosition == localPos;
	}

}
