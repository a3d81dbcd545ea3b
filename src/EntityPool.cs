/*
 * A pool of copies of one prefab, so objects that come and go often (sound sources, combo
 * messages, explosions) are reused instead of made and destroyed. Create hands out an idle copy,
 * or a new one, active; Destroy switches a copy off and keeps it for the next Create (at once or
 * after a delay); Clear destroys every copy the pool made and the pool itself. The pool lives on
 * its own object in the scene, so it goes with the scene; copies that destroy themselves are
 * skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EntityPool : MonoBehaviour
{
	protected static Dictionary<GameObject, EntityPool> pools = new Dictionary<GameObject, EntityPool>();

	protected GameObject prefab;
	protected List<GameObject> entities = new List<GameObject>();
	protected List<GameObject> idleEntities = new List<GameObject>();

	public static EntityPool GetPoolForGameObject(GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}

		EntityPool pool;
		if (pools.TryGetValue(prefab, out pool) && pool != null)
		{
			return pool;
		}

		GameObject poolObject = new GameObject("Pool " + prefab.name);
		pool = poolObject.AddComponent<EntityPool>();
		pool.prefab = prefab;
		pools[prefab] = pool;
		return pool;
	}

	public GameObject Create()
	{
		GameObject entity = null;
		while (entity == null && idleEntities.Count > 0)
		{
			entity = idleEntities[idleEntities.Count - 1];
			idleEntities.RemoveAt(idleEntities.Count - 1);
		}

		if (entity == null)
		{
			entity = Object.Instantiate(prefab);
			entities.Add(entity);
		}

		entity.SetActive(true);
		return entity;
	}

	public void Destroy(GameObject entity)
	{
		if (entity == null)
		{
			return;
		}

		// A copy made elsewhere (GenericExplosion clones itself) joins the pool here.
		if (!entities.Contains(entity))
		{
			entities.Add(entity);
		}

		entity.SetActive(false);
		if (!idleEntities.Contains(entity))
		{
			idleEntities.Add(entity);
		}
	}

	public void Destroy(GameObject entity, float delay)
	{
		if (delay <= 0f)
		{
			Destroy(entity);
			return;
		}

		StartCoroutine(DestroyAfter(entity, delay));
	}

	protected IEnumerator DestroyAfter(GameObject entity, float delay)
	{
		yield return new WaitForSeconds(delay);
		Destroy(entity);
	}

	public void Clear()
	{
		for (int i = 0; i < entities.Count; i++)
		{
			if (entities[i] != null)
			{
				Object.Destroy(entities[i]);
			}
		}

		entities.Clear();
		idleEntities.Clear();
		Object.Destroy(gameObject);
	}

	void OnDestroy()
	{
		// The prefab may be gone already (a scene object destroyed with its scene): compare by reference.
		EntityPool pool;
		if (!ReferenceEquals(prefab, null) && pools.TryGetValue(prefab, out pool) && ReferenceEquals(pool, this))
		{
			pools.Remove(prefab);
		}
	}
}
