// Small working replacement for UniRx (namespaces UniRx, UniRx.Triggers): its own Unit, subjects, reactive properties,
// disposables and triggers; each operator hands on to System.Reactive. Timer, Interval and Delay run on the main-thread
// clock that the frame loop advances by Time.deltaTime, as UniRx does inside Unity.
extern alias Rx;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RxO = Rx::System.Reactive.Linq.Observable;
using Clock = Rx::System.Reactive.Concurrency.HistoricalScheduler;

namespace UniRx
{
	[Serializable]
	public struct Unit
	{
		public static readonly Unit Default = new Unit();
	}

	public interface ISubject<T> : IObserver<T>, IObservable<T> { }

	public class Subject<T> : ISubject<T>
	{
		readonly Rx::System.Reactive.Subjects.Subject<T> subject = new Rx::System.Reactive.Subjects.Subject<T>();
		public void OnNext(T value) => subject.OnNext(value);
		public void OnError(Exception error) => subject.OnError(error);
		public void OnCompleted() => subject.OnCompleted();
		public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
	}

	// Gives its value to each new subscriber, then each change.
	public class ReactiveProperty<T> : IObservable<T>
	{
		T value;
		readonly Subject<T> changed = new Subject<T>();

		public ReactiveProperty() { }
		public ReactiveProperty(T initialValue) { value = initialValue; }

		public T Value
		{
			get => value;
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
				this.value = value;
				changed.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			observer.OnNext(value);
			return changed.Subscribe(observer);
		}
	}

	[Serializable]
	public class BoolReactiveProperty : ReactiveProperty<bool>
	{
		public BoolReactiveProperty() { }
		public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
	}

	public sealed class CompositeDisposable : IDisposable
	{
		readonly Rx::System.Reactive.Disposables.CompositeDisposable items = new Rx::System.Reactive.Disposables.CompositeDisposable();
		public void Add(IDisposable item) => items.Add(item);
		public void Clear() => items.Clear();
		public void Dispose() => items.Dispose();
	}

	public interface IGroupedObservable<TKey, T> : IObservable<T>
	{
		TKey Key { get; }
	}

	class Grouped<TKey, T>(Rx::System.Reactive.Linq.IGroupedObservable<TKey, T> group) : IGroupedObservable<TKey, T>
	{
		public TKey Key => group.Key;
		public IDisposable Subscribe(IObserver<T> observer) => group.Subscribe(observer);
	}

	// The main thread's clock, advanced once a frame.
	class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;
		readonly Clock clock = new Clock();

		/// <summary>
		/// Engine.Reset destroys this object, and the next call makes a new dispatcher with a fresh
		/// clock, so timers waiting on the old clock never fire; UniRx's MainThreadDispatcher
		/// survives scene loads.
		/// </summary>
		internal static Clock Clock => (instance ? instance : instance = new GameObject("[MainThreadDispatcher]").AddComponent<MainThreadDispatcher>()).clock;

		void Update() => clock.AdvanceBy(TimeSpan.FromSeconds(Time.deltaTime));
	}

	public static class Observable
	{
		public static IObservable<T> Return<T>(T value) => RxO.Return(value);
		public static IObservable<int> Range(int start, int count) => RxO.Range(start, count);
		public static IObservable<long> Timer(TimeSpan dueTime) => RxO.Timer(dueTime, MainThreadDispatcher.Clock);
		public static IObservable<long> Interval(TimeSpan period) => RxO.Interval(period, MainThreadDispatcher.Clock);
		public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => RxO.Merge(seconds.Prepend(first));
		public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => RxO.ToObservable(source);
		public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => RxO.Select(source, selector);
		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => RxO.Where(source, predicate);
		public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) => RxO.SelectMany(source, selector);
		public static IObservable<R> Zip<A, B, R>(this IObservable<A> first, IObservable<B> second, Func<A, B, R> selector) => RxO.Zip(first, second, selector);
		public static IObservable<IGroupedObservable<K, T>> GroupBy<T, K>(this IObservable<T> source, Func<T, K> keySelector) =>
			RxO.Select(RxO.GroupBy(source, keySelector), g => (IGroupedObservable<K, T>)new Grouped<K, T>(g));
		public static IObservable<T> Take<T>(this IObservable<T> source, int count) => RxO.Take(source, count);
		public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => RxO.Skip(source, count);
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => RxO.Do(source, onNext);
		public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => RxO.StartWith(source, value);
		public static IObservable<T> TakeUntil<T, O>(this IObservable<T> source, IObservable<O> other) => RxO.TakeUntil(source, other);
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => RxO.Delay(source, dueTime, MainThreadDispatcher.Clock);
		// The action runs before the source is subscribed.
		public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) => RxO.Defer(() => { onSubscribe(); return source; });
		public static IDisposable Subscribe<T>(this IObservable<T> source) => Rx::System.ObservableExtensions.Subscribe(source);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => Rx::System.ObservableExtensions.Subscribe(source, onNext);

		public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}

		// Disposed when the component's object is destroyed.
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable =>
			disposable.AddTo(ObservableTriggerExtensions.Trigger<ObservableDestroyTrigger>(component).disposables);

		public static IObservable<Unit> OnClickAsObservable(this Button button) =>
			RxO.FromEvent<UnityEngine.Events.UnityAction, Unit>(h => () => h(Unit.Default), h => button.onClick.AddListener(h), h => button.onClick.RemoveListener(h));
	}
}

namespace UniRx.Triggers
{
	public class ObservableEnableTrigger : MonoBehaviour
	{
		internal readonly Subject<Unit> onEnable = new Subject<Unit>(), onDisable = new Subject<Unit>();
		void OnEnable() => onEnable.OnNext(Unit.Default);
		void OnDisable() => onDisable.OnNext(Unit.Default);
	}

	public class ObservableDestroyTrigger : MonoBehaviour
	{
		internal readonly CompositeDisposable disposables = new CompositeDisposable();
		void OnDestroy() => disposables.Dispose();
	}

	public class ObservablePointerDownTrigger : MonoBehaviour, IPointerDownHandler
	{
		internal readonly Subject<PointerEventData> onPointerDown = new Subject<PointerEventData>();
		public void OnPointerDown(PointerEventData eventData) => onPointerDown.OnNext(eventData);
	}

	public static class ObservableTriggerExtensions
	{
		internal static T Trigger<T>(Component component) where T : Component =>
			component.GetComponent<T>() ?? component.gameObject.AddComponent<T>();

		public static IObservable<Unit> OnEnableAsObservable(this Component component) => Trigger<ObservableEnableTrigger>(component).onEnable;
		public static IObservable<Unit> OnDisableAsObservable(this Component component) => Trigger<ObservableEnableTrigger>(component).onDisable;
		public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component) => Trigger<ObservablePointerDownTrigger>(component).onPointerDown;
		public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component component) => source.TakeUntil(component.OnDisableAsObservable());
	}
}
