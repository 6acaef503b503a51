using System.Collections.Generic;

/// <summary>
/// Reusable instances: Get hands back a returned instance when there is one, else a new one.
/// </summary>
public static class ZalvovexObjectPool<T> where T : new()
{
	private static readonly Stack<T> items = new Stack<T>();

	public static T Get() {
		return items.Count > 0 ? items.Pop() : new T();
	}

	public static void Put(T item) {
		items.Push(item);
	}
}

/// <summary>
/// Collection form of the pool: a collection is cleared before it goes back.
/// </summary>
public static class ZalvovexCollectionPool<TCollection, TItem> where TCollection : ICollection<TItem>, new()
{
	public static void Put(TCollection collection) {
		collection.Clear();
		ZalvovexObjectPool<TCollection>.Put(collection);
	}
}
