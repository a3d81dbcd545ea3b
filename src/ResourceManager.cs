using UnityEngine;

public class ResourceManager : MonoBehaviour
{
	public delegate void OnResourcesChanged(float goldChange, float totalGold, float manaChange, float totalMana);
	
	public int amountGoldForTime = 100;
	public float amountEnergyForTime = 1.0f;

	public float maxEnergy = 100.0f;

	public OnResourcesChanged resourceListeners;

	
	public int score;
	
	
    /// <summary>
    /// get and set the amount of gold in this manager
    /// </summary>
	public float mGold;
	public float gold
	{
		get { return mGold; }
		set
		{
			if (mGold != value)
			{
				if (resourceListeners != null)
				{
					resourceListeners(value - mGold, Mathf.Max(value, 0.0f), 0.0f, energy);
				}

				mGold = Mathf.Max(value, 0.0f);
			}
		}
	}

    public float energy
    {
        get { return mEnergy; }
        set
        {
			
            if (mEnergy != value)
            {
                if (resourceListeners != null)
                {
                    resourceListeners(0.0f, gold, value - mEnergy, Mathf.Min(Mathf.Max(value, 0.0f), maxEnergy));
                }

                mEnergy = Mathf.Min(Mathf.Max(value, 0.0f), maxEnergy);
			}
        }
    }

    /// <summary>
    /// The amount of energy in this manager
    /// </summary>
    public float mEnergy;
    
    public static ResourceManager instance
	{
		get { return FindObjectOfType<ResourceManager>(); }
	}
	
	void Awake()
	{
		gold = gold; // cheap way to update ui
        energy = energy;
	}
	
	void Start()
	{
		enabled = false;
		if (LevelManager.instance != null)
		{
			LevelManager.instance.startListeners += OnLevelStart;
			LevelManager.instance.sceneEndListeners += OnLevelEnd;
			enabled = LevelManager.instance.hasStarted && !LevelManager.instance.isEnded;
		}
	}

	void OnDestroy()
	{
		if (LevelManager.instance != null)
		{
			LevelManager.instance.startListeners -= OnLevelStart;
			LevelManager.instance.sceneEndListeners -= OnLevelEnd;
		}
    }

	void OnLevelStart(LevelInfo level)
	{
		enabled = true;
	}

	void OnLevelEnd(LevelInfo level)
	{
		enabled = false;
	}

	void Update () 
	{
		gold += amountGoldForTime * Time.deltaTime;
        energy += amountEnergyForTime * Time.deltaTime;
    }

    /// <summary>
    /// Makes the changes to the total resources
    /// </summary>
    /// <param name="goldAmount">The change in the amount of gold in this manager</param>
    /// <param name="manaAmount">The change in the amount of energy in this manager</param>
    public void ChangeResources(float goldAmount, float manaAmount)
	{
		gold += goldAmount;
        energy += manaAmount;
	}
}
