using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The grid of a sliding puzzle, read from the tiles' local positions: columns and rows are their
/// distinct x and y values, and the one cell no tile stands on is the empty one. Rows count
/// downward from the top.
/// </summary>
public class MatrixObjs
{
	private List<float> xs = new List<float>();
	private List<float> ys = new List<float>();
	private GameObject[,] cells;

	public MatrixObjs(GameObject[] objs)
	{
		foreach (GameObject obj in objs)
		{
			addValue(xs, obj.transform.localPosition.x);
			addValue(ys, obj.transform.localPosition.y);
		}
		xs.Sort();
		ys.Sort();
		ys.Reverse();
		cells = new GameObject[xs.Count, ys.Count];
		foreach (GameObject obj in objs)
			cells[indexOf(xs, obj.transform.localPosition.x), indexOf(ys, obj.transform.localPosition.y)] = obj;
	}

	private static void addValue(List<float> values, float v)
	{
		if (indexOf(values, v) < 0)
			values.Add(v);
	}

	private static int indexOf(List<float> values, float v)
	{
		for (int i = 0; i < values.Count; i++)
		{
			if (Mathf.Abs(values[i] - v) < 1f)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Shuffles by legal slides of tiles into the empty cell, so the puzzle stays solvable.
	/// </summary>
	public void Remix()
	{
		int moves = 20 * xs.Count * ys.Count;
		GameObject last = null;
		for (int n = 0; n < moves; n++)
		{
			Vector2 free = getFree();
			List<GameObject> movable = new List<GameObject>();
			foreach (Vector2 d in new Vector2[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) })
			{
				GameObject obj = get((int)(free.x + d.x), (int)(free.y + d.y));
				if (obj != null && obj != last)
					movable.Add(obj);
			}
			GameObject tile = movable[UnityEngine.Random.Range(0, movable.Count)];
			Vector2 pos = GetPos(tile);
			SetObject((int)pos.x, (int)pos.y, null);
			SetObject((int)free.x, (int)free.y, tile);
			Vector3 local = tile.transform.localPosition;
			tile.transform.localPosition = new Vector3(xs[(int)free.x], ys[(int)free.y], local.z);
			last = tile;
		}
	}

	/// <summary>
	/// The local step from obj to the empty cell next to it, or zero when it is not next to it.
	/// </summary>
	public Vector2 GetFreeDir(GameObject obj)
	{
		Vector2 pos = GetPos(obj);
		Vector2 free = getFree();
		if (pos.x < 0 || Mathf.Abs(pos.x - free.x) + Mathf.Abs(pos.y - free.y) != 1)
			return Vector2.zero;
		return new Vector2(xs[(int)free.x] - xs[(int)pos.x], ys[(int)free.y] - ys[(int)pos.y]);
	}

	/// <summary>
	/// The cell of obj as (column, row), or (-1, -1).
	/// </summary>
	public Vector2 GetPos(GameObject obj)
	{
		for (int x = 0; x < xs.Count; x++)
		{
			for (int y = 0; y < ys.Count; y++)
			{
				if (cells[x, y] == obj && obj != null)
					return new Vector2(x, y);
			}
		}
		return new Vector2(-1, -1);
	}

	public void SetObject(int x, int y, GameObject obj)
	{
		cells[x, y] = obj;
	}

	private GameObject get(int x, int y)
	{
		if (x < 0 || y < 0 || x >= xs.Count || y >= ys.Count)
			return null;
		return cells[x, y];
	}

	private Vector2 getFree()
	{
		for (int x = 0; x < xs.Count; x++)
		{
			for (int y = 0; y < ys.Count; y++)
			{
				if (cells[x, y] == null)
					return new Vector2(x, y);
			}
		}
		return new Vector2(-1, -1);
	}
}
