using UnityEngine;

// The same helper as pd under the name the Swfex player uses.
public static class Util
{
	public static void SetDirty(Object target)
	{
		pd.SetDirty(target);
	}

	public static int[] StripToIndex(int start, int count, bool flip)
	{
		return pd.StripToIndex(start, count, flip);
	}
}
