/*
 * Fills one build-menu entry for a building option on the tile being built on, and deactivates the
 * entry when that option can't apply there.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class BuyElement : MonoBehaviour
{
    public TextMeshProUGUI priceText;
    public TextMeshProUGUI resourceText;
    public Image iconImg;
    public Image iconBackground;
    public GameObject priceBackground;
    public Building buildingToBuild;
    RectTransform rt;
    
    public Vector2 Position{
        get{return rt.position;}
    }
    private void Awake() {
        rt = GetComponent<RectTransform>();
    }
    public void SetupElement(Building b, Tile tileToBuildOn){
        // The label shows half of the current building's output as gained for the new type and
        // lost for the old one; an output of 5 gives +2.5 and -2.5.
        float buildingOutput = tileToBuildOn.building.output/2f;
        if(b.name == "Research"){
            // Writes the current research price onto the Building itself, and BuildMenu later
            // compares that price with Money and deducts it.
            b.price = Stats.CurrentResearchPrice;
        }
        buildingToBuild = b;
        priceBackground.SetActive(true);
        priceText.text = b.price.ToString("F0") + MyText.coinIcon;
        resourceText.text = MyText.green + "+" + buildingOutput.ToString("F1")+ MyText.colorEnd + b.emojiString + " " + MyText.red + "-" + buildingOutput.ToString("F1")+ MyText.colorEnd + tileToBuildOn.building.emojiString;
        iconImg.sprite = b.icon;
        iconBackground.color = b.color;
        
        if(b.name == "Cancel"){
            priceText.text = "";
            priceBackground.SetActive(false);
            resourceText.text = "Cancel " + MyText.buildIcon;
        }else if(b.name == tileToBuildOn.building.name || (b.name == "Research" && !Stats.CanResearch)){
            gameObject.SetActive(false);
        }else if(tileToBuildOn.building.name == "Razed"){
            if(b.name == tileToBuildOn.oldBuilding.name){
                gameObject.SetActive(false);
            }
        }
    }
}
