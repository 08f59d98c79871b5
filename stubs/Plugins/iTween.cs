// Stand-in of iTween (Hash, ShakePosition): a tween component added to the target that shakes it, then puts it back.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public string type = "";
	public float time = 1f;
	public float delay = 0f;
	public bool isLocal = false;
	public bool ignoreTimeScale = false;
	public Vector3 amount;

	float elapsed;
	bool started;
	Vector3 origin;

	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length - 1; i += 2)
			table.Add(args[i], args[i + 1]);
		return table;
	}

	// args: "amount" (Vector3) or "x"/"y"/"z", "time" (s), "delay" (s), "islocal", "ignoretimescale".
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		// Only the keys named above are read. This stub ignores "oncomplete", "looptype" and every
		// other iTween key, whereas iTween itself runs callbacks and loops from them.
		if (target == null || args == null)
			return;
		iTween tween = target.AddComponent<iTween>();
		tween.type = "shake";
		Vector3 a = Vector3.zero;
		if (args.Contains("amount"))
			a = (Vector3)args["amount"];
		if (args.Contains("x")) a.x = ToFloat(args["x"]);
		if (args.Contains("y")) a.y = ToFloat(args["y"]);
		if (args.Contains("z")) a.z = ToFloat(args["z"]);
		tween.amount = a;
		if (args.Contains("time")) tween.time = ToFloat(args["time"]);
		if (args.Contains("delay")) tween.delay = ToFloat(args["delay"]);
		if (args.Contains("islocal")) tween.isLocal = (bool)args["islocal"];
		if (args.Contains("ignoretimescale")) tween.ignoreTimeScale = (bool)args["ignoretimescale"];
	}

	static float ToFloat(object o)
	{
		if (o is float) return (float)o;
		if (o is int) return (int)o;
		if (o is double) return (float)(double)o;
		return 0f;
	}

	Vector3 Position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set { if (isLocal) transform.localPosition = value; else transform.position = value; }
	}

	void Update()
	{
		elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (elapsed < delay)
			return;

		if (!started)
		{
			started = true;
			origin = Position;
		}

		float percentage = time > 0f ? (elapsed - delay) / time : 1f;
		if (percentage >= 1f)
		{
			Position = origin;
			Destroy(this);
			return;
		}

		// The shake fades out over the time.
		float diff = 1f - percentage;
		Vector3 offset = new Vector3(Random.Range(-amount.x * diff, amount.x * diff),
			Random.Range(-amount.y * diff, amount.y * diff),
			Random.Range(-amount.z * diff, amount.z * diff));
		Position = origin + offset;
	}
}
