// Stands in for the Unity engine's player itself: holds the live objects and runs the player loop
// (Starts, FixedUpdate + physics, Update, coroutines, Invokes, LateUpdate, OnGUI, end-of-frame coroutines,
// the destroy queue, scene loads) and the object lifecycle (Awake, OnEnable, OnDisable, OnDestroy).
// The host (the start or a test) drives it: Reset, Step, Run, RegisterScene, and the device settings.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> s_invokes = new List<InvokeCall>();
		static readonly List<PendingDestroy> s_destroyQueue = new List<PendingDestroy>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static string s_activeScene = "";
		static string s_pendingScene;
		static bool s_inFrame;
		static float s_fixedAccumulator;

		class InvokeCall
		{
			public MonoBehaviour target;
			public string method;
			public float time;
		}

		class PendingDestroy
		{
			public Object obj;
			public float time;
		}

		// ================= host API =================

		public static string PersistentDataPath
		{
			get { return Application.persistentDataPath; }
			set
			{
				System.IO.Directory.CreateDirectory(value);
				Application.s_persistentDataPath = value;
			}
		}

		public static RuntimePlatform Platform
		{
			get { return Application.s_platform; }
			set { Application.s_platform = value; }
		}

		public static string ResourcesPath { get; set; }

		// The device's memory in MB, as SystemInfo.systemMemorySize reports it.
		public static int SystemMemorySize
		{
			get { return SystemInfo.s_systemMemorySize; }
			set { SystemInfo.s_systemMemorySize = value; }
		}

		public static void SetScreen(int width, int height)
		{
			Screen.s_width = width;
			Screen.s_height = height;
		}

		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

		// Delivers OnApplicationPause(paused) / OnApplicationFocus(focused) to every behaviour of the active objects.
		public static void SendApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused); }
		public static void SendApplicationFocus(bool focused) { SendToAll("OnApplicationFocus", focused); }

		static void SendToAll(string message, object value)
		{
			foreach(MonoBehaviour mb in s_behaviours.ToArray())
				if(!mb.m_destroyed && mb.m_awoken && mb.m_gameObject.activeInHierarchy) ScriptMessages.Send(mb, message, value);
		}

		// Destroys every object (DontDestroyOnLoad ones too) and clears scenes, coroutines, invokes, the clock,
		// the screen, platform and memory size, and the modules' state (EngineModules.Reset).
		public static void Reset()
		{
			foreach(GameObject go in s_objects.ToArray())
				if(!go.m_destroyed && go.m_transform.m_parent == null) DestroyNow(go);
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_scenes.Clear();
			s_activeScene = "";
			s_pendingScene = null;
			s_inFrame = false;
			s_fixedAccumulator = 0f;
			Time.Reset();
			SetScreen(1280, 720);
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			Application.s_platform = RuntimePlatform.LinuxPlayer;
			SystemInfo.s_systemMemorySize = 8192;
			EngineModules.Reset();
		}

		// Runs as many frames of dt as fit in 'seconds' (host time; game time follows Time.timeScale).
		public static void Run(float seconds, float dt = 1f / 60f)
		{
			int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
			for(int i = 0; i < frames; i++) Step(dt);
		}

		// Runs one frame of the player loop.
		public static void Step(float dt = 1f / 60f)
		{
			s_inFrame = true;
			try
			{
				Time.s_frameCount++;
				Time.s_unscaledDeltaTime = dt;
				Time.s_deltaTime = Math.Min(dt, Time.s_maximumDeltaTime) * Time.s_timeScale;
				Time.s_time += Time.s_deltaTime;
				Time.s_unscaledTime += dt;
				Time.s_realtime += dt;

				RunStarts();

				s_fixedAccumulator += Time.s_deltaTime;
				while(Time.s_fixedDeltaTime > 0f && s_fixedAccumulator >= Time.s_fixedDeltaTime)
				{
					s_fixedAccumulator -= Time.s_fixedDeltaTime;
					Time.s_inFixedStep = true;
					try
					{
						SendToRunning("FixedUpdate");
						Physics.Simulate(Time.s_fixedDeltaTime);
					}
					finally { Time.s_inFixedStep = false; }
				}

				SendToRunning("Update");
				// Animators are updated here, before the coroutines that resume after Update; in
				// Unity the internal animation update comes after those coroutines, just before
				// LateUpdate.
				Animator.UpdateAll(Time.s_deltaTime);
				StepCoroutines(false);
				RunInvokes();
				SendToRunning("LateUpdate");
				// OnGUI is sent once per frame here; Unity calls it at least twice a frame (a
				// layout and a repaint event) and again for each input event.
				SendToRunning("OnGUI");
				StepCoroutines(true);
				RunDestroyQueue();
			}
			finally { s_inFrame = false; }

			if(s_pendingScene != null)
			{
				string scene = s_pendingScene;
				s_pendingScene = null;
				DoLoadScene(scene);
			}
		}

		// ================= lifecycle (called by the engine's own classes) =================

		internal static void Register(GameObject go) { s_objects.Add(go); }

		internal static IEnumerable<GameObject> AllObjects() { return s_objects.ToArray(); }

		internal static IEnumerable<Object> FindActive(Type type)
		{
			foreach(GameObject go in s_objects.ToArray())
			{
				if(go.m_destroyed || !go.activeInHierarchy) continue;
				if(type.IsInstanceOfType(go)) yield return go;
				foreach(Component c in go.m_components.ToArray())
					if(!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb == null) return;
			s_behaviours.Add(mb);
			if(mb.m_gameObject.activeInHierarchy) Activate(mb);
		}

		// A component made by Instantiate: known to the loop, woken when its copy is activated.
		internal static void ComponentCopied(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb != null) s_behaviours.Add(mb);
		}

		// Awake (once) and OnEnable (if enabled) of a behaviour whose object is active in the hierarchy.
		static void Activate(MonoBehaviour mb)
		{
			if(mb.m_destroyed) return;
			if(!mb.m_awoken)
			{
				mb.m_awoken = true;
				ScriptMessages.Send(mb, "Awake");
			}
			if(mb.m_enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
			{
				mb.m_onEnabled = true;
				ScriptMessages.Send(mb, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if(!mb.m_onEnabled) return;
			mb.m_onEnabled = false;
			ScriptMessages.Send(mb, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if(mb == null || mb.m_destroyed || !mb.m_gameObject.activeInHierarchy) return;
			if(mb.m_enabled) Activate(mb);
			else Deactivate(mb);
		}

		// The object's activeInHierarchy changed: wake/enable or disable its subtree.
		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			if(go.m_destroyed) return;
			foreach(Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb == null || mb.m_destroyed) continue;
				if(active)
				{
					if(go.activeInHierarchy) Activate(mb);
				}
				else
				{
					Deactivate(mb);
					StopCoroutines(mb);
				}
			}
			foreach(Transform child in go.m_transform.m_children.ToArray())
				if(child.m_gameObject.m_activeSelf) HierarchyActiveChanged(child.m_gameObject, active);
		}

		// Adding a RectTransform (or other Transform kind) replaces the object's Transform, keeping its place.
		internal static Transform ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.m_transform;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.m_gameObject = go;
			t.m_localPosition = old.m_localPosition;
			t.m_localRotation = old.m_localRotation;
			t.m_localScale = old.m_localScale;
			t.m_parent = old.m_parent;
			if(old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = t;
			t.m_children.AddRange(old.m_children);
			foreach(Transform child in t.m_children) child.m_parent = t;
			old.m_children.Clear();
			old.m_parent = null;
			old.m_destroyed = true;
			go.m_components[go.m_components.IndexOf(old)] = t;
			go.m_transform = t;
			return t;
		}

		// ================= destroying =================

		internal static void QueueDestroy(Object obj, float t)
		{
			if(obj.m_destroyQueued && t <= 0f) return;
			if(t <= 0f) obj.m_destroyQueued = true;
			s_destroyQueue.Add(new PendingDestroy { obj = obj, time = Time.s_time + t });
		}

		static void RunDestroyQueue()
		{
			foreach(PendingDestroy p in s_destroyQueue.ToArray())
			{
				if(p.time > Time.s_time) continue;
				s_destroyQueue.Remove(p);
				if(!p.obj.m_destroyed) DestroyNow(p.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if(obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if(go != null)
			{
				List<GameObject> all = new List<GameObject>();
				Collect(go, all);
				if(go.activeInHierarchy)
					foreach(GameObject g in all)
						foreach(Component c in g.m_components.ToArray())
							if(c is MonoBehaviour) Deactivate((MonoBehaviour)c);
				foreach(GameObject g in all)
					foreach(Component c in g.m_components.ToArray())
						if(c is MonoBehaviour && ((MonoBehaviour)c).m_awoken && !c.m_destroyed) ScriptMessages.Send(c, "OnDestroy");
				if(go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
				go.m_transform.m_parent = null;
				foreach(GameObject g in all)
				{
					foreach(Component c in g.m_components) Forget(c);
					g.m_destroyed = true;
					s_objects.Remove(g);
				}
				return;
			}
			Component comp = obj as Component;
			// Any component takes this path, a Transform included; Unity refuses to destroy a
			// Transform component and logs an error, leaving the object whole.
			if(comp != null)
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if(mb != null)
				{
					if(mb.m_gameObject.activeInHierarchy) Deactivate(mb);
					if(mb.m_awoken) ScriptMessages.Send(mb, "OnDestroy");
				}
				comp.m_gameObject.m_components.Remove(comp);
				Forget(comp);
				return;
			}
			if(obj is ScriptableObject)
			{
				ScriptMessages.Send(obj, "OnDisable");
				ScriptMessages.Send(obj, "OnDestroy");
			}
			obj.m_destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach(Transform child in go.m_transform.m_children) Collect(child.m_gameObject, into);
		}

		static void Forget(Component c)
		{
			c.m_destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb == null) return;
			s_behaviours.Remove(mb);
			StopCoroutines(mb);
			s_invokes.RemoveAll(i => i.target == mb);
		}

		// ================= scenes =================

		internal static void LoadScene(string name)
		{
			if(s_inFrame) s_pendingScene = name;
			else DoLoadScene(name);
		}

		static void DoLoadScene(string name)
		{
			Action build;
			if(!s_scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach(GameObject go in s_objects.ToArray())
				if(!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad) DestroyNow(go);
			s_activeScene = name;
			build();
		}

		// ================= the loop's messages =================

		static void RunStarts()
		{
			for(int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach(MonoBehaviour mb in s_behaviours.ToArray())
				{
					if(mb.m_started || mb.m_destroyed || !mb.m_awoken || !mb.isActiveAndEnabled) continue;
					mb.m_started = true;
					any = true;
					IEnumerator routine = ScriptMessages.Send(mb, "Start") as IEnumerator;
					if(routine != null && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) StartCoroutine(mb, routine);
				}
				if(!any) return;
			}
		}

		static void SendToRunning(string message)
		{
			foreach(MonoBehaviour mb in s_behaviours.ToArray())
				if(mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled && ScriptMessages.Has(mb, message))
					ScriptMessages.Send(mb, message);
		}

		// ================= coroutines =================

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if(routine == null) return null;
			if(owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_owner = owner, m_routine = routine };
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach(Coroutine co in s_coroutines.ToArray())
				if(co.m_owner == owner)
				{
					co.m_done = true;
					s_coroutines.Remove(co);
				}
		}

		// Runs the routine to its next yield and notes what it waits for.
		static void Advance(Coroutine co)
		{
			co.m_lastFrame = Time.s_frameCount;
			bool more;
			try
			{
				more = co.m_routine.MoveNext();
			}
			catch(Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if(!more || co.m_done)
			{
				co.m_done = true;
				s_coroutines.Remove(co);
				return;
			}
			object wait = co.m_routine.Current;
			WaitForSeconds seconds = wait as WaitForSeconds;
			if(seconds != null) co.m_resumeTime = Time.s_time + seconds.m_Seconds;
			else if(wait is IEnumerator && !(wait is CustomYieldInstruction))
				wait = StartCoroutine(co.m_owner, (IEnumerator)wait);
			co.m_wait = wait;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach(Coroutine co in s_coroutines.ToArray())
			{
				if(co.m_done) continue;
				object wait = co.m_wait;
				if(endOfFrame)
				{
					if(wait is WaitForEndOfFrame) Advance(co);
					continue;
				}
				if(wait is WaitForEndOfFrame) continue;
				bool ready;
				if(wait is Coroutine) ready = ((Coroutine)wait).m_done;
				else if(co.m_lastFrame == Time.s_frameCount) ready = false;
				else if(wait is WaitForSeconds) ready = Time.s_time >= co.m_resumeTime;
				else if(wait is CustomYieldInstruction) ready = !((CustomYieldInstruction)wait).keepWaiting;
				else ready = true;
				if(ready) Advance(co);
			}
		}

		// ================= Invoke =================

		internal static void AddInvoke(MonoBehaviour target, string method, float time)
		{
			s_invokes.Add(new InvokeCall { target = target, method = method, time = Time.s_time + time });
		}

		static void RunInvokes()
		{
			foreach(InvokeCall call in s_invokes.ToArray())
			{
				if(call.time > Time.s_time || !s_invokes.Contains(call)) continue;
				s_invokes.Remove(call);
				if(call.target.m_destroyed) continue;
				object ignored;
				if(!ScriptMessages.TryCall(call.target, call.method, null, false, out ignored))
					Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
			}
		}
	}
}
