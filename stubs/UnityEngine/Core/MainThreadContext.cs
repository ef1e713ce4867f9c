// Stand-in for the Unity engine (UnityEngine): Unity's main-thread SynchronizationContext, drained once a frame.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
	internal sealed class MainThreadContext : SynchronizationContext
	{
		readonly ConcurrentQueue<Tuple<SendOrPostCallback, object>> queue = new ConcurrentQueue<Tuple<SendOrPostCallback, object>>();
		internal int mainThreadId = -1;

		public override void Post(SendOrPostCallback d, object state)
		{
			queue.Enqueue(Tuple.Create(d, state));
		}

		/// <summary>Inline on the main thread; from another thread, waits until a frame has run it.</summary>
		public override void Send(SendOrPostCallback d, object state)
		{
			if (Environment.CurrentManagedThreadId == mainThreadId) { d(state); return; }
			Exception error = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				Post(_ =>
				{
					try { d(state); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				}, null);
				done.Wait();
			}
			if (error != null) throw new AggregateException(error);
		}

		public override SynchronizationContext CreateCopy() { return this; }

		/// <summary>Runs what was posted before this call; what those post runs next frame.</summary>
		internal void Drain()
		{
			int count = queue.Count;
			Tuple<SendOrPostCallback, object> item;
			while (count-- > 0 && queue.TryDequeue(out item))
			{
				try { item.Item1(item.Item2); }
				catch (Exception e) { Debug.LogError(e); }
			}
		}

		internal void Clear()
		{
			Tuple<SendOrPostCallback, object> item;
			while (queue.TryDequeue(out item)) { }
		}
	}
}
