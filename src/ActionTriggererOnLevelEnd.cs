/*
 * Fires its action when a level ends. Depending on useLevel, it listens on LevelManager either for
 * a specific level's end or for a game result. Start subscribes through InitializeAction, and
 * OnDestroy removes both listeners.
 */
using UnityEngine;

public class ActionTriggererOnLevelEnd : ActionTriggerer 
{
	public bool	useLevel = true;
    [HideInInspector, SerializeField]
    public int targetLevel = 10;
	[HideInInspector, SerializeField]
	public bool		victoryOnly = true;
    
    void Start()
    {
        InitializeAction();
    }
    
    public override void InitializeAction()
    {
        base.InitializeAction();
		// Without a LevelManager nothing is subscribed, so the action never fires from here.
		if(LevelManager.instance != null)
		{
			LevelManager.instance.levelEndListeners -= OnLevelDone;
			LevelManager.instance.gameResultListeners -= OnGameEnded;
			if(useLevel)
				LevelManager.instance.levelEndListeners += OnLevelDone;
			else
				LevelManager.instance.gameResultListeners += OnGameEnded;
		}
    }
    
    void OnDestroy()
    {
		if(LevelManager.instance != null)
		{
			LevelManager.instance.levelEndListeners -= OnLevelDone;
			LevelManager.instance.gameResultListeners -= OnGameEnded;
		}
    }
    
    public override void FinalizeAction()
    {
        base.FinalizeAction();
		if(LevelManager.instance != null)
		{
			LevelManager.instance.levelEndListeners -= OnLevelDone;
			LevelManager.instance.gameResultListeners -= OnGameEnded;
		}
    }
    
    public void OnLevelDone(LevelInfo level)
    {
        // targetLevel is compared one below level.id, so the default targetLevel 10 matches a
        // level whose id is 9.
        if(level != null && level.id == (targetLevel - 1))
            Act();   
    }

	public void OnGameEnded(bool victory =false)
	{
		// With victoryOnly set, a loss is ignored, as is a call that relies on the default false
		// argument.
		if(victoryOnly && !victory)
			return;
		Act();
	}
}
