/*
 * Runs the in-game tutorial prompts for moving, jumping and shooting, and starts enemy and muffin
 * spawning once they are done or dismissed. One of the Initialize methods either creates a
 * button-hint prefab for the current platform or input device, or uses the scene's own prompt
 * objects, and then starts CheckInput at most once. CheckInput polls the player controller every
 * frame and removes each prompt when its input is seen. ForceHideTutorial takes a shortcut past
 * that path and tears everything down at once, this component included. showingGUI stays true from
 * initialization until one of the two paths starts spawning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class TutorialGUI : MonoBehaviour
{
    public GameObject tutorialMove, tutorialShoot, tutorialJump;

    public PSButtonsGUI psButtonsPrefab;
    public PSButtonsGUI keyboardButtonsPrefab;
    public PSButtonsGUI controllerOuyaButtonsPrefab;
    public PSButtonsGUI controllerGamestickButtonsPrefab;
    public PSButtonsGUI amazonStreamBoxButtonsPrefab;

    public GameObject tutorialMuffins;
    public Renderer[] tutorialMuffinsRenderers;

    /// <summary>
    /// Set as soon as CheckInput runs, so repeated initializer calls never start a second polling
    /// coroutine.
    /// </summary>
    bool startedCheckingForInput;

    PSButtonsGUI psButtons;

    bool initialized;
    bool initializedMac;

    /// <summary>
    /// Guards against spawning being started twice: both CheckInput's exit and ForceHideTutorial
    /// clear it.
    /// </summary>
    bool showingGUI;

    IEnumerator CheckInput()
    {
        startedCheckingForInput = true;

        // Unity objects convert to false once destroyed, so every Destroy below shrinks this
        // condition until the loop can end.
        while (this.tutorialJump || this.tutorialMove || this.tutorialShoot || this.psButtons)
        {
            // A prompt is pending while its scene object exists or its hint text is still active,
            // so either display style is handled here.
            if (this.tutorialMove ||
                (this.psButtons && this.psButtons.textMove.gameObject.activeInHierarchy)
                )
            {
                // Any nonzero horizontal input counts as done, for example -1 from moving left.
                if (GamePlayController.Instance.playerController &&
                    GamePlayController.Instance.playerController.movementVector.x != 0)
                {
                    AudioUtils.PlayClipAtPoint(GamePlayController.Instance.soundPop, Vector3.zero);

                    if (this.psButtons)
                    {
                        psButtons.HideMove();
                    }

                    if (this.tutorialMove)
                    {
                        Destroy(this.tutorialMove);
                    }
                }
            }
            if (this.tutorialJump ||
                (this.psButtons && this.psButtons.textJump.gameObject.activeInHierarchy)) 
            {
                // Vertical input stands for the jump action here.
                if (GamePlayController.Instance.playerController &&
                    GamePlayController.Instance.playerController.movementVector.y != 0)
                {
                    AudioUtils.PlayClipAtPoint(GamePlayController.Instance.soundPop, Vector3.zero);

                    if (this.psButtons)
                    {
                        psButtons.HideJump();
                    }

                    if (this.tutorialJump)
                    {
                        Destroy(this.tutorialJump);
                    }
                }
            }
            if (this.tutorialShoot ||
                (this.psButtons && this.psButtons.textShoot.gameObject.activeInHierarchy))
            {
                if (GamePlayController.Instance.playerController &&
                    GamePlayController.Instance.playerController.shootButton)
                {
                    AudioUtils.PlayClipAtPoint(GamePlayController.Instance.soundPop, Vector3.zero);

                    if (this.psButtons)
                    {
                        psButtons.HideShoot();
                    }

                    if (this.tutorialShoot)
                    {
                        Destroy(this.tutorialShoot);
                    }
                }
            }

            // One check per frame.
            yield return null;
        }

        if (this.psButtons)
        {
            Destroy(psButtons);
        }

        // Runs only after the loop ends, so spawning waits for all three prompts.
        GamePlayController.Handler.StartSpawningEnemies();
        GamePlayController.Handler.StartSpawningMuffins();

        showingGUI = false;
    }

    /// <summary>
    /// Does nothing unless showingGUI is set, so after CheckInput has started spawning, a late call
    /// cannot start it again.
    /// </summary>
    public void ForceHideTutorial()
    {
        if (showingGUI)
        {
            DeactivateAndDestroy();

            GamePlayController.Handler.StartSpawningEnemies();
            GamePlayController.Handler.StartSpawningMuffins();

            showingGUI = false;
        }
    }

    /// <summary>
    /// Removes every prompt, the muffins prompt, the hint component and finally this component,
    /// which also ends CheckInput.
    /// </summary>
    public void DeactivateAndDestroy()
    {
        if (this.tutorialMove)
        {
            Destroy(this.tutorialMove);
        }
        if (this.tutorialShoot)
        {
            Destroy(this.tutorialShoot);
        }
        if (this.tutorialJump)
        {
            Destroy(this.tutorialJump);
        }

        if (this.tutorialMuffins)
        {
            Destroy(this.tutorialMuffins);
        }

        if (this.psButtons)
        {
            // Destroying only the component leaves its GameObject in the scene, so deactivating it
            // is what hides the hints.
            this.psButtons.gameObject.SetActive(false);
            Destroy(psButtons);
        }

        Destroy(this);
    }

    /// <summary>
    /// Does nothing if tutorialMuffins has already been destroyed by DeactivateAndDestroy.
    /// </summary>
    public void ShowMuffinsText()
    {
        if (this.tutorialMuffins)
        {
            foreach (Renderer rend in this.tutorialMuffinsRenderers)
            {
                rend.enabled = true;
            }

            this.tutorialMuffins.SetActive(true);
        }
    }

    /// <summary>
    /// Each initializer calls this, so the muffins prompt stays hidden until ShowMuffinsText is
    /// called.
    /// </summary>
    void HideMuffinsText()
    {
        if (this.tutorialMuffins)
        {
            foreach (Renderer rend in this.tutorialMuffinsRenderers)
            {
                rend.enabled = false;
            }

            this.tutorialMuffins.SetActive(false);
        }
    }

    public void Initialize()
    {
        // The if chain and the second condition test the same six flags, so psButtons is always
        // assigned before ShowButtonsGUI is called. Earlier branches win: with both OuyaBuild and
        // AmazonStreamingBox set, the Ouya prefab is used.
        this.showingGUI = true;
        //if its ouya
        if (GConst.OuyaBuild || JoyStickInputHelper.OuyaController)
        {
            psButtons = (PSButtonsGUI)Instantiate(this.controllerOuyaButtonsPrefab);
        }
        else if (GConst.GameStickBuild || JoyStickInputHelper.IsSHIELD)
        {
            psButtons = (PSButtonsGUI)Instantiate(this.controllerGamestickButtonsPrefab);
        }
        else if (GConst.AmazonStreamingBox)
        {
            psButtons = (PSButtonsGUI)Instantiate(this.amazonStreamBoxButtonsPrefab);
        }
        else if (ConditionalCompile.PSPhoneSlided)
        {
            psButtons = (PSButtonsGUI)Instantiate(this.psButtonsPrefab);
        }

        if (GConst.AmazonStreamingBox ||
            ConditionalCompile.PSPhoneSlided ||
            GConst.OuyaBuild ||
            GConst.GameStickBuild ||
            JoyStickInputHelper.IsSHIELD ||
            JoyStickInputHelper.OuyaController
            )
        {
            psButtons.ShowButtonsGUI(true, true, true);

            // With button hints shown, the scene prompts are destroyed, and CheckInput then
            // follows only the hint texts.
            if (this.tutorialMove)
            {
                Destroy(this.tutorialMove);
            }

            if (this.tutorialShoot)
            {
                Destroy(this.tutorialShoot);
            }

            if (this.tutorialJump)
            {
                Destroy(this.tutorialJump);
            }
        }
        else
        {
            // With no controller platform, no hint prefab is created, and the scene prompts drive
            // CheckInput alone.
            if (tutorialMove)
            {
                tutorialMove.SetActive(true);
            }
            if (tutorialShoot)
            {
                tutorialShoot.SetActive(true);
            }
            if (tutorialJump)
            {
                tutorialJump.SetActive(true);
            }
        }

        HideMuffinsText();

        if (!startedCheckingForInput)
        {
            StartCoroutine(CheckInput());
        }

        this.initialized = true;
    }

    /// <summary>
    /// Uses the keyboard hint prefab and only deactivates the scene prompts. Since they still
    /// exist, CheckInput keeps treating them as pending.
    /// </summary>
    public void InitializeMac()
    {
        this.showingGUI = true;
        this.psButtons = (PSButtonsGUI)Instantiate(this.keyboardButtonsPrefab);
        this.psButtons.gameObject.AddNewTextMeshesToLanguageUpdates();
        this.psButtons.ShowButtonsGUI(true, true, true);
        if (tutorialMove)
        {
            tutorialMove.SetActive(false);
        }
        if (tutorialShoot)
        {
            tutorialShoot.SetActive(false);
        }
        if (tutorialJump)
        {
            tutorialJump.SetActive(false);
        }

        HideMuffinsText();

        if (!this.startedCheckingForInput)
        {
            StartCoroutine(CheckInput());
        }

        this.initializedMac = true;
    }

    /// <summary>
    /// Same as InitializeMac except that the scene prompts are destroyed, and neither initialized
    /// flag is set.
    /// </summary>
    public void InitializeOuya()
    {
        this.showingGUI = true;
        this.psButtons = (PSButtonsGUI)Instantiate(this.keyboardButtonsPrefab);
        this.psButtons.gameObject.AddNewTextMeshesToLanguageUpdates();
        this.psButtons.ShowButtonsGUI(true, true, true);
        if (tutorialMove)
        {
            Destroy(tutorialMove);
        }
        if (tutorialShoot)
        {
            Destroy(tutorialShoot);
        }
        if (tutorialJump)
        {
            Destroy(tutorialJump);
        }

        HideMuffinsText();

        if (!this.startedCheckingForInput)
        {
            StartCoroutine(CheckInput());
        }
    }

    /// <summary>
    /// Needs psButtons from one of the initializers. Deactivating it makes its hint texts inactive,
    /// so CheckInput stops checking them.
    /// </summary>
    public void HideMac()
    {
        this.psButtons.gameObject.SetActive(false);
    }

    public bool ShowingGUI
    {
        get { return this.showingGUI; }
    }

    public bool Initialized { get { return this.initialized; } }

    public bool InitializedMac { get { return this.initializedMac; } }
}
