/*
 * Keeps one screen or pop-up on top and a back stack of earlier ones, switching between them by
 * activating and deactivating the serialized panel objects. ShowPanel resolves a Panel.Type
 * through SelectPanel, decides whether it opens as a pop-up, hides what must be hidden, pushes the
 * old top onto previousPanels and raises OpenedPanel; ReturnToPreviousPanel pops that stack back.
 * currentPanel tracks the last full screen, so a pop-up can sit over it while it stays visible.
 * AddToPreviousPanels and RemoveFromPreviousPanels edit the back stack without changing what is
 * shown.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIManager : MonoBehaviour
{
    public delegate void OpenPanelDelegate(Panel.Type panelType);

    /// <summary>
    /// Set by the first instance to wake; a later one destroys only its own component, not its
    /// GameObject.
    /// </summary>
    public static UIManager Instance;

    /// <summary>
    /// Raised with the new top panel's type after every ShowPanel and after each
    /// ReturnToPreviousPanel that finds a panel to pop.
    /// </summary>
    public OpenPanelDelegate OpenedPanel;

    public MainPanel mainPanel;
    public TimeOutPanel timeOutPanel;
    public GamePanel gamePanel;
    public RatePanel ratePanel;
    public FirstPanel firstPanel;
    public TutorialPanel tutorialPanel;
    public RevivePanel revivePanel;
    public SkinsPanel skinsPanel;
    public SkinUnlockPanel skinUnlockPanel;
    public OfferSkinPanel offerSkinPanel;
    public SelectModePanel selectModePanel;
    public RewardedNotificationPanel rewardedNotificationPanel;

    public VersusPanel versusPanel;
    public Panel screenshotPanel;
    public Panel connectionLostPanel;
    public Panel lockUIPanel;
    public Panel emptyPanel;

    /// <summary>
    /// The panel or pop-up opened most recently, which is always active.
    /// </summary>
    Panel topPanelOrPopup;
    /// <summary>
    /// Back stack whose top is the panel ReturnToPreviousPanel brings back.
    /// </summary>
    Stack<Panel> previousPanels;

    /// <summary>
    /// Last panel opened as a full screen; pop-ups never replace it.
    /// </summary>
    Panel currentPanel;

    /// <summary>
    /// The panel that was on top before the latest ShowPanel or ReturnToPreviousPanel, or null
    /// before the first one.
    /// </summary>
    Panel lastShownPanel;

    /// <summary>
    /// Scratch fields shared by several methods; SelectPanel also writes tempPanel.
    /// </summary>
    Panel tempPanel;
    Stack<Panel> tempStack;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }

        previousPanels = new Stack<Panel>();
    }

    public Panel.Type GetTopPanelOrPopupType()
    {
        if (topPanelOrPopup != null)
        {
            return topPanelOrPopup.panelType;
        }

        return Panel.Type.None;
    }

    public Panel.Type GetCurrentPanelType()
    {
        if (currentPanel != null)
        {
            return currentPanel.panelType;
        }

        return Panel.Type.None;
    }

    public Panel.Type GetLastPanelType()
    {
        if (lastShownPanel != null)
        {
            return lastShownPanel.panelType;
        }

        return Panel.Type.None;
    }

    public Panel.Type GetFirstPreviousPanelType()
    {
        if (previousPanels.Count > 0)
        {
            return previousPanels.Peek().panelType;
        }

        return Panel.Type.None;
    }

    public void ShowPanel(Panel.Type panelType, bool isPopup = false, bool removePreviousPanels = false)
    {
        if (removePreviousPanels == true)
        {
            previousPanels.Clear();
        }

        tempPanel = SelectPanel(panelType);

        // isAlwaysPopup overrides the argument, but the very first panel shown, while currentPanel
        // is still null, is always a full screen.
        if (tempPanel.isAlwaysPopup)
        {
            tempPanel.isCurrentlyPopup = true;
        }
        else
        {
            tempPanel.isCurrentlyPopup = isPopup;
        }

        if (currentPanel == null)
        {
            tempPanel.isCurrentlyPopup = false;
        }

        if (tempPanel.isCurrentlyPopup == false)
        {
            currentPanel = tempPanel;
        }

        if (topPanelOrPopup != null)
        {
            // The old top is hidden if it was a pop-up or the new one is a full screen, so a
            // pop-up opened over a screen leaves that screen visible behind it. With Main showing,
            // a Revive pop-up keeps Main active and pushes it; showing Skins as a screen next
            // hides Revive, pushes it and makes Skins the currentPanel.
            if ((topPanelOrPopup.isCurrentlyPopup == true) || (tempPanel.isCurrentlyPopup == false))
            {
                topPanelOrPopup.gameObject.SetActive(false);
            }

            // After the stack has just been cleared the old top is not pushed, so back navigation
            // has nothing to return to.
            if (removePreviousPanels == false)
            {
                previousPanels.Push(topPanelOrPopup);
            }

            if (topPanelOrPopup.filterImage != null)
            {
                topPanelOrPopup.filterImage.SetActive(false);
            }
        }

        lastShownPanel = topPanelOrPopup;
        topPanelOrPopup = tempPanel;
        topPanelOrPopup.gameObject.SetActive(true);

        if (topPanelOrPopup.filterImage != null)
        {
            topPanelOrPopup.filterImage.SetActive(true);
        }

        if (OpenedPanel != null)
        {
            OpenedPanel(topPanelOrPopup.panelType);
        }
    }

    /// <summary>
    /// Pushes a panel behind the visible one without showing it, so a later ReturnToPreviousPanel
    /// lands there; an entry pushed onto an empty stack is forced to be a full screen.
    /// </summary>
    public void AddToPreviousPanels(Panel.Type panelType, bool isPopup = false, bool removePreviousPanels = false)
    {
        if (removePreviousPanels == true)
        {
            previousPanels.Clear();
        }

        tempPanel = SelectPanel(panelType);

        if (tempPanel.isAlwaysPopup)
        {
            tempPanel.isCurrentlyPopup = true;
        }
        else
        {
            tempPanel.isCurrentlyPopup = isPopup;
        }

        if (previousPanels.Count == 0)
        {
            tempPanel.isCurrentlyPopup = false;
        }

        previousPanels.Push(tempPanel);
    }

    /// <summary>
    /// Pops everything into tempStack while dropping every entry of the given type, then pushes the
    /// rest back so they keep their order. With Skins, Main, Skins from the top, removing Skins
    /// leaves only Main. tempStack is allocated once and reused.
    /// </summary>
    public void RemoveFromPreviousPanels(Panel.Type panelTypeToRemove)
    {
        if (tempStack == null)
        {
            tempStack = new Stack<Panel>();
        }
        else
        {
            tempStack.Clear();
        }

        while (previousPanels.Count > 0)
        {
            tempPanel = previousPanels.Pop();

            if (tempPanel.panelType != panelTypeToRemove)
            {
                tempStack.Push(tempPanel);
            }
        }

        while (tempStack.Count > 0)
        {
            previousPanels.Push(tempStack.Pop());
        }
    }

    /// <summary>
    /// Hides the current top and shows the popped entry without pushing the old top, so there is no
    /// forward history; currentPanel changes only if the popped entry is a full screen. With an
    /// empty stack nothing changes and None is returned.
    /// </summary>
    public Panel.Type ReturnToPreviousPanel()
    {
        if (previousPanels.Count > 0)
        {
            if (topPanelOrPopup.filterImage != null)
            {
                topPanelOrPopup.filterImage.SetActive(false);
            }

            lastShownPanel = topPanelOrPopup;
            topPanelOrPopup.gameObject.SetActive(false);
            topPanelOrPopup = previousPanels.Pop();
            // Returning from a pop-up to the screen beneath it activates a panel that was never
            // hidden, which changes nothing.
            topPanelOrPopup.gameObject.SetActive(true);

            if (topPanelOrPopup.isCurrentlyPopup == false)
            {
                currentPanel = topPanelOrPopup;
            }

            if (topPanelOrPopup.filterImage != null)
            {
                topPanelOrPopup.filterImage.SetActive(true);
            }

            if (OpenedPanel != null)
            {
                OpenedPanel(topPanelOrPopup.panelType);
            }

            return topPanelOrPopup.panelType;
        }

        return Panel.Type.None;
    }

    /// <summary>
    /// The returned type is peeked now, but the switch happens after the delay, so anything that
    /// pushes or pops previousPanels in the meantime changes which panel the coroutine shows.
    /// </summary>
    public Panel.Type ReturnToPreviousPanelWithDelay(float delay)
    {
        StartCoroutine(ReturnToPreviousPanelCoroutine(delay));

        if (previousPanels.Count > 0)
        {
            return previousPanels.Peek().panelType;
        }

        return Panel.Type.None;
    }

    IEnumerator ReturnToPreviousPanelCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        ReturnToPreviousPanel();
    }

    /// <summary>
    /// Maps a type to its serialized panel; any type without a case, including None, falls back to
    /// mainPanel.
    /// </summary>
    Panel SelectPanel(Panel.Type panelType)
    {
        switch (panelType)
        {
            case Panel.Type.Versus:
                Debug.LogError("----2----");
                tempPanel = versusPanel;

                break;

            case Panel.Type.RewardedNotification:
                Debug.LogError("----3----");
                tempPanel = rewardedNotificationPanel;

                break;
            case Panel.Type.SelectMode:
                Debug.LogError("----4----");
                tempPanel = selectModePanel;

                break;
            case Panel.Type.OfferSkin:
                Debug.LogError("----5----");
                tempPanel = offerSkinPanel;

                break;

            case Panel.Type.First:
                Debug.LogError("----6----");
                tempPanel = firstPanel;

                break;

            case Panel.Type.Empty:
                Debug.LogError("----7----");
                tempPanel = emptyPanel;

                break;

            case Panel.Type.LockUI:
                Debug.LogError("----8----");
                tempPanel = lockUIPanel;

                break;

            case Panel.Type.ConnectionLost:
                Debug.LogError("----9----");
                tempPanel = connectionLostPanel;

                break;

            case Panel.Type.SkinUnlock:
                Debug.LogError("----10----");
                tempPanel = skinUnlockPanel;

                break;

            case Panel.Type.Skins:
                Debug.LogError("----11----");
                tempPanel = skinsPanel;

                break;

            case Panel.Type.Screenshot:
                Debug.LogError("----12----");
                tempPanel = screenshotPanel;

                break;

            case Panel.Type.Revive:
                Debug.LogError("----13----");
                tempPanel = revivePanel;

                break;

            case Panel.Type.Rate:
                Debug.LogError("----14----");
                tempPanel = ratePanel;

                break;

            case Panel.Type.Tutorial:
                Debug.LogError("----15----");
                tempPanel = tutorialPanel;

                break;

            case Panel.Type.Main:
                Debug.LogError("----16----");
                tempPanel = mainPanel;

                break;

            case Panel.Type.TimeOut:
                Debug.LogError("----17----");
                tempPanel = timeOutPanel;

                break;
            case Panel.Type.Game:
                Debug.LogError("----18----");
                tempPanel = gamePanel;

                break;
            default:

                Debug.LogError("----1----");

                tempPanel = mainPanel;
                break;
        }

        return tempPanel;
    }
}
