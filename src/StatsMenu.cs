/*
 * Rebuilds two HUD text lines every frame from the static Stats values, adding each group only
 * once its tutorial prompt has been opened. Both texts are cleared first and then appended to, so
 * groups not yet unlocked leave nothing behind. Colour tags mark rates green above zero and red
 * otherwise, and colour resource totals by whether their needs are met.
 */
using TMPro;
using UnityEngine;

public class StatsMenu : MonoBehaviour
{
    public TextMeshProUGUI statsTxt;
    public TextMeshProUGUI resourceTxt;

    public static StatsMenu instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Update()
    {
        statsTxt.text = "";
        resourceTxt.text = "";

        // activated is set true by PromptManager.OpenPrompt and not cleared there, so a group
        // stays visible once its prompt has shown.
        if (PromptManager.instance.NeedsTutorial.activated)
        {
            statsTxt.text += $"{MyText.peopleIcon}{MyText.arrowLeftIcon}{MyText.foodIcon}{MyText.brown}{Stats.Needs[0]:00}{MyText.colorEnd}{MyText.energyIcon}{MyText.yellow}{Stats.Needs[1]:00}{MyText.colorEnd}{MyText.cultureIcon}{MyText.purple}{Stats.Needs[2]:00}{MyText.colorEnd}  |  ";
        }

        if (PromptManager.instance.ProgressTutorial.activated)
        {
            // Money
            statsTxt.text += $"{MyText.coinIcon}{Stats.Money:000}{(Stats.MoneyPrSec > 0 ? MyText.green : MyText.red)} ({Stats.MoneyPrSec:F2}/s)  {MyText.colorEnd}";
            // A rate of exactly zero shows red, the same as a negative rate.
            statsTxt.text += $"{MyText.happyIcon}{Stats.Happiness:F0}{(Stats.HappinessPrSec > 0 ? MyText.green : MyText.red)} ({Stats.HappinessPrSec:F2}/s)  {MyText.colorEnd}";
            statsTxt.text += $"{MyText.peopleIcon}{Stats.Population:F0}{(Stats.PopulationPrSec > 0 ? MyText.green : MyText.red)} ({Stats.PopulationPrSec:F2}/s){MyText.colorEnd}";
        }

        if (PromptManager.instance.ProductionTutorial.activated)
        {
            resourceTxt.text += $"{MyText.buildIcon}{Stats.BuildingCount}";
            resourceTxt.text += $" {MyText.foodIcon}{(Stats.FoodNeedsMet ? MyText.green : MyText.red)}{Stats.TotalFoodOutput:F2}{MyText.colorEnd}";
            resourceTxt.text += $" {MyText.energyIcon}{(Stats.EnergyNeedsMet ? MyText.green : MyText.red)}{Stats.TotalEnergyOutput:F2}{MyText.colorEnd}";
            resourceTxt.text += $" {MyText.cultureIcon}{(Stats.CultureNeedsMet ? MyText.green : MyText.red)}{Stats.TotalCultureOutput:F2}{MyText.colorEnd}";
            // Shows the multiplier as a bonus percent: 1.25 gives 1.25 * 100 - 100 = +25%.
            resourceTxt.text += $" ({MyText.buildIcon}+{Stats.OutputMultiplier * 100 - 100:F0}%)";
        }
    }
}
