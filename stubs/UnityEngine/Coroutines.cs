// Stand-in for Unity's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds(Realtime), WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator Root;
		internal string MethodName;
		internal bool done;
		internal int kind; // 0 next frame, 1 seconds, 2 end of frame, 3 another coroutine, 4 async operation
		internal int waitFrame;
		internal double resumeAt;
		internal Coroutine waitOn;
		internal AsyncOperation waitOp;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	// Counts on the game clock, like every wait here.
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime { get; set; }
		double until = -1;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0) until = Engine.unscaledTime + waitTime;
				if (Engine.unscaledTime >= until - Engine.Eps) { until = -1; return false; }
				return true;
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		internal bool sync, done;
		internal float progressValue;
		public bool allowSceneActivation { get; set; } = true;
		public float progress { get { return progressValue; } }
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> all = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			// A null routine gives null here, where Unity's StartCoroutine throws a
			// NullReferenceException.
			if (routine == null) return null;
			if (owner.destroyed || owner.go == null || owner.go.isAsset || !owner.go.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, Root = routine, MethodName = name };
			co.stack.Push(routine);
			all.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (var co in all) if (co.owner == (object)owner && !co.done && which(co)) co.done = true;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { Finish(co); return; }
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
				if (co.done) return;
				if (!moved) { co.stack.Pop(); continue; }
				object y = top.Current;
				co.kind = 0;
				co.waitFrame = Engine.frameCount;
				if (y is IEnumerator e) { co.stack.Push(e); continue; }
				if (y is WaitForSeconds w) { co.kind = 1; co.resumeAt = Engine.time + w.seconds; }
				else if (y is WaitForEndOfFrame) { co.kind = 2; co.waitFrame = Engine.inFrame && !Engine.inEndOfFrame ? Engine.frameCount : Engine.frameCount + 1; }
				else if (y is Coroutine c) { co.kind = 3; co.waitOn = c; }
				else if (y is AsyncOperation op) { co.kind = 4; co.waitOp = op; }
				return;
			}
		}

		// A coroutine waiting on this one goes on at once, as in Unity.
		static void Finish(Coroutine co)
		{
			co.done = true;
			foreach (var w in all.ToArray())
				if (!w.done && w.kind == 3 && w.waitOn == co && !w.owner.destroyed) Step(w);
		}

		static bool Ready(Coroutine co)
		{
			switch (co.kind)
			{
				case 1: return Engine.time >= co.resumeAt - Engine.Eps;
				case 3: return co.waitOn.done;
				case 4: return co.waitOp.done;
				default: return Engine.frameCount > co.waitFrame;
			}
		}

		internal static void Tick(bool endOfFrame)
		{
			foreach (var co in all.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed) { co.done = true; continue; }
				if (endOfFrame ? (co.kind == 2 && Engine.frameCount >= co.waitFrame) : (co.kind != 2 && Ready(co))) Step(co);
			}
			all.RemoveAll(c => c.done);
		}
	}
}
