using UnityEngine;


public class ShowUIOnLevelEnd : MonoBehaviour {
	/// <summary>
	/// These are the UI prefab that will be shown when the game ends
	/// </summary>
	public GameObject victoryUIPrefab;
	public GameObject lossPrefab;
	public string lossLevelName= "GameOver";
	
	void Start()
	{
		if(LevelManager.instance)
		{
			LevelManager.instance.gameResultListeners += OnGameEnded;
		}
	}
  

  void OnDestroy(){
		if(LevelManager.instance){
			LevelManager.instance.gameResultListeners -= OnGameEnded;
		}
	}

	protected void OnGameEnded(bool victory= false)
	{
		if(victory) {
			return;
		}

    GameObject obj= GameObjectUtils.Instantiate(lossPrefab, true);
		
		//Get scene loader in the object or children
		//it prepares the Black and loads the scene.
		UISceneLoader start= obj.GetComponentInChildren<UISceneLoader>();
		if(start!=null)
		{
			start.loadNextScene= victory;
			if(!victory)
			{
				start.sceneName= lossLevelName;
			}
			
			start.LoadScene();
		}
	}
}
