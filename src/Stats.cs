/*
 * Keeps the game's global state in static members: money, happiness, population, research progress
 * and the list of buildings on leaf tiles. Rates and needs are recomputed on every read from that
 * list and the population. Several getters have side effects: BuildingCount and Needs open
 * prompts, and Needs also grants a population bonus. GameController calls Reset on each scene
 * start, because static state outlives a scene reload. FractalTile and GameController keep
 * buildings in step with the tile tree.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public static class Stats
{
    /// <summary>
    /// Set to the current population on each Needs read and read only there.
    /// </summary>
    static float HighestPopulationCount;
    public static void Reset(){
        OutputMultiplier = 1;
        buildings = new List<Building>();
        HighestPopulationCount = 0;
        ResearchTimer = 0;
        ResearchUnlocked = false;
        CurrentResearchLevel = 0;
        HappinessCost = 0;
        // Clearing the activated flags lets these one-time prompts fire again after a restart.
        buildCountPrompt.activated = false;
        foreach (Prompt p in PopulationChangePrompts) p.activated = false;
    }
    public static float OutputMultiplier = 1;
    public static List<Building> buildings = new List<Building>();
    static Prompt buildCountPrompt = new Prompt("Buildings" + MyText.buildIcon, "You've been dividing up neighborhoods left and right to please your population" + MyText.peopleIcon+ "\n\nBeware: Happiness grows slower in a divided world.", null,null, ButtonSprites.NormalButtons);
    
    public static int BuildingCount{
        get{
            // The prompt test counts razed entries too, but the returned count leaves them out;
            // the prompt is guarded by its activated flag.
            if(buildings.Count >= 10 && !buildCountPrompt.activated){
                PromptManager.instance.OpenPrompt(buildCountPrompt);
            }
            return buildings.Count(b => b.name != "Razed");
        }
    }

    public static float TotalFoodOutput{
        get{
            return GetTotalBuildingOutput("Food");
        }
    }
    public static float TotalEnergyOutput{
        get{
            return GetTotalBuildingOutput("Energy");
        }
    }
    public static float TotalCultureOutput{
        get{
            return GetTotalBuildingOutput("Culture");
        }
    }
    public static float TotalOutput{
        get{
            return TotalFoodOutput + TotalCultureOutput + TotalEnergyOutput;
        }
    }
    /// <summary>
    /// Sums output over every entry with that name, one entry per leaf tile, then scales it by the
    /// research multiplier: two Food entries of output 10 at multiplier 1.25 give 25.
    /// </summary>
    static float GetTotalBuildingOutput(string nameOfBuilding){
        float totalOutput = 0;
        foreach (var building in buildings.Where(b => b.name == nameOfBuilding))
        {
            totalOutput += building.output;
        }
        return totalOutput * OutputMultiplier;
    }
    public static float Money{
        get;set;
    }
    public static float Happiness{
        get;set;
    }
    public static float Population{
        get;set;
    }
    public static float MoneyPrSec{
        get{
            // A population of 1200 earns 0.8 per second; a war while happiness is falling adds 1.
            return Population / 1500 + (HappinessPrSec < 0 && GameController.instance.warInProgress ? 1 : 0);
        }
    }
    public static float HappinessPrSec{
        get{
            // Gives +1 when all needs are met and -1 otherwise, minus 0.05 per building once there
            // are at least 10, counted up to 18. 12 buildings with needs met give 1 - 0.6 = 0.4;
            // 20 with needs unmet give -1 - 0.9 = -1.9.
            return NeedsMetInt + (BuildingCount >= 10 ? Mathf.Clamp(BuildingCount, 0, 18) * -.05f: 0); 
        }
    }
    public static float PopulationPrSec{
        get{
            // Grows by the current Happiness value each tick when happiness is at least 0 and
            // either all needs are met or the happiness rate is positive; otherwise population
            // falls by 1.
            if((AllNeedsMet && Happiness >= 0) || (HappinessPrSec > 0 && Happiness >= 0)){
                return Stats.Happiness;
            }
            return -1;
        }
    }
    public static float HappinessCost{
        get;set;
    }
    public static int NeedsMetInt{
        get{
            return AllNeedsMet ? 1 : -1;
        }
    }
    public static bool FoodNeedsMet{
        get{
            return TotalFoodOutput >= Needs[0];
        }
    }
    public static bool EnergyNeedsMet{
        get{
            return TotalEnergyOutput >= Needs[1];
        }
    }
    public static bool CultureNeedsMet{
        get{
            return TotalCultureOutput >= Needs[2];
        }
    }
    public static bool AllNeedsMet{
        get{
            return FoodNeedsMet && EnergyNeedsMet && CultureNeedsMet;
        }
    }
    static Prompt[] PopulationChangePrompts = new Prompt[]{
        new Prompt("1500" + MyText.peopleIcon, "Congratulations on 1500" + MyText.peopleIcon + ", but with great populations comes great needs " + MyText.peopleIcon + MyText.arrowLeftIcon + ".",null,null, ButtonSprites.NormalButtons),
        new Prompt("2500" + MyText.peopleIcon, "Congratulations on 2500" + MyText.peopleIcon + ", but with great populations comes great needs " + MyText.peopleIcon + MyText.arrowLeftIcon + ".",null,null,ButtonSprites.NormalButtons),
        new Prompt("3500" + MyText.peopleIcon, "Congratulations on 3500" + MyText.peopleIcon + ", but with great populations comes great needs " + MyText.peopleIcon + MyText.arrowLeftIcon + ".", null,null,ButtonSprites.NormalButtons),
        new Prompt("6000" + MyText.peopleIcon, "Congratulations on 6000" + MyText.peopleIcon + ", but with great populations comes great needs " + MyText.peopleIcon + MyText.arrowLeftIcon + ".", null,null,ButtonSprites.NormalButtons),
        new Prompt("8000" + MyText.peopleIcon, "Congratulations on 8000" + MyText.peopleIcon + ", but with great populations comes great needs " + MyText.peopleIcon + MyText.arrowLeftIcon + ".", null,null,ButtonSprites.NormalButtons),
        new Prompt("YOU WON", "Congratulations on 10000" + MyText.peopleIcon + ".\n\nYou've grown a great civilization, which should be self-sustaining by now. \n\n" + MyText.arrowLeftIcon + "Quit\nRestart" + MyText.arrowRightIcon, GameController.RestartGame, GameController.OpenMenu, ButtonSprites.EndButtons),
    };
    /// <summary>
    /// Adds 10 happiness and a tenth of the population: at 1500 that is +150, giving 1650.
    /// </summary>
    static void NewPopulationGoalMet(){
        Happiness += 10;
        Population += 100 * (Population / 1000);
    }
    /// <summary>
    /// Returns thresholds as {food, energy, culture}, the order the three NeedsMet getters index.
    /// Each read picks the band from the current population. Entering a band whose prompt is not
    /// yet activated calls NewPopulationGoalMet and opens that prompt.
    /// </summary>
    public static float[] Needs{
        get{
            HighestPopulationCount = Population;
            if(Population < 0){
                return new float[]{0,0,0};
            }
            if(HighestPopulationCount >= 0 && HighestPopulationCount < 1500){
                return new float[]{25,25,25};
            }else if(HighestPopulationCount >= 1500 && HighestPopulationCount < 2500){
                if(!PopulationChangePrompts[0].activated){
                    NewPopulationGoalMet();
                    PromptManager.instance.OpenPrompt(PopulationChangePrompts[0]);
                }
                return new float[]{32,32,32};
            }else if(HighestPopulationCount >= 2500 && HighestPopulationCount < 3500){
                if(!PopulationChangePrompts[1].activated){
                    NewPopulationGoalMet();
                    PromptManager.instance.OpenPrompt(PopulationChangePrompts[1]);
                }
                return new float[]{40,30,30};
            }else if(HighestPopulationCount >= 3500 && HighestPopulationCount < 6000){
                if(!PopulationChangePrompts[2].activated){
                    NewPopulationGoalMet();
                    PromptManager.instance.OpenPrompt(PopulationChangePrompts[2]);
                }
                return new float[]{50,30,20};
            }else if(HighestPopulationCount >= 6000 && HighestPopulationCount < 8000){
                if(!PopulationChangePrompts[3].activated){
                    NewPopulationGoalMet();
                    PromptManager.instance.OpenPrompt(PopulationChangePrompts[3]);
                }
                return new float[]{75,25,25};
            }else if(HighestPopulationCount >= 8000 && HighestPopulationCount < 10000){
                if(!PopulationChangePrompts[4].activated){
                    NewPopulationGoalMet();
                    PromptManager.instance.OpenPrompt(PopulationChangePrompts[4]);
                }
                return new float[]{100,25,25};
            }else{
                if(!PopulationChangePrompts[5].activated){
                    PromptManager.instance.OpenPrompt(PopulationChangePrompts[5]);
                }
                return new float[]{100,50,50};
            }
        }
    }
    public static int ResearchTimer{
        get;set;
    }
    public static int CurrentResearchLevel = 0;
    public static int MaxResearchLevel = 3;
    /// <summary>
    /// Indexed by CurrentResearchLevel 0 to 3. The level reaches 4 after the last research, so the
    /// getters below clamp it.
    /// </summary>
    static int[] ResearchTimes = new int[]{50,75,125,250};
    static float[] ResearchPrices = new float[]{100, 150, 250, 500};
    static float[] ResearchMultipliers = new float[]{1.10f, 1.25f, 1.50f, 2f};
    public static bool ResearchUnlocked{
        get;set;
    }
    public static bool CanResearch{
        // Needs the timer to have unlocked research and a level of at most 3.
        get{
            return ResearchUnlocked && CurrentResearchLevel <= MaxResearchLevel;
        }
    }
    public static int CurrentResearchTime{
        get{
            return ResearchTimes[Mathf.Clamp(CurrentResearchLevel, 0, MaxResearchLevel)];
        }
    }
    public static float CurrentResearchPrice{
        get{
            return ResearchPrices[Mathf.Clamp(CurrentResearchLevel, 0, MaxResearchLevel)];
        }
    }
    /// <summary>
    /// Unclamped, but only read by Research while CanResearch holds, when the level is at most 3.
    /// </summary>
    public static float CurrentResearchMultiplier{
        get{
            return ResearchMultipliers[CurrentResearchLevel];
        }
    }
    public static void Research(){
        Debug.Log(CurrentResearchLevel);
        if(CanResearch){
            // The multiplier replaces the previous one rather than compounding: after the third
            // research, output is 1.5 times base.
            OutputMultiplier = CurrentResearchMultiplier;
            CurrentResearchLevel++;
            ResearchTimer = 0;
            // Locks research again until GameController's timer reaches the next level's time.
            ResearchUnlocked = false;
            // Past level 3 the bar shows as maxed, and GameController stops advancing the timer.
            if(CurrentResearchLevel > MaxResearchLevel){
                GameController.instance.ResearchMaxed();
            }
        }
    }
    static Prompt[] ResearchPrompts = new Prompt[]{
        new Prompt(MyText.researchIcon + "\nResearch Unlocked!", "\n\n\nResearching will raise " + MyText.buildIcon +  "output by 10%\n\nCost: 100" + MyText.coinIcon + "\n\n" + MyText.arrowLeftIcon + "Close\n" + MyText.arrowRightIcon + "Buy" + MyText.coinIcon, BuyResearch, null, ButtonSprites.BuyButtons),
        new Prompt(MyText.researchIcon + "\nResearch Unlocked!", "\n\n\nResearching will raise " + MyText.buildIcon +  "output by 25%\n\nCost: 150" + MyText.coinIcon + "\n\n" + MyText.arrowLeftIcon + "Close\n" + MyText.arrowRightIcon + "Buy" + MyText.coinIcon, BuyResearch, null, ButtonSprites.BuyButtons),
        new Prompt(MyText.researchIcon + "\nResearch Unlocked!", "\n\n\nResearching will raise " + MyText.buildIcon +  "output by 50%\n\nCost: 250" + MyText.coinIcon + "\n\n" + MyText.arrowLeftIcon + "Close\n" + MyText.arrowRightIcon + "Buy" + MyText.coinIcon, BuyResearch, null, ButtonSprites.BuyButtons),
        new Prompt(MyText.researchIcon + "\nResearch Unlocked!", "\n\n\nResearching will raise " + MyText.buildIcon +  "output by 100%\n\nCost: 500" + MyText.coinIcon + "\n\n" + MyText.arrowLeftIcon + "Close\n" + MyText.arrowRightIcon + "Buy" + MyText.coinIcon, BuyResearch, null, ButtonSprites.BuyButtons),
    };
    public static Prompt CurrentResearchPrompt{
        get{
            return ResearchPrompts[Mathf.Clamp(CurrentResearchLevel, 0, MaxResearchLevel)];
        }
    }
    /// <summary>
    /// Purchase callback of the research prompts. BuildMenu's Research entry instead charges the
    /// price set by BuyElement and calls Research directly.
    /// </summary>
    public static void BuyResearch(){
        if(Money < CurrentResearchPrice){
            SoundManager.PlaySFX(SFX.error, 0.5f, .95f, 1.05f);
            return;
        }
        SoundManager.PlaySFX(SFX.money, 1f, .95f, 1.05f);
        Stats.Money -= CurrentResearchPrice;
        Research();
    }
    /// <summary>
    /// Callback of the peace offer: it pays HappinessCost and adds that cost plus 5 to happiness.
    /// Bought at -52 with a cost of 50, happiness rises to 3, above 0, so the next tick ends the
    /// war.
    /// </summary>
    public static void BuyHappiness(){
        if(Stats.Money < HappinessCost){
            SoundManager.PlaySFX(SFX.error, 0.5f, .95f, 1.05f);
            return;
        }
        SoundManager.PlaySFX(SFX.money, 1f, .95f, 1.05f);
        Stats.Money -= HappinessCost;
        Happiness += HappinessCost + 5;
        HappinessCost = 0;
    }
}
