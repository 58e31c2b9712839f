// Stand-in for the Unity engine's player loop: the host side that example/ and tests/ drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine {
	public static class PlayerLoop {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static int frameCount;

		/// <summary>
		/// Runs one frame in Unity's order: Start of new behaviours, Update of all, due Invokes,
		/// coroutines whose wait is over, then the frame's Destroys.
		/// </summary>
		public static void Frame(float deltaTime) {
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.timeSinceLevelLoad += deltaTime;
			Input.NextFrame();

			foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started)) {
				behaviour.started = true;
				Call(behaviour, "Start");
			}
			foreach (MonoBehaviour behaviour in Behaviours()) {
				Call(behaviour, "Update");
			}
			foreach (var invoke in invokes.Where(i => i.due <= Time.timeSinceLevelLoad).ToList()) {
				invokes.Remove(invoke);
				if (invoke.owner) Call(invoke.owner, invoke.method);
			}
			foreach (Coroutine c in coroutines.ToList()) {
				if (!c.done && c.owner && Ready(c)) Step(c);
			}
			coroutines.RemoveAll(c => c.done || !c.owner);
			foreach (Object obj in destroyQueue.ToList()) {
				Kill(obj);
			}
			destroyQueue.Clear();
		}

		/// <summary>
		/// Blocks, in real time, until the web requests that coroutines wait on are done, so that
		/// game time does not run on while they are in flight.
		/// </summary>
		public static void AwaitRequests() =>
			Task.WaitAll(coroutines.Select(c => c.waitOn).OfType<WWW>().Select(w => w.task).ToArray(), TimeSpan.FromSeconds(10));

		/// <summary>
		/// Empties the world, for tests: objects, coroutines, invokes, time, input and the quit flag.
		/// </summary>
		public static void Reset() {
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			frameCount = 0;
			Time.timeSinceLevelLoad = 0;
			Input.Reset();
			Application.quitRequested = false;
		}

		static List<MonoBehaviour> Behaviours() =>
			objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

		// A script's exception is logged, as Unity's console does, and the loop goes on.
		internal static object Call(MonoBehaviour behaviour, string methodName, params object[] args) {
			MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try {
				return method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e) {
				Debug.Log(e.InnerException);
				return null;
			}
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method) {
			Coroutine coroutine = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		static bool Ready(Coroutine c) {
			switch (c.waitOn) {
				case WaitForSeconds _: return Time.timeSinceLevelLoad >= c.until;
				case WWW www: return www.isDone;
				case Coroutine other: return other.done;
				default: return frameCount > c.frame;
			}
		}

		static void Step(Coroutine c) {
			try {
				if (!c.routine.MoveNext()) {
					c.done = true;
					return;
				}
				c.waitOn = c.routine.Current;
				c.frame = frameCount;
				if (c.waitOn is WaitForSeconds wait) c.until = Time.timeSinceLevelLoad + wait.seconds;
			}
			catch (Exception e) {
				c.done = true;
				Debug.Log(e);
			}
		}

		static void Kill(Object obj) {
			obj.destroyed = true;
			if (obj is GameObject gameObject) {
				objects.Remove(gameObject);
				gameObject.components.ForEach(c => c.destroyed = true);
				foreach (Transform child in gameObject.transform) {
					Kill(child.gameObject);
				}
				gameObject.transform.parent = null;
			}
			else if (obj is Component component) {
				component.gameObject.components.Remove(component);
			}
		}
	}
}
