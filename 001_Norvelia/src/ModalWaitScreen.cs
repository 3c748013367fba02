/*
 * Shows a wait overlay whose backdrop and message appear only after a delay: 1s by default, or
 * 0.01s when shown immediately. Waits shorter than the delay therefore usually show nothing. Every
 * Show overload goes through Show(msg, showImmediately), which either updates the open instance's
 * text or creates a new instance; the message and delay reach Awake through statics.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem;
using TorlaNex.MightAndMayhem.Client.Data;

using Debug = Logging.Debug;

public class ModalWaitScreen : UI_Menu
{
    public static ModalWaitScreen ActiveInstance;
    public static string aMessage = string.Empty;
    public static float cachedDelay = 1f;

    public Image BG;
    public GameObject MessageContainer;
    public LocalizedText Message;

    private bool delayElapsed;



    public static void Show()
    {
        ModalWaitScreen.Show( string.Empty );
    }

    public static void Show( string msg )
    {
        ModalWaitScreen.Show( msg, false );
    }

    public static void Show( bool showImmediately )
    {
        ModalWaitScreen.Show( string.Empty, showImmediately );
    }

    public static void Show( string msg, bool showImmediately )
    {
        ModalWaitScreen.aMessage = msg;
        // The delay is read only when a new instance starts its coroutine, so calling Show again
        // on an open screen changes only the text.
        ModalWaitScreen.cachedDelay = showImmediately ? 0.01f : 1f;

        if ( ModalWaitScreen.ActiveInstance != null )
        {
            ModalWaitScreen.ActiveInstance.SetMessage( msg );
        }
        else
        {
            Display( "ModalWaitScreen" );
        }
    }

    public static void Hide()
    {
        if ( ModalWaitScreen.ActiveInstance != null )
        {
            ModalWaitScreen.ActiveInstance.Close();
        }
    }

    public static void UpdateText( string msg )
    {
        if ( ModalWaitScreen.ActiveInstance == null )
        {
            return;
        }

        ModalWaitScreen.ActiveInstance.SetMessage( msg );
    }

    protected override void Awake()
    {
        base.Awake();

        ModalWaitScreen.ActiveInstance = this;

        // A message of zero or one character hides the message container, as with a plain Show().
        if ( ModalWaitScreen.aMessage.Length <= 1 )
        {
            MessageContainer.SetActive( false );
        }
        this.Message.SetText(ModalWaitScreen.aMessage);

        this.BG.enabled = false;
        this.Message.enabled = false;

        StartCoroutine( this.ShowUIAfterDelay() );
    }

    public void SetMessage( string msg )
    {
        if ( this.Message != null )
        {
            this.Message.SetText( msg );
            // Only messages longer than one character reopen the container; shorter ones leave it
            // as it is.
            if ( msg != null && msg.Length > 1 )
            {
                MessageContainer.SetActive( true );
            }
            // Before the delay has elapsed only the text changes. ShowUIAfterDelay enables the
            // visuals later if text is present by then.
            if ( this.delayElapsed && this.BG != null && this.Message.text.text.Length > 0 )
            {
                this.BG.enabled = true;
                this.Message.enabled = true;
            }
        }
    }

    IEnumerator ShowUIAfterDelay()
    {
        yield return new WaitForSeconds( ModalWaitScreen.cachedDelay );

        this.delayElapsed = true;

        if ( this.BG != null && this.Message.text.text.Length > 0 )
        {
            this.BG.enabled = true;
            this.Message.enabled = true;
        }
    }
}
