// Stand-in for the phone that runs the app: one main thread with its message loop, on which the
// activities, the pages, their event handlers and every await's continuation run. A command is
// handed to the screen (Screen.cs) on that thread; its answer is the page printed once the app is
// idle: the loop is empty and every async handler has finished or waits on an open dialog.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace Stubs
{
	public static class Phone
	{
		static BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static Thread thread;
		static int operations;
		static DateTime lastWork;
		static TaskCompletionSource<string> pending;

		public static bool IsMainThread => Thread.CurrentThread == thread;

		public static void Post(Action action)
		{
			try
			{
				queue.Add(action);
			}
			catch (InvalidOperationException)
			{
				// the phone is off
			}
		}

		/// <summary>Starts the activity of the app's assembly that carries MainLauncher = true and returns the first screen.</summary>
		public static string Start(Assembly app)
		{
			var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			queue = new BlockingCollection<Action>();
			operations = 0;
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start(queue);
			return Run(() => Activity.Start(launcher));
		}

		/// <summary>Hands one command line to the screen and returns the page printed after it.</summary>
		public static string Send(string line)
		{
			return Run(() => Screen.Command(line));
		}

		public static void Stop()
		{
			if (thread == null)
				return;
			Post(Screen.Hide);
			queue.CompleteAdding();
			if (!IsMainThread)
				thread.Join();
			thread = null;
		}

		/// <summary>Runs the action on the main thread and returns the page printed once the app is idle.</summary>
		public static string Run(Action action)
		{
			var page = new TaskCompletionSource<string>();
			Post(() =>
			{
				pending = page;
				action();
			});
			if (!page.Task.Wait(TimeSpan.FromMinutes(1)))
				throw new TimeoutException("the app did not become idle");
			return page.Task.Result;
		}

		static void Loop(object state)
		{
			var actions = (BlockingCollection<Action>)state;
			SynchronizationContext.SetSynchronizationContext(new MainLoopContext());
			while (!actions.IsCompleted)
			{
				if (actions.TryTake(out var action, 20))
				{
					try
					{
						action();
						Screen.Update();
					}
					catch (Exception e)
					{
						Screen.Crash(e);
					}
					lastWork = DateTime.UtcNow;
					continue;
				}
				if (pending != null && IsIdle(actions))
				{
					var page = pending;
					pending = null;
					page.SetResult(Screen.Render());
				}
			}
		}

		/// <summary>
		/// An async handler that waits on an open dialog keeps its operation going, so with a dialog
		/// open the app counts as idle once the loop has had nothing to do for a moment.
		/// </summary>
		static bool IsIdle(BlockingCollection<Action> actions)
		{
			return actions.Count == 0 && (operations == 0 || Screen.DialogOpen && DateTime.UtcNow - lastWork > TimeSpan.FromMilliseconds(200));
		}

		class MainLoopContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				Phone.Post(() => d(state));
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				if (IsMainThread)
				{
					d(state);
					return;
				}
				var done = new ManualResetEventSlim();
				Phone.Post(() =>
				{
					try
					{
						d(state);
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}

			public override void OperationStarted()
			{
				Interlocked.Increment(ref operations);
			}

			public override void OperationCompleted()
			{
				Interlocked.Decrement(ref operations);
				Phone.Post(() => { });
			}

			public override SynchronizationContext CreateCopy()
			{
				return this;
			}
		}
	}
}
