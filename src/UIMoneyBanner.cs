/*
 * A pooled floating label that shows a coin or mana amount. On enable it springs upward by yOffset
 * with a random x jitter of ±randomRange, sets its color and restarts its fade. After seconds it
 * deactivates and resets its positions so the manager can reuse it.
 */
using UnityEngine;
using System.Collections;

public class UIMoneyBanner : MonoBehaviour {
	public	float			seconds;
	public	float			moneyEarned;

	public	UILabel			labelMoney;
	public	SpringPosition	springPosition;
	public	Color			color;
	public	bool			isMana;

	public	float	yOffset = 25;
	public	float	randomRange = 5;

	void OnEnable() {
		springPosition.target.x = transform.localPosition.x + Random.Range(-randomRange, randomRange);
		springPosition.target.y = transform.localPosition.y + yOffset;
		springPosition.target.z = transform.localPosition.z;
		springPosition.worldSpace = false;
        springPosition.enabled = true;
		labelMoney.color = color;
		labelMoney.MakePixelPerfect();

        TweenAlpha tween = GetComponentInChildren<TweenAlpha>();

        if (tween != null) {
            tween.enabled = true;
            tween.ResetToBeginning();
        }
	
		StartCoroutine(WaitToHideBanner());
	}

	public IEnumerator WaitToHideBanner() {
		// Format "{0:0}" drops decimals with rounding, e.g. 12.6 shows as 13.
		labelMoney.text = (isMana ? "_MANA_ " : "_COINS_ ") + string.Format("{0:0}", moneyEarned);
		yield return new WaitForSeconds(seconds);		
	
		springPosition.enabled = false;
		// Deactivating marks this banner as free for UIMoneyBannerManager.Show.
		gameObject.SetActive(false);
		gameObject.transform.localPosition = Vector3.zero;
		labelMoney.gameObject.transform.localPosition = Vector3.zero;
		springPosition.target.x = 0;
	}
}
