/*
 * Moves a selection through a tree of tiles, each of which can be split in two. The selection
 * starts at rootTile, and each arrow press moves it into the right or left child of the selected
 * tile. While the build menu is closed, two selector sprites are repositioned every frame: index 0
 * over the right child and index 1 over the left. Reaching a tile flagged isLast opens BuildMenu
 * on it. BuildMenu answers with BuildTile, which splits that tile, updates Stats.buildings and
 * returns the selection to the root.
 */
using UnityEngine;

public class FractalTile : MonoBehaviour
{
    public Color selectColor;
    public Tile rootTile;
    public Tile selectedTile;

    public static FractalTile instance;
	private SpriteRenderer[] selectorIcons = new SpriteRenderer[2];
	private GameObject[] helperIcons = new GameObject[2];

    [Header("Selectors")]
    public SpriteRenderer[] selectors;

    public Sprite leftArrow;
    public Sprite rightArrow;
    public Sprite build;
	
    private void Awake() {
        if(instance == null){
            instance = this;
        }else{
            Destroy(gameObject);
        }

		selectorIcons[0] = selectors[0].transform.GetChild(0).GetComponent<SpriteRenderer>();
		selectorIcons[1] = selectors[1].transform.GetChild(0).GetComponent<SpriteRenderer>();

		helperIcons[0] = selectorIcons[0].transform.GetChild(0).gameObject;
		helperIcons[1] = selectorIcons[1].transform.GetChild(0).gameObject;
	}
    private void Start() {
        // BuildTile then splits selectedTile; when that is the root, both halves carry
        // buildings[1].
        rootTile.SetBuilding(GameController.instance.buildings[1]);
        BuildTile(GameController.instance.buildings[1]);
    }
    private void Update() {
        if(!BuildMenu.IsActive){
            SetSelector(0, selectedTile.rightTile);
            SetSelector(1, selectedTile.leftTile);
            if (Input.GetKeyDown(KeyCode.RightArrow) && !PromptManager.instance.promptOpen)
            {
                SoundManager.PlaySFX(SFX.click, 1f, 0.95f, 1.05f);
                // Entering a leaf hides the other child's selector while the menu is open;
                // BuildTile shows both again.
                if (selectedTile.rightTile.isLast)
                {
                    selectors[1].enabled = false;
                    selectorIcons[1].enabled = false;
                    helperIcons[1].gameObject.SetActive(false);
                }
                SelectTile(selectedTile.rightTile);
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow) && !PromptManager.instance.promptOpen)
            {
                SoundManager.PlaySFX(SFX.click, 1f, 0.95f, 1.05f);
                if (selectedTile.leftTile.isLast)
                {
                    selectors[0].enabled = false;
                    selectorIcons[0].enabled = false;
                    helperIcons[0].gameObject.SetActive(false);
                }
                SelectTile(selectedTile.leftTile);
            }
        }
    }
    void SelectTile(Tile tile)
    {
        selectedTile = tile;
        if (selectedTile != rootTile)
        {
            selectors[0].GetComponent<Animator>().SetBool("CanSleep", false);
            selectors[1].GetComponent<Animator>().SetBool("CanSleep", false);
        }
        selectors[0].GetComponent<Animator>().SetTrigger("Update");
        selectors[1].GetComponent<Animator>().SetTrigger("Update");

        if (tile.isLast)
        {
            BuildMenu.instance.StartMenu(tile);
        }
    }
    public void BuildTile(Building building){
        selectors[0].enabled = true;
        selectors[1].enabled = true;
        selectorIcons[0].enabled = true;
        selectorIcons[1].enabled = true;
        helperIcons[0].gameObject.SetActive(true);
        helperIcons[1].gameObject.SetActive(true);
        selectors[0].GetComponent<Animator>().SetBool("CanSleep", true);
        selectors[1].GetComponent<Animator>().SetBool("CanSleep", true);
        // Only real buildings split the tile: the left child keeps the old building and the right
        // child gets the new one. One entry equal to the old building is removed and both children
        // are added, so splitting a Food tile into Food and Energy leaves one more entry overall.
        if(building.name != "Cancel" && building.name != "Research"){
            selectedTile.Split();
            selectedTile.leftTile.SetBuilding(selectedTile.building);
            selectedTile.rightTile.SetBuilding(building);
            Stats.buildings.Remove(selectedTile.building);
            Stats.buildings.Add(selectedTile.rightTile.building);
            Stats.buildings.Add(selectedTile.leftTile.building);
        }
        // The selection returns to the root for Cancel and Research as well.
        selectedTile = rootTile;
    }
    /// <summary>
    /// Fits selector s to the tile's sprite size. A leaf gets the build icon; otherwise it shows
    /// the arrow of the key that selects that child.
    /// </summary>
    void SetSelector(int s, Tile tile){
        Vector2 size = tile.sr.size;
        selectors[s].transform.position = tile.transform.position;
        selectors[s].size = new Vector2(21.29f,21.29f) * size;
        selectorIcons[s].size = new Vector2(size.x, size.x);
        helperIcons[s].transform.localScale = new Vector2(size.x, size.x) * 1.75f;
        helperIcons[s].transform.localPosition = new Vector2(0.065f, -.085f) * (size.x * 2);
        if(tile.isLast)
        {
            selectorIcons[s].sprite = build;
            helperIcons[s].SetActive(true);
        }
        else
        {
            selectorIcons[s].sprite = s == 0 ? rightArrow : leftArrow;
            helperIcons[s].SetActive(false);
        }
    }
}
