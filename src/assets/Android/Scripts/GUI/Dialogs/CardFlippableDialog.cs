/*
 * Shows a dialog that grows out of a tapped card and shrinks back into it. Load(cardView, menu)
 * must run first. AnimateIn then records the card's position, scale and rotation, flies the card
 * to screen centre, squashes and hides it, and starts the dialog from where the card vanished.
 * AnimateOut and FastAnimateOut use those saved values to reverse the flip, asking the carousel
 * menu through FollowMenu where the card sits now. Without a card, the dialog slides in from the
 * left and out to the right; FastAnimateIn always slides in from the right.
 */
using UnityEngine;
using Alpha;

public abstract class CardFlippableDialog : Dialog
{
	// =============================================
	// Private fields
	// =============================================
	
	private CarrouselMenu _menu = null;
	
	/// <summary>
	/// Where the card is sent back on close: its position just after the z shift in AnimateIn, with
	/// one axis possibly replaced by FollowMenu.
	/// </summary>
	private Vector3 _cardPosition;
	/// <summary>
	/// Card position at the moment it was hidden mid-open; the dialog starts growing here, and the
	/// card reappears here when closing.
	/// </summary>
	private Vector3 _cachedPosition;
	/// <summary>
	/// Scale and rotation (Euler angles) captured before the open animation and restored on the
	/// card once the dialog has shrunk away.
	/// </summary>
	private Vector3 _cardScale;
	private Vector3 _cardRotation;

	/// <summary>
	/// Seconds used by most of the open and close tweens below.
	/// </summary>
	protected const float OpenTime = 0.5f;
	
	// =============================================
	// Protected fields
	// =============================================
	
	protected CardView _cardView = null;

    protected AudioClip _closeSfx = null;

    // =============================================
    // Public fields
    // =============================================
    
    public AudioClip OpenSfx = null;
	
	/// <summary>
	/// Invoked once when an opening animation completes, then set to null, so a new handler must be
	/// assigned for each open.
	/// </summary>
	public System.Action OnOpened = null;
    /// <summary>
    /// Called with the dialog result from OnClosing before the base closing logic, then cleared.
    /// </summary>
    public DialogHandler OnBeforeClose = null;

    // =============================================
    // Constructor(s)
    // =============================================

    protected CardFlippableDialog() { }

    // =============================================
    // Public methods
    // =============================================

    public override void Load()
    {
        // Callers must use Load(CardView, CarrouselMenu) so the animations have a card reference.
        throw new System.Exception("This MonoBehaviour does not support calling Load method without parameters");
    }

    public void Load(CardView cardView, CarrouselMenu menu = null)
    {
        // Base loading runs before the card and menu are stored.
        base.Load();
        
        _cardView = cardView;
        _menu = menu;
    }

    public CardView CardView
    {
        get { return _cardView; }
        set
        {
            // Clearing the property hands the held card to GameObject.Destroy; assigning a
            // different card does not destroy the old one.
            if (value == null && _cardView != null)
                GameObject.Destroy(_cardView);

            _cardView = value;
        }
    }

    // =============================================
    // Dialog overrides
    // =============================================

    public override void AnimateIn()
    {
        // Starts the dialog as a sliver with zero width and half height, so it can appear to
        // unfold from the card.
        this.transform.localScale = new Vector3(0f, 0.5f, 1f);

        if (_cardView != null)
        {
            // Moves the card 10 units along its local negative z; the Translate(0, 0, 10) at the
            // end of a card close undoes this.
            _cardView.transform.Translate(0, 0, -10f);
            
            // Captured after the z shift, so the close animation returns the card to this forward
            // position before undoing the shift.
            _cardPosition = _cardView.transform.position;
            _cardScale = _cardView.transform.localScale;
            _cardRotation = _cardView.transform.rotation.eulerAngles;

            // The rotation and the move run alongside the sequence below, each over OpenTime with
            // exponential ease-out.
            _cardView.RunAction(new ActionEaseExponentialOut(new ActionRotateTo(Vector3.zero, OpenTime)));
            _cardView.RunAction(new ActionEaseExponentialOut(new ActionPositionTo(Help.ScreenCenter.x, Help.ScreenCenter.y, 
                                                                                  _cardView.transform.position.z, OpenTime)));
            
            _cardView.RunAction(
                new ActionSequence(
                    new ActionCallFunc((fu) => {

                       if(OpenSfx == null)
                            OpenSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");

                       SoundManager.Instance.PlaySfx(OpenSfx);

                    }),
                    new ActionEaseExponentialIn(new ActionScaleTo(0f, 2f, 0.3f, Axes.All)),
                    new ActionCallFunc((arg) => {

                        // The card is hidden and its current spot cached, and the dialog is placed
                        // there so it seems to emerge from the card.
                        _cardView.gameObject.SetActive(false);
                        _cachedPosition = _cardView.transform.position;
                        
                        transform.position = _cachedPosition;
                        
                        RunAction(new ActionEaseExponentialOut(new ActionScaleTo(1f, 0.2f, Axes.All)));
                        RunAction(
                            new ActionSequence(
                                new ActionPositionTo(Help.ScreenCenter, 0.2f),
                                new ActionCallFunc((cb) =>
                                {
                                    // Base AnimateIn runs only after the dialog reaches the
                                    // centre, followed by the one-shot OnOpened.
                                    base.AnimateIn();

                                    if (OnOpened != null)
                                    {
                                        OnOpened();
                                        OnOpened = null;
                                    }
                                })));
                    })
                ));
        }
        else
        {
            // With no card, the sound plays at once and the dialog grows from zero width while
            // sliding in from 60% of the target screen width to the left.
            if(OpenSfx == null)
                OpenSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");

            SoundManager.Instance.PlaySfx(OpenSfx);

            transform.localScale = new Vector3(0f, 1f, 1f);

            transform.localPosition = new Vector3(Help.TargetScreenSize.x * -0.6f, 0f, 0f);
            
            RunAction(
                new ActionSequence(
                    new ActionEaseExponentialInOut(
                        new ActionUnion(
                            new ActionScaleTo(1f, 0.5f, Axes.All),
                            new ActionPositionTo(Help.ScreenCenter, 0.5f))),
                    new ActionCallFunc((arg) =>
                    {
                        base.AnimateIn();

                        if (OnOpened != null)
                        {
                            OnOpened();
                            OnOpened = null;
                        }
                    })));
        }
	}
	
	/// <summary>
	/// Ignores any card and slides in from 60% of the target width to the right, then calls
	/// base.FastAnimateIn and OnOpened.
	/// </summary>
	public override void FastAnimateIn()
	{
        if(OpenSfx == null)
            OpenSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");

        SoundManager.Instance.PlaySfx(OpenSfx);

        transform.localScale = new Vector3(0f, 1f, 1f);
		transform.localPosition = new Vector3(Help.TargetScreenSize.x * 0.6f, 0f, 0f);

		RunAction(new ActionSequence(
			new ActionEaseExponentialInOut(
				new ActionUnion(new ActionScaleTo(1f, OpenTime, Axes.All),
				                new ActionPositionTo(Help.ScreenCenter, OpenTime))),
			new ActionCallFunc((arg) =>
			{
				base.FastAnimateIn();
                
                if (OnOpened != null)
                {
                    OnOpened();
                    OnOpened = null;
                }
			})));
	}

    public override void AnimateOut(CloseBehavior afterClose = CloseBehavior.DestroyOnClose)
    {
        if (_closeSfx == null)
            _closeSfx = SoundManager.Instance.GetClip("Audio/SFX/window_close");

        SoundManager.Instance.PlaySfx(_closeSfx);

		// The reverse flip runs only when the dialog will be destroyed and a card exists; every
		// other case uses the plain slide.
		if (afterClose == CloseBehavior.DestroyOnClose &&
		    _cardView != null)
		{
			// The card is shown again where it vanished, unrotated and flattened, so it can later
			// grow back to _cardScale.
			_cardView.gameObject.SetActive(true);
			
			_cardView.transform.rotation = Quaternion.Euler(Vector3.zero);
			_cardView.transform.position = _cachedPosition;
			_cardView.transform.localScale = new Vector3(0f, 2f, 0f);

            // Must run before the move below reads _cardPosition, so the dialog heads to the
            // card's current slot even if the menu has scrolled.
            FollowMenu();
			
			RunAction(new ActionEaseExponentialIn(new ActionPositionTo(_cardPosition, OpenTime)));
			
			RunAction(
				new ActionSequence(
					new ActionEaseExponentialIn(new ActionScaleTo(0f, OpenTime, 0.2f, Axes.All)), 
					new ActionCallFunc((arg) =>
					{
						// After the dialog has shrunk, the card's rotation, scale and position are
						// restored in parallel; base.AnimateOut waits for the 0.2 s move.
						_cardView.RunAction(new ActionEaseExponentialOut(new ActionRotateTo(_cardRotation, OpenTime)));
						_cardView.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(_cardScale, 0.2f, Axes.All)));
					    _cardView.RunAction(
					        new ActionSequence(
					            new ActionPositionTo(_cardPosition, 0.2f),
					            new ActionCallFunc((cb) =>
					            {
					                // Undoes the -10 z shift applied in AnimateIn.
					                _cardView.transform.Translate(0f, 0f, 10);

                                    base.AnimateOut(afterClose);
					                
					            })));
					})));
		}
		else
		{
			// Slides right by 60% of the target width while squashing, then lets the base close
			// with the requested behaviour.
			RunAction(new ActionSequence(
				new ActionEaseExponentialInOut(
					new ActionUnion(new ActionScaleTo(0f, 1f, OpenTime, Axes.All),
					                new ActionPositionBy(Help.TargetScreenSize.x * 0.6f, 0f, 0f, OpenTime))),
				new ActionCallFunc((arg) =>
				{
					base.AnimateOut(afterClose);
				})));
		}
	}
	
	public override void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.DestroyOnClose)
	{
		// The base call runs first with JustShowNext whatever afterClose is; both branches below
		// then destroy this GameObject themselves.
		base.FastAnimateOut(CloseBehavior.JustShowNext);
		
		// Moves the dialog 10 units along its local negative z before its exit tweens start.
		transform.Translate(0f, 0f, -10f);

		if (afterClose == CloseBehavior.DestroyOnClose &&
		    _cardView != null)
		{
			_cardView.gameObject.SetActive(true);
			
			_cardView.transform.rotation = Quaternion.Euler(Vector3.zero);
			_cardView.transform.position = _cachedPosition;
			_cardView.transform.localScale = new Vector3(0f, 2f, 0f);

            FollowMenu();


			// Both tweens wait 0.2 s before starting.
			RunAction(
				new ActionSequence(
					new ActionDelay(0.2f),
					new ActionEaseExponentialIn(new ActionPositionTo(_cardPosition, 0.5f))));
			
			RunAction(
				new ActionSequence(
					new ActionDelay(0.2f),
					new ActionEaseExponentialIn(new ActionScaleTo(0f, OpenTime, 0.2f, Axes.All)), 
					new ActionCallFunc((arg) =>
					{
						_cardView.RunAction(new ActionEaseExponentialOut(new ActionRotateTo(_cardRotation, OpenTime)));
						_cardView.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(_cardScale, 0.2f, Axes.All)));
						_cardView.RunAction(new ActionSequence(
							new ActionPositionTo(_cardPosition, 0.2f),
							new ActionCallFunc((cb) =>
							{
								_cardView.transform.Translate(0f, 0f, 10);
							})));
						
						// The card's restore tweens run on the card, so the dialog is destroyed
						// here without waiting for them to finish.
						GameObject.Destroy(gameObject);
					})));
		}
		else
		{
			// Slides left by 60% of the target width while squashing, then destroys the dialog.
			RunAction(
				new ActionSequence(
					new ActionEaseExponentialInOut(
						new ActionUnion(new ActionScaleTo(0f, 1f, OpenTime, Axes.All),
						                new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * -0.6f, 0f, 0f), OpenTime))),
					new ActionCallFunc((arg) =>
					{
						GameObject.Destroy(gameObject);
					})));
		}

	}

    protected override void OnClosing(DialogResult result)
    {
        if (OnBeforeClose != null)
        {
            OnBeforeClose(result);
            OnBeforeClose = null;
        }

        base.OnClosing(result);
    }

    /// <summary>
    /// The card goes back to where it stands in the menu now, along the menu's scroll axis
    /// </summary>
    private void FollowMenu()
    {
        float dest;
        // With no menu, or if the menu cannot place this card, _cardPosition keeps its saved
        // value.
        if (_menu == null || !_menu.GetPositionOf(_cardView, out dest))
            return;

        // Only the scroll-axis coordinate is replaced. For example, a horizontal menu returning
        // 3.5 for a card saved at (1, 2, -10) gives (3.5, 2, -10).
        if (_menu.Orientation == CarrouselMenu.ScrollOrientation.Horizontal)
            _cardPosition.x = dest;
        else
            _cardPosition.y = dest;
    }
}
