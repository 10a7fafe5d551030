// Stand-in for UniRx's CompositeDisposable, Subscribe forms and AddTo: AddTo ends a subscription when the
// GameObject (or the Component's GameObject) is destroyed.
using System;
using UnityEngine;

namespace UniRx
{
	public class CompositeDisposable : IDisposable
	{
		readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();
		public void Add(IDisposable item) { inner.Add(item); }
		public void Dispose() { inner.Dispose(); }
	}

	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}

		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null) { disposable.Dispose(); return disposable; }
			gameObject.Destroyed += () => disposable.Dispose();
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
		{
			if (component == null) { disposable.Dispose(); return disposable; }
			return disposable.AddTo(component.gameObject);
		}
	}

	/// <summary>
	/// The Subscribe forms for files that do not import System. Where System is imported too, System.Reactive's
	/// own forms (System.ObservableExtensions) win through the unused optional parameter, so no call is ambiguous.
	/// </summary>
	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, bool unused = false)
		{
			return System.ObservableExtensions.Subscribe(source, onNext);
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted, bool unused = false)
		{
			return System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
		}
	}
}
