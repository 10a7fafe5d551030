// Stand-in for UniRx's Observable: the frame-loop sources (EveryUpdate, Timer, TimerFrame) run on the engine's
// frame loop (Engine.FrameStreams), never on another thread; the operators hand on to System.Reactive.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

	public static class Observable
	{
		/// <summary>Calls step once a frame, in the engine's frame-stream step, until it returns false or the result is disposed.</summary>
		static IDisposable EveryFrame(Func<bool> step)
		{
			bool done = false;
			Action tick = null;
			Action stop = () => { if (done) return; done = true; Engine.FrameStreams -= tick; };
			tick = () =>
			{
				if (done) return;
				bool more = false;
				try { more = step(); }
				catch (Exception e) { Engine.Report(e); }
				if (!more) stop();
			};
			Engine.FrameStreams += tick;
			return Disposable.Create(stop);
		}

		/// <summary>Sends the frame's count on each frame after the one it was subscribed in.</summary>
		public static IObservable<long> EveryUpdate()
		{
			return Rx.Create<long>(o =>
			{
				int startFrame = Time.frameCount;
				long count = 0;
				return EveryFrame(() =>
				{
					if (Time.frameCount != startFrame) o.OnNext(count++);
					return true;
				});
			});
		}

		/// <summary>Sends 0 once dueTime of game time has passed (at the earliest on the next frame), then completes.</summary>
		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return Rx.Create<long>(o =>
			{
				int startFrame = Time.frameCount;
				float start = Time.time;
				return EveryFrame(() =>
				{
					if (Time.frameCount == startFrame || Time.time - start < dueTime.TotalSeconds) return true;
					o.OnNext(0L);
					o.OnCompleted();
					return false;
				});
			});
		}

		/// <summary>Sends 0 once dueTimeFrameCount frames have passed, then completes.</summary>
		public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Rx.Create<long>(o =>
			{
				int startFrame = Time.frameCount;
				return EveryFrame(() =>
				{
					if (Time.frameCount - startFrame < dueTimeFrameCount) return true;
					o.OnNext(0L);
					o.OnCompleted();
					return false;
				});
			});
		}

		/// <summary>Every frameCount frames, sends the latest value that came since the last sample.</summary>
		public static IObservable<T> SampleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Rx.Create<T>(o =>
			{
				bool has = false;
				T latest = default(T);
				int frames = 0;
				var sampler = EveryFrame(() =>
				{
					if (++frames % frameCount == 0 && has) { has = false; o.OnNext(latest); }
					return true;
				});
				var subscription = System.ObservableExtensions.Subscribe(source, v => { latest = v; has = true; }, o.OnError, o.OnCompleted);
				return StableCompositeDisposable.Create(sampler, subscription);
			});
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }
		public static IObservable<T> Take<T>(this IObservable<T> source, int count) { return Rx.Take(source, count); }
		public static IObservable<T> AsObservable<T>(this IObservable<T> source) { return Rx.AsObservable(source); }
		public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) { return Rx.Merge(sources, ImmediateScheduler.Instance); }
		public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
		{
			var all = new List<IObservable<T>> { first };
			all.AddRange(seconds);
			return Rx.Merge(all, ImmediateScheduler.Instance);
		}
		public static IObservable<IList<T>> Zip<T>(this IEnumerable<IObservable<T>> sources) { return Rx.Zip(sources); }
	}
}
