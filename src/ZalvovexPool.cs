/*
 * Pools GameObjects by their source prefab, as a scene singleton. Get pops an inactive instance
 * from that prefab's stack; if none is there, it instantiates one and attaches ZalvovexPooled to
 * record the prefab. Either way, it parents the result under the instance root. Popped instances
 * wait in objectsToStart until the next Update activates them. Despawn only queues an object.
 * Update hands one queued object per frame to Put, which stacks it, stops its coroutines,
 * deactivates it and parents it under the prefab root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small pool implementation.
/// </summary>
public class ZalvovexPool : ZalvovexUtils.Singleton<ZalvovexPool>
{
	/// <summary>
	/// Holds each prefab's inactive instances; a prefab's stack is created on its first Put.
	/// </summary>
	private Dictionary<GameObject, Stack<GameObject>> pool;
	/// <summary>
	/// Reused instances waiting to be activated. Putting one back removes it from this set, so it
	/// is not reactivated.
	/// </summary>
	private HashSet<GameObject> objectsToStart;

	public GameObject baseOfPrefabs;
	public GameObject baseOfInstances;

	private const int poolCheckInterval = 1024;

	public bool enablePooling = true;

	public bool debugInfo;

	/// <summary>
	/// Prefabs to preinstantiate in Start.
	/// </summary>
	public List<GameObject> preWarm;
	public int preWarmObjectCount = 2;

	private void Awake()
	{
		Reset(true);
	}

	private void Start() {
		if (preWarm != null && preWarm.Count > 0 && enablePooling && Application.isPlaying) {
			StartCoroutine(PreWarmObjects());
		}
	}

	private IEnumerator PreWarmObjects() {
		// Prewarming starts after five frames, then makes one instance per frame. Three prefabs at
		// preWarmObjectCount 2 take six frames; missing entries add no frames.
		for (int i = 0; i < 5; i++) {
			yield return null;
		}
		for (int i = 0; i < preWarm.Count; i++) {
			for (int j = 0; j < preWarmObjectCount; j++) {
				if (preWarm[i]) {
					GameObject instance = Instantiate<GameObject>(preWarm[i]);
					ZalvovexPooled pooled = instance.AddComponent<ZalvovexPooled>();
					pooled.prefab = preWarm[i];
					Put(instance);
					// Put cleared this flag. Setting it again skips the Start broadcast on first
					// reuse, because Unity has not yet run this instance's Start.
					pooled.started = true;
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// Destroying the roots also destroys every child instance, and the stacks and pending
	/// activations are dropped.
	/// </summary>
	public void Reset(bool reCreate = true)
	{
		if (baseOfPrefabs) {
			Destroy(baseOfPrefabs);
		}
		if (baseOfInstances) {
			Destroy(baseOfInstances);
		}
		if (reCreate) {
			baseOfPrefabs = new GameObject();
			baseOfPrefabs.name = "Prefab Pool";
			baseOfInstances = new GameObject();
			baseOfInstances.name = "Instance Pool";
		}
		pool = new Dictionary<GameObject, Stack<GameObject>>();
		objectsToStart = new HashSet<GameObject>();
	}

	private static Queue<GameObject> toDisable = new Queue<GameObject>();
	
	private void Update() {
		// toDisable is static and is drained one object per frame, so many Despawn calls take
		// several frames to finish.
		if(toDisable.Count > 0) {
			GameObject go = toDisable.Dequeue();
			Put(go);
		}
		if (objectsToStart.Count > 0) {
			// The set is swapped out before iterating because activation runs OnEnable and the
			// Start broadcast, which may call Get and add to objectsToStart. Those additions wait
			// for the next frame.
			HashSet<GameObject> swap = objectsToStart;
			objectsToStart = ZalvovexObjectPool<HashSet<GameObject>>.Get();
			
			foreach (GameObject go in swap) {
				StartObject(go);
			}
			ZalvovexCollectionPool<HashSet<GameObject>,GameObject>.Put(swap);
		}
	}

	private void StartObject(GameObject instance) {
		instance.SetActive(true);
		// Unity calls Start only once per component, so reused objects get it again by broadcast;
		// Put clears started.
		if (!instance.GetComponent<ZalvovexPooled>().started) {
			instance.GetComponent<ZalvovexPooled>().started = true;
			instance.BroadcastMessage("Start", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void DeactivateObject(GameObject instance) {
		objectsToStart.Remove(instance);
		MonoBehaviour[] monoBehaviours = instance.GetComponentsInChildren<MonoBehaviour>();
		for (int i = 0; i < monoBehaviours.Length; i++) {
			monoBehaviours[i].StopAllCoroutines();
		}
		instance.SetActive(false);
		instance.transform.SetParent(baseOfPrefabs.transform);
		instance.GetComponent<ZalvovexPooled>().started = false;
	}

	/// <summary>
	/// Get object from the pool. Create an object from prefab if necessary.
	/// </summary>
	public static GameObject Spawn(GameObject prefab)
	{
		return Instance.Get(prefab);
	}

	public GameObject Get(GameObject prefab) {
		return Spawn(prefab, Vector3.zero, Quaternion.identity);
	}

	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return Instance.Get(prefab, position, rotation);
	}

	public GameObject Get(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (!Application.isPlaying) {
			return null;
		}
		// Unpooled instances get no ZalvovexPooled, so Put later destroys them.
		if (!enablePooling) {
			GameObject instanceNotPooled = Instantiate<GameObject>(prefab, position, rotation);
			instanceNotPooled.transform.parent = baseOfInstances.transform;
			return instanceNotPooled;
		}
		GameObject instance = null;
		Stack<GameObject> container;
		if (pool.TryGetValue(prefab, out container) && container.Count > 0) {
			instance = container.Pop();
			objectsToStart.Add(instance);
		} else {
			instance = Instantiate<GameObject>(prefab, position, rotation);
			instance.AddComponent<ZalvovexPooled>().prefab = prefab;
		}
		instance.transform.SetParent(baseOfInstances.transform);
		instance.transform.position = position;
		instance.transform.rotation = rotation;
		return instance;
	}

	public static void Despawn(GameObject instance) {
		instance.transform.localPosition = new Vector3(-666666, -666666, -666666);
		toDisable.Enqueue(instance);
	}

	/// <summary>
	/// Return object to the pool.
	/// </summary>
	public void Put(GameObject instance) {
		if (!Application.isPlaying) {
			return;
		}
		if (instance == null || !instance) {
			return;
		}
		if (instance.transform == null || !instance.transform) {
			return;
		}
		// If pooling is off or the prefab root is gone, the object is destroyed. Objects with no
		// recorded prefab, such as unpooled ones, are destroyed too.
		if (!enablePooling || !baseOfPrefabs) {
			Destroy(instance);
			return;
		}
		GameObject prefab = null;
		ZalvovexPooled m = instance.GetComponent<ZalvovexPooled>();
		if (m) {
			prefab = m.prefab;
		}
		if (!prefab) {
			Destroy(instance);
			return;
		}
		Stack<GameObject> container;
		if (!pool.TryGetValue(prefab, out container)) {
			container = new Stack<GameObject>();
			pool.Add(prefab, container);
		}
		container.Push(instance);
		DeactivateObject(instance);
	}
}
