/*
 * Runs one NGUI popup screen. SetPopupInfo fills labels, icon, scale, sound and lifetime from a
 * PopupInfo, word-wraps and paginates the description, and queues which buttons to show. OnPush
 * calls SetActive(true), which hides the listed sibling popups, starts the opening transition and
 * activates the popup. Update then applies the queued button states, advances the transition,
 * reveals typed text and counts down the lifetime in real time. Button clicks, description clicks
 * and lifetime expiry all go through ClosePopup, which shows the next page while any remain and
 * otherwise closes through an exit animation, a reversed transition or an immediate PopMe.
 */
namespace TalviNia
{
    using UnityEngine;
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.Linq;

    [AddComponentMenu("Sampleco/NGUI Helper/Popup")]
    [RequireComponent(typeof(RulesHandle))]
    public class Popup : UIScreen
    {
        /// <summary>
        /// Signatures for the static notifications below; each receives the popup that raised it.
        /// </summary>
        public delegate void PopupOkButtonPressedHandler( Popup popup );
        public delegate void PopupCloseButtonPressedHandler( Popup popup );
        public delegate void PopupDescriptionPressedHandler( Popup popup );

        /// <summary>
        /// These start as empty lambdas so they can be invoked without a null check. Because they
        /// are static, a subscriber hears presses from every popup instance. Cancel has no such
        /// notification.
        /// </summary>
        public static PopupOkButtonPressedHandler PopupOkButtonPressed = ( Popup s ) => { };
        public static PopupCloseButtonPressedHandler PopupCloseButtonPressed = ( Popup s ) => { };
        public static PopupDescriptionPressedHandler PopupDescriptionPressed = ( Popup s ) => { };

        // these fields are potentially overwritable by the popup info block read
        public UILabel Header;
        public UILabel Title;
        public UILabel Description;
        public UILabel ExtraInfo;
        public UILabel Page;
        public UISprite PageDivider;
        public UILabel PageCount;
        public GameObject PageAdvanceNotification;
        public UISprite Background;
        public UISprite Icon;

        public UIButton Ok;
        /// <summary>
        /// EnableButton only sets these request flags. Update applies them while the popup is
        /// active and clears each one once the button's GameObject is seen in the requested state,
        /// so a change takes effect on a later active frame.
        /// </summary>
        private bool SetOkActive = false;
        private bool SetOkInactive = false;
        public UIButton Close;
        private bool SetCloseActive = false;
        private bool SetCloseInactive = false;
        public UIButton Cancel;
        private bool SetCancelActive = false;
        private bool SetCancelInactive = false;


        /// <summary>
        /// PlayEffects plays both arrays together, on activation and on each page turn.
        /// </summary>
        public ParticleSystem[] pageTurnVFX;
        public Animation[] pageTurnAnim;

        /// <summary>
        /// When false, finishing the last page does not close this popup. It is hidden only if a
        /// popup in hidePopupsOnActivateList is still flagged active, and that popup is then shown
        /// again.
        /// </summary>
        public bool CloseOnButtonClick = true;
        /// <summary>
        /// Seconds of real time before the popup closes itself; zero or less means never. A
        /// positive PopupInfo.lifetime overrides it through overrideLifetime.
        /// </summary>
        public float lifetime = -1.0f;

        public string sfxName = string.Empty;

        /// <summary>
        /// A negative speed plays exitAnimName backwards from its end. Update restores speed 1 and
        /// time 0 after the clip stops.
        /// </summary>
        public float exitAnimSpeed = 1.0f;
        public string exitAnimName = string.Empty;

        /// <summary>
        /// Popups here that report IsActive are deactivated when this one activates. Their own
        /// isActive flag stays true, which is how AreAnyOverlaysHidden and RestoreRelatedPopups
        /// find them again.
        /// </summary>
        public List<GameObject> hidePopupsOnActivateList = new List<GameObject>();
        private Animation exitAnimation;
        /// <summary>
        /// Lifetime timer in real seconds. It is reset by SetActive, on expiry and on each page
        /// turn. lastTime is the realtimeSinceStartup recorded by the previous GetDeltaTime call.
        /// </summary>
        private float time;
        private float lastTime;
        [HideInInspector]
        public float overrideLifetime = -1.0f;
        [HideInInspector]
        public string locTitleId;
        /// <summary>
        /// Elapsed real seconds of the running open or close transition, capped at
        /// GetTransitionTime when it ends.
        /// </summary>
        private float transitionDeltaTime = 0.0f;
        /// <summary>
        /// Lifetime chosen at activation: overrideLifetime when positive, otherwise lifetime. Zero
        /// or less disables auto-close.
        /// </summary>
        private float currentLifetime = -1.0f;
        /// <summary>
        /// Found in Start on this object or its children. When present, its curves and totalTime
        /// replace transitionStart, transitionEnd and transitionTime.
        /// </summary>
        private AnimationCurveData animationCurveData = null;

        private bool useTypeText = false;
        private bool transition = false;
        /// <summary>
        /// Set once a curve or lerp close starts, so repeated ClosePopupNow calls don't restart it.
        /// It also makes Update run the transition from 1 down to 0.
        /// </summary>
        private bool isClosing = false;
        /// <summary>
        /// Set while the exit Animation drives closing. ClosePopupNow then does nothing, and Update
        /// waits for the clip to stop before popping.
        /// </summary>
        private bool isUsingExitAnimation = false;

        /// <summary>
        /// Counts pages consumed so far, so after PageBegin it is the 1-based number of the page on
        /// screen.
        /// </summary>
        private int pageIndex = 0;

        [HideInInspector]
        public PopupInfo popupInfo = null;

        /// <summary>
        /// Scale endpoints for the fallback lerp used when there is no AnimationCurveData. Both
        /// default to one, so that transition changes nothing visible unless they are set. A
        /// transitionTime of zero or less disables it.
        /// </summary>
        public Vector3 transitionStart = Vector3.one;
        public Vector3 transitionEnd = Vector3.one;
        public float transitionTime = -1.0f;

        [Serializable]
        public class TypeText
        {
            public float refreshRate = 0.05f;
            private int index = 0;
            private float time = 0.0f;

            private bool isActive = false;
            private string finalText = null;
            private string typedText = null;

            public bool IsActive()
            {
                return isActive;
            }

            public string Begin( string text )
            {
                index = 0;
                finalText = text;
                typedText = string.Empty;
                isActive = true;
                return typedText;
            }

            public string End()
            {
                isActive = false;
                typedText = finalText;
                return typedText;
            }

            /// <summary>
            /// Example: with refreshRate 0.05, a 0.12 s frame adds two characters and carries 0.02
            /// s into the next call. Begin does not clear this leftover time. isActive is cleared
            /// by the first tick that finds no character left, which may be the same call that
            /// added the last one or a later one.
            /// </summary>
            public string Update()
            {
                // This uses Time.deltaTime, so unlike the popup's own real-time timers it slows or
                // stops with Time.timeScale.
                time += Time.deltaTime;
                while ( time > refreshRate )
                {
                    time -= refreshRate;
                    if ( index < finalText.Length )
                    {
                        typedText += finalText[index];
                        ++index;
                    }
                    else
                    {
                        isActive = false;
                    }
                }
                return typedText;
            }
        }
        public TypeText typeText = new TypeText();
        
        /// <summary>
        /// Selects which button's request flag EnableButton sets.
        /// </summary>
        public enum PopupButtonTypes
        {
            OK,
            CLOSE,
            CANCEL
        }

        private RulesHandle rulesHandle;
        /// <summary>
        /// Fetched or added in Awake and used by RunRuleEvent.
        /// </summary>
        public RulesHandle RulesHandle
        {
            get { return rulesHandle; }
        }
        /// <summary>
        /// When set, activation, activity checks and transition scaling target this object instead
        /// of the popup's own GameObject.
        /// </summary>
        public GameObject ParentPopup = null;

        /// <summary>
        /// True after SetActive(true) and false after SetActive(false). Update does nothing while
        /// it is false.
        /// </summary>
        private bool isActive = false;

        public bool IsActive()
        {
            return isActive;
        }

        /// <summary>
        /// Screen-stack entry point. Activation, the transition start and the lifetime choice all
        /// happen in SetActive before the base push runs.
        /// </summary>
        public override void OnPush()
        {
            SetActive(true);
            base.OnPush();
        }

        /// <summary>
        /// Must run before any button press, lifetime expiry or rule event, since those read
        /// popupInfo. It fires popup_activated first, while the labels still hold their previous
        /// text. Header, title and icon are replaced only by non-empty values, while ExtraInfo and
        /// sfxName are always overwritten.
        /// </summary>
        public void SetPopupInfo(PopupInfo popupInfo)
        {
            this.popupInfo = popupInfo;

            RunRuleEvent("popup_activated");
            
            if ( Header != null && !string.IsNullOrEmpty( popupInfo.header ) )
            {
                Header.text = popupInfo.header.Substitute();
            }

            if ( Title != null )
            {
                if ( !string.IsNullOrEmpty( popupInfo.title ) )
                {
                    Title.text = popupInfo.title.Substitute();
                }
                locTitleId = popupInfo.locTitleId;
            }

            if ( ExtraInfo != null )
            {
                ExtraInfo.text = popupInfo.extraInfo;
            }

            sfxName = popupInfo.sfxName;

            // Wraps, paginates and shows the first page right away. Nothing happens if Description
            // is unassigned.
            SetDescription( popupInfo.description, popupInfo.width, popupInfo.pageLength, popupInfo.typeText );

            // Button changes are only queued here and appear on a later Update while the popup is
            // active. OK_CANCEL also blanks the scene's PressToContinue label.
            switch ( popupInfo.enabledButtons )
            {
                case PopupInfo.ButtonsEnabled.OK_CANCEL:
                    {
                        HidePopupLabel();
                        EnableButton( Popup.PopupButtonTypes.OK, true );
                        EnableButton( Popup.PopupButtonTypes.CANCEL, true );
                        EnableButton( Popup.PopupButtonTypes.CLOSE, false );
                    }
                    break;
                case PopupInfo.ButtonsEnabled.CLOSE:
                    {
                        EnableButton( Popup.PopupButtonTypes.CLOSE, true );
                        EnableButton( Popup.PopupButtonTypes.OK, false );
                        EnableButton( Popup.PopupButtonTypes.CANCEL, false );
                    }
                    break;
                case PopupInfo.ButtonsEnabled.NONE:
                default:
                    {
                        EnableButton( Popup.PopupButtonTypes.OK, false );
                        EnableButton( Popup.PopupButtonTypes.CANCEL, false );
                        EnableButton( Popup.PopupButtonTypes.CLOSE, false );
                    }
                    break;
            }

            // A value of zero or less leaves no override, so the inspector lifetime applies at
            // activation.
            if ( popupInfo.lifetime > 0.0f )
            {
                overrideLifetime = popupInfo.lifetime;
            }
            else
            {
                overrideLifetime = -1.0f;
            }

            if ( Icon != null && !string.IsNullOrEmpty( popupInfo.icon ) )
            {
                Icon.spriteName = popupInfo.icon;
            }

            // A positive scale sets all three axes of this object's own scale. A curve or lerp
            // transition that targets this same object later overwrites it.
            if ( popupInfo.scale > 0.0f )
            {
                Vector3 scale = this.gameObject.transform.localScale;
                scale.x = popupInfo.scale;
                scale.y = popupInfo.scale;
                scale.z = popupInfo.scale;

                this.gameObject.transform.localScale = scale;
            }

            PlaySoundEffect(popupInfo);
        }

        /// <summary>
        /// GameObject.Find sees only active objects, so this has no effect unless an active object
        /// named PressToContinue exists.
        /// </summary>
        private void HidePopupLabel()
        {
            GameObject pressToContinueObject = GameObject.Find("PressToContinue");
            if (pressToContinueObject != null)
            {
                UILabel pressToContinueLabel = pressToContinueObject.GetComponent<UILabel>();
                if (pressToContinueLabel != null)
                {
                    pressToContinueLabel.text = string.Empty;
                }
            }
        }

        private void PlaySoundEffect( PopupInfo popupInfo )
        {
            if ( !string.IsNullOrEmpty( popupInfo.sfxName ) )
            {
                AudioController.Play(popupInfo.sfxName);
            }
        }

        /// <summary>
        /// The curve data's totalTime takes precedence over the inspector transitionTime. A result
        /// of zero or less means no transition.
        /// </summary>
        public float GetTransitionTime()
        {
            float transitionTime = this.transitionTime;
            if ( animationCurveData != null )
            {
                transitionTime = animationCurveData.totalTime;
            }
            return transitionTime;
        }

        /// <summary>
        /// Reports on ParentPopup when assigned, otherwise on this GameObject; SetParentActive
        /// targets the same object.
        /// </summary>
        private bool IsParentActive()
        {
            if ( ParentPopup != null )
            {
                return ParentPopup.activeSelf;
            }
            return this.gameObject.activeSelf;
        }

        private void SetParentActive( bool enable )
        {
            if ( ParentPopup != null )
            {
                ParentPopup.SetActive( enable );
            }
            else
            {
                this.gameObject.SetActive( enable );
            }
        }

        /// <summary>
        /// Resets the lifetime timer and the real-time clock, and restarts the transition at t = 0
        /// when there is one. Only enabling does more: it hides the listed popups, plays effects,
        /// shows Background, picks currentLifetime and activates the target object. Disabling
        /// deactivates nothing; it only stops Update. animationCurveData is filled in Start, so a
        /// call made before Start falls back to the inspector transitionTime.
        /// </summary>
        public void SetActive( bool enable )
        {
            this.isActive = enable;
            this.time = 0.0f;
            lastTime = Time.realtimeSinceStartup;

            float transitionTime = GetTransitionTime();

            if ( transitionTime > 0.0f )
            {
                this.transition = true;
                this.transitionDeltaTime = 0.0f;
                UpdateTransition( 0.0f );
            }

            if ( enable )
            {
                HideRelatedPopups();

                // This is checked before SetParentActive below, so effects play only if the target
                // object was already active.
                if ( IsParentActive() )
                {
                    PlayEffects();
                }
                
                if (Background != null)
                {
                    Background.gameObject.SetActive(true);
                }

                if ( overrideLifetime > 0.0f )
                {
                    currentLifetime = overrideLifetime;
                }
                else
                {
                    currentLifetime = lifetime;
                }

                SetParentActive(enable);
            }
        }

        /// <summary>
        /// Returns true when any listed popup still reports IsActive, that is, one
        /// HideRelatedPopups may have hidden. Null entries are skipped.
        /// </summary>
        private bool AreAnyOverlaysHidden()
        {
            bool allHidden = false;
            foreach (GameObject go in hidePopupsOnActivateList)
            {
                if (go != null)
                {
                    Popup popup = go.GetComponents<Popup>().FirstOrDefault();
                    if (popup != null && popup.IsActive())
                    {
                        allHidden = true;
                        break;
                    }
                }
            }
            return allHidden;
        }

        /// <summary>
        /// Reactivates only the first listed popup still flagged active and replays its sound; the
        /// others stay hidden.
        /// </summary>
        private void RestoreRelatedPopups()
        {
            foreach (GameObject go in hidePopupsOnActivateList)
            {
                if (go != null)
                {
                    Popup _popup = go.GetComponents<Popup>().FirstOrDefault();
                    if (_popup != null && _popup.IsActive())
                    {
                        go.SetActive(true);
                        if (!string.IsNullOrEmpty(_popup.sfxName))
                        {
                            AudioController.Play(_popup.sfxName);
                        }
                        break;
                    }
                }
            }
        }

        private void HideRelatedPopups()
        {
            foreach (GameObject go in hidePopupsOnActivateList)
            {
                if (go != null)
                {
                    Popup _popup = go.GetComponents<Popup>().FirstOrDefault();
                    if (_popup != null && _popup.IsActive())
                    {
                        go.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Forces each assigned button and the description active and hooks its click. Visibility
        /// chosen by SetPopupInfo is then applied by Update through the request flags.
        /// </summary>
        public void Start()
        {
            if ( Ok != null )
            {
                Ok.gameObject.SetActive( true );
                UIEventListener.Get( Ok.gameObject ).onClick += OkButtonClick;
            }
            if ( Close != null )
            {
                Close.gameObject.SetActive( true );
                UIEventListener.Get( Close.gameObject ).onClick += CloseButtonClick;
            }

            if ( Cancel != null )
            {
                Cancel.gameObject.SetActive( true );
                UIEventListener.Get( Cancel.gameObject ).onClick += CancelButtonClick;
            }

            if ( Description != null )
            {
                Description.gameObject.SetActive( true );
                UIEventListener.Get( Description.gameObject ).onClick += DescriptionClick;
            }

            // GetComponentInChildren also checks this GameObject. The first Animation found is the
            // one used for the exit clip.
            animationCurveData = this.GetComponentInChildren<AnimationCurveData>();
            exitAnimation = this.GetComponentInChildren<Animation>();
        }

        /// <summary>
        /// Makes sure a RulesHandle exists before any rule event fires.
        /// </summary>
        public void Awake()
        {
            rulesHandle = this.gameObject.GetComponent<RulesHandle>();
            if ( rulesHandle == null )
            {
                rulesHandle = this.gameObject.AddComponent<RulesHandle>();
            }
        }

        /// <summary>
        /// Only records a request; nothing changes until Update runs while the popup is active.
        /// Unassigned buttons are ignored.
        /// </summary>
        public void EnableButton( PopupButtonTypes buttonType, bool enable )
        {
            switch ( buttonType )
            {
                case PopupButtonTypes.OK:
                    {
                        if ( Ok != null )
                        {
                            if ( enable )
                            {
                                SetOkActive = true;
                            }
                            else
                            {
                                SetOkInactive = true;
                            }
                        }
                    }
                    break;
                case PopupButtonTypes.CLOSE:
                    {
                        if ( Close != null )
                        {
                            if ( enable )
                            {
                                SetCloseActive = true;
                            }
                            else
                            {
                                SetCloseInactive = true;
                            }
                        }
                    }
                    break;
                case PopupButtonTypes.CANCEL:
                    {
                        if ( Cancel != null )
                        {
                            if ( enable )
                            {
                                SetCancelActive = true;
                            }
                            else
                            {
                                SetCancelInactive = true;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The order is static notification, then ClosePopup, then the PopupInfo callback.
        /// ClosePopup may only turn to the next page, yet the callback still runs on every press.
        /// </summary>
        public void OkButtonClick(GameObject go)
        {
            PopupOkButtonPressed( this );

            ClosePopup();

            if ( popupInfo.onPopupOk != null )
            {
                popupInfo.onPopupOk( popupInfo );
            }
        }

        public void CloseButtonClick(GameObject go)
        {
            PopupCloseButtonPressed( this );

            ClosePopup();

            if ( popupInfo.onPopupClose != null )
            {
                popupInfo.onPopupClose( popupInfo );
            }
        }

        /// <summary>
        /// Unlike OK and Close, Cancel raises no static notification.
        /// </summary>
        public void CancelButtonClick(GameObject go)
        {
            ClosePopup();

            if ( popupInfo.onPopupCancel != null )
            {
                popupInfo.onPopupCancel( popupInfo );
            }
        }

        /// <summary>
        /// Tapping the text closes the popup or pages forward only when no button is both assigned
        /// and active, so it never bypasses a visible choice.
        /// </summary>
        public void DescriptionClick(GameObject go)
        {
            if ( Ok == null || Ok.gameObject.activeSelf == false )
            {
                if ( Cancel == null || Cancel.gameObject.activeSelf == false )
                {
                    if ( Close == null || Close.gameObject.activeSelf == false )
                    {
                        PopupDescriptionPressed( this );
                        ClosePopup();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces escape sequences, then, when width is positive, wraps each newline-separated
        /// paragraph at spaces. A word is added before the length check, so a line can run past
        /// width. Example with width 10 and "one two three four": "one two " is 8 long, adding
        /// "three" makes 13, so that line ends, giving "one two three\nfour \n". Every paragraph
        /// gets a closing newline and keeps its trailing space.
        /// </summary>
        public static string FormatText( string text, int width )
        {
            StringBuilder sb = new StringBuilder();

            string newText = ConvertEscapeChars.Substitute( text );

            if ( width > 0 )
            {
                string[] paragraphs = newText.Split( new char[] { '\n' } );
                foreach ( string p in paragraphs )
                {
                    string[] words = p.Split( new char[] { ' ' } );
                    StringBuilder wraptext = new StringBuilder();
                    for ( int i = 0; i < words.Length; ++i )
                    {
                        wraptext.Append( words[i] );
                        // The length covers every word and space since the last break, so width
                        // counts characters per output line.
                        if ( wraptext.Length < width )
                        {
                            wraptext.Append( ' ' );
                        }
                        else
                        {
                            wraptext.Append( '\n' );
                            sb.Append( wraptext );
                            wraptext.Remove( 0, wraptext.Length );
                        }
                    }
                    sb.Append( wraptext );
                    sb.Append( '\n' );
                }
            }
            else
            {
                sb.Append( newText );
            }
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds the page list and shows the first page, so calling it again discards any unread
        /// pages.
        /// </summary>
        public void SetDescription( string text, int width, int pageLength, bool useTypeText )
        {
            if ( this.Description != null )
            {
                this.useTypeText = useTypeText;

                string formattedText = FormatText( text, width );

                CreatePages( formattedText, pageLength );
                PageBegin();
            }
        }

        private void SetPageAdvanceNotification( bool enable )
        {
            if ( PageAdvanceNotification != null )
            {
                PageAdvanceNotification.SetActive( enable );
            }
        }

        /// <summary>
        /// The count shown comes from formattedPageList, which at this point still holds every
        /// page.
        /// </summary>
        private void ShowPageLabel( int count )
        {
            if ( Page != null )
            {
                Page.gameObject.SetActive( true );
            }

            if ( PageCount != null )
            {
                PageCount.gameObject.SetActive( true );
                PageCount.text = formattedPageList.Count.ToString();
            }

            if ( PageDivider != null )
            {
                PageDivider.gameObject.SetActive( true );
            }

            SetPageAdvanceNotification( true );
        }

        private void SetPageLabel( int page )
        {
            if ( Page != null )
            {
                Page.text = page.ToString();
            }
        }

        private void HidePageLabel()
        {
            if ( Page != null )
            {
                Page.gameObject.SetActive( false );
            }
            if ( PageCount != null )
            {
                PageCount.gameObject.SetActive( false );
            }
            if ( PageDivider != null )
            {
                PageDivider.gameObject.SetActive( false );
            }

            SetPageAdvanceNotification( false );
        }

        /// <summary>
        /// Pages not yet shown. GetNextPage removes pages from the front, so PageEnd turns true
        /// once the last page is on screen.
        /// </summary>
        private List<string> formattedPageList = null;
        /// <summary>
        /// With a positive pageLength, splits the text on form feeds, then packs space-separated
        /// words into pages, each full page ending on the word that reaches pageLength; newlines
        /// stay inside words. Example with pageLength 12 and "aaaa bbbb cccc dddd eeee": the first
        /// page ends when "aaaa bbbb cccc" reaches 14, and the remainder "dddd eeee " becomes a
        /// second page. Otherwise the whole text is one page, even with form feeds.
        /// </summary>
        private void CreatePages( string formattedText, int pageLength )
        {
            formattedPageList = new List<string>();

            if ( pageLength > 0 )
            {
                string[] pages = formattedText.Split( new char[] { '\f' } );
                foreach ( string p in pages )
                {
                    string[] words = p.Split( new char[] { ' ' } );
                    StringBuilder wraptext = new StringBuilder();
                    for ( int i = 0; i < words.Length; ++i )
                    {
                        wraptext.Append( words[i] );
                        if ( wraptext.Length < pageLength )
                        {
                            wraptext.Append( ' ' );
                        }
                        else
                        {
                            formattedPageList.Add( wraptext.ToString() );
                            wraptext.Remove( 0, wraptext.Length );
                        }
                    }
                    if ( wraptext.Length > 0 )
                    {
                        formattedPageList.Add( wraptext.ToString() );
                    }
                }
            }
            else
            {
                formattedPageList.Add( formattedText );
            }

            // Page labels appear only for two or more pages. PageBegin then moves the index to 1
            // for the first page shown.
            pageIndex = 0;
            if ( formattedPageList.Count > 1 )
            {
                ShowPageLabel( formattedPageList.Count );
                SetPageLabel( pageIndex );
            }
            else
            {
                HidePageLabel();
            }
        }

        /// <summary>
        /// Returns an empty string once the list is empty, leaving pageIndex unchanged. It turns
        /// the advance hint off when no page remains after this one.
        /// </summary>
        private string GetNextPage()
        {
            string text = string.Empty;

            if ( formattedPageList != null && formattedPageList.Count > 0 )
            {
                text = formattedPageList[0];
                formattedPageList.RemoveAt( 0 );
                ++pageIndex;
            }

            SetPageAdvanceNotification( formattedPageList != null && formattedPageList.Count > 0 );

            return text;
        }

        /// <summary>
        /// Consumes the next page, applies Substitute, and either starts the typewriter from empty
        /// text or sets the text at once.
        /// </summary>
        public void PageBegin()
        {
            string text = GetNextPage().Substitute();

            if ( useTypeText )
            {
                this.Description.text = typeText.Begin( text );
            }
            else
            {
                this.Description.text = text;
            }

            SetPageLabel( pageIndex );
        }

        /// <summary>
        /// True when no unread page remains, including before any description has been set.
        /// </summary>
        public bool PageEnd()
        {
            bool isEnd = true;
            if ( formattedPageList != null )
            {
                if ( formattedPageList.Count > 0 )
                {
                    isEnd = false;
                }
            }
            return isEnd;
        }

        /// <summary>
        /// Runs on activation and again on each page turn from ClosePopup.
        /// </summary>
        public void PlayEffects()
        {
            for ( int i = 0; i < pageTurnVFX.Length; ++i )
            {
                pageTurnVFX[i].Play();
            }

            for ( int i = 0; i < pageTurnAnim.Length; ++i )
            {
                pageTurnAnim[i].Play();
            }
        }

        /// <summary>
        /// Writes to ParentPopup when assigned, otherwise to this object, matching SetParentActive.
        /// </summary>
        private void SetScale( Vector3 scale )
        {
            if ( ParentPopup != null )
            {
                ParentPopup.transform.localScale = scale;
            }
            else
            {
                this.gameObject.transform.localScale = scale;
            }
        }

        private void SetPosition( Vector2 translation )
        {
            Vector3 position = new Vector3();

            if ( ParentPopup != null )
            {
                position.x = ParentPopup.transform.position.x + translation.x;
                position.y = ParentPopup.transform.position.y + translation.y;
                position.z = ParentPopup.transform.position.z;
                ParentPopup.transform.position = position;
            }
            else
            {
                position.x = this.gameObject.transform.position.x + translation.x;
                position.y = this.gameObject.transform.position.y + translation.y;
                position.z = this.gameObject.transform.position.z;
                this.gameObject.transform.position = position;
            }
        }

        /// <summary>
        /// t runs from 0 (closed) to 1 (open). With curve data, a missing scale curve gives 1 and
        /// results are floored at 0.01 so the popup never collapses to zero. Without curve data,
        /// scale is lerped between transitionStart and transitionEnd.
        /// </summary>
        private void UpdateTransition( float t )
        {
            if ( animationCurveData != null )
            {
                Vector3 scale = new Vector3();

                if ( animationCurveData.animCurveScaleX != null )
                {
                    scale.x = animationCurveData.animCurveScaleX.Evaluate( t );
                }
                else
                {
                    scale.x = 1.0f;
                }
                if ( animationCurveData.animCurveScaleY != null )
                {
                    scale.y = animationCurveData.animCurveScaleY.Evaluate( t );
                }
                else
                {
                    scale.y = 1.0f;
                }
                scale.z = 1.0f;

                // Mathf.Clamp with the value as its own maximum acts as a floor: 0.003 becomes
                // 0.01, while 0.8 stays 0.8.
                scale.x = Mathf.Clamp(scale.x, 0.01f, scale.x);
                scale.y = Mathf.Clamp(scale.y, 0.01f, scale.y);
                
                SetScale( scale );

                Vector2 translation = new Vector2();
                if ( animationCurveData.animCurvePosX != null )
                {
                    translation.x = animationCurveData.animCurvePosX.Evaluate( t );
                }
                else
                {
                    translation.x = 0.0f;
                }
                if ( animationCurveData.animCurvePosY != null )
                {
                    translation.y = animationCurveData.animCurvePosY.Evaluate( t );
                }
                else
                {
                    translation.y = 0.0f;
                }
            }
            else
            {
                SetScale( Vector3.Lerp( transitionStart, transitionEnd, t ) );
            }
        }

        /// <summary>
        /// Time comes from realtimeSinceStartup, so the lifetime and transitions keep running when
        /// Time.timeScale is zero. GetDeltaTime runs even while the popup is inactive.
        /// </summary>
        public void Update()
        {
            float deltaTime = GetDeltaTime();
            if ( isActive )
            {
                // Each request flag causes at most one SetActive call per frame and is cleared on
                // a later frame once the object is seen in the requested state.
                if ( Ok != null )
                {
                    if ( SetOkActive )
                    {
                        if ( Ok.gameObject.activeSelf )
                        {
                            SetOkActive = false;
                        }
                        else
                        {
                            Ok.gameObject.SetActive( true );
                        }
                    }
                    if ( SetOkInactive )
                    {
                        if ( !Ok.gameObject.activeSelf )
                        {
                            SetOkInactive = false;
                        }
                        else
                        {
                            Ok.gameObject.SetActive( false );
                        }
                    }
                }

                if ( Cancel != null )
                {
                    if ( SetCancelActive )
                    {
                        if ( Cancel.gameObject.activeSelf )
                        {
                            SetCancelActive = false;
                        }
                        else
                        {
                            Cancel.gameObject.SetActive( true );
                        }
                    }
                    if ( SetCancelInactive )
                    {
                        if ( !Cancel.gameObject.activeSelf )
                        {
                            SetCancelInactive = false;
                        }
                        else
                        {
                            Cancel.gameObject.SetActive( false );
                        }
                    }
                }

                if ( Close != null )
                {
                    if ( SetCloseActive )
                    {
                        if ( Close.gameObject.activeSelf )
                        {
                            SetCloseActive = false;
                        }
                        else
                        {
                            Close.gameObject.SetActive( true );
                        }
                    }
                    if ( SetCloseInactive )
                    {
                        if ( !Close.gameObject.activeSelf )
                        {
                            SetCloseInactive = false;
                        }
                        else
                        {
                            Close.gameObject.SetActive( false );
                        }
                    }
                }

                // The lifetime excludes the open and close transitions, so both are added.
                // Example: a lifetime of 3 with a 0.5 s transition expires after 4 s. The timer is
                // tested before it is advanced, and it restarts at zero after ClosePopup, so each
                // page gets the full lifetime.
                if ( currentLifetime > 0.0f )
                {
                    float life = currentLifetime;
                    float transitionTime = GetTransitionTime();
                    if ( transitionTime > 0.0f )
                    {
                        life += transitionTime * 2.0f;
                    }
                    if ( this.time > life )
                    {
                        RunRuleEvent("popup_life_expire");
                        ClosePopup();
                        this.time = 0.0f;
                    }
                    this.time += deltaTime;
                }

                if ( transition )
                {
                    // The exit clip drives closing. Once it stops, a reversed clip is reset to
                    // speed 1 and time 0 so it can play forward again, and the popup is popped.
                    if ( isUsingExitAnimation )
                    {
                        if ( !exitAnimation.isPlaying )
                        {
                            if ( exitAnimSpeed < 0.0f )
                            {
                                exitAnimation[exitAnimName].speed = 1.0f;
                                exitAnimation[exitAnimName].time = 0f;
                            }
                            DisablePopup();
                        }
                    }
                    else
                    {
                        float transitionTime = GetTransitionTime();
                        if ( transitionTime > 0.0f )
                        {
                            // Example: transitionTime 0.4 with 0.1 s elapsed gives t = 0.25 when
                            // opening and 0.75 when closing. t is computed before this frame's
                            // delta is added, so the final pose comes from the snap below.
                            float t = this.transitionDeltaTime / transitionTime;
                            if ( isClosing == true )
                            {
                                t = 1.0f - t;
                            }
                            UpdateTransition( t );
                        }

                        this.transitionDeltaTime += deltaTime;
                        // On completion the transition snaps to its end pose: closed (0) followed
                        // by DisablePopup, or fully open (1).
                        if ( this.transitionDeltaTime > transitionTime )
                        {
                            this.transitionDeltaTime = transitionTime;
                            this.transition = false;

                            if ( isClosing == true )
                            {
                                UpdateTransition( 0.0f );

                                DisablePopup();
                            }
                            else
                            {
                                UpdateTransition( 1.0f );
                            }
                        }
                    }
                }
                else if ( Description != null && typeText.IsActive() )
                {
                    // Typed text advances only while no transition is running. Any touch, a Space
                    // press or a left click this frame reveals the whole page at once.
                    if ( Input.touchCount > 0 || Input.GetKeyDown( KeyCode.Space ) || Input.GetMouseButtonDown( 0 ) )
                    {
                        Description.text = typeText.End();
                    }
                    else
                    {
                        Description.text = typeText.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Final step of every closing path; removes this screen through PopMe.
        /// </summary>
        public void DisablePopup()
        {
            PopMe();
        }

        /// <summary>
        /// Does nothing while an exit clip is playing. It prefers the exit Animation when both the
        /// component and exitAnimName exist. Otherwise it runs the reversed curve or lerp
        /// transition, or pops at once when there is no transition time. Background is hidden
        /// immediately in each of these cases.
        /// </summary>
        public void ClosePopupNow()
        {
            if (isUsingExitAnimation == false)
            {
                if (Background != null)
                {
                    Background.gameObject.SetActive(false);
                }
                if ((this.exitAnimation != null) && !string.IsNullOrEmpty(exitAnimName))
                {
                    if (exitAnimSpeed < 0.0f)
                    {
                        // A negative speed plays from the end back to the start, so the clip time
                        // is moved to its end first.
                        exitAnimation[exitAnimName].time = exitAnimation[exitAnimName].length;
                    }
                    exitAnimation[exitAnimName].speed = exitAnimSpeed;
                    exitAnimation.Play(exitAnimName);
                    isUsingExitAnimation = true;
                    transition = true;
                }
                else
                {
                    float transitionTime = GetTransitionTime();

                    if (transitionTime > 0.0f)
                    {
                        if (isClosing == false)
                        {
                            isClosing = true;
                            this.transition = true;
                            this.transitionDeltaTime = 0.0f;
                        }
                    }
                    else
                    {
                        DisablePopup();
                    }
                }
            }
        }

        /// <summary>
        /// Shared by button presses, description clicks and lifetime expiry. It fires popup_close
        /// even when it only turns a page. A page turn also resets the lifetime timer and replays
        /// the page-turn effects.
        /// </summary>
        public void ClosePopup()
        {
            RunRuleEvent("popup_close");

            if (PageEnd() == false)
            {
                this.time = 0.0f;
                PageBegin();
                PlayEffects();
            }
            else
            {
                if (CloseOnButtonClick == true)
                {
                    ClosePopupNow();
                }
                else
                {
                    // With CloseOnButtonClick off, the last page hides this popup only when a
                    // listed popup is still flagged active, and then brings the first such popup
                    // back. Otherwise the popup stays up.
                    if (AreAnyOverlaysHidden() == true)
                    {
                        SetParentActive(false);
                        RestoreRelatedPopups();
                    }
                }
            }
        }

        /// <summary>
        /// Returns real seconds since the previous call and records the current time. A negative
        /// lastTime makes the call return zero and only set the clock.
        /// </summary>
        private float GetDeltaTime()
        {
            float diffTime = 0.0f;
            if (lastTime < 0.0f)
            {
                lastTime = Time.realtimeSinceStartup;
                diffTime = 0.0f;
            }
            else
            {
                diffTime = Time.realtimeSinceStartup - lastTime;
                lastTime = Time.realtimeSinceStartup;
            }
            return diffTime;
        }

        /// <summary>
        /// Forwards eventName to RulesHandle together with the popup definition's rule list, and
        /// skips it when the handle, definition or list is missing. popupInfo itself must already
        /// be set.
        /// </summary>
        public void RunRuleEvent( string eventName )
        {
            if( rulesHandle != null && popupInfo.popupDefinition != null && popupInfo.popupDefinition.rulesList != null )
            {
                rulesHandle.FireEventOnRuleList( eventName, popupInfo.popupDefinition.rulesList );
            }
        }

        /// <summary>
        /// Public entry points that fire the yes and no rule events through RunRuleEvent.
        /// </summary>
        public void RunYesEvent()
        {
            RunRuleEvent( "yes" );
        }

        public void RunNoEvent()
        {
            RunRuleEvent( "no" );
        }
    }
}
