// Stand-in for UnityEngine's MonoBehaviour and its coroutine/yield types: game scripts derive from it; Host calls
// their Awake/OnEnable/Start/Update... by name, runs their Invokes and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, isOn;
		internal List<Coroutine> coroutines = new List<Coroutine>();
		internal List<Host.Invocation> invokes = new List<Host.Invocation>();

		internal override void OnCloned()
		{
			awoken = started = isOn = false;
			coroutines = new List<Coroutine>();
			invokes = new List<Host.Invocation>();
		}

		public static void print(object message) { Debug.Log(message); }

		/// <summary>
		/// A name that matches no method is skipped without a message when the invoke comes due,
		/// where Unity logs an error that the method couldn't be called.
		/// </summary>
		public void Invoke(string methodName, float time) { invokes.Add(new Host.Invocation { method = methodName, time = Time.time + time }); }
		public void CancelInvoke() { invokes.Clear(); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
		public bool IsInvoking(string methodName) { return invokes.Exists(i => i.method == methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			return Host.StartCoroutine(this, Host.Call(this, methodName, value == null ? new object[0] : new[] { value }) as IEnumerator);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal float until;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
