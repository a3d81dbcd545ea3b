/*
 * Mirrors ResourceManager totals in the UI. Start subscribes to resource changes and pushes the
 * current totals once with zero change, so no gold effect plays. Each update floors the totals
 * into labels, sets the energy slider and replays the gold tween on any nonzero gold change.
 */
using UnityEngine;

public class UIResourcesListener : MonoBehaviour {
	
	public	UILabel			labelGold;
	public	UILabel			labelEnergy;
	
	public	UISlider		energySlider;
	
	public	TweenPosition	goldLabelTween;
	
	public	float			effectAmount = 1.0f;
	
	protected ResourceManager	resManager;
	
	void Start () {	
		resManager = ResourceManager.instance;		
		
		resManager.resourceListeners += OnResourcesChanged;
		
		OnResourcesChanged(0, resManager.gold, 0, resManager.energy);
	}
	
	void OnDestroy() {
		if (resManager != null) {
			resManager.resourceListeners -= OnResourcesChanged;
		}
	}
	
	public	void	OnResourcesChanged(float goldChange, float totalGold, float manaChange, float totalMana) {
		
		if (labelGold != null) {
			labelGold.text = Mathf.FloorToInt(totalGold).ToString();
		}
		
		if (labelEnergy != null) {
			labelEnergy.text = Mathf.FloorToInt(totalMana).ToString();
		}
		
		if (energySlider != null) {
			// The slider shows energy as a fraction of maxEnergy, e.g. 30 of 100 gives 0.3.
			energySlider.value = totalMana / resManager.maxEnergy;
		}

        ShowEffectForGold(goldChange);
    }

    protected void ShowEffectForGold(float goldChange) {
        // The epsilon check filters out zero changes such as the initial call from Start.
        if (Mathf.Abs(goldChange) >= Mathf.Epsilon && goldLabelTween != null) {
            goldLabelTween.ResetToBeginning();
            goldLabelTween.Play(true);
        }
    }
}
