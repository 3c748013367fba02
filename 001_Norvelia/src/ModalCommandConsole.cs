/*
 * Runs an in-game debug console that shows the shared console log and sends typed commands to
 * Console.SubmitCommand. Log changes only raise a flag, and Update turns that flag into at most
 * one running rebuild coroutine. That coroutine writes the log text, waits a frame and then
 * scrolls to the bottom. Submitted commands go into a static history that outlives any single
 * console instance, and the Up and Down arrows step through it using the shared currentCommand
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalCommandConsole : UI_Menu
{
    public LocalizedText BodyText;
    public ScrollRect ScrollView;
    public InputField CommandLineText;
    public static ModalCommandConsole ActiveInstance;

    /// <summary>
    /// Index into pastCommands for arrow-key recall; each submit moves it one step forward.
    /// Example: after submitting "a" and "b" it is 2, Up shows "b" (1), Up shows "a" (0), Down
    /// shows "b" (1), and another Down clears the field but leaves the index at 1.
    /// </summary>
    public static int currentCommand = 0;
    public static List<string> pastCommands = new List<string>();

    /// <summary>
    /// needsRebuild marks pending log changes; isRebuilding stops Update from starting a second
    /// rebuild coroutine while one is still waiting for its frame.
    /// </summary>
    bool needsRebuild = false;
    bool isRebuilding = false;

    public static void ToggleConsole()
    {
        if (ActiveInstance == null)
        {
            ShowConsole();
        }
        else
        {
            HideConsole();
        }
    }

    public static void ShowConsole()
    {
        if (ActiveInstance != null) return;
        // The console does not open while the selected server option is BattleServerSim.
        if (ManagerInit.SelectedServerOption == ServerTypes.BattleServerSim) return;
        Display("ModalCommandConsole");
    }

    public static void HideConsole()
    {
        if (ActiveInstance == null) return;
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        isDebugMenu = true;

        ActiveInstance = this;
        // Subscribed here and removed again in OnDestroy, so LogManager stops calling back into a
        // destroyed console.
        LogManager.OnLogUpdated += RebuildLog;
    }

    protected override void Start()
    {
        base.Start();
        RebuildLog();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        LogManager.OnLogUpdated -= RebuildLog;
    }

    void OnLogUpdated(string log)
    {
        RebuildLog();
    }

    void RebuildLog()
    {
        // Only sets a flag, so a burst of log updates in one frame collapses into a single rebuild
        // in Update.
        needsRebuild = true;
    }

    public void OnSubmit(string text)
    {
        Console.SubmitCommand(text);
        pastCommands.Add(text);
        currentCommand++;
        CommandLineText.text = string.Empty;
    }

    protected override void Update()
    {
        base.Update();

        if (needsRebuild && !isRebuilding)
        {
            StartCoroutine(RebuildLog_Routine());
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            if (currentCommand > 0)
            {
                CommandLineText.text = pastCommands[--currentCommand];
            }
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (currentCommand < pastCommands.Count - 1)
            {
                CommandLineText.text = pastCommands[++currentCommand];
            }
            else
            {
                CommandLineText.text = string.Empty;
            }
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            // An empty line is not submitted; Return instead puts focus back in the input field.
            if (CommandLineText.text.Length > 0)
            {
                OnSubmit(CommandLineText.text);
            }
            else
            {
                CommandLineText.ActivateInputField();
            }
        }
    }

    IEnumerator RebuildLog_Routine()
    {
        needsRebuild = false;
        isRebuilding = true;

        if (BodyText != null)
        {
            BodyText.SetText(LogManager.ConsoleLogs.ToString(), 1);
        }

        // Waits one frame so the new text is laid out before scrolling; a normalized position of 0
        // is the bottom of the ScrollRect, which keeps the newest log lines in view.
        yield return null;

        if (ScrollView != null)
        {
            ScrollView.verticalNormalizedPosition = 0;
        }

        isRebuilding = false;
    }

    public void OnListCommandsTapped()
    {
        SoundManager.ExecuteSoundEvent("ConsoleMenuClick");
        Console.SubmitCommand("ListCommands");
    }

    public void OnSubmitCommandTapped()
    {
        SoundManager.ExecuteSoundEvent("ConsoleMenuClick");
        if (CommandLineText.text.Length > 0)
        {
            OnSubmit(CommandLineText.text);
        }
        else
        {
            CommandLineText.ActivateInputField();
        }
    }

    public void OnCloseTapped()
    {
        Close();
    }
}
