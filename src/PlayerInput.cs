/*
 * Swaps the two on-screen button sprites between pressed and released images as the left and right
 * arrow keys go down and up, using one of four sprite sets. SwitchButtons copies the chosen set
 * into four cached fields that Update reads. Static callers reach the single live component
 * through instance, so Awake must run before any of them. Awake also selects the normal set at
 * start.
 */
using UnityEngine;

public enum ButtonSprites
{
    NormalButtons, BuildButtons, BuyButtons, EndButtons
}

public class PlayerInput : MonoBehaviour
{
    /// <summary>
    /// Set by the first component to wake; later duplicates destroy their own game object.
    /// </summary>
    public static PlayerInput instance;

    /// <summary>
    /// Last set passed to SwitchButtons; PromptManager saves it to restore after a prompt.
    /// </summary>
    public ButtonSprites curButtonSet;
    
    public SpriteRenderer leftButton;
    public SpriteRenderer rightButton;

    public Sprite leftArrowButton;
    public Sprite rightArrowButton;

    public Sprite leftArrowButtonDown;
    public Sprite rightArrowButtonDown;

    public Sprite downArrowButton;
    public Sprite checkButton;

    public Sprite downArrowButtonDown;
    public Sprite checkButtonDown;

    public Sprite buyLeftButton;
    public Sprite buyRightButton;

    public Sprite buyLeftButtonDown;
    public Sprite buyRightButtonDown;

    public Sprite endLeftButton;
    public Sprite endRightButton;

    public Sprite endLeftButtonDown;
    public Sprite endRightButtonDown;

    /// <summary>
    /// Sprites of the active set, which Update only swaps between, so SwitchButtons must fill them
    /// before the first frame.
    /// </summary>
    private Sprite curLeftButtonUp;
    private Sprite curLeftButtonDown;
    private Sprite curRightButtonUp;
    private Sprite curRightButtonDown;

    private bool leftBtnDown;
    private bool rightBtnDown;
    private bool bothBtnDown;

    private float timer;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // No early return follows, so a duplicate still calls SwitchButtons, which acts on the
            // existing instance, not on itself.
            Destroy(gameObject);
        }

        SwitchButtons(ButtonSprites.NormalButtons);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            leftButton.sprite = curLeftButtonDown;
        }

        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            leftButton.sprite = curLeftButtonUp;
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            rightButton.sprite = curRightButtonDown;
        }

        if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            rightButton.sprite = curRightButtonUp;
        }
    }

    /// <summary>
    /// Acts on instance, so it needs a woken PlayerInput before any call.
    /// </summary>
    public static void SwitchButtons(ButtonSprites btnSprites)
    {
        instance.curButtonSet = btnSprites;

        // Any value outside the four cases keeps the previous sprites, while curButtonSet still
        // records the new value.
        switch (btnSprites)
        {
            case ButtonSprites.NormalButtons:
                instance.curLeftButtonUp = instance.leftArrowButton;
                instance.curLeftButtonDown = instance.leftArrowButtonDown;
                instance.curRightButtonUp = instance.rightArrowButton;
                instance.curRightButtonDown = instance.rightArrowButtonDown;
                break;
            case ButtonSprites.BuildButtons:
                instance.curLeftButtonUp = instance.downArrowButton;
                instance.curLeftButtonDown = instance.downArrowButtonDown;
                instance.curRightButtonUp = instance.checkButton;
                instance.curRightButtonDown = instance.checkButtonDown;
                break;
            case ButtonSprites.BuyButtons:
                instance.curLeftButtonUp = instance.buyLeftButton;
                instance.curLeftButtonDown = instance.buyLeftButtonDown;
                instance.curRightButtonUp = instance.buyRightButton;
                instance.curRightButtonDown = instance.buyRightButtonDown;
                break;
            case ButtonSprites.EndButtons:
                instance.curLeftButtonUp = instance.endLeftButton;
                instance.curLeftButtonDown = instance.endLeftButtonDown;
                instance.curRightButtonUp = instance.endRightButton;
                instance.curRightButtonDown = instance.endRightButtonDown;
                break;
            default:
                break;
        }

        // A held key keeps its old pressed sprite; the new released sprite appears on key up.
        if (!Input.GetKey(KeyCode.LeftArrow))
        {
            instance.leftButton.sprite = instance.curLeftButtonUp;
        }

        if (!Input.GetKey(KeyCode.RightArrow))
        {
            instance.rightButton.sprite = instance.curRightButtonUp;
        }
    }
}
