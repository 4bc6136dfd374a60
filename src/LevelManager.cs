/*
 * Tracks where the player is in the four chapter types (names containing "Forms", "Colors",
 * "Numbers" or "Rebuild"), stores that place in PlayerPrefs, and chooses which chapter scene to
 * load. If a chapter is locked and not purchased, it sends the player to the LevelSelection scene
 * with the paywall flag set. The chapter order and the per-chapter stage limits come from
 * AllChaptersInOrder and MaxStageCounts, which must be set before the methods that index them run.
 * Locked chapters arrive through AddLockedChapter. The achievement part keeps two shape lists,
 * available and locked. SetupAchievements fills them once per session and merges shapes saved as a
 * semicolon-separated PlayerPrefs string. IsAchievementStage counts finished stages to decide when
 * a new shape is awarded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;

public class LevelManager : WonderSingletonLazy<LevelManager> {

	/// <summary>
	/// Member names are passed to SceneManager.LoadScene through ToString, so each name must match
	/// a scene name exactly.
	/// </summary>
	public enum GeneralLevel
	{
		LevelSelection = 0,
	}

	//HERE COMES ALL LEVEL SELECTION STUFF
	public int currentStage;
	/// <summary>
	/// Set to true by GameFinished and BackToLevelSelection just before LevelSelection loads;
	/// nothing shown here sets it back to false.
	/// </summary>
	bool comingFromGame;
	/// <summary>
	/// True only after GameFinished with FinishReason.notPaid; BackToLevelSelection clears it.
	/// </summary>
	public bool showPaywallAtSceneStart;
	/// <summary>
	/// Parallel to allChaptersInOrder: AutoLoadNextChapter reads it at the next chapter's index, so
	/// it needs at least as many entries.
	/// </summary>
	public int[] maxStageCounts;
	public int[] MaxStageCounts
	{
		get { return maxStageCounts; }
		set { maxStageCounts = value; }
	}
	/// <summary>
	/// Chapter names in play order. The text before the first underscore is the chapter type, so
	/// "Forms_3" has type "Forms".
	/// </summary>
	string[]allChaptersInOrder;
	public string[] AllChaptersInOrder
	{
		get { return allChaptersInOrder; }
		set { allChaptersInOrder = value; }
	}
	/// <summary>
	/// Only ever added to, so duplicate names can collect; Contains checks are unaffected by them.
	/// </summary>
	List<string> lockedChapters = new List<string>();
	bool alreadyFreeGifted;
	//HERE COMES ACHIEVEMENTS SECTION STUFF
	bool sessionStarted;
	int stagesCount;
	/// <summary>
	/// With 5, IsAchievementStage can award a shape on the 5th, 10th, 15th counted stage and so on.
	/// </summary>
	int achievementInterval = 5;
	List<PuzzleElementSetup.ElementShape> shapesAvailable = new List<PuzzleElementSetup.ElementShape>();
	List<PuzzleElementSetup.ElementShape> lockedShapes = new List<PuzzleElementSetup.ElementShape>();
	/// <summary>
	/// Separator written after every shape name in the saved string, which therefore always ends
	/// with one.
	/// </summary>
	string lineBreak = ";";
	string ppAchievement = "_unlockedShapes";
	string ppFreeAchievement = "_achievedOneFreeGift";

    public int CurrentStage
	{
		get { 
			return currentStage; 
		}
		set { 
			currentStage = value; 
		}
	}

	public bool ComingFromGame
	{
		get { 
			return comingFromGame; 
		}
		set { 
			comingFromGame = value; 
		}
	}



	///////////////////////////////////
	// LEVEL SELECTION STUFF /////////
	/////////////////////////////////
	public void LoadChapterAtStage(GeneralLevel levelToLoad)
	{
		// The enum member name itself is used as the scene name.
		SceneManager.LoadScene(levelToLoad.ToString());
	}

	public void LoadChapterAtStage(string levelToLoad, int stage)
	{
		// Stored before LoadScene so the scene being loaded can read CurrentStage.
		currentStage = stage;

		Debug.Log("Setting CurrentStage At " + stage);
		SceneManager.LoadScene(levelToLoad);
	}

	public void SaveCurrentChapter(string currentChapter)
	{
		// These checks are independent: a name containing several type words is saved under each
		// matching key, and a name containing none saves nothing.
		if(currentChapter.Contains("Forms"))
			PlayerPrefs.SetString("_lastChapterForms", currentChapter);

		if(currentChapter.Contains("Colors"))
			PlayerPrefs.SetString("_lastChapterColors", currentChapter);

		if(currentChapter.Contains("Numbers"))
			PlayerPrefs.SetString("_lastChapterNumbers", currentChapter);

		if(currentChapter.Contains("Rebuild"))
			PlayerPrefs.SetString("_lastChapterRebuild", currentChapter);
	}

	/// <summary>
	/// Resolves the Forms chapter to resume: the saved name, or the first Forms chapter when none
	/// is saved. It always loads at stage 0. A locked chapter is swapped for the next free Forms
	/// chapter unless the full or logic version is owned. The other three AutoLoadLast methods
	/// follow the same steps.
	/// </summary>
	public void AutoLoadLastFormsChapter()
	{
		string lastChapterFormsToLoad = string.Empty;
		int chapternStage = 0;
		if(PlayerPrefs.HasKey("_lastChapterForms"))
		{
			lastChapterFormsToLoad = PlayerPrefs.GetString("_lastChapterForms");
		}
		else
		{
			//First Chapter       
			lastChapterFormsToLoad = ChapterLoadManager.Instance.FirstChapterForms();
			chapternStage = 0;
		}
		// The swap happens unless the full or the logic version is bought.
		if(this.lockedChapters.Contains(lastChapterFormsToLoad))
		{
			if(!IAPController.Instance.IsFullVersionPurchased() && !IAPController.Instance.IsLogicVersionPurchased() )
				lastChapterFormsToLoad = GetNextFreeChapterOfSameType(lastChapterFormsToLoad);
		}

		// An empty name means GetNextFreeChapterOfSameType found no unlocked chapter of this type,
		// so the player goes to the paywall instead.
		if(lastChapterFormsToLoad.Length == 0)
		{
			Debug.LogError("Error - There is no free level!");
			GameFinished(FinishReason.notPaid);
			return;
		}

		LoadChapterAtStage(lastChapterFormsToLoad, chapternStage);
	}
	/// <summary>
	/// Same steps as AutoLoadLastFormsChapter, using the "_lastChapterColors" key and the first
	/// Colors chapter.
	/// </summary>
	public void AutoLoadLastColorsChapter()
	{
		string lastChapterColorsToLoad = string.Empty;
		int chapternStage = 0;
		if(PlayerPrefs.HasKey("_lastChapterColors"))
		{
			lastChapterColorsToLoad = PlayerPrefs.GetString("_lastChapterColors");
		}
		else
		{
			//First Chapter       
			lastChapterColorsToLoad = ChapterLoadManager.Instance.FirstChapterColors();
			chapternStage = 0;
		}
		if(this.lockedChapters.Contains(lastChapterColorsToLoad))
		{
			if(!IAPController.Instance.IsFullVersionPurchased() && !IAPController.Instance.IsLogicVersionPurchased())
				lastChapterColorsToLoad = GetNextFreeChapterOfSameType(lastChapterColorsToLoad);
		}

		if(lastChapterColorsToLoad.Length == 0)
		{
			Debug.LogError("Error - There is no free level!");
			GameFinished(FinishReason.notPaid);
			return;
		}

		LoadChapterAtStage(lastChapterColorsToLoad, chapternStage);
	}
	/// <summary>
	/// Same steps as AutoLoadLastFormsChapter, using the "_lastChapterNumbers" key and the first
	/// Numbers chapter.
	/// </summary>
	public void AutoLoadLastNumbersChapter()
	{
		string lastChapterNumbersToLoad = string.Empty;
		int chapternStage = 0;
		if(PlayerPrefs.HasKey("_lastChapterNumbers"))
		{
			lastChapterNumbersToLoad = PlayerPrefs.GetString("_lastChapterNumbers");
		}
		else
		{
			//First Chapter       
			lastChapterNumbersToLoad = ChapterLoadManager.Instance.FirstChapterNumbers();
			chapternStage = 0;
		}
		if(this.lockedChapters.Contains(lastChapterNumbersToLoad))
		{
			if(!IAPController.Instance.IsFullVersionPurchased() && !IAPController.Instance.IsLogicVersionPurchased())
				lastChapterNumbersToLoad = GetNextFreeChapterOfSameType(lastChapterNumbersToLoad);
		}

		if(lastChapterNumbersToLoad.Length == 0)
		{
			Debug.LogError("Error - There is no free level!");
			GameFinished(FinishReason.notPaid);

			return;
		}

		LoadChapterAtStage(lastChapterNumbersToLoad, chapternStage);
	}
	/// <summary>
	/// Same steps as the other AutoLoadLast methods, except the recreation purchase, not the logic
	/// one, lifts the lock. This matches IsLogicPuzzle treating only Rebuild chapters as non-logic.
	/// </summary>
	public void AutoLoadLastRebuildChapter()
	{
		string lastChapterRebuildToLoad = string.Empty;
		int chapternStage = 0;
		if(PlayerPrefs.HasKey("_lastChapterRebuild"))
		{
			lastChapterRebuildToLoad = PlayerPrefs.GetString("_lastChapterRebuild");
		}
		else
		{
			//First Chapter       
			lastChapterRebuildToLoad = ChapterLoadManager.Instance.FirstChapterRebuild();
			chapternStage = 0;
		}
		if(this.lockedChapters.Contains(lastChapterRebuildToLoad))
		{
			if(!IAPController.Instance.IsFullVersionPurchased() && !IAPController.Instance.IsRecreationVersionPurchased())
				lastChapterRebuildToLoad = GetNextFreeChapterOfSameType(lastChapterRebuildToLoad);
		}

		if(lastChapterRebuildToLoad.Length == 0)
		{
			Debug.LogError("Error - There is no free level!");
			GameFinished(FinishReason.notPaid);
			return;
		}

		LoadChapterAtStage(lastChapterRebuildToLoad, chapternStage);
	}

	/// <summary>
	/// Searches forward from the current chapter, then wraps from the start up to and including it,
	/// for the first unlocked chapter whose name contains the same type. For [A_1, A_2, B_1, A_3]
	/// with current A_2: B_1 is skipped for its type, and A_3 is returned if unlocked; otherwise
	/// A_1 is tried. It returns an empty string when nothing matches.
	/// </summary>
	string GetNextFreeChapterOfSameType(string currentChapter)
	{
		// A name not in the array gives -1, so the forward loop starts at 0 and the wrap-around
		// loop does nothing.
		int currInd = Array.IndexOf(allChaptersInOrder, currentChapter);
		// The name must contain an underscore; without one IndexOf gives -1 and Substring throws
		// ArgumentOutOfRangeException.
		int chapterIndexOfUnderline = currentChapter.IndexOf("_");

		string chapterType = currentChapter.Substring(0, chapterIndexOfUnderline);

		string nextChapter = string.Empty;
		for(int i=currInd+1; i<allChaptersInOrder.Length; i++)
		{
			// A substring match, so any chapter name that merely contains the type text counts as
			// the same type.
			if(allChaptersInOrder[i].Contains(chapterType))
			{
				if(!lockedChapters.Contains(allChaptersInOrder[i]))
				{
					nextChapter = allChaptersInOrder[i];
					break;
				}
			}
		}

		if(nextChapter.Length == 0)
		{
			for(int i=0; i<=currInd; i++)
			{
				if(allChaptersInOrder[i].Contains(chapterType))
				{
					if(!lockedChapters.Contains(allChaptersInOrder[i]))
					{
						nextChapter = allChaptersInOrder[i];
						break;
					}
				}
			}
		}

		return nextChapter;	
	}

	/// <summary>
	/// Marks the chapter with key name + "_onceFinished" set to 1; this class never reads that key.
	/// </summary>
	public void SetCurrentAsOnceFinished(string currentChapter)
	{
		PlayerPrefs.SetInt(currentChapter + "_onceFinished", 1);
	}

	/// <summary>
	/// Full version unlocks every chapter, logic version unlocks every non-Rebuild chapter, and
	/// recreation version unlocks Rebuild chapters.
	/// </summary>
	bool NextChapterPurchased(string _name)
	{
		if(IAPController.Instance.IsFullVersionPurchased()) return true;
		if(IAPController.Instance.IsLogicVersionPurchased() && IsLogicPuzzle(_name)) return true;
		if(IAPController.Instance.IsRecreationVersionPurchased() && !IsLogicPuzzle(_name)) return true;

		return false;
	}

	/// <summary>
	/// Any name without "Rebuild" counts as a logic puzzle.
	/// </summary>
	bool IsLogicPuzzle(string _name)
	{
		if(_name.Contains("Rebuild"))
			return false;

		return true;
	}

	/// <summary>
	/// Moves to the chapter after currentChapter in allChaptersInOrder. Past the end, or when that
	/// chapter is not purchased, it goes to the paywall. When the chapter type changes, a coloured
	/// circle achievement is shown before loading. Otherwise the next chapter loads directly.
	/// Nothing happens while allChaptersInOrder is null.
	/// </summary>
	public void AutoLoadNextChapter(string currentChapter)
	{
		if (allChaptersInOrder != null) 
		{
			int indCurrChap = Array.IndexOf (allChaptersInOrder, currentChapter);
			int nextIndNewChap = indCurrChap + 1;

			if (nextIndNewChap >= allChaptersInOrder.Length) 
			{	
				// Only a full-version owner without the recreation purchase reaches the else
				// branch, which shows an achievement and restarts at the first chapter.
				if(IAPController.Instance.IsRecreationVersionPurchased() || !IAPController.Instance.IsFullVersionPurchased())
				{
					// If no free chapter exists this saves an empty string, which matches no type
					// word, so no last chapter is recorded.
					SaveCurrentChapter(GetNextFreeChapterOfSameType(currentChapter));
					GameFinished(FinishReason.notPaid);
				}
				else
				{
					// A blue circle with Forms chapter sprites; when InitiateAchievement finishes,
					// its callback loads chapter 0 at stage 0.
					GameObject achievement = PuzzleElementFactory.Instance.GetElement( new PuzzleElementSetup { shape = PuzzleElementSetup.ElementShape.circle }, true);
					PuzzleElementFactory.Instance.SetChapterSprites(achievement, ChapterButtonsType.forms, 0.3f, 0.5f);
					PuzzleElementFactory.Instance.SetMaterialValsByColorKey3D(achievement.GetComponentInChildren<MeshRenderer>().material, PuzzleElementSetup.ElementColor.blue);
					PuzzleSceneManager.Instance.InitiateAchievement(false, achievement, delegate() {
						this.LoadChapterAtStage(allChaptersInOrder[0], 0);
					});
				}

				return;
			}

			string nextChapter = allChaptersInOrder[nextIndNewChap];

			if(!NextChapterPurchased(nextChapter))
			{
				// Saves the locked chapter as the last one of its type, so the matching
				// AutoLoadLast method starts from it next time.
				SaveCurrentChapter(nextChapter);
				GameFinished(FinishReason.notPaid);
				return;
			}

			int stage = 0;
			// Both paths leave stage at 0, so a saved "_currentStage" value never changes where
			// the next chapter starts. maxStageCounts is read only when that key exists.
			if(PlayerPrefs.HasKey(nextChapter + "_currentStage") && PlayerPrefs.GetInt(nextChapter + "_currentStage") < maxStageCounts[nextIndNewChap]) 
			{
				stage = 0;
			}

			// Same underscore precondition as in GetNextFreeChapterOfSameType.
			int chapterIndexOfUnderline = currentChapter.IndexOf("_");
			string chapterType = currentChapter.Substring(0, chapterIndexOfUnderline);

			// The type changes here. Forms maps to blue, Colors to orange, Numbers to green and
			// Rebuild to red. A name matching none keeps ChapterButtonsType.none and the default
			// colour.
			if(!allChaptersInOrder[nextIndNewChap].Contains(chapterType))
			{
				ChapterButtonsType ctype = ChapterButtonsType.none;
				var element = new PuzzleElementSetup { shape = PuzzleElementSetup.ElementShape.circle };

				if(nextChapter.Contains("Forms"))
				{
					ctype = ChapterButtonsType.forms;
					element.color = PuzzleElementSetup.ElementColor.blue;
				}
				else if(nextChapter.Contains("Colors"))
				{
					ctype = ChapterButtonsType.colors;
					element.color = PuzzleElementSetup.ElementColor.orange;
				}
				else if(nextChapter.Contains("Numbers"))
				{
					ctype = ChapterButtonsType.numbers;
					element.color = PuzzleElementSetup.ElementColor.green;
				}
				else if(nextChapter.Contains("Rebuild"))
				{
					ctype = ChapterButtonsType.rebuild;
					element.color = PuzzleElementSetup.ElementColor.red;
				}

				GameObject achievement = PuzzleElementFactory.Instance.GetElement(element, true);
				PuzzleElementFactory.Instance.SetChapterSprites(achievement, ctype, 0.3f, 0.5f);
				PuzzleSceneManager.Instance.InitiateAchievement(false, achievement, delegate() {
					this.LoadChapterAtStage(nextChapter, stage);
				});
			}
			else
			{
				LoadChapterAtStage(nextChapter, stage);
			}
		}

	}

	/// <summary>
	/// Writes under name + "_currentStage", the key AutoLoadNextChapter checks.
	/// </summary>
	public void UpdateProgress(string currentChapter, int value)
	{
		Debug.Log("Saving Stage Value: " + value);
		PlayerPrefs.SetInt(currentChapter + "_currentStage", value);
	}

	public void ResetProgress(string currentChapter)
	{
		Debug.Log("Reset Progress Called");

		// Clears the in-memory stage as well as the saved one.
		CurrentStage = 0;
		PlayerPrefs.SetInt(currentChapter + "_currentStage", 0);
	}

	public void LoadChapterPerParentButton(string _chapterToLoad, int _stageToLoad)
	{
		// A name not in the array gives -1, and the indexing below then throws
		// IndexOutOfRangeException.
		int chapterInd = Array.IndexOf(allChaptersInOrder, _chapterToLoad);

		LoadChapterAtStage(allChaptersInOrder[chapterInd], _stageToLoad);
	}

	/// <summary>
	/// Resets the stage, marks the return as coming from a game, and shows the paywall only for
	/// notPaid before loading LevelSelection.
	/// </summary>
	void GameFinished(FinishReason reason)
	{
		CurrentStage = 0;
		comingFromGame = true;
		showPaywallAtSceneStart = reason == FinishReason.notPaid;
		SceneManager.LoadScene("LevelSelection");
	}

	public void BackToLevelSelection()
	{
		CurrentStage = 0;
		comingFromGame = true;
		showPaywallAtSceneStart = false;
		SceneManager.LoadScene("LevelSelection");
	}

	public void AddLockedChapter(string chapterName)
	{
		lockedChapters.Add(chapterName);
	}

	/// //////////////////////
	/// ACHIEVEMENT SECTION
	/// /////////////////////

	public PuzzleElementSetup.ElementShape[] LockedShapes
	{	

		// Returns a copy, so callers cannot change the locked list.
		get { return lockedShapes.ToArray(); }
	}



	public void SetupAchievements()
	{
		// The guard prevents a second fill, which would duplicate entries, because the setup
		// methods only Add. Defaults go in first so saved unlocks can be moved out of the locked
		// list.
		if(!sessionStarted)
		{
			SetupAvailableShapes();
			SetupLockedShapes();
			AddPlayerAvailableShapes();

			if(!PlayerPrefs.HasKey(ppFreeAchievement))
			{
				PlayerPrefs.SetInt(ppFreeAchievement, 0);
			}

			Debug.Log("Unlocked Shapes: " + PlayerPrefs.GetString(ppAchievement));			
			Debug.Log("Session Started");

			sessionStarted = true;
		}

	}

	/// <summary>
	/// Rebuilds only the defaults; saved unlocks are not re-merged, because SetupAchievements skips
	/// setup once sessionStarted is true.
	/// </summary>
	public void ResetAchievements()
	{
		shapesAvailable.Clear();
		lockedShapes.Clear();
		SetupAvailableShapes();
		SetupLockedShapes();
	}

	/// <summary>
	/// The five shapes every player starts with.
	/// </summary>
	void SetupAvailableShapes()
	{
		shapesAvailable.Add(PuzzleElementSetup.ElementShape.square);
		shapesAvailable.Add(PuzzleElementSetup.ElementShape.triangle);
		shapesAvailable.Add(PuzzleElementSetup.ElementShape.ring);
		shapesAvailable.Add(PuzzleElementSetup.ElementShape.star);
		shapesAvailable.Add(PuzzleElementSetup.ElementShape.cube);
	}

	/// <summary>
	/// The nineteen shapes that start locked and are handed out by AddUnlockedShapes.
	/// </summary>
	void SetupLockedShapes()
	{
		lockedShapes.Add(PuzzleElementSetup.ElementShape.bridge);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.circle);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.cloud);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.corner5);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.moon);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.pyramide);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.heart);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.iceCream);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.xShape);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.cylinder);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.quader);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.square3x1);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.sun);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.triangle90D);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.circleHalf);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.nut);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.cone);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.circleQuarter);
		lockedShapes.Add(PuzzleElementSetup.ElementShape.squareHole);
	}

	/// <summary>
	/// add unlocked shapes from PP string
	/// </summary>
	void AddPlayerAvailableShapes()
	{		
		if(PlayerPrefs.HasKey(ppAchievement))
		{
			Debug.Log("reading save line achievements");
			string elements = PlayerPrefs.GetString(ppAchievement);
			// The trailing separator yields an empty last piece, which the length check below
			// skips.
			string[] arrayElements = elements.Split(lineBreak.ToCharArray());

			foreach (string shapeName in arrayElements)
			{
				// Enum.Parse throws ArgumentException for a name that is not an ElementShape
				// member.
				if(shapeName.Length > 2)
				{	
					PuzzleElementSetup.ElementShape shape = (PuzzleElementSetup.ElementShape) Enum.Parse(typeof(PuzzleElementSetup.ElementShape), shapeName);
					
					// Only shapes still in the locked list move over; names already available, or
					// in neither list, are ignored.
					if(!shapesAvailable.Contains(shape))
					{
						if(lockedShapes.Contains(shape))
						{
							shapesAvailable.Add(shape);
							lockedShapes.Remove(shape);
						}
					}
				}
			}			
		}
		else
		{
			Debug.Log("creating new save line achievements");
			// On first run this saves the defaults as "square;triangle;ring;star;cube;".
			string save = string.Empty;
			foreach (PuzzleElementSetup.ElementShape shape in shapesAvailable)
			{
				save += shape.ToString() + lineBreak;
			}
			PlayerPrefs.SetString(ppAchievement, save);
		}
	}

	/// <summary>
	/// add unlocked shape and save all available shapes
	/// </summary>
	/// <param name="shapeToAdd">Shape to add.</param>
	public void AddUnlockedShapes(PuzzleElementSetup.ElementShape shapeToAdd)
	{
		// The list changes only if the shape is currently locked, but the whole available list is
		// rewritten to PlayerPrefs on every call.
		if(!shapesAvailable.Contains(shapeToAdd))
		{
			if(lockedShapes.Contains(shapeToAdd))
			{
				shapesAvailable.Add(shapeToAdd);
				lockedShapes.Remove(shapeToAdd);
			}
		}

		string save = string.Empty;
		foreach (PuzzleElementSetup.ElementShape shape in shapesAvailable)
		{
			save += shape.ToString() + lineBreak;
		}		
		PlayerPrefs.SetString(ppAchievement, save);
	}

	/// <summary>
	/// Increments stagesCount on every call, so call it exactly once per finished stage. On the 5th
	/// call, 5 % 5 == 0 and locked shapes remain, so the interval arrives; calls 1 to 4 return
	/// false.
	/// </summary>
	public bool IsAchievementStage()
	{
		this.stagesCount += 1;

		int hasGottenFreeAchievement = PlayerPrefs.GetInt(ppFreeAchievement);
		bool returnBool = false;
		bool intervalArrived = (this.stagesCount % this.achievementInterval == 0) && this.stagesCount > 2 && lockedShapes.Count > 0;

		// Owners of the full version or a package qualify at every interval; anyone else qualifies
		// only while the free reward is unused.
		bool fitsToCondition = IAPController.Instance.IsFullVersionPurchased() || IAPController.Instance.OnePackagePurchased() ||
								(!IAPController.Instance.IsFullVersionPurchased() && hasGottenFreeAchievement == 0);

		if(intervalArrived && fitsToCondition)
		{
			returnBool = true;

			// Marks the single free reward as used, so later intervals need a purchase.
			if(!IAPController.Instance.IsFullVersionPurchased())
				PlayerPrefs.SetInt(ppFreeAchievement, 1);
		}

		return returnBool;
	}
}
