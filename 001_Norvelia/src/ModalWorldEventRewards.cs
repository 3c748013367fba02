/*
 * Shows a world-event rewards modal made of three pool panels, ids 1 to 3, cloned from a hidden
 * template. It uses the same slide-in and slide-out animations as the other modals. Show destroys
 * any open instance at once before displaying a new one, and isReady blocks the close button until
 * the slide-in ends.
 */
using System.Collections;
using UnityEngine;

public class ModalWorldEventRewards : UI_Menu
{
    private static ModalWorldEventRewards ActiveInstance;
    
    private bool isReady;

    // Unity Inspector
    public GameObject Background;
    public GameObject Content;
    public GameObject Grid;
    public GameObject Template;


    public static void Show()
    {
        if ( ModalWorldEventRewards.ActiveInstance != null )
        {
            // Rapid close and destroy the previous instance
            Destroy( ModalWorldEventRewards.ActiveInstance.gameObject );
        }

        Display( "ModalWorldEventRewards" );
    }

    public static void Hide()
    {
        if ( ModalWorldEventRewards.ActiveInstance == null )
        {
            return;
        }

        ModalWorldEventRewards.ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        ModalWorldEventRewards.ActiveInstance = this;

        // Template
        this.Template.SetActive( false );
        // The template stays inactive as the source for the clones. Each pass clones it once, so
        // the grid gets pool ids 1, 2 and 3.
        for( int i = 1; i <= 3; ++i )
        {
            this.CreatePool( i );
        }

        // Initialize the GUI
        DisplayUtils.SetUIObjectOpacity( this.Background, 0f );

        // Hide Content
        this.Content.transform.localPosition = ( Vector3.up * ( Screen.height * 2 ) );

        StartCoroutine( this.OpenSequence() );
    }



    /// <summary>
    /// Places the clone under the template's own parent with the template's local position and
    /// scale, then passes the id to the clone's pool component.
    /// </summary>
    GameObject CreatePool( int id )
    {
        GameObject panel = Instantiate( this.Template );
        panel.SetActive( true );

        // Attribute the clone to the Grid with the same presets as the template
        Transform t = panel.transform;
        Transform t_template = this.Template.transform;

        t.SetParent( t_template.parent );	// must be after setting the active state to true
        t.localPosition = t_template.localPosition;
        t.localScale = t_template.localScale;

        // Initialize the Pool Controller
        panel.GetComponent<ModalWorldEventRewards_Pool>().Init( id );
        
        // Return the reference to the clone
        return panel;
    }

    #region Display Coroutines

    /// <summary>
    /// Fades the background to 75% over 0.25s, starts sliding the content down from two screen
    /// heights up at 0.2s, and sets isReady at 0.5s.
    /// </summary>
    IEnumerator OpenSequence()
    {
        this.isReady = false;

        LeanTween.alpha( this.Background.gameObject, 0.75f, 0.25f );

        yield return new WaitForSeconds( 0.2f );

        LeanTween.moveLocal( this.Content, Vector3.zero, 0.30f ).setEase( LeanTweenType.easeOutCubic );

        yield return new WaitForSeconds( 0.30f );
        
        this.isReady = true;
    }

    /// <summary>
    /// Slides the content two screen heights down, fades the background and closes at 0.5s. Unlike
    /// ModalUpgradeItem, it runs no completion callback.
    /// </summary>
    IEnumerator CloseSequence()
    {
        LeanTween.moveLocal( this.Content, Vector3.up * ( Screen.height * -2 ), 0.30f ).setEase( LeanTweenType.easeInOutCubic );

        yield return new WaitForSeconds( 0.2f );

        LeanTween.alpha( this.Background.gameObject, 0f, 0.25f );

        yield return new WaitForSeconds( 0.30f );

        this.Close();
    }

    #endregion


    #region UI Callbacks

    public void OnCloseTapped()
    {
        if( !this.isReady )
        {
            return;
        }

        this.StartCoroutine( this.CloseSequence() );
    }

    #endregion
}
