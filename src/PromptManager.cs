using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Prompt
{
    public delegate void Method();

    public string title;
    public string text;
    public ButtonSprites buttonSet;
    [HideInInspector] public bool activated;

    public bool onlyYes;
    public bool dontAutoClose;

    public UnityEvent yesEvent;
    public UnityEvent noEvent;

    /// <summary>
    /// The two methods are wrapped as UnityActions. Passing null for either just leaves that event
    /// with no listeners.
    /// </summary>
    public Prompt(string _title, string _text, Method yes = null, Method no = null, ButtonSprites _buttonSet = ButtonSprites.NormalButtons)
    {
        title = _title;
        // Turns a literal backslash-n typed into the text into a real line break.
        text = PromptManager.NewLineReplacer(_text);
        buttonSet = _buttonSet;

        // Fields set in the Inspector may already hold events. The null checks create one only
        // when none exists yet.
        if (yesEvent == null)
        {
            yesEvent = new UnityEvent();
        }

        if (noEvent == null)
        {
            noEvent = new UnityEvent();
        }

        if(yes != null)
        {
            yesEvent.AddListener(new UnityAction(yes));
        }

        if (no != null)
        {
            noEvent.AddListener(new UnityAction(no));
        }
    }
}

public class PromptManager : MonoBehaviour
{
    public static PromptManager instance;
    public GameObject promptHolder;
    public TextMeshProUGUI promptTitle;
    public TextMeshProUGUI promptText;
    public bool promptOpen;

    private ButtonSprites oldButtonSet;
    private Prompt curPrompt;

    [Header("Tutorial Prompts")]
    public Prompt WelcomePrompt;
    public Prompt NeedsTutorial;
    public Prompt ProductionTutorial;
    public Prompt ProgressTutorial;
    private Prompt[] tutorialPrompts;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // This order is what OpenTutorialPrompt indexes into: 0 welcome, 1 needs, 2 production, 3
        // progress.
        tutorialPrompts = new Prompt[] { WelcomePrompt, NeedsTutorial, ProductionTutorial, ProgressTutorial };

        OpenPrompt(WelcomePrompt);

    }

    public void OpenTutorialPrompt(int index)
    {
        OpenPrompt(tutorialPrompts[index]);
    }

    public void OpenPrompt(Prompt p)
    {
        // Done again here because prompts filled in through the Inspector skip the constructor.
        p.text = NewLineReplacer(p.text);
        // Saves the caller's button set so ClosePrompt can restore it; a prompt opened over another
        // keeps the set the first one saved.
        if (curPrompt == null)
        {
            oldButtonSet = PlayerInput.instance.curButtonSet;
        }
        curPrompt = p;
        curPrompt.activated = true;
        promptOpen = true;
        promptTitle.text = p.title;
        promptText.text = p.text;
        // Pausing with a time scale of 0 stops scaled-time gameplay while the prompt is open.
        // ClosePrompt sets it back to 1.
        Time.timeScale = 0;
        promptHolder.SetActive(true);
        PlayerInput.SwitchButtons(curPrompt.buttonSet);
    }

    public void ClosePrompt()
    {
        curPrompt = null;
        Time.timeScale = 1;
        promptHolder.SetActive(false);
        PlayerInput.SwitchButtons(oldButtonSet);
        // promptOpen stays true until the end of the frame, so the arrow press that closed the
        // prompt isn't also read as game input that frame; a prompt opened since keeps it true.
        StartCoroutine(_ClosePrompt());
    }

    IEnumerator _ClosePrompt()
    {
        yield return new WaitForEndOfFrame();
        promptOpen = curPrompt != null;
    }

    /// <summary>
    /// Runs in LateUpdate so the prompt reacts after other scripts' Update for the same key press.
    /// </summary>
    private void LateUpdate()
    {
        Prompt answered = curPrompt;

        if (promptOpen && Input.GetKeyDown(KeyCode.RightArrow))
        {
            // Titles holding the research icon get no click sound on yes.
            if (!curPrompt.title.Contains(MyText.researchIcon))
            {
                SoundManager.PlaySFX(SFX.click, 1f, 0.95f, 1.05f);
            } 
            curPrompt.yesEvent.Invoke();

            // A yes or no handler may have closed the prompt and set curPrompt to null, or opened
            // another prompt. Only the answered prompt is closed, and never twice.
            if(curPrompt == answered && !curPrompt.dontAutoClose)
            {
                ClosePrompt();
            }                 
        } 
        else if (promptOpen && Input.GetKeyDown(KeyCode.LeftArrow))
        {
            SoundManager.PlaySFX(SFX.click, 1f, 0.95f, 1.05f);
            // A yes-only prompt treats the left key as yes too.
            if (curPrompt.onlyYes)
            {
                curPrompt.yesEvent.Invoke();
            }
            else
            {
                curPrompt.noEvent.Invoke();
            }
            
            
            if (curPrompt == answered && !curPrompt.dontAutoClose)
            {
                ClosePrompt();
            }
        }
    }


    /// <summary>
    /// Replaces each two-character "\\n" with one newline, for example "a\\nb" becomes "a", a
    /// break, then "b". An input with none comes back unchanged.
    /// </summary>
    public static string NewLineReplacer(string inText)
    {
        bool cont = true;
        while (cont)
        {
            int index = inText.IndexOf("\\n");
            if(index == -1)
            {
                cont = false;
            }
            else
            {
                inText = inText.Remove(index, 2);
                inText = inText.Insert(index, "\n");
            }     
        }
        return inText;
    }
}
