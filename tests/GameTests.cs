using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test loads scene 0 as the start does and plays it through the stand-in. The game keeps
/// static state, so the tests of this one class run one at a time.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Runs once for the whole class, so the scene builder is registered a single time rather than
    /// once per test.
    /// </summary>
    static GameTests()
    {
        SceneManager.buildScenes.Add(MainScene.Build);
    }

    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts on a freshly loaded scene.
    /// The zero-second frame runs before any test code, so the first assertions already see the
    /// start state, such as the Welcome prompt and timeScale 0.
    /// </summary>
    public GameTests()
    {
        SceneManager.LoadScene(0);
        Engine.Frame(0);
    }

    static Tile Root
    {
        get { return FractalTile.instance.rootTile; }
    }

    static string Title
    {
        // Gives null while the prompt holder is hidden, so Assert.Null(Title) means that no prompt
        // is showing, not that a prompt has an empty title.
        get { return PromptManager.instance.promptHolder.activeSelf ? PromptManager.instance.promptTitle.text : null; }
    }

    static string[] Buttons
    {
        // The left button's sprite name comes first. Tests compare these names to tell the current
        // mode apart, and on the frame after a press a name carries a Down suffix.
        get { return new[] { PlayerInput.instance.leftButton.sprite.name, PlayerInput.instance.rightButton.sprite.name }; }
    }

    static string[] Entries
    {
        // Hidden menu elements are left out, so the array lists only what the player can pick, in
        // element order, with Cancel among them.
        get { return BuildMenu.instance.elements.Where(e => e.gameObject.activeSelf).Select(e => e.buildingToBuild.name).ToArray(); }
    }

    static void Press(params KeyCode[] keys)
    {
        // Each key gets two zero-second frames. The first handles the key and shows the pressed
        // sprite, and the second restores the sprite before the next key or assertion. No game
        // time passes, so no stat tick fires.
        foreach (KeyCode key in keys)
        {
            Input.Press(key);
            Engine.Frame(0);
            Engine.Frame(0);
        }
    }

    static void Wait(float seconds)
    {
        // Time advances in quarter-second frames, and a partial step counts as a whole one:
        // Wait(0.75f) runs three frames (t = 0, 0.25, 0.5), and Wait(1) runs four.
        for (float t = 0; t < seconds; t += 0.25f)
        {
            Engine.Frame(0.25f);
        }
    }

    static void SkipTutorials()
    {
        // Four presses close the four opening prompts: Welcome, Needs, Production and Progress.
        // After that, timeScale is 1 and time runs.
        Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
    }

    const KeyCode Left = KeyCode.LeftArrow;
    const KeyCode Right = KeyCode.RightArrow;

    [Fact]
    public void StartLoadsSceneZero()
    {
        // The root starts as an area split into two Food leaves. With timeScale at 0, the game
        // stays paused while the Welcome prompt is open.
        Assert.Equal(new float[] { 1200, 50, 25 }, new[] { Stats.Population, Stats.Money, Stats.Happiness });
        Assert.True(Root.isArea);
        Assert.Equal(GameController.instance.buildings[1].name, Root.building.name);
        Assert.Equal("Food", Root.leftTile.building.name);
        Assert.Equal("Food", Root.rightTile.building.name);
        Assert.Equal(2, Stats.buildings.Count);
        Assert.Equal("Welcome", Title);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void TutorialsRevealTheHudAndThenTimeRuns()
    {
        StatsMenu hud = StatsMenu.instance;
        // The HUD shows nothing until the tutorials reveal its parts one by one.
        Assert.Equal("", hud.statsTxt.text + hud.resourceTxt.text);
        Press(Right);
        Assert.Equal(MyText.peopleIcon + "Needs", Title);
        Assert.StartsWith(MyText.peopleIcon + MyText.arrowLeftIcon, hud.statsTxt.text);
        Assert.Equal("", hud.resourceTxt.text);
        // The tutorials are yes-only, so Left goes on too.
        Press(Left);
        Assert.Equal(MyText.buildIcon + "Production", Title);
        Assert.StartsWith(MyText.buildIcon + "2", hud.resourceTxt.text);
        Assert.DoesNotContain(MyText.coinIcon, hud.statsTxt.text);
        Press(Right);
        Assert.Equal(MyText.coinIcon + "Progress", Title);
        // Money is shown zero-padded to three digits, so 50 appears as 050.
        Assert.Contains(MyText.coinIcon + "050", hud.statsTxt.text);
        Press(Right);
        Assert.Null(Title);
        Assert.False(PromptManager.instance.promptOpen);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void StatTickAddsTheRatesEachUnpausedSecond()
    {
        // Three seconds pass while the Welcome prompt holds timeScale at 0, so no stat changes.
        Wait(3);
        Assert.Equal(new float[] { 1200, 50, 25 }, new[] { Stats.Population, Stats.Money, Stats.Happiness });
        SkipTutorials();
        // The rates are read now, before any tick, so the expected values are one second's change
        // from the start.
        float money = Stats.Money + Stats.MoneyPrSec;
        float happiness = Stats.Happiness + Stats.HappinessPrSec;
        // Three quarter-second frames do not complete a second, so money is still unchanged. The
        // fourth frame completes the second and applies one tick.
        Wait(0.75f);
        Assert.Equal(50, Stats.Money);
        Wait(0.25f);
        Assert.Equal(money, Stats.Money);
        Assert.Equal(happiness, Stats.Happiness);
        // Needs are not met, so the population loses one.
        Assert.Equal(1199, Stats.Population);
    }

    [Fact]
    public void HudShowsNeedsStatsRatesAndOutputs()
    {
        SkipTutorials();
        string stats = StatsMenu.instance.statsTxt.text;
        string resources = StatsMenu.instance.resourceTxt.text;
        // These strings pin the exact formatting: rates with two decimals in brackets, green for a
        // positive rate and red for a negative one.
        Assert.Contains(MyText.foodIcon + MyText.brown + "25" + MyText.colorEnd, stats);
        Assert.Contains(MyText.coinIcon + "050" + MyText.green + " (0.80/s)", stats);
        Assert.Contains(MyText.happyIcon + "25" + MyText.red + " (-1.00/s)", stats);
        Assert.Contains(MyText.peopleIcon + "1200" + MyText.red + " (-1.00/s)", stats);
        Assert.Equal(MyText.buildIcon + "2 " + MyText.foodIcon + MyText.green + "100.00" + MyText.colorEnd + " " + MyText.energyIcon + MyText.red + "0.00" + MyText.colorEnd
            + " " + MyText.cultureIcon + MyText.red + "0.00" + MyText.colorEnd + " (" + MyText.buildIcon + "+0%)", resources);
    }

    [Fact]
    public void ArrowsWalkDownTheTilesAndALeafOpensTheBuildMenu()
    {
        SkipTutorials();
        // selectors[0] marks the right half and selectors[1] the left, and a leaf's selector shows
        // the build icon.
        SpriteRenderer[] selectors = FractalTile.instance.selectors;
        Assert.Equal(Root.rightTile.transform.position, selectors[0].transform.position);
        Assert.Equal(Root.leftTile.transform.position, selectors[1].transform.position);
        Assert.Equal("build", selectors[0].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);

        // Right on a leaf opens the build menu and hides the other selector.
        Press(Right);
        Assert.True(BuildMenu.IsActive);
        Assert.False(selectors[1].enabled);
        // Right in the open menu buys the highlighted entry. This splits the right leaf into an
        // area, so its selector's icon turns into an arrow.
        Press(Right);
        Assert.Equal("rightArrow", selectors[0].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);

        // The right half is an area now: Right walks into it, and the selectors sit on its halves.
        Press(Right);
        Assert.False(BuildMenu.IsActive);
        Assert.Equal(Root.rightTile, FractalTile.instance.selectedTile);
        Assert.Equal(Root.rightTile.leftTile.transform.position, selectors[1].transform.position);
        // Left on the area selects its left half. That half is a leaf, so the build menu opens
        // again.
        Press(Left);
        Assert.True(BuildMenu.IsActive);
        Assert.Equal(Root.rightTile.leftTile, FractalTile.instance.selectedTile);
    }

    [Fact]
    public void BuildMenuMovesTheHighlightCancelsAndBuysBySplitting()
    {
        SkipTutorials();
        Press(Right);
        RectTransform selector = BuildMenu.instance.selector;
        // The elements array also holds hidden entries, and the highlight starts on index 2. Each
        // Left steps to the next shown index and wraps past the end: 2 goes to 3, and then to 0.
        Assert.Equal(new[] { "Cancel", "Energy", "Culture" }, Entries);
        Assert.Equal(BuildMenu.instance.elements[2].Position, (Vector2)selector.position);
        Press(Left);
        Assert.Equal(BuildMenu.instance.elements[3].Position, (Vector2)selector.position);
        // Research is hidden, so the highlight wraps to Cancel.
        Press(Left);
        Assert.Equal(BuildMenu.instance.elements[0].Position, (Vector2)selector.position);
        // Right on Cancel closes the menu without charging money or splitting the tile.
        Press(Right);
        Assert.False(BuildMenu.IsActive);
        Assert.Equal(50, Stats.Money);
        Assert.False(Root.rightTile.isArea);

        // The menu reopens with the highlight back on index 2 (Energy). Buying it costs 20, so
        // money drops from 50 to 30. The right leaf becomes Food and Energy halves, the count
        // grows from 2 to 3, and the selection returns to the root.
        Press(Right);
        Engine.Draw();
        Press(Right);
        Assert.Contains("sound money", Engine.Draw());
        Assert.Equal(30, Stats.Money);
        Assert.Equal(Root, FractalTile.instance.selectedTile);
        Assert.Equal(("Food", 25f), (Root.rightTile.leftTile.building.name, Root.rightTile.leftTile.building.output));
        Assert.Equal(("Energy", 25f), (Root.rightTile.rightTile.building.name, Root.rightTile.rightTile.building.output));
        Assert.Equal(3, Stats.buildings.Count);
        Assert.Equal(new[] { "leftArrowButton", "rightArrowButton" }, Buttons);
    }

    [Fact]
    public void BuyingWithTooLittleMoneyPlaysTheErrorAndChangesNothing()
    {
        SkipTutorials();
        // 10 is below the 20 that the purchase above cost, so the buy fails. The tile stays a leaf
        // and the menu stays open.
        Stats.Money = 10;
        Press(Right);
        Engine.Draw();
        Press(Right);
        Assert.Contains("sound error", Engine.Draw());
        Assert.Equal(10, Stats.Money);
        Assert.False(Root.rightTile.isArea);
        Assert.True(BuildMenu.IsActive);
    }

    [Fact]
    public void PopulationMilestonesRaiseNeedsPayTheBonusAndWinAt10000()
    {
        SkipTutorials();
        // Happiness is reset to 25 before each milestone, so the bonus can be checked as +10 (35).
        // Each milestone also multiplies population by 1.1 and sets new needs. Setting the
        // population and then running a zero-second frame triggers the check without time passing,
        // and Right closes the prompt before the next milestone.
        var milestones = new (float population, float[] needs)[]
        {
            (1500, new float[] { 32, 32, 32 }), (2500, new float[] { 40, 30, 30 }), (3500, new float[] { 50, 30, 20 }),
            (6000, new float[] { 75, 25, 25 }), (8000, new float[] { 100, 25, 25 })
        };
        foreach (var (population, needs) in milestones)
        {
            Stats.Population = population;
            Stats.Happiness = 25;
            Engine.Frame(0);
            Assert.Equal(population + "" + MyText.peopleIcon, Title);
            Assert.Equal(population * 1.1f, Stats.Population, 2);
            Assert.Equal(35, Stats.Happiness);
            Assert.Equal(needs, Stats.Needs);
            Press(Right);
        }
        // Reaching 10000 shows the win prompt with the end-mode buttons. There, Left quits, which
        // is observed through Application.quitting.
        Stats.Population = 10000;
        Engine.Frame(0);
        Assert.Equal("YOU WON", Title);
        Assert.Equal(new[] { "endLeftButton", "endRightButton" }, Buttons);
        bool quit = false;
        System.Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Press(Left);
        // The handler is removed again because Application is static, so it would otherwise stay
        // attached during later tests.
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void ResearchBarFillsThenThePromptBuysTheMultiplier()
    {
        SkipTutorials();
        Wait(1);
        // After one second the bar holds 1 of 50. A timer of 49 plus one second reaches 50 and
        // opens the research prompt.
        Assert.Equal((1f, 50f), (GameController.instance.researchBar.value, GameController.instance.researchBar.maxValue));
        Stats.ResearchTimer = 49;
        Wait(1);
        Assert.Equal(MyText.researchIcon + "\nResearch Unlocked!", Title);
        Assert.Equal(new[] { "buyLeftButton", "buyRightButton" }, Buttons);
        Stats.Money = 150;
        // Buying costs 100 (150 becomes 50) and sets the multiplier to 1.1. The next level's bar
        // starts over with a maximum of 75.
        Press(Right);
        Assert.Null(Title);
        Assert.Equal(50, Stats.Money);
        Assert.Equal(1.1f, Stats.OutputMultiplier);
        Assert.Contains("(" + MyText.buildIcon + "+10%)", StatsMenu.instance.resourceTxt.text);
        Wait(1);
        Assert.Equal((1f, 75f), (GameController.instance.researchBar.value, GameController.instance.researchBar.maxValue));
    }

    [Fact]
    public void ResearchWithTooLittleMoneyFailsAndTheMenuEntryBuysItLater()
    {
        SkipTutorials();
        Stats.ResearchTimer = 49;
        Wait(1);
        Engine.Draw();
        // Right on the research prompt tries to buy with too little money: the error sound plays,
        // the prompt closes and the multiplier stays 1.
        Press(Right);
        Assert.Contains("sound error", Engine.Draw());
        Assert.Null(Title);
        Assert.Equal(1, Stats.OutputMultiplier);

        Press(Right);
        Assert.Equal(new[] { "Cancel", "Energy", "Culture", "Research" }, Entries);
        Stats.Money = 120;
        // Research now shows as a fourth menu entry. Two Lefts move the highlight from Energy
        // through Culture to Research. Buying it costs 100 (120 becomes 20) and does not split the
        // tile, because research is not a building.
        Press(Left, Left, Right);
        Assert.Equal(20, Stats.Money);
        Assert.Equal(1.1f, Stats.OutputMultiplier);
        Assert.False(Root.rightTile.isArea);
    }

    [Fact]
    public void LastResearchLevelFillsTheBarWithMax()
    {
        SkipTutorials();
        // Level 3 with a timer of 249 unlocks after one second. Buying at that level gives a
        // multiplier of 2, and the bar is labeled MAX.
        Stats.CurrentResearchLevel = 3;
        Stats.ResearchTimer = 249;
        Stats.Money = 600;
        Wait(1);
        Press(Right);
        Assert.Equal(2, Stats.OutputMultiplier);
        Assert.Equal("MAX", GameController.instance.researchBar.GetComponentInChildren<UnityEngine.UI.Text>().text);
        // Setting the flag again at the top level opens no prompt and leaves the bar full, and the
        // menu no longer offers Research.
        Stats.ResearchUnlocked = true;
        Wait(1);
        Assert.Null(Title);
        Assert.Equal(GameController.instance.researchBar.maxValue, GameController.instance.researchBar.value);
        Press(Right);
        Assert.DoesNotContain("Research", Entries);
    }

    [Fact]
    public void TenBuildingsWarnOnceAndSlowHappiness()
    {
        SkipTutorials();
        // Eight copies of the first building bring the count from 2 to 10, which triggers the
        // warning prompt.
        Stats.buildings.AddRange(Enumerable.Repeat(Stats.buildings[0], 8));
        Engine.Frame(0);
        Assert.Equal("Buildings" + MyText.buildIcon, Title);
        Assert.Equal(-1.5f, Stats.HappinessPrSec, 4);
        Press(Right);
        // After the warning is closed, another frame shows no second warning, even once the count
        // reaches 20.
        Engine.Frame(0);
        Assert.Null(Title);
        Stats.buildings.AddRange(Enumerable.Repeat(Stats.buildings[0], 10));
        Assert.Equal(-1.9f, Stats.HappinessPrSec, 4);
    }

    [Fact]
    public void UnhappinessStartsAWarThatRazesTilesUntilHappinessReturnsThem()
    {
        SkipTutorials();
        // Happiness below zero starts a war within a second. Each second of war razes a tile and
        // keeps its old building, beginning with the left half.
        Stats.Happiness = -15;
        Engine.Draw();
        Wait(1);
        Assert.Equal("WAR", Title);
        Assert.Contains("sound fire", Engine.Draw());
        Assert.Equal(("Razed", "Food"), (Root.leftTile.building.name, Root.leftTile.oldBuilding.name));
        Assert.Equal("Food", Root.rightTile.building.name);
        Press(Right);
        Stats.Happiness = -25;
        Wait(1);
        Assert.Equal("Razed", Root.rightTile.building.name);
        Assert.Equal(new[] { "Razed", "Razed" }, Stats.buildings.Select(b => b.name));

        // Positive happiness ends the war and puts each old building back, both on the tiles and
        // in Stats.buildings.
        Stats.Happiness = 5;
        Wait(1);
        Assert.Equal("WAR ENDED", Title);
        Assert.Equal(new[] { "Food", "Food" }, new[] { Root.leftTile.building.name, Root.rightTile.building.name });
        Assert.Equal(new[] { "Food", "Food" }, Stats.buildings.Select(b => b.name));
    }

    [Fact]
    public void RazedTileHidesItsOldBuildingFromTheMenu()
    {
        SkipTutorials();
        Stats.Happiness = -15;
        Wait(1);
        // Right closes the WAR prompt and Left opens the menu on the razed left leaf. Food, the
        // building the tile lost, is not offered.
        Press(Right, Left);
        Assert.Equal(new[] { "Cancel", "Energy", "Culture" }, Entries);
        Assert.Equal("Razed", FractalTile.instance.selectedTile.building.name);
    }

    [Fact]
    public void WarEndCollapsesHalvesThatHoldTheSameBuilding()
    {
        SkipTutorials();
        // Culture on the right half, then Food on its Culture half: two razes take both of those.
        Press(Right, Left, Right, Right, Right, Right);
        Tile right = Root.rightTile;
        Assert.Equal(new[] { "Culture", "Food" }, new[] { right.rightTile.leftTile.building.name, right.rightTile.rightTile.building.name });
        Stats.Happiness = -15;
        Wait(1);
        Press(Right);
        Stats.Happiness = -25;
        Wait(1);
        Assert.Equal("Razed", right.rightTile.rightTile.building.name);

        Stats.Happiness = 5;
        Wait(1);
        Assert.Equal("WAR ENDED", Title);
        // When the war ends, halves that hold the same restored building merge upward, so the
        // right area folds back into one Food leaf. GetComponentsInChildren includes the root
        // itself, hence the minus one.
        Assert.False(right.isArea);
        Assert.Equal("Food", right.building.name);
        Assert.Equal(2, Root.GetComponentsInChildren<Tile>().Length - 1);
        Assert.Equal(new[] { "Food", "Food" }, Stats.buildings.Select(b => b.name));
    }

    [Fact]
    public void PeaceOfferDeepInAWarSellsHappiness()
    {
        SkipTutorials();
        Stats.Money = 100;
        // These presses spend part of the 100 on splits that leave five buildings. A deep negative
        // happiness then keeps the war going long enough for a peace offer to appear.
        Press(Right, Right, Right, Right, Right, Left, Right);
        Assert.Equal(5, Stats.buildings.Count);
        Stats.Happiness = -1000;
        Wait(1);
        Press(Right);
        Wait(4);
        Assert.Equal(MyText.peopleIcon + "\nPeace Offer", Title);
        Assert.Equal(new[] { "buyLeftButton", "buyRightButton" }, Buttons);
        Stats.Money = 60;
        float happiness = Stats.Happiness;
        // The peace offer costs 50 (60 becomes 10) and adds 55 happiness.
        Press(Right);
        Assert.Equal(10, Stats.Money);
        Assert.Equal(happiness + 55, Stats.Happiness);
    }

    [Fact]
    public void LossOffersARestartWithFreshStatsOrQuit()
    {
        SkipTutorials();
        // Passing the 1500 milestone first lets the last part check that milestones are reset by a
        // restart.
        Stats.Population = 1500;
        Engine.Frame(0);
        Press(Right);
        Stats.Population = 0;
        Wait(1);
        Assert.Equal("YOU LOST", Title);
        Assert.Equal(new[] { "endLeftButton", "endRightButton" }, Buttons);
        Tile oldRoot = Root;
        // Right on the loss prompt restarts: the old root tile is destroyed, the stats go back to
        // their start values, and the Welcome prompt opens again.
        Press(Right);
        Assert.True(oldRoot == null);
        Assert.Equal(new float[] { 1200, 50, 25 }, new[] { Stats.Population, Stats.Money, Stats.Happiness });
        Assert.Equal("Welcome", Title);

        // A fresh game meets its milestones again.
        SkipTutorials();
        // The 1500 milestone prompt appears again, so the fresh game no longer remembers that this
        // milestone was passed.
        Stats.Population = 1500;
        Engine.Frame(0);
        Assert.Equal("1500" + MyText.peopleIcon, Title);
    }

    [Fact]
    public void RazingTheRootLosesTheGame()
    {
        SkipTutorials();
        // Four leaves: the root falls with the fifth raze, the one that also brings a peace offer due.
        Press(Right, Right, Left, Right);
        Stats.Happiness = -1000;
        Wait(1);
        Press(Right);
        Wait(4);
        Assert.Equal("Razed", Root.building.name);
        Assert.Equal("YOU LOST", Title);
    }

    [Fact]
    public void ButtonsShowTheModeSetAndThePressedSprite()
    {
        Assert.Equal(new[] { "leftArrowButton", "rightArrowButton" }, Buttons);
        // One frame after the press the pressed sprite shows, and the next frame restores it. That
        // is why Press runs two frames for each key.
        Input.Press(Right);
        Engine.Frame(0);
        Assert.Equal("rightArrowButtonDown", Buttons[1]);
        Engine.Frame(0);
        Assert.Equal("rightArrowButton", Buttons[1]);
        Press(Right, Right, Right, Right);
        Assert.Equal(new[] { "downArrowButton", "checkButton" }, Buttons);
        Input.Press(Left);
        Engine.Frame(0);
        Assert.Equal("downArrowButtonDown", Buttons[0]);
        Engine.Frame(0);
    }

    [Fact]
    public void SoundsPlayThroughTheSourceAtAPitchInRange()
    {
        Engine.Draw();
        Press(Right);
        string played = Engine.Draw();
        // Every sound goes through the manager's AudioSource, whose pitch is set to a random value
        // between 0.95 and 1.05. The recorded line carries that pitch to two decimals.
        Assert.Contains("sound click", played);
        float pitch = SoundManager.instance.GetComponent<AudioSource>().pitch;
        Assert.InRange(pitch, 0.95f, 1.05f);
        Assert.Contains($"at pitch {pitch:F2}", played);
    }
}
