/*
 * Runs the purchase menu that opens when a leaf tile is selected. StartMenu sets up one reusable
 * BuyElement per entry of GameController.instance.buildings, and the first visible entry after
 * index 0 is highlighted. While IsActive, the left arrow cycles through visible entries. The right
 * arrow buys the highlighted building: it passes it to FractalTile.BuildTile, charges its price
 * and closes the menu. The static IsActive setter also shows or hides the holder and swaps the
 * button sprites, and FractalTile reads it to know whether arrow keys are meant for the tile tree
 * or for the menu.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Collections;

public class BuildMenu : MonoBehaviour
{
    public List<BuyElement> elements = new List<BuyElement>();
    public GameObject elementPrefab;
    public RectTransform selector;
    public RectTransform holder;
    Tile tileToBuildOn;

    int selectedElement;

    /// <summary>
    /// Any value outside 0..buildings.Count-1 wraps to 0, so stepping past the last entry returns
    /// to the first; with 4 buildings, 3 + 1 gives 0.
    /// </summary>
    int SelectedElement
    {
        get
        {
            return selectedElement;
        }
        set
        {
            selectedElement = value;
            if (selectedElement >= GameController.instance.buildings.Count || selectedElement < 0)
            {
                selectedElement = 0;
            }
        }
    }
    static bool isActive;
    public static bool IsActive{
        set{
            isActive = value;
            instance.holder.gameObject.SetActive(isActive);
            if(isActive){
                PlayerInput.SwitchButtons(ButtonSprites.BuildButtons);
            }else{
                PlayerInput.SwitchButtons(ButtonSprites.NormalButtons);
            }
        }
        get{
            return isActive;
        }
    }
    public static BuildMenu instance;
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
        IsActive = false;
    }
    /// <summary>
    /// Runs in LateUpdate, after every Update. In the frame that closes the menu,
    /// FractalTile.Update has already seen IsActive as true and skipped that key press.
    /// </summary>
    private void LateUpdate()
    {
        if(IsActive){
            if (Input.GetKeyDown(KeyCode.RightArrow) && !PromptManager.instance.promptOpen)
            {
                Building b = elements[SelectedElement].buildingToBuild;
                // When the price is too high, the menu stays open and nothing is built or charged.
                if (Stats.Money < b.price)
                {
                    SoundManager.PlaySFX(SFX.error, 0.5f, 0.95f, 1.05f);
                    return;
                }
                if(b.name != "Cancel"){
                    SoundManager.PlaySFX(SFX.money, 1f, 0.95f, 1.05f);
                }else{
                    SoundManager.PlaySFX(SFX.click, 1f, 0.95f, 1.05f);
                }
                if(b.name == "Research"){
                    Stats.Research();
                }
                // BuildTile splits the selected tile only for real buildings; for Cancel and
                // Research it only resets the selection, and the price is still subtracted below.
                FractalTile.instance.BuildTile(elements[SelectedElement].buildingToBuild);
                Stats.Money -= b.price;
                selector.gameObject.SetActive(false);
                IsActive = false;
                tileToBuildOn = null;
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow) && !PromptManager.instance.promptOpen)
            {
                SoundManager.PlaySFX(SFX.click, 1f, 0.95f, 1.05f);
                NextSelectedElement();
                selector.transform.position = elements[SelectedElement].Position;
            }
        }
    }
    public void StartMenu(Tile _tileToBuildOn)
    {
        tileToBuildOn = _tileToBuildOn;
        // Activation waits for the end of the frame because the right-arrow press that opened the
        // menu still counts as GetKeyDown this frame, and LateUpdate would treat it as a purchase.
        StartCoroutine(ActiveAtEndOfFrame());
        holder.gameObject.SetActive(true);
        selector.gameObject.SetActive(true);
        SelectedElement = 0;
        CreateElements();
        NextSelectedElement();
    }
    IEnumerator ActiveAtEndOfFrame(){
        yield return new WaitForEndOfFrame();
        IsActive = true;
        selector.transform.position = elements[SelectedElement].Position;
    }
    void CreateElements()
    {
        for (int i = 0; i < GameController.instance.buildings.Count; i++)
        {
            BuyElement be;
            if (elements.Count < GameController.instance.buildings.Count)
            {
                be = Instantiate(elementPrefab, holder.transform).GetComponent<BuyElement>();
                elements.Add(be);
            }
            else
            {
                be = elements[i];
            }
            be.gameObject.SetActive(true);
            be.SetupElement(GameController.instance.buildings[i], tileToBuildOn);
        }
    }
    /// <summary>
    /// Steps forward at least once and skips entries that SetupElement deactivated; the setter's
    /// wrap restarts the search at 0.
    /// </summary>
    void NextSelectedElement()
    {
        do
        {
            SelectedElement++;
        } while (!elements[SelectedElement].gameObject.activeInHierarchy);
    }
}
