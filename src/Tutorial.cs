/*
 * Runs the guided tutorial dialog for the early levels. steps holds one list of TutorialStep
 * objects per tutorial, and currentStep and currentSubStep index into it. InitInfo maps the level
 * id to a tutorial and starts it only when that tutorial is the next unfinished one and the level
 * is being played for the first time. StartTutorial shows one sub-step, SetNextStep moves to the
 * next or ends, and EndTutorial records completion in Main.user.tutorial and clears the board. The
 * static HighlightCells and HideCellsShadow shade the board so only the listed cells stay lit and
 * clickable.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using U3DXT;

public class Tutorial : Dialog 
{
    private static Tutorial _instance;
    public Image              popupBG;
    public Button             tabButton;
    public Button             buttonSkip;

    public List<List<TutorialStep>> steps;
    public int currentSubStep;
    public int currentStep;

    /// <summary>
    /// A 3x3 scratch grid reused by HighlightCells for neighbour flags. It is allocated in
    /// Initialize, so Initialize must run before any highlighting.
    /// </summary>
    private static bool[][] sides;

    public static Tutorial Instance
    {
        get
        {
            // Created on first use through SetInstance; DestroyDialog clears it so the next access
            // builds a new one.
            if (_instance == null)
                SetInstance(out _instance);
            return _instance;
        }
    }

    public float width = 640;   

    /// <summary>
    /// Left empty; all setup happens in Initialize, which also sets _instance.
    /// </summary>
    public override void Awake() {
    }

    public override void Initialize()
    {
        _instance = this;
        animatedShow = false;

        popupBG           = transform.FindChild("popupBG").gameObject.GetComponent<Image>();
        // The background image doubles as a full-screen tap target for tap sub-steps.
        tabButton         = transform.FindChild("popupBG").gameObject.GetComponent<Button>();
        buttonSkip        = transform.FindChild("buttonSkip").gameObject.GetComponent<Button>();

        tabButton.onClick.AddListener(OnTapButtonClick);
        buttonSkip.onClick.AddListener(EndTutorial);

        // The outer index is the tutorial number chosen in InitInfo, and the inner order is the
        // order the sub-steps play in.
        steps = new List<List<TutorialStep>>
        {
            new List<TutorialStep> {
                transform.FindChild("tutorial1_1").GetComponent<TutorialStep>(),
                transform.FindChild("tutorial1_2").GetComponent<TutorialStep>(),
                transform.FindChild("tutorial1_3").GetComponent<TutorialStep>()
            },
            new List<TutorialStep> {
                transform.FindChild("tutorial2_2").GetComponent<TutorialStep>(),
                transform.FindChild("tutorial2_3").GetComponent<TutorialStep>()                
            },
            new List<TutorialStep> {
                transform.FindChild("tutorial3_1").GetComponent<TutorialStep>()
            },
            new List<TutorialStep> {
                transform.FindChild("tutorial4_1").GetComponent<TutorialStep>(),
                transform.FindChild("tutorial4_2").GetComponent<TutorialStep>()
            },
            new List<TutorialStep> {
                transform.FindChild("tutorial5_1").GetComponent<TutorialStep>(),
                transform.FindChild("tutorial5_2").GetComponent<TutorialStep>()
            }
        };

        var highlight1_1 = new List<Vector2>
        {
            new Vector2(3, 5),
            new Vector2(4, 5),
            new Vector2(5, 5),
            new Vector2(6, 5),
            new Vector2(5, 4)
        };
        var allowed1_1 = new List<Vector2>
        {
            new Vector2(5, 5),
            new Vector2(5, 4)
        };
        var highlight1_2 = new List<Vector2>
        {
            new Vector2(5, 5)
        };
        var highlight1_3 = new List<Vector2>
        {
            new Vector2(4, 4),
            new Vector2(5, 4),
            new Vector2(5, 5),
            new Vector2(5, 3)
        };
        var allowed1_3 = new List<Vector2>
        {
            new Vector2(5, 4),
            new Vector2(4, 4)
        };
        // Coordinates are board cells. Only sub-steps created with tapStep true complete from a
        // background tap, and here those are the ones given null as the second list.
        steps[0][0].Initialize(highlight1_1, allowed1_1, tapStep: false);
        steps[0][1].Initialize(highlight1_2, null, tapStep: true);
        steps[0][2].Initialize(highlight1_3, allowed1_3, tapStep: false);

        var highlight2_1 = new List<Vector2>
        {
            new Vector2(3, 2),
            new Vector2(4, 2),
            new Vector2(5, 2),
            new Vector2(5, 1),
            new Vector2(5, 3),
            new Vector2(5, 4)
        };
        var allowed2_1 = new List<Vector2>
        {
            new Vector2(5, 1),
            new Vector2(5, 2)
        };
        var highlight2_2 = new List<Vector2>
        {
            new Vector2(3, 2),
            new Vector2(4, 2),
            new Vector2(5, 2),
            new Vector2(3, 3)
        };
        var allowed2_2 = new List<Vector2>
        {
            new Vector2(3, 2),
            new Vector2(3, 3)
        };
        steps[1][0].Initialize(highlight2_1, allowed2_1, false);
        steps[1][1].Initialize(highlight2_2, allowed2_2, false);

        var highlight3_1 = new List<Vector2>
        {
            new Vector2(6, 3),
            new Vector2(6, 4)
        };
        var allowed3_1 = new List<Vector2>
        {
            new Vector2(6, 3),
            new Vector2(6, 4)
        };
        // InitInfo for level 3 reads allowedSwitch[0] and [1] of this sub-step to change those two
        // balls.
        steps[2][0].Initialize(highlight3_1, allowed3_1, tapStep: false);

        var highlight4_1 = new List<Vector2>
        {
            new Vector2(2, 2),
            new Vector2(3, 2),
            new Vector2(4, 3),
            new Vector2(4, 2),
            new Vector2(5, 2),
            new Vector2(6, 2)
        };
        var allowed4_1 = new List<Vector2>
        {
            new Vector2(4, 3),
            new Vector2(4, 2),
        };
        var highlight4_2 = new List<Vector2>
        {
            new Vector2(4, 3),
            new Vector2(4, 2),
        };
        var allowed4_2 = new List<Vector2>
        {
            new Vector2(4, 3),
            new Vector2(4, 2),
        };
        steps[3][0].Initialize(highlight4_1, allowed4_1, tapStep: false);
        steps[3][1].Initialize(highlight4_2, allowed4_2, tapStep: false);

        var highlight5_1 = new List<Vector2>
        {
            new Vector2(3, 3),
            new Vector2(3, 6),
            new Vector2(3, 5),
            new Vector2(3, 4),
            new Vector2(4, 3),
            new Vector2(4, 6),
            new Vector2(4, 5),
            new Vector2(4, 4),
            new Vector2(5, 3),
            new Vector2(5, 6),
            new Vector2(5, 5),
            new Vector2(5, 4)
        };
        var highlight5_2 = new List<Vector2>
        {
            new Vector2(5, 3),
            new Vector2(5, 6),
            new Vector2(5, 5),
            new Vector2(5, 4),
            new Vector2(6, 5)
        };
        var allowed5_2 = new List<Vector2>
        {
            new Vector2(5, 5),
            new Vector2(6, 5)
        };
        steps[4][0].Initialize(highlight5_1, null, tapStep: true);
        steps[4][1].Initialize(highlight5_2, allowed5_2, false);

        // All three rows start false and are rewritten per cell in HighlightCells.
        sides = new bool[][] { new bool[3], new bool[3], new bool[3] };

        GameEvents.OnScreenSizeChanged += OnScreenSizeChanged;
        GameEvents.OnLocalizationChanged += UpdateLocalization;
        UpdateLocalization();

        base.Initialize();
    }

    public void UpdateLocalization()
    {    
        buttonSkip.transform.Find("textFieldNext").GetComponent<Text>().text = Localization.t("button_tutorial_skip");
    }

    /// <summary>
    /// Deliberately empty, so the base dialog positioning is not applied.
    /// </summary>
    protected override void setCenterPos()
    {
    }

    protected override void setScale()
    {
        RectTransform rt = GetComponent<RectTransform>();

        // Scaling follows only the screen height: width 640 on an 1136-high screen gives 1.775,
        // and sizeDelta divides both screen sides by it so the rect still fills the screen.
        float scaleHeight = Screen.height / width;
        rt.localScale = new Vector3(scaleHeight, scaleHeight, 1);
        rt.sizeDelta = new Vector2(Screen.width / scaleHeight, Screen.height / scaleHeight);
        rt.anchoredPosition = new Vector3(0, 0, 1);
    }

    public override void OnScreenSizeChanged()
    {
        setCenterPos();
        setScale();
    }

    private void OnTapButtonClick()
    {
        // Non-tap sub-steps ignore background taps and have to be finished on the board.
        if (steps[currentStep][currentSubStep].tapStep)
            steps[currentStep][currentSubStep].Done();
    }

    void Update()
    {        
    }

    public void InitInfo()
    {
        // Levels without a case keep -1 and get no tutorial. Level 5 and every level above 6 fall
        // through.
        currentStep = -1;
        switch (Level.current.id)
        {
            case 1:
                currentStep = 0;
                currentSubStep = 0;
                break;
            case 2:
                currentStep = 1;
                currentSubStep = 0;
                break;
            case 3:
                currentStep = 2;
                currentSubStep = 0;

			// Only while this tutorial is still unfinished, the two balls are turned into STRIPPED
			// and WRAPPED types before play, so the tutorial has special balls to show.
			if (Main.user.tutorial.Count <= this.currentStep)
			{
				Cell.GetCell(steps[2][0].allowedSwitch[0]).ball = Cell.GetBall(steps[2][0].allowedSwitch[0])
					.ChangeType(Ball.Type.STRIPPED, true);
				Cell.GetCell(steps[2][0].allowedSwitch[1]).ball = Cell.GetBall(steps[2][0].allowedSwitch[1])
					.ChangeType(Ball.Type.WRAPPED, true);
			}
                break;
            case 4:
                currentStep = 3;
                currentSubStep = 0;
                break;
            case 6:
                currentStep = 4;
                currentSubStep = 0;
                break;
        }
        // Main.user.tutorial.Count is the number of tutorials finished, so a tutorial runs only if
        // its index is not below that count. Example: after levels 1 and 2 the count is 2, and
        // level 4 (index 3) qualifies. The level must also equal levelsHistory.Count + 1, which
        // rules out replays.
        if (currentStep != -1 && 
            currentStep >= Main.user.tutorial.Count && 
            Level.current.id == Main.user.levelsHistory.Count + 1)
        {
            StartTutorial();

            MainGame.Instance.SetShadow(true);
            MainGameVertical.Instance.SetShadow(true);

            DialogManager.ShowDialog(this);
            // The dialog manager's own shade is turned off because the board shadow does the
            // dimming.
            DialogManager.shade.SetActive(false);
        }
        else
            Globals.field.foregroundShadow.SetActive(false);
    }

    private void StartTutorial()
    {
        // Every sub-step object is hidden first, so only the one started next is visible.
        steps.ForEach(stepsList => stepsList.ForEach(step => step.gameObject.SetActive(false)));
        
        steps[currentStep][currentSubStep].StartStep(currentStep, currentSubStep);
    }

    /// <summary>
    /// Works in four passes: first darken every cell and disable every ball collider so nothing can
    /// be dragged, then clear the shadow on the listed cells. Next, remove the inner edge between
    /// listed neighbours and re-enable their colliders, and last trim outer corners on surrounding
    /// cells. Duplicates in cellsList are harmless, and neighbours off the board are simply never
    /// found in the list.
    /// </summary>
    public static void HighlightCells(List<Vector2> cellsList)
    {
        Globals.field.foregroundShadow.SetActive(true);

        for (int i = 0; i < GameConfig.FIELD_SIZE; i++)
        {
            for (int j = 0; j < GameConfig.FIELD_SIZE; j++)
            {
                Cell.GetCell(i, j).graphic.SetShadow(true);

                if (Cell.GetBall(i, j) != null)
                    Cell.GetBall(i, j).GetComponent<BoxCollider2D>().enabled = false;
            }
        }

        foreach (var cell in cellsList)
        {
            Cell.GetCell(cell).graphic.SetShadowCellOff();
        }

        foreach (var cell in cellsList)
        {
            // The index i passed to SetShadowInOff follows this order: 0 left, 1 right, 2 up, 3
            // down.
            var dirs = new Vector2[] { Vector2.left, Vector2.right, Vector2.up, Vector2.down };
            for (int i = 0; i < dirs.Length; i++)
            {
                var dir = dirs[i];
                if (cellsList.Contains(new Vector2(cell.x + dir.x, cell.y + dir.y)))
                    Cell.GetCell(cell).graphic.SetShadowInOff(i);
            }

            if (Cell.GetBall(cell) != null)
                Cell.GetBall(cell).GetComponent<BoxCollider2D>().enabled = true;
        }
        for (int i = 0; i < GameConfig.FIELD_SIZE; i++)
        {
            for (int j = 0; j < GameConfig.FIELD_SIZE; j++)
            {
                if (!cellsList.Contains(new Vector2(i, j)))
                {
                    var cell = Cell.GetCell(i, j);

                    // Cells where isWhole is true keep their full shadow and get no corner
                    // trimming.
                    if (cell.isWhole)
                        continue;

                    // sides[x + 1][y + 1] records whether the neighbour at offset (x, y) is a
                    // listed cell, with the cell itself at [1][1].
                    for (int y = -1; y <= 1; y++)
                        for (int x = -1; x <= 1; x++)
                        {
                            sides[x + 1][y + 1] = false;

                            if (cellsList.Contains(new Vector2(i + x, j + y)))
                                sides[x + 1][y + 1] = true;
                        }

                    // A corner is cut only when the diagonal and both adjoining sides are listed.
                    // Example: for cell (4,4) with (3,3), (3,4) and (4,3) listed, sides[0][0],
                    // [0][1] and [1][0] are true, giving SetShadowOutOff(2, 0).
                    if (sides[0][0] && sides[0][1] && sides[1][0])
                        cell.graphic.SetShadowOutOff(2, 0);
                    if (sides[0][2] && sides[1][2] && sides[0][1])
                        cell.graphic.SetShadowOutOff(0, 0);
                    if (sides[2][0] && sides[1][0] && sides[2][1])
                        cell.graphic.SetShadowOutOff(2, 2);
                    if (sides[2][2] && sides[2][1] && sides[1][2])
                        cell.graphic.SetShadowOutOff(0, 2);
                }
            }
        }
    }

    /// <summary>
    /// Reverses HighlightCells for the whole board, re-enabling every ball collider, including ones
    /// HighlightCells never turned off.
    /// </summary>
    public static void HideCellsShadow()
    {
        Globals.field.foregroundShadow.SetActive(false);
        for (int i = 0; i < GameConfig.FIELD_SIZE; i++)
        {
            for (int j = 0; j < GameConfig.FIELD_SIZE; j++)
            {
                Cell.GetCell(i, j).graphic.SetShadow(false);

                if (Cell.GetBall(i, j) != null)
                    Cell.GetBall(i, j).GetComponent<BoxCollider2D>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Returns a fixed number for levels 1, 2, 4, 6 and 55 and -1 for any other level id.
    /// </summary>
    internal static int GetKey(int levelId)
    {
        if (levelId == 1)
            return 147;
        if (levelId == 2)
            return 7677;
        if (levelId == 4)
            return 1604;
        if (levelId == 6)
            return 280;
        if (levelId == 55)
            return 39;
        return -1;
    }

    internal void SetNextStep()
    {
        // Example: tutorial 0 has three sub-steps, so from sub-step 2 the test 3 > 3 fails and the
        // tutorial ends.
        if (steps[currentStep].Count > currentSubStep + 1)
        {
            currentSubStep++;
            StartTutorial();
        }
        else
            EndTutorial();
    }

    /// <summary>
    /// Also wired to the skip button, so skipping counts as finishing the tutorial.
    /// </summary>
    private void EndTutorial()
    {
        SoundCollection.PlaySound("sound_click_button");

        // Adds an entry only when this tutorial is not yet counted, so running it again never
        // inflates the count.
        if (Main.user.tutorial.Count <= currentStep)
        {
            Main.user.tutorial.Add(1);
            LocalStorage.Save();
        }


        steps[currentStep][currentSubStep].DestroyObject();
        HideCellsShadow();

        MainGame.Instance.SetShadow(false);
        MainGameVertical.Instance.SetShadow(false);

        // A fresh empty list replaces the switch restrictions a step may have set, and the tap
        // flag is cleared so normal play resumes.
        Globals.field.allowedSwitches = new List<Ball>();
        Globals.tutorialTapStep = false;

        DialogManager.HideDialog(this);
    }

    public override void DestroyDialog()
    {
        // Both global events hold this instance's handlers, so they are removed before the object
        // goes away.
        GameEvents.OnLocalizationChanged -= UpdateLocalization;
        GameEvents.OnScreenSizeChanged -= OnScreenSizeChanged;
        Globals.tutorialTapStep = false;
        Tutorial._instance = null;
        base.DestroyDialog();
    }
}
