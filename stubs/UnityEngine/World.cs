// Stand-in engine loop (UnityEngine is absent): the scene's objects, MonoBehaviour messages found by reflection,
// frames, destruction at the end of a frame, scene loading through registered builders, Instantiate, and quitting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class World
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<string> sceneNames = new List<string>();
		internal static bool makingPrefab, building, quitRequested, quitDone;
		internal static string pendingLevel;
		static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
		static readonly List<Component> queued = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly Dictionary<int, int> guiDepth = new Dictionary<int, int>();
		internal static readonly List<Event> events = new List<Event>();
		internal static List<GUIRecord> lastRepaint = new List<GUIRecord>();
		static float fixedAccum;

		internal static MethodInfo Method(Type t, string name)
		{
			MethodInfo m;
			Dictionary<string, MethodInfo> byName;
			lock (methods)
			{
				if (!methods.TryGetValue(t, out byName)) methods[t] = byName = new Dictionary<string, MethodInfo>();
				if (byName.TryGetValue(name, out m)) return m;
				for (Type c = t; c != null && m == null && c != typeof(MonoBehaviour); c = c.BaseType)
					m = c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				byName[name] = m;
			}
			return m;
		}

		// Calls a message on one behaviour; an exception is logged and the loop goes on.
		internal static bool Call(Component c, string name, object arg, bool withArg)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			if (withArg && arg != null && ps.Length == 1 && !ps[0].ParameterType.IsInstanceOfType(arg)) { MethodInfo m1 = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { arg.GetType() }, null); if (m1 != null) { m = m1; ps = m.GetParameters(); } }
			try
			{
				object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				object r = m.Invoke(c, args);
				if (r is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
			}
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}

		internal static IEnumerable<MonoBehaviour> Behaviours(bool activeOnly)
		{
			return objects.ToArray().Where(g => !g.destroyed && (!activeOnly || g.activeSelf)).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(b => !b.destroyed);
		}
		static bool Live(MonoBehaviour b) { return !b.destroyed && b.go.inScene && b.go.activeSelf && b.enabled && b.awoken; }

		internal static void Added(Component c)
		{
			if (building) { queued.Add(c); return; }
			Wake(c);
		}
		static void Wake(Component c)
		{
			if (c.destroyed || !c.go.inScene || !c.go.activeSelf) return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) { if (c is AudioSource) ((AudioSource)c).AutoPlay(); return; }
			if (b.awoken) return;
			b.awoken = true;
			Call(b, "Awake", null, false);
			if (b.enabled && !b.destroyed && b.go.activeSelf && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable", null, false); }
		}
		internal static void ActiveChanged(GameObject g, bool value)
		{
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (value) { if (b == null || !b.awoken) { if (!building) Wake(c); } else if (b.enabled && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable", null, false); } }
				else if (b != null)
				{
					b.StopAllCoroutines();
					if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable", null, false); }
				}
			}
		}
		internal static void EnabledChanged(Behaviour c, bool value)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || !b.awoken || !b.go.activeSelf) return;
			if (value && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable", null, false); }
			else if (!value && b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable", null, false); }
		}

		internal static void Destroy(Object o, float t) { lock (doomed) doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		static void FlushDestroy()
		{
			KeyValuePair<Object, float>[] due;
			lock (doomed) { due = doomed.Where(d => d.Value <= Time.time).ToArray(); foreach (var d in due) doomed.Remove(d); }
			foreach (var d in due) DestroyNow(d.Key);
		}
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToArray().Reverse()) if (!(c is Transform)) Gone(c);
				Gone(g.transform);
				g.destroyed = true;
				if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
				objects.Remove(g);
				return;
			}
			Component comp = o as Component;
			if (comp is Transform) { DestroyNow(comp.go); return; }
			if (comp != null) { Gone(comp); comp.go.components.Remove(comp); return; }
			o.destroyed = true;
		}
		static void Gone(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				b.StopAllCoroutines();
				if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable", null, false); }
				if (b.awoken) Call(b, "OnDestroy", null, false);
			}
			c.destroyed = true;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			return objects.ToArray().Where(g => !g.destroyed && g.activeSelf).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>();
		}
		internal static bool TypeNamed(Type t, string name) { for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true; return false; }
		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] ts;
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
				Type t = ts.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
				if (t != null) return t;
			}
			return null;
		}

		// Deep copy of a GameObject's hierarchy (or of an asset); references inside the copy point into the copy.
		internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			if (srcGo == null)
			{
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				if (original is Mesh) copy = ((Mesh)original).Copy();
				else if (original is Material) copy = new Material((Material)original);
				SetId(copy); copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasBuilding = building;
			building = true;
			GameObject root = CloneTree(srcGo, map);
			foreach (var pair in map.ToArray()) if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			root.name = srcGo.name + "(Clone)";
			if (pos.HasValue) { root.transform.localPosition = pos.Value; root.transform.localRotation = rot.Value; }
			else { root.transform.localPosition = srcGo.transform.localPosition; root.transform.localRotation = srcGo.transform.localRotation; }
			building = wasBuilding;
			if (!building) { Component[] q = queued.ToArray(); queued.Clear(); foreach (Component c in q) Wake(c); }
			return original is GameObject ? (Object)root : map[original];
		}
		static void SetId(Object o) { typeof(Object).GetField("id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, System.Threading.Interlocked.Increment(ref idSeed)); }
		static int idSeed = 1 << 30;
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			g.activeSelf = src.activeSelf;
			map[src] = g; map[src.transform] = g.transform;
			g.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g; g.components.Add(n); map[c] = n;
				queued.Add(n);
			}
			foreach (Transform child in src.transform.children.Where(c => !c.destroyed))
			{
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.parentT = g.transform; g.transform.children.Add(cg.transform);
				cg.transform.localPosition = child.localPosition; cg.transform.localRotation = child.localRotation;
			}
			return g;
		}
		static readonly HashSet<string> engineFields = new HashSet<string> { "id", "destroyed", "go", "coroutines", "invokes", "awoken", "started", "onEnabled", "parentT", "children", "objName" };
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Transform) return;
			bool engine = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engineFields.Contains(f.Name) || f.IsNotSerialized && !engine) continue;
					if (!engine && t.Assembly != typeof(Object).Assembly && !f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), false).Length == 0) continue;
					if (f.IsInitOnly && !engine) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, engine));
				}
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
		{
			if (v == null) return null;
			Object o = v as Object; Object m;
			if (o != null) return map.TryGetValue(o, out m) ? m : v;
			Array a = v as Array;
			if (a != null && !(v is string)) { Array c = (Array)a.Clone(); for (int i = 0; i < c.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map, engine), i); return c; }
			if (v is GUIStyle) return new GUIStyle((GUIStyle)v);
			IList l = v as IList;
			if (l != null && v.GetType().IsGenericType) { IList c = (IList)Activator.CreateInstance(v.GetType()); foreach (object x in l) c.Add(CopyValue(x, map, engine)); return c; }
			if (engine && v is ICollection && v.GetType().GetConstructor(new[] { v.GetType() }) != null) return Activator.CreateInstance(v.GetType(), v);
			// Any other value, such as an instance of a plain serializable class, is shared by
			// reference between the original and the clone here; Unity's serializer gives the
			// clone its own copy.
			return v;
		}

		internal static bool RequestLevel(string name, AsyncOperation op)
		{
			if (name == null || !scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			pendingLevel = name;
			if (op != null) pendingOps.Add(op);
			return true;
		}
		internal static void LoadNow(string name)
		{
			foreach (GameObject g in objects.ToArray()) if (!g.keep && g.transform.parentT == null) DestroyNow(g);
			lock (doomed) doomed.RemoveAll(d => d.Key.destroyed);
			Application.loadedLevelName = name;
			GUIUtility.hotControl = GUIUtility.keyboardControl = 0;
			building = true;
			try { scenes[name](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { building = false; }
			Component[] q = queued.ToArray(); queued.Clear();
			foreach (Component c in q) Wake(c);
		}

		internal static void Frame(float dt)
		{
			Time.frameCount++;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Host.ApplyInput();
			foreach (MonoBehaviour b in Behaviours(true)) if (!b.started && Live(b)) { b.started = true; Call(b, "Start", null, false); }
			fixedAccum += Time.deltaTime;
			// At most 10 fixed steps run per frame here, whatever the frame time, and the check
			// below drops any time left over beyond one step; Unity limits the catch-up by
			// Time.maximumDeltaTime instead. Example: dt 0.5 with fixedDeltaTime 0.02 runs 10
			// steps, leaves 0.3, and that 0.3 is reset to 0, so the other 15 steps never run.
			for (int n = 0; fixedAccum >= Time.fixedDeltaTime && n < 10; n++)
			{
				fixedAccum -= Time.fixedDeltaTime;
				foreach (MonoBehaviour b in Behaviours(true)) if (b.started && Live(b)) Call(b, "FixedUpdate", null, false);
			}
			if (fixedAccum > Time.fixedDeltaTime) fixedAccum = 0;
			foreach (MonoBehaviour b in Behaviours(true)) if (b.started && Live(b)) Call(b, "Update", null, false);
			foreach (MonoBehaviour b in Behaviours(true))
			{
				if (b.destroyed) continue;
				foreach (Coroutine c in b.coroutines.ToArray()) if (c.Ready()) c.Step();
			}
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.activeSelf) foreach (Component c in g.components.ToArray()) if (!c.destroyed) c.Frame(Time.deltaTime);
			foreach (MonoBehaviour b in Behaviours(true)) if (b.started && Live(b)) Call(b, "LateUpdate", null, false);
			FlushDestroy();
			Gui();
			FlushDestroy();
			for (int guard = 0; pendingLevel != null && guard < 10; guard++)
			{
				string level = pendingLevel; pendingLevel = null;
				AsyncOperation[] ops = pendingOps.ToArray(); pendingOps.Clear();
				LoadNow(level);
				foreach (AsyncOperation op in ops) op.done = true;
			}
			if (quitRequested && !quitDone) Quit();
		}

		internal static void Clear()
		{
			quitRequested = quitDone = building = makingPrefab = false; pendingLevel = null; pendingOps.Clear(); queued.Clear();
			lock (doomed) doomed.Clear();
			lock (events) events.Clear();
			lastRepaint = new List<GUIRecord>(); fixedAccum = 0;
		}

		internal static void Quit()
		{
			quitDone = true;
			foreach (MonoBehaviour b in Behaviours(true)) if (b.awoken) Call(b, "OnApplicationQuit", null, false);
			foreach (GameObject g in objects.ToArray()) if (g.transform.parentT == null) DestroyNow(g);
		}

		static void Gui()
		{
			List<Event> evs;
			lock (events) { evs = events.ToList(); events.Clear(); }
			foreach (Event e in evs) { GuiPass(new Event(e) { type = EventType.Layout }); GuiPass(e); }
			Event layout = new Event { type = EventType.Layout, screenMouse = Input.mouse }, repaint = new Event { type = EventType.Repaint, screenMouse = Input.mouse };
			GUIState.drawing = new List<GUIRecord>();
			GuiPass(layout);
			GuiPass(repaint);
			lastRepaint = GUIState.drawing;
		}
		static void GuiPass(Event e)
		{
			List<MonoBehaviour> list = Behaviours(true).Where(b => Live(b) && b.started && Method(b.GetType(), "OnGUI") != null).ToList();
			int Depth(MonoBehaviour b) { int d; return guiDepth.TryGetValue(b.GetInstanceID(), out d) ? d : 0; }
			list = (e.type == EventType.Repaint ? list.OrderByDescending(Depth) : list.OrderBy(Depth)).ToList();
			GUIState.firstTextField = true;
			foreach (MonoBehaviour b in list)
			{
				if (!Live(b)) continue;
				Event.current = e;
				GUI.depth = Depth(b);
				GUIState.Reset(b.GetInstanceID());
				Call(b, "OnGUI", null, false);
				guiDepth[b.GetInstanceID()] = GUI.depth;
				Event.current = e;
				GUILayoutUtility.End();
			}
			Event.current = null;
		}
	}
}
