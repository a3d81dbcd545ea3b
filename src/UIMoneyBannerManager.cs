/*
 * A singleton pool of money banners. Awake pre-creates numInstances inactive banners under this
 * transform. Show reuses the first inactive one or grows the pool when all are in use, then
 * places, fills and activates it. Activation triggers UIMoneyBanner.OnEnable, which plays and
 * later hides it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Manages spwaning of money banners.
/// </summary>
public class UIMoneyBannerManager : MonoBehaviour {
	public	GameObject		prefabMoneyBanner;
	public	int				numInstances;

	protected static UIMoneyBannerManager	mInstance;
	public static UIMoneyBannerManager instance {
		get {
			return mInstance;
		}
	}

	public	float				startingYOffset = 40;
	
	protected List<GameObject>	moneyBanners = new List<GameObject>();

	void Awake() {
		mInstance = this;

		for (int i = 0; i < numInstances; i++) {
			moneyBanners.Add(GameObjectUtils.Instantiate(prefabMoneyBanner, false, transform));
			moneyBanners[i].SetActive(false);
		}
	}

	void OnDestroy() {
		// Only the registered instance clears the static reference.
		if (mInstance == this) {
			mInstance = null;
		}
	}

    public void Show(Vector3 pos, float money, Color color, bool isMana) {
        GameObject newBanner = null;

        int i = 0;
        for (; i < moneyBanners.Count; i++) {
            newBanner = moneyBanners[i];

            if (!newBanner.activeSelf) {
                break;
            }
        }

        // If the loop never broke, newBanner still holds the last active banner, so it is replaced
        // by a new instance here.
        if (i >= moneyBanners.Count) {
            newBanner = GameObjectUtils.Instantiate(prefabMoneyBanner, false, transform);
            moneyBanners.Add(newBanner);
        }

        if (newBanner != null) {
            ConfigureMoneyBanner(newBanner.GetComponent<UIMoneyBanner>(), pos, money, color, isMana);
        }
    }	

	protected void ConfigureMoneyBanner(UIMoneyBanner moneyBanner, Vector3 pos, float money, Color color, bool isMana) {
		if (moneyBanner == null) {
			return;
		}
		
		moneyBanner.transform.position = pos;
        // After placing in world space, the banner is raised by startingYOffset in local units.
        moneyBanner.transform.localPosition += Vector3.up * startingYOffset;
		moneyBanner.transform.localScale = Vector3.one;

		moneyBanner.moneyEarned = money;
		moneyBanner.color = color;
		moneyBanner.isMana = isMana;
		// Fields are set before activation because OnEnable reads color and the coroutine reads
		// moneyEarned and isMana.
		moneyBanner.gameObject.SetActive(true);
	}
}
