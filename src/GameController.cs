/*
 * Runs the game loop once per second. StatUpdater applies the per-second rates from Stats, checks
 * for a lost game and advances research. It also drives a war state that razes tiles while
 * happiness stays low and restores them once it recovers. Awake resets the static Stats before
 * setting starting values, because Stats outlives the scene reload done by RestartGame. The
 * buildings list is the catalogue of buildable types that BuildMenu and FractalTile index into.
 * Stats.buildings holds one entry per leaf tile and is rebuilt from the tile tree after a war.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class GameController : MonoBehaviour
{
    public Slider researchBar;
    public List<Building> buildings = new List<Building>();
    public List<Building> allStatsBuildings = new List<Building>();
    public Building razedBuilding;
    public static GameController instance;

    [HideInInspector] public bool warInProgress;
    int warLevel;
    int peaceLevel;

    private void Awake() {
        if(instance == null){
            instance = this;
        }else{
            Destroy(gameObject);
        }
        Stats.Reset();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        Stats.Population = 1200;
        Stats.Money = 50;
        Stats.Happiness = 25;
        StartCoroutine(StatUpdater());
    }
    /// <summary>
    /// Restarts itself at the end of each tick, giving one tick per second until the object is
    /// disabled or destroyed.
    /// </summary>
    IEnumerator StatUpdater(){
        yield return new WaitForSeconds(1);
        // Money uses this tick's rates before happiness changes, while population reads Happiness
        // after its update.
        Stats.Money += Stats.MoneyPrSec;
        Stats.Happiness += Stats.HappinessPrSec;
        Stats.Population += Stats.PopulationPrSec;
        if(Stats.Population <= 0){
            PromptManager.instance.OpenPrompt(new Prompt("YOU LOST", "Your population" + MyText.peopleIcon + " was eradicated after being subjugated war and famine.\n\n" + MyText.arrowLeftIcon + "Quit\nRestart" + MyText.arrowRightIcon, RestartGame, OpenMenu, ButtonSprites.EndButtons));
        }
        // Levels 0 to 3 count up. The prompt fires on the tick the timer equals the level's time
        // (50 ticks at level 0), and the timer keeps climbing until Stats.Research sets it back to
        // 0.
        if(Stats.CurrentResearchLevel <= Stats.MaxResearchLevel){
            Stats.ResearchTimer++;
            if(Stats.ResearchTimer == Stats.CurrentResearchTime){
                PromptManager.instance.OpenPrompt(Stats.CurrentResearchPrompt);
                Stats.ResearchUnlocked = true;
            }
            researchBar.maxValue = Stats.CurrentResearchTime;
            researchBar.value = Stats.ResearchTimer;
        }
        // Happiness below -10 starts a war. During a war, each tick below warLevel razes a tile
        // and lowers warLevel by 10, any tick above 0 ends the war, and ticks in between change
        // nothing. Starting at -12: StartWar sets -10, then the raze lowers it to -20.
        if(Stats.Happiness < -10 && !warInProgress){
            StartWar();
        }else if(Stats.Happiness < warLevel && warInProgress){
            RazeTile();
        }else if(Stats.Happiness > 0 && warInProgress){
            EndWar();
        }
        // peaceLevel is set to warLevel + 10 on each raze and then rises by 1 per tick, so an
        // offer comes with the raze that takes happiness under -50, -100 or -150; the price
        // equals that depth.
        if(peaceLevel == -50 || peaceLevel == -100 || peaceLevel == -150){
            Stats.HappinessCost = Mathf.Abs(peaceLevel);
            PromptManager.instance.OpenPrompt(new Prompt(MyText.peopleIcon + "\nPeace Offer", "\n\n\nYour population offers you a second change. " + Mathf.Abs(peaceLevel) + MyText.coinIcon + " for peace ("+MyText.happyIcon+MyText.arrowRightIcon+"0)\n\n" + MyText.arrowLeftIcon + "Close\n" + MyText.arrowRightIcon + "Buy" + MyText.coinIcon, Stats.BuyHappiness, null, ButtonSprites.BuyButtons));
        }
        peaceLevel++;
        StartCoroutine(StatUpdater());
    }
    public void ResearchMaxed(){
        researchBar.value = researchBar.maxValue;
        researchBar.GetComponentInChildren<Text>().text = "MAX";
    }
    void StartWar(){
        PromptManager.instance.OpenPrompt(new Prompt("WAR", "Your population" + MyText.peopleIcon + " is unhappy and will start razing tiles.\n\nRazed tiles don't contribute to production" + MyText.buildIcon + ".", null, null, ButtonSprites.NormalButtons));
        print("WAR PROMPT");
        warInProgress = true;
        warLevel = -10;
        RazeTile();
    }
    void RazeTile(){
        SoundManager.PlaySFX(SFX.fire, 1f, .95f, 1.05f);
        // The deepest unrazed leaf is razed first; when none remains, GetSmallestTile returns the
        // root, which loses the game below.
        Tile smallestTile = GetSmallestTile(true);
        smallestTile.oldBuilding = smallestTile.building;
        // The razed tile's former icon is put on razedBuilding before it is applied.
        razedBuilding.icon = smallestTile.building.icon;
        smallestTile.SetBuilding(razedBuilding);
        
        Stats.buildings.Remove(smallestTile.oldBuilding);
        Stats.buildings.Add(smallestTile.building);
        if(smallestTile == FractalTile.instance.rootTile){
            PromptManager.instance.OpenPrompt(new Prompt("YOU LOST", "Your people" + MyText.peopleIcon + " were unhappy" + MyText.unhappyIcon +" for too long and your city was razed!\n\n" + MyText.arrowLeftIcon + "Quit\nRestart" + MyText.arrowRightIcon, RestartGame, OpenMenu, ButtonSprites.EndButtons));
            // The game is lost: no peace offer may replace the prompt in this tick.
            return;
        }
        warLevel -= 10;
        peaceLevel = warLevel + 10;
    }
    void EndWar(){
        PromptManager.instance.OpenPrompt(new Prompt("WAR ENDED", "You were able to please your population" + MyText.peopleIcon + " in time! \n\nYour tiles will be returned to you, but all divisions have been erased.", null, null, ButtonSprites.NormalButtons));
        // Razed tiles are handled deepest first (OrderBy then Reverse on levelDivision). A razed
        // child of the root gets buildings[1]. Otherwise the tile's oldBuilding is restored on the
        // tile itself, or on its parent when the sibling, or anything below an area sibling, is
        // also razed.
        List<Tile> ts = new List<Tile>();
        ts.AddRange(FractalTile.instance.rootTile.GetComponentsInChildren<Tile>());
        ts = ts.Where(t => t.building.name == "Razed").ToList();
        ts = ts.OrderBy(t => t.levelDivision).ToList();
        ts.Reverse();
        for(int i = 0; i < ts.Count; i++){
            if(ts[i].parentTile.isArea){
                if(ts[i].parentTile == FractalTile.instance.rootTile){
                    ts[i].SetBuilding(buildings[1]);
                    continue;
                }
                Tile currentRevertTile = ts[i];
                Building buildingToRevertTo = ts[i].oldBuilding;

                Tile tileBrother = ts[i].parentTile.GetTileBrother(ts[i]);
                if(tileBrother.building.name == "Razed"){
                    currentRevertTile = ts[i].parentTile;
                }
                if(tileBrother.isArea){
                    foreach (var t in tileBrother.GetComponentsInChildren<Tile>())
                    {
                        if(t == tileBrother)continue;
                        if(t.building.name == "Razed"){
                            currentRevertTile = ts[i].parentTile;
                            break;
                        }
                    }
                }
                currentRevertTile.ResetTile(true);
                currentRevertTile.SetBuilding(buildingToRevertTo);
                print("Reset to: " + buildingToRevertTo.name);
                // If the restored tile now matches its sibling, the pair collapses into their
                // parent with the same building.
                if(currentRevertTile.building.name == currentRevertTile.parentTile.GetTileBrother(currentRevertTile).building.name){
                    currentRevertTile = currentRevertTile.parentTile;
                    currentRevertTile.ResetTile(true);
                    currentRevertTile.SetBuilding(buildingToRevertTo);
                }
            }
        }
        // Stats.buildings is rebuilt from the non-area tiles at the end of the frame, after this
        // revert's tile changes, instead of being patched tile by tile.
        StartCoroutine(ResetBuildings());
        warInProgress = false;
        warLevel = 0;
    }
    IEnumerator ResetBuildings(){
        yield return new WaitForEndOfFrame();
        
        Stats.buildings.Clear();
       
        foreach (var t in FractalTile.instance.rootTile.GetComponentsInChildren<Tile>())
        {
            if(!t.isArea){
                Stats.buildings.Add(t.building);
            }
        }
    }
    /// <summary>
    /// Returns the non-area tile with the highest levelDivision, and the first one found wins ties.
    /// The root is the default, and the loop never picks a level-0 tile.
    /// </summary>
    Tile GetSmallestTile(bool unrazedOnly = false){
        Tile rootTile = FractalTile.instance.rootTile;
        Tile smallestTile = rootTile;
        int highestLevel = 0;
        
        foreach(Tile t in rootTile.GetComponentsInChildren<Tile>()){
            if(t.levelDivision > highestLevel && !t.isArea){
                if(unrazedOnly && t.building.name == razedBuilding.name)continue;
                highestLevel = t.levelDivision;
                smallestTile = t;
            }
        }
        return smallestTile;
    }
    /// <summary>
    /// Used as the Quit callback of end-game prompts.
    /// </summary>
    public static void OpenMenu(){
        print("OPEN MENU");
        Application.Quit();
    }
    public static void RestartGame(){
        print("RESTART GAME");
        // Reloading scene 0 runs Awake again, which resets Stats.
        SceneManager.LoadScene(0);
    }
}
