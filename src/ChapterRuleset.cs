/*
 * Builds the data for one puzzle stage and hands it to a StageGenerator instance. Generate applies
 * the difficulty's counts, then creates one stage element per difficulty step (Easy 1 up to Unfair
 * 4) and puts matchCount copies of each into the drag list. It then appends near-miss and
 * unrelated wrong drag elements. Rebalancing passes flip sizes or colours, and ForceShape and
 * Achievement may replace or reshape the result before DeployObjects runs. usedShapes, usedColors
 * and usedNumbers are shared by all helpers: the Safe* pickers avoid what they hold, while the
 * GetUsed* pickers draw from them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class ChapterRuleset : MonoBehaviour {
	/// <summary>
	/// numbers chapters give elements a value and use the value-based wrong-piece rules, colors
	/// chapters also run UnbalanceStageColors, and any other type leaves every value at 0.
	/// </summary>
	[SerializeField]
	private ChapterButtonsType gameType;

    private PuzzleSceneManager.DraggingMode draggingMode;

	[SerializeField]
	private Difficulty difficulty;
	/// <summary>
	/// Generate maps these to numericDifficultyValue 1 to 4, which is also how many stage elements
	/// CreateStageElementsData builds.
	/// </summary>
	private enum Difficulty {
        Easy,
        Medium,
        Hard,
        Unfair,
    }
	//STAGE CHANGE VALUES
 	private int matchCount;

    /// <summary>
    /// The difficulty setters clamp this field in place (Easy at most 2, Medium and Hard at most 1,
    /// Unfair 0 when non-negative), so the clamp persists across later Generate calls.
    /// </summary>
    [SerializeField]
    private int wrongAmount;

    //Possibility for StageCount change
    private int stageCount;
    private int matchElementsAmount;
    private int onStageElementsAmount;
    private bool sameValuesPossible;
    private bool upsideDownPossible;
    private bool wallsPossible;
    /// <summary>
    /// When positive it replaces the difficulty's default stageCount; Achievement raises it, and
    /// the raised value stays in the field for later builds.
    /// </summary>
    [SerializeField] private int forceStageSize = -1;



    [SerializeField]
    private bool allColorsEqual;

    [SerializeField]
    private bool allFormsEqual;

    [SerializeField]
    private bool allValuesEqual;

    /// <summary>
    /// Gates random sizes in CreateStageElementsData and most of the size-flipping rebalancing and
    /// wrong-piece steps.
    /// </summary>
    [SerializeField]
    private bool differentSizesPossible = true;


    /// <summary>
    /// Numbers run from 1 to maxCountTo inclusive; with 5, values are 1 to 5, and once all five are
    /// in usedNumbers SafeNumber falls back to a repeat.
    /// </summary>
    [RangeAttribute(3,8)]
    [SerializeField]
    private int maxCountTo = 5; //sets the max count in register
    //MEDIUM
    //Change: Match Amount up to 2, to match color or shape
    //      DifferentSizes Possible, if not allColorEqual + allInFormEqual
    //HARD
    //      Match Amount up to 2 with wrong color or wrong shape
    //UNFAIR
    //      Match Amount up to 3 with wrong color, wrong shape

    //CustomizedGenerating
    [RangeAttribute(0,10)]
    public int wallsChance;

    /// <summary>
    /// ForceShape checks entries in order, and the first whose stageNumber equals the scene's
    /// current stage wins.
    /// </summary>
    [HideInInspector]
    public List<ForceElementShapeAt> shapeForceList = new List<ForceElementShapeAt>();

    private float diffSizeRange =0.40f;
    private float diffFormsRange = 0.67f;
    private float diffColorRange = 1.0f;
    /// <summary>
    /// Compared with the same 0..10 roll as wallsChance, so 5 requests upside-down in 5 of 11
    /// builds.
    /// </summary>
    private int upsideDownChance = 5;

    /// <summary>
    /// Per-build count of unrelated wrong pieces. It starts as wrongAmount, then
    /// GenerateWrongElements adds the matches it did not turn into near misses, or sets it to 0
    /// when it made three near misses.
    /// </summary>
    private int currentWrongAmount;

    //Container for all used shapes and colors in the puzzle, for calculating if new random items used were already used in puzzle
    public List<PuzzleElementSetup.ElementShape> usedShapes = new List<PuzzleElementSetup.ElementShape>();
    /// <summary>
    /// ResetData seeds this with random, white and black, and entries may repeat.
    /// </summary>
    public List<PuzzleElementSetup.ElementColor> usedColors = new List<PuzzleElementSetup.ElementColor>();
    /// <summary>
    /// Numbers already placed; GetUsedNumber removes the one it hands out.
    /// </summary>
    private List<int> usedNumbers = new List<int>();
    /// <summary>
    /// Shapes no random picker may return: the level's locked shapes plus square4x1. Generate
    /// rebuilds it on each call.
    /// </summary>
    public List<PuzzleElementSetup.ElementShape> excludeShapesList = new List<PuzzleElementSetup.ElementShape>();

    //Container for all elements on stage (puzzleElementSetups).
    public List<Element> stageElements  = new List<Element>();
    /// <summary>
    /// Holds matchCount copies of each stage element in stage order, then the near-miss pieces,
    /// then the unrelated ones. Several passes find a stage element's copies by struct equality.
    /// </summary>
    public List<Element> dragElements  = new List<Element>();

    private GameObject stageGenerator;

    private LevelManager levelManager;
    
    private PuzzleElementSetup.ElementShape[] wideShapes = new PuzzleElementSetup.ElementShape[] { PuzzleElementSetup.ElementShape.bridge, PuzzleElementSetup.ElementShape.quader, PuzzleElementSetup.ElementShape.square3x1 };

    /// <summary>
    /// Only Achievement reads this, and it skips the locked-shape swap when the flag is set.
    /// </summary>
    private bool firstStage;

    //IF enabled, the last generate element will fit the first stage element in the color AND the value
    [SerializeField]
    private bool lastNumbersStage;

    private PuzzleElementSetup.ElementShape solidShape;
    private PuzzleElementSetup.ElementColor solidColor;

    private PuzzleElementSetup.ElementSize solidSize;

    //Converter to teach the ruleset how difficult the ruleset should be, if currently easy, it will return 1...
    private int numericDifficultyValue;

#region Properties
    /// <summary>
    /// Drag copies per stage element: 1 on Easy, 2 on Medium and Hard, 3 on Unfair.
    /// </summary>
    public int MatchCount { get { return matchCount; } }
    /// <summary>
    /// The difficulty setter picks 5, 7, 7 or 9 unless forceStageSize is positive, and Achievement
    /// can raise it.
    /// </summary>
    public int StageCount { get { return stageCount; } }

#endregion

    /// <summary>
    /// The generator must be instantiated before ResetData, because ResetData clears its stage
    /// through it.
    /// </summary>
    private void Awake() {
        stageGenerator = (GameObject)Instantiate(Resources.Load("singletons/StageGenerator"));
        levelManager = LevelManager.Instance;
        ResetData();
    }

    /// <summary>
    /// Records whether this is the first stage, which only changes Achievement's behaviour, then
    /// builds.
    /// </summary>
    public void Generate(bool _firstStage) {
        firstStage = _firstStage;
        Generate();
    }

    /// <summary>
    /// Each call rebuilds from scratch. The level's locked shapes become the exclusion list and the
    /// difficulty setter fixes the counts. currentWrongAmount is then reset from wrongAmount before
    /// CreateStageElementsData builds and deploys the result.
    /// </summary>
    public void Generate() {
        draggingMode = PuzzleSceneManager.Instance.DraggingType;

        excludeShapesList = levelManager.LockedShapes.ToList();
        switch(difficulty) {
            case Difficulty.Easy:
                SetGeneralEasyValues();
                numericDifficultyValue = 1;
                break;
            case Difficulty.Medium:
                SetGeneralMediumValues();
                numericDifficultyValue = 2;
                break;
            case Difficulty.Hard:
                SetGeneralHardValues();
                numericDifficultyValue = 3;
                break;
            case Difficulty.Unfair:
                SetGeneralUnfairValues();
                numericDifficultyValue = 4;
                break;
        }
        // Read after the setter so the clamped wrongAmount, including Medium's rolled value, is
        // the one used.
        currentWrongAmount = wrongAmount;
        
        CreateStageElementsData(false);
    }
    #region GeneralValueCalculators

    private void SetGeneralEasyValues() {
        if(forceStageSize > 0) {
            stageCount = forceStageSize;
        } else {
            stageCount = 5;
        }
        matchCount = 1;
        if(wrongAmount >= 2) {
            wrongAmount = 2;
        }
        matchElementsAmount = 1;
        onStageElementsAmount = 1;
        wallsPossible = false;
    }

    private void SetGeneralMediumValues() {
        matchCount = 2;
        if(wrongAmount >= 1) {
            wrongAmount = 1;
        }
        // wrongAmount is at most 1 here, so for a starting 0 the roll gives 0 or 1. Storing it
        // back into wrongAmount means that once it becomes 1 it stays 1 for later calls.
        currentWrongAmount = wrongAmount + Random.Range(0,2);
        if(currentWrongAmount >= 1) {
            currentWrongAmount = 1;
        }
        wrongAmount = currentWrongAmount;
        if(forceStageSize > 0) {
            stageCount = forceStageSize;
        } else {
            stageCount = 7;
        }
        matchElementsAmount = 2;
        onStageElementsAmount = 2;
        wallsPossible = true;
    }

    private void SetGeneralHardValues() {
        matchCount = 2;
        if(wrongAmount >= 1) {
            wrongAmount = 1;
        }
        if(forceStageSize > 0) {
            stageCount = forceStageSize;
        } else {
            stageCount = 7;
        }
        matchElementsAmount = 2;
        onStageElementsAmount = 3;
        wallsPossible = true;
    }
    
    private void SetGeneralUnfairValues() {
        matchCount = 3;
        // Any non-negative wrongAmount becomes 0, so on Unfair unrelated pieces come only from
        // GenerateWrongElements' counter.
        if(wrongAmount >= 0) {
           wrongAmount = 0; 
        }
        if(forceStageSize > 0) {
            stageCount = forceStageSize;
        } else {
            stageCount = 9;
        }
        matchElementsAmount = 3;
        onStageElementsAmount = 4;
        wallsPossible = true;
    }

#endregion
#region CreationOfPuzzleData

    /// <summary>
    /// Clears the per-build lists and the deployed stage. The seeds keep random, white, black and
    /// square4x1 out of the Safe* pickers. square4x1 also goes into excludeShapesList, which
    /// Generate rebuilds, so it is added again on every build.
    /// </summary>
    private void ResetData() {
        usedShapes.Clear();
        usedColors.Clear();
        usedNumbers.Clear();
        stageElements.Clear();
        dragElements.Clear();
		stageGenerator.GetComponent<StageGenerator>().ClearStage();
        upsideDownPossible = false;
        usedColors.Add(PuzzleElementSetup.ElementColor.random);
        usedColors.Add(PuzzleElementSetup.ElementColor.white);
        usedColors.Add(PuzzleElementSetup.ElementColor.black);
        excludeShapesList.Add(PuzzleElementSetup.ElementShape.square4x1);
        usedShapes.Add(PuzzleElementSetup.ElementShape.square4x1);
    }

    /// <summary>
    /// testing only skips the final DeployObjects call and leaves the lists filled. Sizes and
    /// colours are rebalanced before wrong pieces exist, so those passes rewrite only stage
    /// elements and their copies. ForceShape and Achievement run last and can replace the finished
    /// lists.
    /// </summary>
    private void CreateStageElementsData(bool testing) {
        ResetData();
        // One 0..10 roll serves both walls and upside-down, so they are linked: with wallsChance
        // 7, any roll below 5 both requests upside-down and allows walls.
        var roll = Random.Range(0,11);
        if(allFormsEqual) {
            solidShape = GetRandomShape();
        }
        if(allColorsEqual) {
            solidColor =  GetRandomColor();
        }
        // Drawn every build but used only when allValuesEqual is set.
        var solidValue = GetRandomValue();
        // Builds numericDifficultyValue stage elements, for example 3 on Hard.
        for(int i= 0;i < numericDifficultyValue;i++) {
            PuzzleElementSetup.ElementShape shape;
            PuzzleElementSetup.ElementColor color;
            PuzzleElementSetup.ElementSize size;
            int value = 0;
            // STAGE CREATION
            if(differentSizesPossible) {
                size = GetRandomSize();
            } else {
                size = solidSize;
            }
            if(allFormsEqual) {
                shape = solidShape;
            } else {
                // Each new shape and colour is recorded so later elements and later
                // SafeShape/SafeColor calls avoid it.
                shape = SafeShape();
                usedShapes.Add(shape);
            }
            if(allColorsEqual) {
                color = solidColor;
            } else {
                color = SafeColor();
                usedColors.Add(color);
            }
            if(gameType == ChapterButtonsType.numbers) {
                if(allValuesEqual) {
                    value = solidValue;
                } else {
                    // Numbers stay distinct while 1..maxCountTo still has unused values.
                    value = GetRandomValue(usedNumbers.ToArray());
                }
                usedNumbers.Add(value);
            }
            
            Element newStageElem = new Element(shape,color,size,value);

            // Only the last element on a numbers stage of more than one element: it copies the
            // first element's shape and colour but takes a fresh number and the other size.
            if(gameType == ChapterButtonsType.numbers && lastNumbersStage && i > 0 && i == numericDifficultyValue-1) {
                newStageElem.shape = stageElements[0].shape;
                newStageElem.color = stageElements[0].color;
                newStageElem.value = SafeNumber();
                newStageElem.size = GetOtherSize(stageElements[0].size);
            }

            stageElements.Add(newStageElem);
            //DRAGGING ELEMS CREATION
            for(int match = 0; match < matchCount;match++) {
                dragElements.Add(newStageElem);
            }
            // A wide stage shape marks the other wide shapes used for the rest of the build.
            WideShapesCheck(newStageElem.shape);
        }
        UnBalanceStageSizes();
        UnbalanceStageColors();
        GenerateWrongElements();
        UnBalanceAllElements();
        bool allowWalls = roll<wallsChance;
        bool wallsForced = false;
        //Checks if a force or achievement is met. Force = forcing a Shape in certain stages, Achievement: to unlock a new puzzle the player has to collect a certain shape as dragging element
        if(ForceShape()) {
            allowWalls = false;
        }

        // An achievement swap disables random walls but passes wallsForced on, and wallsForced
        // also blocks the pick-one-match variant below.
        if(Achievement()) {
            allowWalls = false;
            wallsForced = true;
            
        }
        //first stages may arent allowed to be turned upside down, all others are allowed. the amount thats allowed depends on the stage elem amount
        
        if(dragElements.Count <= 3){
            // Only drag sets of three or fewer pieces may flip here. ResetData cleared the flag,
            // so larger sets can flip only through the pick-one-match variant.
            upsideDownPossible = true;
        }

        bool requestUpsideDown = roll < upsideDownChance;
        // Count of correct drag pieces, for example 3 stage elements × 2 = 6 on Hard. It is taken
        // after ForceShape, so a forced single element with matchCount 2 gives 2.
        int elementsLeft = matchCount * stageElements.Count;
        // About 1 in 11 builds on Hard or Unfair, outside the last stage and without forced walls,
        // is reduced to a single match. That build is always upside-down and leaves one piece to
        // place.
        if(!wallsForced && Random.Range(0,11)==1 && numericDifficultyValue> 2 && PuzzleSceneManager.Instance.CurrentStage < (PuzzleSceneManager.Instance.StageCount-1)) {
            PickOneMatch();
            requestUpsideDown = true;
            upsideDownPossible = true;
           elementsLeft = 1;
        }
        

        bool upsideDown = upsideDownPossible && requestUpsideDown;
        
        
        if(testing == false) {
            if(upsideDown) {
                // When upside-down, the drag and stage arrays swap argument positions; all other
                // arguments are the same in both calls.
                stageGenerator.GetComponent<StageGenerator>().DeployObjects(ConvertListToArray(dragElements),ConvertListToArray(stageElements),allowWalls,wallsForced,elementsLeft,matchCount, upsideDown, gameType);
            } else {
                stageGenerator.GetComponent<StageGenerator>().DeployObjects(ConvertListToArray(stageElements),ConvertListToArray(dragElements),allowWalls,wallsForced,elementsLeft,matchCount, upsideDown, gameType);
            }
        }
    }

    /// <summary>
    /// With one stage element, if every stage and drag piece shares its size, the last drag piece
    /// gets the other size. That piece is the last wrong piece, or a match copy when none were
    /// added.
    /// </summary>
    private void UnBalanceAllElements() {
        //Prevent Stage to only have 1 Element with same size, cause u already know the big elem, due to match count quantities
        if(differentSizesPossible && stageElements.Count == 1) {
            bool allSame = true;
            foreach(Element e in stageElements.Concat(dragElements)) {
                if(e.size != stageElements[0].size) {
                    allSame = false;
                }
            }
            if(allSame) {
                //if only 1 size given, change generated drag elements size to different size than stageElement
                Element newDrag = new Element(dragElements[dragElements.Count-1]);
                newDrag.size = GetOtherSize(newDrag.size);
                dragElements[dragElements.Count-1] = newDrag;
            }
        }
    }

    /// <summary>
    /// Example: three stage elements that are all small leave noBig true, so element 0 becomes
    /// casual. On Hard its two drag copies, found by equality, follow.
    /// </summary>
    private void UnBalanceStageSizes() {
        //Prevents stage Elements to appear of same size if size is unblanced, adjusts it globally for all draggingelements bc of matchCount
        if(differentSizesPossible && stageElements.Count > 1) {
            //Create dirty flag and acces all stageElements because a match on max size can minimize the level difficulty
            bool noBig = true;
            bool noSmall = true;
            foreach(Element e in stageElements) {
                if(e.size == PuzzleElementSetup.ElementSize.casual) {
                    //if even one element is different from enother, set flag to false, cause it is unballanced
                    noBig = false;
                }
                if(e.size == PuzzleElementSetup.ElementSize.small) {
                    noSmall = false;
                }
            }
            
            // noBig stays true when no big element exists and noSmall when no small one
            // exists. In either case the first element's size is flipped, along with all its drag
            // copies.
            if(noBig || noSmall) {
                Element oldElem = new Element(stageElements[0]);
                Element newElem = new Element(stageElements[0]);
                newElem.size = GetOtherSize(newElem.size);
                stageElements[0] = newElem;
                for(int i=0;i<dragElements.Count;i++) {
                    if(dragElements[i].Equals(oldElem)) {
                        dragElements[i] = newElem;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs only in colour chapters with varied colours and at least one real colour recorded
    /// beyond ResetData's three seeds. For each other stage element sharing element 0's colour,
    /// element 0 gets a fresh unused colour and its drag copies follow. The loop walks a snapshot
    /// because element 0 is replaced during it.
    /// </summary>
    private void UnbalanceStageColors() {
        if(gameType == ChapterButtonsType.colors && !allColorsEqual && stageElements.Count > 1 && usedColors.Count > 3) {
            Debug.Log("Forcing Colorchange");
            foreach(Element e in stageElements.ToList()) {
                if(!e.Equals(stageElements[0])) {
                    if(e.color == stageElements[0].color) {
                        Element oldElem = new Element(stageElements[0]);
                        Element newElem = new Element(oldElem);
                        newElem.color = SafeColor();
                        usedColors.Add(newElem.color);
                        stageElements[0] = newElem;
                        for(int i=0;i<dragElements.Count;i++) {
                            if(dragElements[i].Equals(oldElem)) {
                                dragElements[i] = newElem;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reads the lists before clearing them. The stage keeps element 0 and, on a coin flip, one
    /// unrelated variant of it. The drag list keeps every piece not equal to any stage element,
    /// plus a single copy of element 0. On Hard the six match copies drop out and one copy returns.
    /// </summary>
    private void PickOneMatch() {
        List<Element> tempStage = new List<Element>();
        List<Element> tempDrag = new List<Element>();
        //access stored *CURRECT* matching item, not the previous one, cause the current one was chosen to be the item which will be scaled + rotated
        //put matchings first in stageList, and others just in dragElements
        tempStage.Add(stageElements[0]);
        foreach(Element dragElem in dragElements) {
            if(!stageElements.Contains(dragElem)) {
                tempDrag.Add(dragElem);
            }
        }
        tempDrag.Add(stageElements[0]);
        //choose to maybe add a element mismatch for better understanding wtf is changed
        if(Random.Range(0,2)==1) {
            // In numbers chapters the variant also gets a fresh value.
            Element en = CreateWrongElements(tempStage[0], false);
            if(gameType == ChapterButtonsType.numbers) {
                en.value = SafeNumber();
            }
            tempStage.Add(en);
        }

        stageElements.Clear();
        dragElements.Clear();

        foreach(Element e in tempStage) {
            stageElements.Add(e);
        }

        foreach(Element e in tempDrag) {
            dragElements.Add(e);
        }
    }

    /// <summary>
    /// Works on a struct copy and returns it, so the caller's list entry changes only if the result
    /// is stored. New shapes and colours come from the Safe* pickers and are recorded. The size
    /// flips only when both considerSize and differentSizesPossible hold.
    /// </summary>
    private Element ChangeNumElementAppearance(Element matchingElement, bool shape, bool color, bool considerSize) {
        if(shape) {
            matchingElement.shape = SafeShape();
            usedShapes.Add(matchingElement.shape);
        }
        if(color) {
            matchingElement.color = SafeColor();
            usedColors.Add(matchingElement.color);
        }
        
        if(differentSizesPossible && considerSize) {
            matchingElement.size = GetOtherSize(matchingElement.size);
        }
        return matchingElement;
    }

    /// <summary>
    /// Splits matchCount between near misses built from stage elements and extra unrelated pieces.
    /// On Unfair (matchCount 3), counter 1 gives two near misses and raises currentWrongAmount by
    /// 1, while counter 0 gives three near misses and sets it to 0. Easy always makes one near
    /// miss.
    /// </summary>
    private void GenerateWrongElements() {
        int objsToChange = matchCount;
        if(matchCount > 1) {
            int counter = Random.Range(0,matchCount);
            objsToChange = matchCount - counter;
            currentWrongAmount += counter;
        }
        if(objsToChange >= 3) {
            objsToChange = 3;
            currentWrongAmount = 0;
        }
        for(int i=0;i<objsToChange;i++) {
            // Cycles through the stage elements when there are fewer than objsToChange, as a
            // forced stage's single element. The difficulty setters give Medium 2 elements for 2
            // matches, Hard 3 for 2, and Unfair 4 for 3.
            Element iElem = new Element(stageElements[i%stageElements.Count]);
            
            if(gameType == ChapterButtonsType.numbers) {
            //Easy and meadium of type numbers
                if(difficulty == Difficulty.Easy) {
                    // Easy numbers keep the look and take an unused number.
                    iElem.value = SafeNumber();
                }
                // Medium numbers keep the value. With equal colours the size flips when sizes
                // vary, otherwise the shape comes from the next stage element cyclically; equal
                // forms do the same with colour. With neither flag set, the piece is added
                // unchanged.
                if(difficulty == Difficulty.Medium) {
                    if(allColorsEqual) {
                        int next = i+1;
                        if(next >= objsToChange) {next = 0;}
                        iElem = new Element(differentSizesPossible ? iElem.shape : stageElements[next%stageElements.Count].shape,iElem.color,differentSizesPossible? GetOtherSize(iElem.size) : iElem.size, iElem.value);
                    }
                    if(allFormsEqual) {
                        int next = i+1;
                        if(next >= objsToChange) {next = 0;}
                        iElem = new Element(iElem.shape,differentSizesPossible ? iElem.color : stageElements[next%stageElements.Count].color,differentSizesPossible? GetOtherSize(iElem.size) : iElem.size, iElem.value);
                    }
                }
                // Hard numbers: half the time a colour already recorded other than its own,
                // otherwise a different number. GetUsedNumber removes that number from
                // usedNumbers.
                if(difficulty == Difficulty.Hard) {
                    if(Random.Range(0,2)==1) {
                        iElem.color = GetUsedColor(iElem.color);
                    } else {
                        if(allValuesEqual) {
                            iElem.value = SafeNumber();
                        } else {
                            iElem.value = GetUsedNumber(iElem.value);
                        }
                    }
                }
                // Unfair numbers: rand 0..2 (3 in 11) swaps in a recorded shape or colour, and
                // 3..10 (8 in 11) changes the number or flips the size.
                if(difficulty == Difficulty.Unfair) {
                    int rand = Random.Range(0,11);
                    if(rand <=2) {
                        if(Random.Range(0,2)==1) {
                            iElem.shape = GetUsedShape(iElem.shape);
                        } else {
                            iElem.color = GetUsedColor(iElem.color);
                        }
                    }
                    if(rand >2) {
                        if(Random.Range(0,2) == 1) {
                            if(allValuesEqual) {
                                iElem.value = SafeNumber();
                            } else {
                                iElem.value = GetUsedNumber(iElem.value);
                            }
                        } else {
                            iElem.size = GetOtherSize(iElem.size);
                        }
                    }
                }
            } else {
                //Form and color chapter

                iElem = CreateWrongElements(iElem, true);
            }
            // In every chapter near misses go after the match copies; colour and shape chapters
            // build them with CreateWrongElements in related mode.
            dragElements.Add(iElem);
        }

        if(currentWrongAmount > 0) {
            for(int i=0;i< currentWrongAmount;i++) {
                // Each unrelated piece starts from a stage element chosen by index, cycling when
                // there are fewer stage elements than pieces.
                var shape = stageElements[i%stageElements.Count].shape;
                var color = stageElements[i%stageElements.Count].color;
                PuzzleElementSetup.ElementSize size = stageElements[i%stageElements.Count].size;
                var value = stageElements[i%stageElements.Count].value;
                Element newElem = new Element(shape,color,size,value);
                if(!allFormsEqual) {
                    shape = SafeShape();
                    usedShapes.Add(shape);
                }
                if(!allColorsEqual) {
                    color = SafeColor();
                    usedColors.Add(color);
                }
                if(differentSizesPossible) {
                    size = GetRandomSize();
                }
                if(gameType == ChapterButtonsType.numbers) {
                    if(difficulty == Difficulty.Easy) {
                        // Easy numbers take stage element 0 itself and only flip its size when
                        // sizes vary, so the number still matches.
                        newElem = stageElements[0];
                        newElem = ChangeNumElementAppearance(newElem, false, false, true);
                    }
                    if(difficulty == Difficulty.Medium) {
                        // Medium flips the size when sizes vary and takes an unused number.
                        newElem = ChangeNumElementAppearance(newElem,false,false, true);
                        newElem.value = SafeNumber();
                    }
                    // Hard and Unfair follow the same rules as the near misses above.
                    if(difficulty == Difficulty.Hard) {
                        if(Random.Range(0,2)==1) {
                            newElem.color = GetUsedColor(newElem.color);
                        } else {
                            if(allValuesEqual) {
                            newElem.value = SafeNumber();
                            } else {
                                newElem.value = GetUsedNumber(newElem.value);
                            }
                        }
                    }
                    if(difficulty == Difficulty.Unfair) {
                        int rand = Random.Range(0,11);
                        if(rand <=2) {
                            if(Random.Range(0,2)==1) {
                                newElem.shape = GetUsedShape(newElem.shape);
                            } else {
                                newElem.color = GetUsedColor(newElem.color);
                            }
                        }
                        if(rand >2) {
                            if(Random.Range(0,2) == 1) {
                                if(allValuesEqual) {
                                    newElem.value = SafeNumber();
                                } else {
                                    newElem.value = GetUsedNumber(newElem.value);
                                }
                            } else {
                                newElem.size = GetOtherSize(newElem.size);
                            }
                        }
                    }
                } else {
                    //Form and  color chapter
                    newElem = CreateWrongElements(newElem, false);
                }
                dragElements.Add(newElem);
            }
        }
    }
    
    /// <summary>
    /// Runs after normal generation, so a matching entry discards everything built so far and
    /// BuildCustomStage starts over.
    /// </summary>
    private bool ForceShape() {
        int currentStage = PuzzleSceneManager.Instance.CurrentStage;
        if(shapeForceList.Count > 0) {
            foreach(ForceElementShapeAt forceElem in shapeForceList) {
                if(forceElem.stageNumber == currentStage) {
                    BuildCustomStage(forceElem.matchShape,forceElem.tryToGenRelatives, forceElem.customWrongShape);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Inspector entry. On stage stageNumber the stage shows matchShape, and tryToGenRelatives
    /// chooses GenerateWrongElements over plain related variants. customWrongShape, unless random,
    /// sets those variants' starting shape.
    /// </summary>
    [System.Serializable]
    public struct ForceElementShapeAt {
		public int stageNumber;
        public PuzzleElementSetup.ElementShape matchShape;
        public bool tryToGenRelatives;
        public PuzzleElementSetup.ElementShape customWrongShape;
    }
    
    /// <summary>
    /// Swaps in the first locked shape. When shapes vary, only element 0 and its equal drag copies
    /// change; when allFormsEqual is set, every stage and drag piece changes. The shape is then
    /// reported to LevelManager as unlocked.
    /// </summary>
    private bool Achievement() {
        Debug.Log("Calling Achievemt Checks");
        if(!firstStage && levelManager.IsAchievementStage() && levelManager.LockedShapes.Length > 0) {
            Element oldMatch = new Element(stageElements[0]);
            Element newMatch = new Element(oldMatch);
            newMatch.shape = levelManager.LockedShapes[0];
            if(!allFormsEqual) {
                stageElements[0] = newMatch;
                for(int i=0;i<dragElements.Count;i++) {
                    if(dragElements[i].Equals(oldMatch)) {
                        dragElements[i] = newMatch;
                    }
                }
            } else {
                for(int i=0;i<stageElements.Count;i++) {
                    Element oldElem = stageElements[i];
                    Element newElem = new Element(newMatch.shape,oldElem.color,oldElem.size, oldElem.value);
                    stageElements[i] = newElem;
                }
                for(int i=0;i<dragElements.Count;i++) {
                    Element oldElem = dragElements[i];
                    Element newElem = new Element(newMatch.shape,oldElem.color,oldElem.size, oldElem.value);
                    dragElements[i] = newElem;
                }
            }
            
            
            
            levelManager.AddUnlockedShapes(newMatch.shape);
            // When forceStageSize is at most stageCount it becomes stageCount+1, so -1 with
            // stageCount 7 gives 8. Being a field, it also feeds later difficulty setters.
            forceStageSize = forceStageSize <= stageCount ? stageCount+1 : forceStageSize++;
            stageCount = forceStageSize;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds one casual, value-0 element with the forced shape and a random colour, plus
    /// matchCount copies. currentWrongAmount here is whatever the earlier GenerateWrongElements
    /// pass left.
    /// </summary>
    private void BuildCustomStage(PuzzleElementSetup.ElementShape shape, bool tryToGenRelatives, PuzzleElementSetup.ElementShape wrongShape) {
        stageElements.Clear();
        dragElements.Clear();
        Element customElem = new Element(shape,GetRandomColor(),PuzzleElementSetup.ElementSize.casual,0);
        stageElements.Add(customElem);
        //Adding mores shapes to match cause previously, it can match up to 2 items depending on chapterruleset generating
        for(int match=0;match < matchCount;match++) {
            dragElements.Add(customElem);
        }
        //Generate wrong elements.
        if(tryToGenRelatives == false) {
            for(int i=0; i < currentWrongAmount;i++) {
                if(wrongShape != PuzzleElementSetup.ElementShape.random && !allFormsEqual) {
                    // customElem is a struct already copied into the drag list, so changing its
                    // shape affects only the wrong pieces that follow.
                    customElem.shape = wrongShape;
                }
                dragElements.Add(CreateWrongElements(customElem, true));
            }
        } else {
            // Applies the general near-miss and unrelated rules; every stage-element index wraps
            // to the single custom element.
            GenerateWrongElements();
        }
    }

    #endregion
    #region ElementCreators
    /// <summary>
    /// Related mode changes few traits, and unrelated mode changes every trait it may. With equal
    /// shapes and colours but varying sizes, unrelated is switched to related. In related mode a
    /// colour change ends the method, otherwise a shape change does. If neither roll hits and the
    /// copy still equals the input, colour, or failing that shape, is forced.
    /// </summary>
    private Element CreateWrongElements(Element e, bool related) {
        if(allFormsEqual && allColorsEqual && differentSizesPossible && related == false) {
            related = true;
        }
        Element wrongElem = new Element(e);
        if(related) {
            if(gameType == ChapterButtonsType.numbers) {
                if(Random.Range(0, 2) == 1) {
                    wrongElem.value = SafeNumber();
                    usedNumbers.Add(wrongElem.value);
                }
            }
            if(differentSizesPossible && Random.Range(0,2)== 1) {
                wrongElem.size = GetOtherSize(wrongElem.size);
            }
            if(!allColorsEqual && Random.Range(0,2) == 1) {
                wrongElem.color = SafeColor();
                usedColors.Add(wrongElem.color);
                return wrongElem;
            }
            if(!allFormsEqual && Random.Range(0,2)==1) {
                wrongElem.shape = SafeShape();
                usedShapes.Add(wrongElem.shape);
                return wrongElem;
            }
            //when all comparing flags are true, generate always safe color
            if(wrongElem.Equals(e)) {
                if(!allColorsEqual) {
                    wrongElem.color = SafeColor();
                    usedColors.Add(wrongElem.color);
                } else if(!allFormsEqual) {
                    wrongElem.shape = SafeShape();
                    usedShapes.Add(wrongElem.shape);
                }
            }
            return wrongElem;
        }
        // Unrelated mode: new colour and shape where allowed, flipped size where allowed, and on a
        // coin flip a new value in numbers chapters.
        if(!allColorsEqual) {
            wrongElem.color = SafeColor();
            usedColors.Add(wrongElem.color);
        }
        if(!allFormsEqual) {
            wrongElem.shape = SafeShape();
            usedShapes.Add(wrongElem.shape);
        }
        if(differentSizesPossible) {
            wrongElem.size = GetOtherSize(wrongElem.size);
        }
        if(gameType == ChapterButtonsType.numbers) {
            if(Random.Range(0, 2) == 1) {
                wrongElem.value = SafeNumber();
                usedNumbers.Add(wrongElem.value);
            }
        }
        return wrongElem;
    }
    #endregion
    #region ComparisonCalc
    /// <summary>
    /// The Safe* pickers avoid everything recorded so far but do not record their own result, so
    /// callers add it.
    /// </summary>
    private PuzzleElementSetup.ElementShape SafeShape() {
        return GetRandomShape(usedShapes.ToArray());
    }
    private PuzzleElementSetup.ElementColor SafeColor() {
        return GetRandomColor(usedColors.ToArray());
    }

    private int SafeNumber() {
        return GetRandomValue(usedNumbers.ToArray());
    }

    /// <summary>
    /// True if any stage element matches field by field under the struct's default equality.
    /// </summary>
    private bool EqualExistsStage(Element elementToCheck) {
        foreach(Element e in stageElements) {
            if(e.Equals(elementToCheck)) {
                return true; 
            }
        }
        return false;
    }

    /// <summary>
    /// The same check across stage and drag elements together.
    /// </summary>
    private bool EqualExistsAll(Element elementToCheck) {
        foreach(Element e in stageElements.Concat(dragElements)) {
            if(e.Equals(elementToCheck)) {
                return true; 
            }
        }
        return false;
    }
        #endregion
        #region RandomGeneration
    /// <summary>
    /// Returns the first shuffled shape that is neither random nor excluded. If none qualifies, it
    /// returns an entry of the shuffled array without those checks.
    /// </summary>
    private PuzzleElementSetup.ElementShape GetRandomShape() {
        var values = (PuzzleElementSetup.ElementShape[])System.Enum.GetValues(typeof(PuzzleElementSetup.ElementShape));
        values.Shuffle();
        foreach(PuzzleElementSetup.ElementShape s in values) {
            if(s != PuzzleElementSetup.ElementShape.random && !excludeShapesList.Contains(s)) {
                return s;
            }
        }
        return values[Random.Range(1, values.Length -1)];
    }
    /// <summary>
    /// The same as the method above, also skipping excludeElements.
    /// </summary>
    private PuzzleElementSetup.ElementShape GetRandomShape(PuzzleElementSetup.ElementShape[] excludeElements) {
        var values = (PuzzleElementSetup.ElementShape[])System.Enum.GetValues(typeof(PuzzleElementSetup.ElementShape));
        values.Shuffle();
        foreach(PuzzleElementSetup.ElementShape s in values) {
            if(s != PuzzleElementSetup.ElementShape.random && !excludeShapesList.Contains(s) && !excludeElements.Contains(s)) {
                return s;
            }
        }
        return values[Random.Range(0,values.Length-1)];
    }
    /// <summary>
    /// Returns a recorded shape other than excludeShape, skipping locked shapes, square4x1 and
    /// random. It removes one occurrence from usedShapes, so SafeShape may pick that shape again.
    /// It returns excludeShape unchanged when none qualifies.
    /// </summary>
    private PuzzleElementSetup.ElementShape GetUsedShape(PuzzleElementSetup.ElementShape excludeShape) {
        var values = usedShapes.ToArray();
        values.Shuffle();
        foreach(PuzzleElementSetup.ElementShape s in values) {
            if(s != excludeShape && !excludeShapesList.Contains(s) && s != PuzzleElementSetup.ElementShape.square4x1 && s != PuzzleElementSetup.ElementShape.random) {
                usedShapes.Remove(s);
                return s;
            }
        }
        return excludeShape;
    }
    /// <summary>
    /// Any colour except black, white and random.
    /// </summary>
    private PuzzleElementSetup.ElementColor GetRandomColor() {
        var values = (PuzzleElementSetup.ElementColor[])System.Enum.GetValues(typeof(PuzzleElementSetup.ElementColor));
        values.Shuffle();
        foreach(PuzzleElementSetup.ElementColor c in values) {
            if(c != PuzzleElementSetup.ElementColor.black && c != PuzzleElementSetup.ElementColor.white && c != PuzzleElementSetup.ElementColor.random) {
                return c;
            }
        }
        return values[0];
    }
    /// <summary>
    /// Works like GetUsedShape but leaves usedColors intact.
    /// </summary>
    private PuzzleElementSetup.ElementColor GetUsedColor(PuzzleElementSetup.ElementColor excludeColor) {
        var values = usedColors.ToArray();
        values.Shuffle();
        foreach(PuzzleElementSetup.ElementColor c in values) {
            if(c != excludeColor && c != PuzzleElementSetup.ElementColor.black && c != PuzzleElementSetup.ElementColor.white && c != PuzzleElementSetup.ElementColor.random) {
                return c;
            }
        }
        return excludeColor;
    }
    /// <summary>
    /// Falls back to red when every real colour is excluded.
    /// </summary>
    private PuzzleElementSetup.ElementColor GetRandomColor(PuzzleElementSetup.ElementColor[] excludeElements) {
        var values = (PuzzleElementSetup.ElementColor[])System.Enum.GetValues(typeof(PuzzleElementSetup.ElementColor));
        values.Shuffle();
        foreach(PuzzleElementSetup.ElementColor c in values) {
            if(!excludeElements.Contains(c) && c != PuzzleElementSetup.ElementColor.black && c != PuzzleElementSetup.ElementColor.white && c != PuzzleElementSetup.ElementColor.random) {
                return c;
            }
        }
        return PuzzleElementSetup.ElementColor.red;
    }
    
    /// <summary>
    /// Random.Range on ints excludes the upper bound, hence the +1.
    /// </summary>
    private int GetRandomValue() {
        
        return Random.Range(1,maxCountTo+1);
    }
    /// <summary>
    /// Returns the first unused value of 1..maxCountTo after shuffling. If all are used, it returns
    /// any value in range, possibly a repeat.
    /// </summary>
    private int GetRandomValue(int[] exclude) {
        List<int> loopable = new List<int>();
        for(int i=1;i<maxCountTo+1;i++) {
            loopable.Add(i);
        }
        var rearranged = loopable.ToArray();
        rearranged.Shuffle();
        foreach(int value in rearranged) {
            if(!exclude.Contains(value) && value != 0) {
                return value;
            }
        }
        return GetRandomValue();
    }
    /// <summary>
    /// Hands out a recorded number other than excludeNumber and removes it from usedNumbers. With
    /// none left, it returns excludeNumber.
    /// </summary>
    private int GetUsedNumber(int excludeNumber) {
        var numbers = usedNumbers.ToArray();
        numbers.Shuffle();
        foreach(int number in numbers) {
            if(number != excludeNumber) {
                usedNumbers.Remove(number);
                return number;
            }
        }
        return excludeNumber;
    }


    /// <summary>
    /// Picks one of the first two declared sizes with equal chance.
    /// </summary>
    private PuzzleElementSetup.ElementSize GetRandomSize() {
        int rand = Random.Range(0,2);
        var values = (PuzzleElementSetup.ElementSize[])System.Enum.GetValues(typeof(PuzzleElementSetup.ElementSize));
        return values[rand];    
    }

    /// <summary>
    /// casual becomes small, and any other size becomes casual.
    /// </summary>
    private PuzzleElementSetup.ElementSize GetOtherSize(PuzzleElementSetup.ElementSize sizeToExclude) {
        if(sizeToExclude == PuzzleElementSetup.ElementSize.casual) {
            return PuzzleElementSetup.ElementSize.small;
        } else {
            return PuzzleElementSetup.ElementSize.casual;
        }
    }
    #endregion
    #region Converter
    /// <summary>
    /// A value type with default field-by-field Equals, which the rebalancing passes use to find an
    /// element's drag copies. Assignment copies it.
    /// </summary>
    [System.Serializable]
    public struct Element {
        public PuzzleElementSetup.ElementShape shape;
        public PuzzleElementSetup.ElementColor color;
        public PuzzleElementSetup.ElementSize size;
        public int value;


        public Element(PuzzleElementSetup.ElementShape _shape, PuzzleElementSetup.ElementColor _color, PuzzleElementSetup.ElementSize _size, int _value) {
            shape = _shape;
            color = _color;
            size = _size;
            value = _value;
        }

        public Element(Element e) {
            shape = e.shape;
            color = e.color;
            size = e.size;
            value = e.value;
        }
        /// <summary>
        /// Maps the setup's number onto value.
        /// </summary>
        public Element(PuzzleElementSetup e) {
            shape = e.shape;
            color = e.color;
            size = e.size;
            value = e.number;
        }
    }

    /// <summary>
    /// Builds a new PuzzleElementSetup carrying the element's four traits.
    /// </summary>
    private PuzzleElementSetup Convert(Element e) {
        PuzzleElementSetup pe = new PuzzleElementSetup();
        pe.shape = e.shape;
        pe.color = e.color;
        pe.size = e.size;
        pe.number = e.value;
        return pe;
    }

    private Element Convert(PuzzleElementSetup p) {
        return new Element(p.shape,p.color,p.size,p.number);
    }

    /// <summary>
    /// Keeps the list's order.
    /// </summary>
    private PuzzleElementSetup[] ConvertListToArray(List<Element> elements) {
        List<PuzzleElementSetup> pl = new List<PuzzleElementSetup>();
        foreach(Element e in elements) {
            pl.Add(Convert(e));
        }
        return pl.ToArray();
    }
    #endregion


    #region Util
    /// <summary>
    /// Once a stage element uses one of the three wide shapes, all three are marked used so
    /// SafeShape will not pick another.
    /// </summary>
    private void WideShapesCheck(PuzzleElementSetup.ElementShape shape) {
        if(wideShapes.Contains(shape)) {
            foreach(PuzzleElementSetup.ElementShape wide in wideShapes) {
                if(!usedShapes.Contains(wide)) {
                    usedShapes.Add(wide);
                }
            }
        }
    }
    #endregion
    //ADDITIONAL DRAG ELEMENTS
    public PuzzleElementSetup[] GetAdditionalDragElements(List<GameObject> objects, int length) {
        // ResetData also clears the deployed stage through the generator. Each object's shape and
        // colour is then recorded once so the new pieces avoid them.
        ResetData();

        List<Element> es = new List<Element>();
        foreach(GameObject go in objects) {
            Element e = Convert(go.GetComponent<PuzzleElement>().ElementSetup);
            if(!usedColors.Contains(e.color)) {
                usedColors.Add(e.color);
            }
            if(!usedShapes.Contains(e.shape)) {
                usedShapes.Add(e.shape);
            }
            es.Add(e);
        }
        
        // With fewer objects than requested, length becomes count-1, then it is capped at 3. For
        // example, 2 objects with length 4 give 1, 6 objects with 4 give 3, and no objects give -1
        // and an empty result.
        if(es.Count < length) {
            length = es.Count - 1;
        }
        if(length >= 3) {
            length = 3;
        }
        es.Shuffle();

        List<Element> wrongEs = new List<Element>();

        //Disable One variable depending, for these extra pieces only
        bool colorsEqual = allColorsEqual;
        bool formsEqual = allFormsEqual;
        allColorsEqual = false;
        allFormsEqual = false;
        // Each piece keeps its size and number and changes either shape or colour on a coin flip.
        // es[i] is passed by value, so es is untouched.
        for(int i=0; i< length; i++) {
            if(Random.Range(0,2) == 1) {
                wrongEs.Add(new Element(ChangeNumElementAppearance(es[i], true, false, false)));
            } else {
                wrongEs.Add(new Element(ChangeNumElementAppearance(es[i], false, true, false)));
            }
        }
        // Both flags are restored before returning.
        allColorsEqual = colorsEqual;
        allFormsEqual = formsEqual;

        return ConvertListToArray(wrongEs);
    }
}
