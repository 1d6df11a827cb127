/*
 * Builds scene 0 in code: it creates each object with its components, wires their public fields to
 * one another as the Inspector would, and gives art fields blank placeholders. Build first makes
 * two prefabs, a tile and a build-menu element, which stay inactive and are handed to other
 * components as templates. Add creates every scene root inactive, so nothing wakes while fields
 * are filled. The final loop then activates the roots in a fixed order, and each activation runs
 * Awake at once for that root and its active children. The helpers below Build only create objects
 * or values and keep no state.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Scene 0 as the scene file holds it: the objects, their components and their Inspector values.
/// Each object is filled while inactive and then set active, so Awake sees the values. Art is blank
/// placeholders named after their field.
/// </summary>
public static class MainScene
{
    public static void Build()
    {
        // Prefabs are assets, not part of the running scene, so they stay inactive.
        Tile tilePrefab = MakeTile("Tile");
        // The prefab points at itself. Because Instantiate redirects references into the original
        // toward the copy, each tile cloned from it gets its own object in this field.
        tilePrefab.tilePrefab = tilePrefab.gameObject;
        // Ui with no parent gives an inactive root, so the prefab itself never wakes. Its child
        // fields are set here so that a clone has them redirected to its own children.
        BuyElement elementPrefab = Ui<BuyElement>("BuyElement", null);
        elementPrefab.iconBackground = Ui<Image>("IconBackground", elementPrefab.transform);
        elementPrefab.iconImg = Ui<Image>("Icon", elementPrefab.iconBackground.transform);
        elementPrefab.priceBackground = Ui<Image>("PriceBackground", elementPrefab.transform).gameObject;
        elementPrefab.priceText = Ui<TextMeshProUGUI>("PriceText", elementPrefab.priceBackground.transform);
        elementPrefab.resourceText = Ui<TextMeshProUGUI>("ResourceText", elementPrefab.transform);

        Tile rootTile = MakeTile("RootTile");
        rootTile.tilePrefab = tilePrefab.gameObject;
        // Only the root tile gets an explicit 8 by 8 sprite size; the prefab's size is left unset.
        rootTile.GetComponent<SpriteRenderer>().size = new Vector2(8, 8);

        FractalTile fractalTile = Add<FractalTile>("FractalTile", null);
        fractalTile.rootTile = rootTile;
        // Both fields start on the same tile, so the first selection is the root tile.
        fractalTile.selectedTile = rootTile;
        // The array holds the right selector at index 0 and the left one at index 1.
        fractalTile.selectors = new SpriteRenderer[] { MakeSelector("RightSelector", fractalTile.transform), MakeSelector("LeftSelector", fractalTile.transform) };
        // Runs after the fields above are set. It fills only FractalTile's own fields; the
        // selectors' sprites come from MakeSelector.
        FillArt(fractalTile);

        PlayerInput playerInput = Add<PlayerInput>("PlayerInput", null);
        playerInput.leftButton = Add<SpriteRenderer>("LeftButton", playerInput.transform);
        // Positions are local to the PlayerInput root, which sits at the origin, so the two
        // buttons mirror each other about x = 0.
        playerInput.leftButton.transform.localPosition = new Vector2(-3, -6);
        playerInput.rightButton = Add<SpriteRenderer>("RightButton", playerInput.transform);
        playerInput.rightButton.transform.localPosition = new Vector2(3, -6);
        FillArt(playerInput);

        // The SoundManager shares its object with an AudioSource, and both are in place before the
        // loop below wakes that object.
        SoundManager soundManager = Add<AudioSource>("SoundManager", null).gameObject.AddComponent<SoundManager>();
        FillArt(soundManager);

        Transform canvas = Add<RectTransform>("Canvas", null);
        GameController gameController = Add<GameController>("GameController", null);
        gameController.researchBar = Ui<Slider>("ResearchBar", canvas);
        // Set before any value is given, since a Slider clamps its value to maxValue, which starts
        // at 1.
        gameController.researchBar.maxValue = 50;
        Ui<Text>("ResearchText", gameController.researchBar.transform).text = "Research";
        // Cancel and Research cost nothing and produce nothing. The other three cost 20 and
        // produce at most 100, each with a colour read from a MyText tag.
        gameController.buildings = new List<Building>
        {
            MakeBuilding("Cancel", MyText.buildIcon, 0, 0, new Color(1, 1, 1)),
            MakeBuilding("Food", MyText.foodIcon, 100, 20, ColorOf(MyText.brown)),
            MakeBuilding("Energy", MyText.energyIcon, 100, 20, ColorOf(MyText.yellow)),
            MakeBuilding("Culture", MyText.cultureIcon, 100, 20, ColorOf(MyText.purple)),
            MakeBuilding("Research", MyText.researchIcon, 0, 0, new Color(0.5f, 0.8f, 1))
        };
        // Kept out of the list above and held in its own field.
        gameController.razedBuilding = MakeBuilding("Razed", MyText.unhappyIcon, 0, 0, new Color(0.3f, 0.3f, 0.3f));

        StatsMenu statsMenu = Add<StatsMenu>("StatsMenu", null);
        statsMenu.statsTxt = Ui<TextMeshProUGUI>("StatsText", canvas);
        statsMenu.resourceTxt = Ui<TextMeshProUGUI>("ResourceText", canvas);

        BuildMenu buildMenu = Add<BuildMenu>("BuildMenu", null);
        HorizontalLayoutGroup holder = Ui<HorizontalLayoutGroup>("BuildMenuHolder", canvas);
        holder.spacing = 2;
        // The holder sits at (-4, -4) from the canvas, and its layout group spaces active children
        // 2 apart along x.
        holder.transform.localPosition = new Vector2(-4, -4);
        buildMenu.holder = (RectTransform)holder.transform;
        // The cast holds because Ui gives every UI object a RectTransform in place of its
        // Transform.
        buildMenu.selector = (RectTransform)Ui<Image>("BuildMenuSelector", canvas).transform;
        // The selector starts hidden. Activating the canvas later leaves it hidden, since a
        // parent's SetActive does not change a child's own flag.
        buildMenu.selector.gameObject.SetActive(false);
        buildMenu.elementPrefab = elementPrefab.gameObject;

        PromptManager promptManager = Add<PromptManager>("PromptManager", null);
        promptManager.promptHolder = Ui<Image>("PromptHolder", canvas).gameObject;
        promptManager.promptTitle = Ui<TextMeshProUGUI>("PromptTitle", promptManager.promptHolder.transform);
        promptManager.promptText = Ui<TextMeshProUGUI>("PromptText", promptManager.promptHolder.transform);
        // The tutorial pages chain through their yes events: Welcome opens tutorial 1, Needs opens
        // 2, Production opens 3, and Progress closes the prompt instead.
        promptManager.WelcomePrompt = Tutorial("Welcome",
            "Grow a city by splitting its tiles in two.\\n\\nYou play with two keys alone: " + MyText.arrowLeftIcon + " and " + MyText.arrowRightIcon + ".",
            () => promptManager.OpenTutorialPrompt(1));
        promptManager.NeedsTutorial = Tutorial(MyText.peopleIcon + "Needs",
            "Your people" + MyText.peopleIcon + " need food" + MyText.foodIcon + ", energy" + MyText.energyIcon + " and culture" + MyText.cultureIcon + ".\\nThe top bar shows what they need.",
            () => promptManager.OpenTutorialPrompt(2));
        promptManager.ProductionTutorial = Tutorial(MyText.buildIcon + "Production",
            "Walk down the tiles with " + MyText.arrowLeftIcon + " and " + MyText.arrowRightIcon + ". On a tile" + MyText.buildIcon + " pick a building with " + MyText.arrowLeftIcon + " and buy it with " + MyText.arrowRightIcon + ".\\nThe tile splits: the old building stays left, the new one goes right, each at half output.",
            () => promptManager.OpenTutorialPrompt(3));
        promptManager.ProgressTutorial = Tutorial(MyText.coinIcon + "Progress",
            "Buildings cost money" + MyText.coinIcon + ". Meet every need to keep your people happy" + MyText.happyIcon + "; happy people make the population" + MyText.peopleIcon + " grow, unhappy ones go to war.\\nReach 10000" + MyText.peopleIcon + " to win.",
            promptManager.ClosePrompt);

        // PlayerInput wakes first: the Awake of BuildMenu and PromptManager switch its buttons.
        foreach (Component c in new Component[] { playerInput, soundManager, canvas, gameController, rootTile, fractalTile, statsMenu, buildMenu, promptManager })
        {
            // SetActive(true) wakes a root and its active children before the next root is
            // activated, so each Awake finds every object earlier in this list already awake. The
            // two prefabs are not in the list and stay inactive.
            c.gameObject.SetActive(true);
        }
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        // Only roots are deactivated. A child under an inactive root counts as inactive through
        // its parent, yet keeps its own flag true, so it shows once the root is activated.
        if (parent)
        {
            go.transform.SetParent(parent);
        }
        else
        {
            // This happens before the component is added, so AddComponent does not run Awake for
            // it on a still-active object.
            go.SetActive(false);
        }
        return go.AddComponent<T>();
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        // Add creates the object with a RectTransform, which replaces its plain Transform, and T
        // then goes on the same object. Parenting and inactivity work as in Add.
        return Add<RectTransform>(name, parent).gameObject.AddComponent<T>();
    }

    static Tile MakeTile(string name)
    {
        // The Tile shares its object with a SpriteRenderer, which Build reads back for the root
        // tile. The child named Icon carries a second SpriteRenderer.
        Tile tile = Add<SpriteRenderer>(name, null).gameObject.AddComponent<Tile>();
        Add<SpriteRenderer>("Icon", tile.transform);
        return tile;
    }

    /// <summary>
    /// A selector with an Animator; its child 0 is the icon, whose child 0 is the helper.
    /// </summary>
    static SpriteRenderer MakeSelector(string name, Transform parent)
    {
        SpriteRenderer selector = Add<SpriteRenderer>(name, parent);
        selector.sprite = new Sprite { name = "Selector" };
        selector.gameObject.AddComponent<Animator>();
        SpriteRenderer icon = Add<SpriteRenderer>(name + "Icon", selector.transform);
        Add<SpriteRenderer>(name + "Helper", icon.transform).sprite = new Sprite { name = "Helper" };
        return selector;
    }

    static Building MakeBuilding(string name, string emojiString, float maxOutput, float price, Color color)
    {
        // The icon placeholder is named after the building, so each building's sprite has a
        // different name.
        return new Building { name = name, emojiString = emojiString, maxOutput = maxOutput, price = price, color = color, icon = new Sprite { name = name } };
    }

    /// <summary>
    /// The colour of a MyText colour tag such as "&lt;color=#C69066&gt;".
    /// </summary>
    static Color ColorOf(string tag)
    {
        // Takes the six hex digits after the eight characters "<color=#". For "<color=#C69066>"
        // that is C69066, so red is 0xC6 = 198/255 ≈ 0.78, green is 0x90 = 144/255 ≈ 0.56 and blue
        // is 0x66 = 102/255 = 0.4. A shorter tag, or non-hex characters there, throws.
        int rgb = Convert.ToInt32(tag.Substring(8, 6), 16);
        return new Color((rgb >> 16) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
    }

    /// <summary>
    /// Gives every sprite and clip field of the component a placeholder named after the field.
    /// </summary>
    static void FillArt(Component c)
    {
        // GetFields without flags returns public fields only, static ones included. Private fields
        // and sprite arrays are left alone, and the field type must match exactly.
        foreach (var field in c.GetType().GetFields())
        {
            if (field.FieldType == typeof(Sprite))
            {
                field.SetValue(c, new Sprite { name = field.Name });
            }
            else if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(c, new AudioClip { name = field.Name });
            }
        }
    }

    /// <summary>
    /// A tutorial prompt as the Inspector fills it: the constructor's line-break replacement does not
    /// see the text, which types a break as the two characters \n.
    /// </summary>
    static Prompt Tutorial(string title, string text, UnityAction yes)
    {
        var prompt = new Prompt(title, "") { text = text, onlyYes = true, dontAutoClose = true };
        // The action runs each time yesEvent is invoked.
        prompt.yesEvent.AddListener(yes);
        return prompt;
    }
}
