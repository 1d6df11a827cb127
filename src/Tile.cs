/*
 * Builds a binary subdivision of a rectangular plot: Split turns a leaf tile into an area with two
 * child tiles that halve it, alternating between cutting the width and the height. Each level
 * doubles levelDivision, and SetBuilding divides a building's maxOutput by it, so smaller tiles
 * produce less. ResetTile walks the tree back down, removing leaf buildings from Stats.buildings
 * and destroying every tile except the one called with master.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tile : MonoBehaviour
{
    public bool isArea;

    [Header("Fractal Stuff")]
    public bool isSquare = true;
    public bool isLast = true;
    public int levelDivision = 1;
    
    [Header("Tile Stuff")]
    public GameObject tilePrefab;
    public Tile rightTile;
    public Tile leftTile;
    public Tile parentTile;

    [HideInInspector]
    public SpriteRenderer sr;
    [HideInInspector]
    public SpriteRenderer iconSr;
    [HideInInspector]
    public Building building;
    [HideInInspector]
    public Building oldBuilding;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        iconSr = transform.GetChild(0).GetComponent<SpriteRenderer>();
    }

    public void Split()
    {
        leftTile = Instantiate(tilePrefab, transform).GetComponent<Tile>();
        rightTile = Instantiate(tilePrefab, transform).GetComponent<Tile>();
        leftTile.name = "LeftTile";
        rightTile.name = "RightTile";
        // Children alternate orientation, so a tile split across x has halves that split across y.
        leftTile.isSquare = !isSquare;
        rightTile.isSquare = !isSquare;
        // One above the parent, so children draw over it.
        leftTile.sr.sortingOrder = sr.sortingOrder + 1;
        rightTile.sr.sortingOrder = sr.sortingOrder + 1;
        leftTile.levelDivision = levelDivision * 2;
        rightTile.levelDivision = levelDivision * 2;
        leftTile.parentTile = this;
        rightTile.parentTile = this;
        leftTile.tilePrefab = tilePrefab;
        rightTile.tilePrefab = tilePrefab;
        leftTile.oldBuilding = building;
        rightTile.oldBuilding = building;

        Vector2 nextPos = Vector2.zero;
        Vector2 size = sr.size;
        if (isSquare)
        {
            size.x = size.x / 2;
            // Example: a parent 4 wide gives halves 2 wide, the left centred at -1 and the right
            // at +1 from the parent's centre.
            nextPos.x = nextPos.x - size.x / 2;
            leftTile.transform.localPosition = nextPos;
            leftTile.sr.size = size;
            nextPos.x = nextPos.x + size.x;           
        }
        else
        {
            size.y = size.y / 2;
            nextPos.y = nextPos.y - size.y / 2;
            leftTile.transform.localPosition = nextPos;
            leftTile.sr.size = size;
            nextPos.y = nextPos.y + size.y;
        }

        rightTile.transform.localPosition = nextPos;
        rightTile.sr.size = size;
        // Scaled by width in both axes, so icons stay square and shrink as tiles split.
        rightTile.iconSr.transform.localScale = new Vector2(size.x, size.x) * 0.045f;
        leftTile.iconSr.transform.localScale = new Vector2(size.x, size.x) * 0.045f;
        iconSr.sprite = null;
        isArea = true;
        isLast = false;
    }

    public void ResetTile(bool master = false)
    {
        if (isArea)
        {
            // Children reset first; the master tile survives as a plain leaf again.
            rightTile.ResetTile();
            leftTile.ResetTile();

            if (!master)
            {
                Destroy(gameObject);
            }               
        }
        else
        {
            Stats.buildings.Remove(building);

            if (!master)
            {
                Destroy(gameObject);
            }            
        }
        // Only lasts on the master tile, since other tiles are destroyed at the end of the frame.
        isArea = false;
        isLast = true;
        
    }

    public void SetBuilding(Building b)
    {
        building = b;
        // Example: maxOutput 8 on a tile split twice, levelDivision 4, gives output 2.
        building.output = building.maxOutput / levelDivision;
        sr.color = building.color;
        iconSr.sprite = building.icon;
    }

    /// <summary>
    /// Called on a parent with one of its children; any other tile logs an error and yields null.
    /// </summary>
    public Tile GetTileBrother(Tile t)
    {
        
        if (t == rightTile)
        {
            return leftTile;
        }
        else if (t == leftTile)
        {
            return rightTile;
        }
        else
        {
            Debug.LogError("Tile wasn't child of this tile");
            return null;
        }

    }

}
