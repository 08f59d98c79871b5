// Stand-in of the Unity engine's player loop: the scene registry, Awake/OnEnable/Start/Update messages by
// reflection, coroutines, Invoke, end-of-frame destruction, Instantiate's cloning and level loading.
// The host (host/) calls Engine.Step once per frame; one frame is 1/60 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> pendingAwake = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> frameDestroys = new List<Object>();
		static readonly List<System.Action> nextFrame = new List<System.Action>();
		static int order;
		static float fixedTime;
		static string pendingLevel;
		static AsyncOperation pendingOperation;

		// While true (the host building a scene), new components wait for FlushAwake before Awake/OnEnable.
		public static bool DeferAwake;
		// Builds the objects of a level by name; set by the host.
		public static Func<string, bool> LevelBuilder;
		public static readonly List<string> Levels = new List<string>();
		// Every line Debug wrote, for whoever drives the engine.
		public static readonly List<string> Log = new List<string>();
		public static Action<string> Output = Console.WriteLine;

		class InvokeEntry { public MonoBehaviour owner; public string name; public float time; public float repeat; }

		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) DestroyNow(go);
			objects.Clear(); pendingAwake.Clear(); coroutines.Clear(); invokes.Clear();
			timedDestroys.Clear(); frameDestroys.Clear(); nextFrame.Clear(); Levels.Clear(); Log.Clear();
			pendingLevel = null; pendingOperation = null; fixedTime = 0; DeferAwake = false; LevelBuilder = null;
			Time.Reset(); Input.Reset(); Network.Reset(); Physics.Reset(); Application.Reset(); Resources.Reset();
			// The generator gets the same fixed seed on every Reset, so runs repeat the same
			// random sequence, unlike Unity, which seeds it randomly when the player starts.
			Camera.current = null; Random.seed = 12345;
		}

		internal static void Register(GameObject go) { go.m_Order = order++; objects.Add(go); }
		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in objects.ToList())
				if (!go.m_Destroyed && !go.m_IsAsset && !IsAssetChild(go)) yield return go;
		}
		// A prefab or Resources template kept out of the scene (or a child of one).
		public static bool IsAsset(GameObject go) { return IsAssetChild(go); }
		static bool IsAssetChild(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.m_Parent) if (t.m_GameObject.m_IsAsset) return true;
			return false;
		}
		public static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.m_Destroyed).ToList(); }
		// Keeps a GameObject out of the scene as a template for Instantiate (a prefab or a Resources asset).
		// Unity's editor has run its [ExecuteInEditMode] scripts' Awake, and saves what they set with the template.
		public static void MakeAsset(GameObject go)
		{
			foreach (GameObject g in Subtree(go)) foreach (Component c in g.m_Components.ToList())
			{
				pendingAwake.Remove(c);
				if (c is Behaviour && !((Behaviour)c).m_Awoken && g.activeInHierarchy && c.GetType().IsDefined(typeof(ExecuteInEditMode), true)) Message((Behaviour)c, "Awake");
			}
			go.m_IsAsset = true;
		}

		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			Stack<Transform> stack = new Stack<Transform>();
			stack.Push(root.transform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				if (t.m_GameObject.m_Destroyed) continue;
				list.Add(t.m_GameObject);
				for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
			}
			return list;
		}
		internal static List<GameObject> ActiveSubtree(GameObject root) { return Subtree(root).Where(g => g.activeInHierarchy).ToList(); }

		internal static void ActivationChanged(List<GameObject> before, List<GameObject> after)
		{
			foreach (GameObject go in before)
				if (!after.Contains(go))
				{
					foreach (Component c in go.m_Components.ToList())
					{
						Behaviour b = c as Behaviour;
						if (b != null && b.m_Awoken && b.m_Enabled) Message(b, "OnDisable");
						if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null, null);
					}
				}
			foreach (GameObject go in after)
				if (!before.Contains(go))
					foreach (Component c in go.m_Components.ToList()) Awaken(c);
		}

		static void Awaken(Component c)
		{
			if (DeferAwake) { if (!pendingAwake.Contains(c)) pendingAwake.Add(c); return; }
			if (c.m_Destroyed || !c.gameObject.activeInHierarchy) return;
			pendingAwake.Remove(c);
			Behaviour b = c as Behaviour;
			if (b == null) return;
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				Message(b, "Awake");
			}
			if (b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy) Message(b, "OnEnable");
		}

		// Awake and OnEnable for what the host built while DeferAwake was set, in creation order.
		public static void FlushAwake()
		{
			bool was = DeferAwake;
			DeferAwake = false;
			while (pendingAwake.Count > 0)
			{
				Component c = pendingAwake[0];
				pendingAwake.RemoveAt(0);
				Awaken(c);
			}
			DeferAwake = was;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && go.GetComponent(t) == null && !t.IsAbstract) AddComponent(go, t);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			FillSerializedDefaults(c);
			go.m_Components.Add(c);
			if (go.activeInHierarchy) Awaken(c);
			return c;
		}

		// Unity's serializer gives every serialized string, array, list and [Serializable] class a value.
		static void FillSerializedDefaults(object target, int depth = 0)
		{
			if (depth > 6) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type ft = f.FieldType;
				IList items = f.GetValue(target) as IList;
				if (items != null)
				{
					Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments()[0] : null;
					if (et != null && IsSerializableClass(et))
						for (int i = 0; i < items.Count; i++)
							if (items[i] == null) { items[i] = NewSerializable(et); FillSerializedDefaults(items[i], depth + 1); }
					continue;
				}
				if (f.GetValue(target) != null) continue;
				if (ft == typeof(string)) f.SetValue(target, "");
				else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
				else if (IsSerializableClass(ft) && depth < 6)
				{
					object v = NewSerializable(ft);
					FillSerializedDefaults(v, depth + 1);
					f.SetValue(target, v);
				}
			}
		}

		static object NewSerializable(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
				&& t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly;
		}

		static readonly Dictionary<Type, FieldInfo[]> serializedFieldCache = new Dictionary<Type, FieldInfo[]>();
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] result;
			if (serializedFieldCache.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.Name.Contains("k__BackingField")) continue;
					if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) continue;
					if (!IsSerializableType(f.FieldType)) continue;
					list.Add(f);
				}
			serializedFieldCache[type] = result = list.ToArray();
			return result;
		}
		static bool IsSerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
			return IsSerializableElement(t);
		}
		static bool IsSerializableElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
			return IsSerializableClass(t);
		}

		// ---- messages ----
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int argCount, object arg)
		{
			string key = type.FullName + ":" + name + ":" + argCount + ":" + (arg == null ? "" : arg.GetType().FullName);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length != argCount) continue;
					if (argCount == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) continue;
					if (argCount == 1 && arg == null && ps[0].ParameterType.IsValueType) continue;
					found = m;
					break;
				}
			methodCache[key] = found;
			return found;
		}

		// Calls a message on one behaviour (most-derived declaration, private included); IEnumerator results run as coroutines.
		internal static bool Message(Behaviour b, string name, object arg = null, bool withArg = false)
		{
			MethodInfo m = withArg ? FindMethod(b.GetType(), name, 1, arg) : null;
			if (m == null) m = FindMethod(b.GetType(), name, 0, null);
			if (m == null) return false;
			Invoke(b, m, m.GetParameters().Length == 1 ? new object[] { arg } : new object[0]);
			return true;
		}

		internal static object Invoke(Object target, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(m.IsStatic ? null : target, args);
				if (r is IEnumerator && target is MonoBehaviour && m.ReturnType == typeof(IEnumerator))
					return StartCoroutine((MonoBehaviour)target, (IEnumerator)r, null);
				return r;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static bool SendMessage(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (Component c in go.m_Components.ToList())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.m_Destroyed) continue;
				any |= Message(b, name, value, value != null);
			}
			return any;
		}

		// Sends a message to every active behaviour (network events, OnLevelWasLoaded ...).
		public static void Broadcast(string name, object arg = null, bool withArg = false)
		{
			foreach (MonoBehaviour b in ActiveBehaviours())
				Message(b, name, arg, withArg);
		}

		static List<MonoBehaviour> ActiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToList())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToList())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.m_Awoken && !b.m_Destroyed) list.Add(b);
				}
			}
			return list;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			return null;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			Coroutine co = new Coroutine { owner = owner, methodName = name, root = routine };
			co.stack.Push(routine);
			if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return co;
			}
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name, IEnumerator routine)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner && (name == null || co.methodName == name) && (routine == null || co.root == routine))
					co.done = true;
		}

		// Runs a coroutine until it yields something to wait for.
		static void Advance(Coroutine co)
		{
			co.waitFor = null;
			while (!co.done)
			{
				if (co.owner.m_Destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; return; }
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) co.waitFor = Time.time + ((WaitForSeconds)y).seconds;
				else co.waitFor = y;
				return;
			}
		}

		static bool Ready(Coroutine co, string phase)
		{
			object w = co.waitFor;
			if (w is WaitForEndOfFrame) return phase == "end";
			if (w is WaitForFixedUpdate) return phase == "fixed";
			if (phase != "update") return false;
			if (w == null) return true;
			if (w is float) return Time.time >= (float)w;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}

		static void RunCoroutines(string phase)
		{
			foreach (Coroutine co in coroutines.ToList())
				if (!co.done && Ready(co, phase)) Advance(co);
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return invokes.Any(i => i.owner == (object)owner && (name == null || i.name == name));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.OrderBy(i => i.time).ToList())
			{
				if (!invokes.Contains(i) || Time.time < i.time) continue;
				if (i.owner.m_Destroyed) { invokes.Remove(i); continue; }
				if (!i.owner.gameObject.activeInHierarchy) continue;
				if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
				MethodInfo m = FindMethod(i.owner.GetType(), i.name, 0, null);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called."); continue; }
				try { m.Invoke(i.owner, new object[0]); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}

		// ---- destruction ----
		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t > 0) timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (!frameDestroys.Contains(obj)) frameDestroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> tree = Subtree(go);
				// Like Unity, every component hears OnDisable/OnDestroy before any of them reads as destroyed.
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToList()) NotifyDestroy(c);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToList()) DestroyComponent(c);
				foreach (GameObject g in tree) { g.m_Destroyed = true; objects.Remove(g); }
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				DestroyComponent(comp);
				comp.gameObject.m_Components.Remove(comp);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void NotifyDestroy(Component c)
		{
			Behaviour b = c as Behaviour;
			if (c.m_Destroyed || b == null || !b.m_Awoken || b.m_DestroyNotified) return;
			b.m_DestroyNotified = true;
			if (b.m_Enabled && c.gameObject.activeInHierarchy) Message(b, "OnDisable");
			Message(b, "OnDestroy");
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			NotifyDestroy(c);
			if (c is MonoBehaviour)
			{
				StopCoroutines((MonoBehaviour)c, null, null);
				CancelInvoke((MonoBehaviour)c, null);
			}
			pendingAwake.Remove(c);
			c.m_Destroyed = true;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcRoot == null)
			{
				Object copy = (Object)CloneValue(original, null, 0, true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> src = Subtree(srcRoot);
			bool defer = DeferAwake;
			DeferAwake = true;
			foreach (GameObject s in src)
			{
				GameObject g = new GameObject(s == srcRoot ? s.name + "(Clone)" : s.name);
				g.m_ActiveSelf = s.m_ActiveSelf;
				g.tag = s.tag; g.layer = s.layer; g.isStatic = s.isStatic;
				map[s] = g;
				map[s.transform] = g.transform;
			}
			foreach (GameObject s in src)
			{
				GameObject g = (GameObject)map[s];
				if (s != srcRoot)
				{
					Transform p = (Transform)map[s.transform.m_Parent];
					g.transform.m_Parent = p;
					p.m_Children.Add(g.transform);
				}
				foreach (Component c in s.m_Components)
				{
					if (c is Transform || c.m_Destroyed) continue;
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.m_GameObject = g;
					g.m_Components.Add(n);
					map[c] = n;
				}
			}
			foreach (GameObject s in src)
				foreach (Component c in s.m_Components)
					if (!c.m_Destroyed) CopyFields(c, map[c], map, 0);
			GameObject root = (GameObject)map[srcRoot];
			if (!srcRoot.m_IsAsset && srcRoot.transform.m_Parent != null)
			{
				root.transform.m_Parent = srcRoot.transform.m_Parent;
				srcRoot.transform.m_Parent.m_Children.Add(root.transform);
			}
			if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
			else if (srcRoot.m_IsAsset) { root.transform.m_LocalPosition = srcRoot.transform.position; root.transform.m_LocalRotation = srcRoot.transform.rotation; }
			DeferAwake = defer;
			foreach (GameObject g in Subtree(root))
				if (g.activeInHierarchy) foreach (Component c in g.m_Components.ToList()) Awaken(c);
			return (Object)map[original];
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, CloneValue(f.GetValue(from), map, depth, false));
			Behaviour b = from as Behaviour;
			if (b != null) ((Behaviour)to).m_Enabled = b.m_Enabled;
		}

		static object CloneValue(object v, Dictionary<object, object> map, int depth, bool forceCopy)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (v is Object && !forceCopy)
			{
				object m;
				return map != null && map.TryGetValue(v, out m) ? m : v;
			}
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (depth > 7) return null;
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CloneValue(a.GetValue(i), map, depth + 1, false), i);
				return c;
			}
			if (v is IList && t.IsGenericType)
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)v) c.Add(CloneValue(o, map, depth + 1, false));
				return c;
			}
			if (v is Object || IsSerializableClass(t))
			{
				object c = v is Object ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, c, map, depth + 1);
				return c;
			}
			return v;
		}

		// ---- the frame ----
		internal static void NextFrame(System.Action a) { nextFrame.Add(a); }

		public static void Step()
		{
			FlushAwake();
			Time.BeginFrame();
			Input.BeginFrame();
			foreach (System.Action a in nextFrame.ToList()) { nextFrame.Remove(a); a(); }

			foreach (MonoBehaviour b in ActiveBehaviours())
				if (!b.m_Started && b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
				{
					b.m_Started = true;
					Message(b, "Start");
				}

			float dt = Time.deltaTime;
			while (Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach (MonoBehaviour b in ActiveBehaviours())
					if (b.m_Enabled && b.m_Started && !b.m_Destroyed && b.gameObject.activeInHierarchy) Message(b, "FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Time.inFixedStep = false;
				RunCoroutines("fixed");
			}

			foreach (MonoBehaviour b in ActiveBehaviours())
				if (b.m_Enabled && b.m_Started && !b.m_Destroyed && b.gameObject.activeInHierarchy) Message(b, "Update");
			RunInvokes();
			RunCoroutines("update");
			foreach (MonoBehaviour b in ActiveBehaviours())
				if (b.m_Enabled && b.m_Started && !b.m_Destroyed && b.gameObject.activeInHierarchy) Message(b, "LateUpdate");

			foreach (Event e in Input.GuiEvents())
			{
				Event.current = e;
				foreach (MonoBehaviour b in ActiveBehaviours())
					if (b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy && b.GetType().GetMethod("OnGUI", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
						Message(b, "OnGUI");
			}
			Event.current = null;

			RunCoroutines("end");
			EndOfFrame();
		}

		static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> d in timedDestroys.ToList())
				if (Time.time >= d.Value) { timedDestroys.Remove(d); frameDestroys.Add(d.Key); }
			while (frameDestroys.Count > 0)
			{
				Object o = frameDestroys[0];
				frameDestroys.RemoveAt(0);
				DestroyNow(o);
			}
			if (pendingLevel != null && (pendingOperation == null || pendingOperation.m_Progress >= 0.9f && pendingOperation.allowSceneActivation))
			{
				string level = pendingLevel;
				AsyncOperation op = pendingOperation;
				pendingLevel = null; pendingOperation = null;
				LoadLevelNow(level);
				if (op != null) { op.m_Progress = 1f; op.m_Done = true; }
			}
			else if (pendingOperation != null) pendingOperation.m_Progress = Mathf.Min(0.9f, pendingOperation.m_Progress + 0.3f);
		}

		internal static void RequestLevel(string name, AsyncOperation op)
		{
			pendingLevel = name;
			pendingOperation = op;
		}

		static void LoadLevelNow(string name)
		{
			Application.isLoadingLevel = true;
			foreach (GameObject go in objects.ToList())
				if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroyOnLoad && !go.m_IsAsset) DestroyNow(go);
			Application.loadedLevelName = name;
			Application.loadedLevel = Levels.IndexOf(name);
			Time.timeSinceLevelLoadStart = Time.time;
			bool defer = DeferAwake;
			DeferAwake = true;
			if (LevelBuilder != null) LevelBuilder(name);
			DeferAwake = defer;
			FlushAwake();
			Application.isLoadingLevel = false;
			Broadcast("OnLevelWasLoaded", Application.loadedLevel, true);
		}
	}
}
