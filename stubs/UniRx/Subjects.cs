// Stand-in for UniRx's Unit, subjects and reactive properties, handing on to System.Reactive's subjects.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Subjects;

namespace UniRx
{
	/// <summary>The value of an event that carries nothing.</summary>
	public struct Unit
	{
		public static readonly Unit Default = new Unit();
	}

	public class Subject<T> : IObserver<T>, IObservable<T>
	{
		readonly Rx.Subject<T> inner = new Rx.Subject<T>();
		public void OnNext(T value) { inner.OnNext(value); }
		public void OnError(Exception error) { inner.OnError(error); }
		public void OnCompleted() { inner.OnCompleted(); }
		public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
	}

	public class ReplaySubject<T> : IObserver<T>, IObservable<T>
	{
		readonly Rx.ReplaySubject<T> inner;
		public ReplaySubject() { inner = new Rx.ReplaySubject<T>(); }
		public ReplaySubject(int bufferSize) { inner = new Rx.ReplaySubject<T>(bufferSize); }
		public void OnNext(T value) { inner.OnNext(value); }
		public void OnError(Exception error) { inner.OnError(error); }
		public void OnCompleted() { inner.OnCompleted(); }
		public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
	}

	public interface IReactiveProperty<T> : IObservable<T>
	{
		T Value { get; set; }
	}

	/// <summary>A value that tells its subscribers its current value at once, then each change (equal values are not sent).</summary>
	public class ReactiveProperty<T> : IReactiveProperty<T>
	{
		T value;
		readonly Rx.Subject<T> changed = new Rx.Subject<T>();

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
				this.value = value;
				changed.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var subscription = changed.Subscribe(observer);
			observer.OnNext(value);
			return subscription;
		}
	}

	public class IntReactiveProperty : ReactiveProperty<int> { }
	public class FloatReactiveProperty : ReactiveProperty<float> { }
}
