/*
 * Places one level marker on the world map. On Start it spawns a LevelSelect from a prefab under
 * itself, decides whether the level is locked, and passes the lock state, star counts and chest
 * state to it while setting the path-dot sprites. Unlocking depends on the previous level's
 * completion and stars, the player's total unlocked stars, an optional MapLock near this position
 * and, for level 1, a tutorial flag. When the player returns from the level last started, a
 * coroutine replays the newly earned stars with particles; OnDisable finishes it instantly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelSelectPosition : MonoBehaviour
{
    /// <summary>
    /// The level select to instantiate in the position.
    /// </summary>
    public GameObject levelSelectItem = null;
	
	/// <summary>
	/// The sprites.
	/// </summary>
	public Sprite dotLockSprite = null;
	public Sprite dotUnlockSprite = null;
	/// <summary>
	/// Every UI2DSprite under this object, inactive ones included, collected at the top of Start.
	/// On the first Start this runs before the LevelSelect child exists, so that child's sprites
	/// are left out; a later Do_Start includes them.
	/// </summary>
	UI2DSprite[] dotsUnlockList = null;
	
	/// <summary>
	/// The level number.
	/// </summary>
	public int LevelNumber = -1;
	
	/// <summary>
	/// The is boss.
	/// </summary>
	public bool IsBoss = false;
	
	/// <summary>
	/// The prev stars req to unlock.
	/// </summary>
	public int prevStarsReqToUnlock = 0;

	/// <summary>
	/// The all stars count needed to unlock this level
	/// </summary>
	public int allStarsReqToUnlock = 0;
	
	/// <summary>
	/// The level select.
	/// </summary>
	LevelSelect levelSelect = null;

	/// <summary>
	/// Compared with MapSelectorsContainer.OpenWorldIndex, so star sounds play only for the world
	/// currently open.
	/// </summary>
	public int WorldIndex = -1;
	
	/// <summary>
	/// TMP TEST VARIABLE
	/// </summary>
	public bool forceLock = false;
	
	/// <summary>
	/// TMP TEST VARIABLE
	/// </summary>
	public bool forceUnlock = false;
	
	/// <summary>
	/// Cached total of unlocked stars, where -1 means not yet read. IsLocked fetches it once, so
	/// later changes are not seen by this instance.
	/// </summary>
	int allStars = -1;
	/// <summary>
	/// True while Do_PlayStarsParticle runs. OnDisable uses it to finish the animation and destroy
	/// the particles listed in particleStarsList.
	/// </summary>
	bool isStarsAnimRunning = false;
	
	List<GameObject> particleStarsList = new List<GameObject>();

	// Use this for initialization
	void Start () 
	{
		dotsUnlockList = GetComponentsInChildren<UI2DSprite>(true);
		
		// The LevelSelect is created only once; Do_Start reruns the rest of Start against the same
		// instance.
		if(levelSelect == null)
		{
			levelSelect = NGUITools.AddChild(this.gameObject, levelSelectItem).GetComponent<LevelSelect>();
			
			int lastDungeonId = ASingleton<GameManager>.Instance.lastDungeonId;
			
			// Only the marker of the level last started animates, and only if the completed quest
			// count grew. For example, 5 recorded and 7 now plays 2 stars and stores 7, so the
			// animation does not repeat.
			if(lastDungeonId == LevelNumber)
			{
				//can animate starts appearence
				int newStarsCnt = MonoBehaviourSingleton<PersistenceData>.Instance.GetCompletedQuestsCount();
				if(ASingleton<GameManager>.Instance.lastStarsCount < newStarsCnt)
				{
					//play anim
					StartCoroutine("Do_PlayStarsParticle", newStarsCnt - ASingleton<GameManager>.Instance.lastStarsCount);
					ASingleton<GameManager>.Instance.lastStarsCount = newStarsCnt;
					
				}
				
			}
			
		}
		

		
		levelSelect.SetLevelNumber(LevelNumber);
		
		DungeonSO dungeon = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.dungeonManager.GetDungeon(LevelNumber);
		
		// Without a dungeon, the marker keeps its level number, but lock, stars and chests are not
		// set.
		if(dungeon == null)
		{
			Debug.LogError("No dungeon in dungeonManager with index: "+ LevelNumber);
			return;
		}
		
		bool isLocked = IsLocked();
		
		levelSelect.SetLock(isLocked, IsBoss);

		int starsCnt = dungeon.GetCompletedQuestsCount(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.questPresets);
		
		int questsCount = dungeon.GetQuestCount();
		
		levelSelect.SetStarsCount(starsCnt, questsCount);
		
		
		for(int i = 0; i < dotsUnlockList.Length; i++)
		{
			dotsUnlockList[i].sprite2D = (isLocked == true? dotLockSprite: dotUnlockSprite);
		}

		levelSelect.RefreshChests();
	}


    /// <summary>
    /// Shows any stars the interrupted animation had hidden and destroys the particles still
    /// listed. The null check skips particles their DestroyTime already removed.
    /// </summary>
    private void OnDisable()
    {
        if (isStarsAnimRunning)
        {
            isStarsAnimRunning = false;
            UpdateStarsInstant();
            while (particleStarsList.Count>0)
            {
                int listCount = particleStarsList.Count;
                int lastElement = listCount-1;
                GameObject particle = particleStarsList[lastElement];
                if (particle)
                {
                    DestroyImmediate(particle);
                }
                particleStarsList.RemoveAt(lastElement);
            }
        }
    }

    /// <summary>
    /// Does nothing until Start has created the LevelSelect.
    /// </summary>
    public void Hax_Unlock()
    {
        if(levelSelect)
        {
            forceUnlock = true;
            forceLock = false;
            bool isLocked = IsLocked();
            levelSelect.SetLock(isLocked, IsBoss);
        }
    }
	
	public void RefreshChests()
	{
		if(levelSelect)
		{
			levelSelect.RefreshChests();
		}
	}

	/// <summary>
	/// TMP! do not use it while game that works! it was called to initilize levels unlock status after reset...
	/// </summary>
	public void Do_Start()
	{
		Start();
	}
	
	/// <summary>
	/// Determines whether this level position is locked to be played.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is locked; otherwise, <c>false</c>.
	/// </returns>
	public bool IsLocked()
	{
		// Checks run in order. A missing dungeon is locked; no previous dungeon (e.g. level 0) is
		// unlocked. Level 1 with tutorials enabled follows forceUnlock, then forceLock, then stays
		// locked until tutorial flag 2 is saved. Otherwise the level unlocks if it is not
		// force-locked and every requirement holds; failing that, forceUnlock still unlocks it.
		// For example, with prevStarsReqToUnlock 2 and 1 previous star, the level is locked.
		if(allStars == -1)
		{
			allStars = MonoBehaviourSingleton<PersistenceData>.Instance.CheckUnlockedStarsCount();
		}

		
		DungeonSO dungeon	= MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.dungeonManager.GetDungeon(LevelNumber);

		if(dungeon == null)
		{
			Debug.LogError("No dungeon in dungeonManager with index: "+ LevelNumber);
			return true; //means locked
		}
		
		DungeonSO prevDungeon = LevelNumber > 0 ? MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.dungeonManager.GetDungeon(LevelNumber - 1) : null;
		
        bool canBeUnlocked = true;
		// The MapLock is searched among the parent's children, including inactive ones. It is not
		// consulted for the no-previous-dungeon or level 1 tutorial cases, which return first.
		MapLock mapLock = transform.parent.GetComponentInChildren<MapLock>(true);
		if(mapLock)
		{
            if(!mapLock.CanBeUnlocked())
            {
                canBeUnlocked = false;
            }
		}

        if(prevDungeon == null)
        { //it is level 1 case
            return false;
        }

		bool prevLevelComplete	= MonoBehaviourSingleton<PersistenceData>.Instance.GetDungeonCompleteValue(LevelNumber - 1);
		int prevStars 			= prevDungeon.GetStarsCount(null, MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.questPresets);
				
		//show first tutorial then the first level
		if(LevelNumber == 1 && !ASingleton<GameManager>.Instance.disableTutorials)
		{
			if(forceUnlock)
				return false;
			
			if(forceLock)
				return true;
			
			bool tutorialOne = MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(2);
			return !tutorialOne;
		}
		
		if(forceLock == false && prevLevelComplete && prevStars >= prevStarsReqToUnlock && allStars >= allStarsReqToUnlock && canBeUnlocked)
			return false;
		
		if(forceUnlock)
			return false;
		
		
		return true;
	}

    /// <summary>
    /// The first yield lets the rest of Start, including SetStarsCount, run before the stars are
    /// read. For example, with stars 0–2 active and newStars 2, slots 2 and 1 are hidden; after 0.5
    /// s they reappear 0.25 s apart, each with a particle destroyed after 3 s. Out-of-range indices
    /// are skipped.
    /// </summary>
    private IEnumerator Do_PlayStarsParticle(int newStars)
    {
        MapSelectorsContainer mapSelectorsContainer = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.viewMap.GetComponentInChildren<MapSelectorsContainer>(true);

        isStarsAnimRunning = true;
        yield return null;

        int lastActiveStar = -1; //last star 0,1,2
        for (int i = 0; i < levelSelect.stars.Length; i++)
        {
            GameObject star = levelSelect.stars[i];
            if (star)
            {
                if (star.activeSelf)
                {
                    lastActiveStar = i;
                }
            }
        }

        if (lastActiveStar < 0)
        {
            isStarsAnimRunning = false;
            yield break;
        }

        for (int i = lastActiveStar; i >= lastActiveStar - (newStars - 1); i--)
        {
            if (levelSelect.stars.Length > i && i >= 0)
            {
                GameObject star = levelSelect.stars[i];
                if (star)
                {
                    if (star.activeSelf)
                    {
                        star.GetComponent<UI2DSprite>().enabled = false;
                    }
                }
            }
        }

        yield return new WaitForSeconds(0.5f);

        GameObject particleStars = null;

        for (int i = lastActiveStar - (newStars - 1); i < lastActiveStar + 1; i++)
        {
            if (levelSelect.stars.Length > i && i >= 0)
            {
                GameObject star = levelSelect.stars[i];
                if (star)
                {
                    if (star.activeSelf)
                    {
                        star.GetComponent<UI2DSprite>().enabled = true;
                        particleStars = NGUITools.AddChild(levelSelect.gameObject, levelSelect.particleStars);
                        particleStars.transform.position = star.transform.position;
                        particleStars.SetActive(true);
                        particleStars.AddComponent<DestroyTime>().afterTime = 3f;

                        particleStarsList.Add(particleStars);

                        yield return new WaitForSeconds(0.25f);

                        // PlayStar gets a 1-based slot number.
                        if (mapSelectorsContainer.OpenWorldIndex == WorldIndex)
                        {
                            MonoBehaviourSingleton<SndManager>.Instance.PlayStar(i + 1);
                        }
                    }
                }
            }
        }
        isStarsAnimRunning = false;
        particleStarsList.Clear();
    }

    /// <summary>
    /// Re-enables the sprite of every active star, undoing the hiding done by the animation.
    /// </summary>
    private void UpdateStarsInstant()
    {
        for(int i=0; i < levelSelect.stars.Length; i++)
        {
            GameObject star = levelSelect.stars[i];
            if(star)
            {
                if(star.activeSelf)
                {
                    star.GetComponent<UI2DSprite>().enabled = true;
                }
            }
        }
    }
}
