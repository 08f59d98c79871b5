using UnityEngine;

public static class pd
{
	// Editor only: marks an object for saving. Nothing to do at run time.
	public static void SetDirty(Object target)
	{
	}

	// Triangle strip of count vertices from start -> triangle list, winding alternating like SwfexVertexBlock.GetIndexArray.
	public static int[] StripToIndex(int start, int count, bool flip)
	{
		if (count < 3)
		{
			return new int[0];
		}
		int[] index = new int[(count - 2) * 3];
		int j = 0;
		bool isZ = flip;
		for (int i = start + 2, n = start + count; i < n; i++)
		{
			if (isZ)
			{
				index[j++] = i - 1;
				index[j++] = i - 2;
			}
			else
			{
				index[j++] = i - 2;
				index[j++] = i - 1;
			}
			isZ = !isZ;
			index[j++] = i;
		}
		return index;
	}

	// vST holds the S and T rows of the affine shape->texture matrix, read like SwfexMatrix3x2: a, c, tx, b, d, ty.
	public static Vector2 STtoUV(Vector3 v, float[] st)
	{
		if (st == null || st.Length < 6)
		{
			return Vector2.zero;
		}
		return new Vector2(st[0] * v.x + st[1] * v.y + st[2], st[3] * v.x + st[4] * v.y + st[5]);
	}

	public static Vector2 XZtoV2(Vector3 v)
	{
		return new Vector2(v.x, v.z);
	}

	public static Vector3 XZtoV3(Vector2 v)
	{
		return new Vector3(v.x, 0f, v.y);
	}
}
