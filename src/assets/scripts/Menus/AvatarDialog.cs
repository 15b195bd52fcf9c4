/*
 * Runs the avatar editor dialog. It copies the player's saved skin colour and three part indexes
 * into fields, lets the user change them, and writes them back to Player.RealPlayer only when Save
 * is pressed. One carousel holds the pieces of the part being edited, while the other two parts
 * show just their chosen piece layered on the face sprite. SwitchPartTo moves editing to another
 * part, and the carousel's SelectedChanged handler writes each pick into the active part's field.
 * SetRandom and SwitchSkinTo change those same fields.
 */
using Alpha;
using UnityEngine;

public class AvatarDialog : BaseAnimationDialog
{
    /// <summary>
    /// Which of the three avatar pieces the carousel is editing. The part buttons are laid out left
    /// to right in this same order.
    /// </summary>
    enum Part
    {
        Top, Center, Bottom
    }

    KSlicedSprite _back;
    KText _title;
    KSprite _faceBack, _face;
    KSprite[] _topElements;
    KSprite[] _centerElements;
    KSprite[] _bottomElements;
    CarrouselMenu _items;
    KSprite _rightArrow;
    KSprite _leftArrow;
    KSpriteButton _topButton;
    KSpriteButton _centerButton;
    KSpriteButton _bottomButton;
    KSpriteButton[] _skinColorButtons;
    KSprite _skinSelector;
    DialogButton _randomAvatarButton;
    DialogButton _saveButton;
    KSpriteButton _closeButton;

    /// <summary>
    /// Chooses which index field SelectedChanged writes to and which element array is in the
    /// carousel. Load starts it at Top.
    /// </summary>
    Part _activePart;
    /// <summary>
    /// Indexes into Palette.SkinColors and the AvatarParts.Top, Center and Bottom arrays. They are
    /// used directly as array indexes, so values outside those ranges throw.
    /// </summary>
    int _skinColor, _top, _center, _bottom;

    /// <summary>
    /// Creates the dialog on a new GameObject and builds it at once. The onClose handler is
    /// attached after Load, so it receives the close raised by either the Save or the close button.
    /// </summary>
    public static AvatarDialog Show(DialogHandler onClose = null)
    {
        AvatarDialog dialog = new GameObject("AvatarDialog").AddComponent<AvatarDialog>();
        dialog.Load();

        if (onClose != null)
            dialog.OnCloseHandler += onClose;

        return dialog;
    }

    public override void Load()
    {
        // These are working copies. The player's stored values change only in the Save handler, so
        // closing any other way drops the edits.
        _skinColor = Player.RealPlayer.AvatarSkinColor;
        _top = Player.RealPlayer.AvatarTop;
        _center = Player.RealPlayer.AvatarCenter;
        _bottom = Player.RealPlayer.AvatarBottom;

        _activePart = Part.Top;

        // Top pieces get no parent here because they go straight into the carousel below, which
        // edits Top first.
        _topElements = new KSprite[AvatarParts.Top.Length];
        for (int i = 0; i < AvatarParts.Top.Length; i++)
        {
            _topElements[i] = new GameObject(AvatarParts.Top[i]).AddComponent<KSprite>();
            _topElements[i].Layer = Dialog.LAYER;
            _topElements[i].Load("Atlases/Gameplay/Gameplay", AvatarParts.Top[i]);
        }

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.Layer = Dialog.LAYER;
        _back.transform.parent = transform;
        _back.transform.localPosition = new Vector3(0, 0, -0.1f);
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        // The back is 95% of the screen width and a fixed 900 high. The title and close button
        // positions below are derived from this size.
        _back.Size = new Vector2(Help.ScreenSize.x * 0.95f, 900);

        _title = new GameObject("Title").AddComponent<KText>();
        _title.Layer = Dialog.LAYER;
        _title.transform.parent = _back.transform;
        // Sits 60 units below the top edge of the back: half of 900 is 450, so y = 390.
        _title.transform.localPosition = new Vector3(0, _back.Size.y * 0.5f - 60, -4);
        _title.FontPath = "Fonts/Rodchenko";
        _title.FontSize = 36;
        _title.Color = Palette.AlmostBlack;
        _title.Text = LangLibrary.GetText("Avatar.Title");
        _title.Load();

        _items = new GameObject("Menu").AddComponent<CarrouselMenu>();
        _items.transform.parent = _back.transform;
        _items.Layer = Dialog.LAYER;
        _items.transform.localPosition = new Vector3(0, 220, -1);
        _items.ColliderSize = new Vector2(Help.TargetScreenSize.x, 200);
        _items.DistanceStep = 180;
        _items.ScaleStep = 0.2f;
        _items.ScaleToAlpha = 1;
        _items.DeadZone = 8;
        _items.ChildsZMargin = -0.2f;
        // Fires when the carousel selection moves. It writes idx into the field of whichever part
        // is active at that moment.
        _items.SelectedChanged += (selected, idx) =>
        {
            switch (_activePart)
            {
                case Part.Top:
                    _top = idx;
                    break;
                case Part.Center:
                    _center = idx;
                    break;
                case Part.Bottom:
                    _bottom = idx;
                    break;
            }
        };

        _items.AddChilds(_topElements);
        // Shows the saved top piece as the current carousel item.
        _items.SetSelection(_top);

        // Two copies of the mask sit to the right and left of the back. This one is placed half
        // the back width plus half its own x scale to the right of the carousel, pulled 16 units
        // back in.
        var mask = (GameObject)GameObject.Instantiate((GameObject)Resources.Load("Prefabs/Mask"));
        mask.layer = Dialog.LAYER;
        mask.transform.parent = _items.transform.parent;
        mask.transform.localScale = new Vector3(1000, 300, 0.8f);
        mask.transform.localPosition = _items.transform.localPosition + new Vector3(_back.Size.x + mask.transform.localScale.x, 0, 0) * 0.5f - new Vector3(16, 0, 0);

        var mask2 = (GameObject)GameObject.Instantiate(mask);
        mask2.transform.parent = mask.transform.parent;
        // Mirrors only x, keeping the first mask's height and depth.
        mask2.transform.localPosition = new Vector3(-mask.transform.localPosition.x, mask.transform.localPosition.y, mask.transform.localPosition.z);

        // The arrows are children of the carousel at x = ±260, so they move with it. The left one
        // is the same sprite flipped.
        _rightArrow = new GameObject("RightArrow").AddComponent<KSprite>();
        _rightArrow.transform.parent = _items.transform;
        _rightArrow.transform.localPosition = new Vector3(260, 0, 0.9f);
        _rightArrow.Layer = Dialog.LAYER;
        _rightArrow.Load("Atlases/Dialogs/Dialogs", "Arrow");

        _leftArrow = new GameObject("LeftArrow").AddComponent<KSprite>();
        _leftArrow.transform.parent = _items.transform;
        _leftArrow.transform.localPosition = new Vector3(-260, 0, 0.9f);
        _leftArrow.Layer = Dialog.LAYER;
        _leftArrow.Load("Atlases/Dialogs/Dialogs", "Arrow");
        _leftArrow.Sprite.FlipX = true;

        // The face backing is centred in the carousel, with the face as its child just ahead of it
        // in z.
        _faceBack = new GameObject("FaceBack").AddComponent<KSprite>();
        _faceBack.transform.parent = _items.transform;
        _faceBack.transform.localPosition = new Vector3(0, 0, 0.1f);
        _faceBack.Layer = Dialog.LAYER;
        _faceBack.Load("Atlases/Dialogs/Dialogs", "AvatarBack");

        _face = new GameObject("Face").AddComponent<KSprite>();
        _face.transform.parent = _faceBack.transform;
        _face.transform.localPosition = new Vector3(0, 0, -0.1f);
        _face.Layer = Dialog.LAYER;
        _face.Load("Atlases/Gameplay/Gameplay", "Face");
        // This colour is overwritten by SwitchSkinTo at the end of Load.
        _face.Color = Palette.SkinColors[0];

        _centerElements = new KSprite[AvatarParts.Center.Length];
        for (int i = 0; i < AvatarParts.Center.Length; i++)
        {
            _centerElements[i] = new GameObject(AvatarParts.Center[i]).AddComponent<KSprite>();
            _centerElements[i].Layer = Dialog.LAYER;
            _centerElements[i].Load("Atlases/Gameplay/Gameplay", AvatarParts.Center[i]);
            // Center and bottom pieces live on the face, and only the saved index stays active, so
            // one piece of each shows. Their z values (-0.3 and -0.1) match the ChildsZMargin used
            // for these parts in SwitchPartTo.
            _centerElements[i].transform.parent = _face.transform;
            _centerElements[i].transform.localPosition = new Vector3(0, 0, -0.3f);
            if (i != _center)
                _centerElements[i].gameObject.SetActive(false);
        }

        _bottomElements = new KSprite[AvatarParts.Bottom.Length];
        for (int i = 0; i < AvatarParts.Bottom.Length; i++)
        {
            _bottomElements[i] = new GameObject(AvatarParts.Bottom[i]).AddComponent<KSprite>();
            _bottomElements[i].Layer = Dialog.LAYER;
            _bottomElements[i].Load("Atlases/Gameplay/Gameplay", AvatarParts.Bottom[i]);
            _bottomElements[i].transform.parent = _face.transform;
            _bottomElements[i].transform.localPosition = new Vector3(0, 0, -0.1f);
            if (i != _bottom)
                _bottomElements[i].gameObject.SetActive(false);
        }

        _topButton = new GameObject("TopButton").AddComponent<KSpriteButton>();
        _topButton.transform.parent = _back.transform;
        _topButton.Layer = Dialog.LAYER;
        _topButton.CollectionPath = "Atlases/Dialogs/Dialogs";
        _topButton.NormalSpritePath = "PartBack";
        // Only the top button starts highlighted, matching the initial active part. ActivatePart
        // and DeactivatePart move this LightYellow highlight later.
        _topButton.NormalColor = Palette.LightYellow;
        _topButton.Load();

        var icon = new GameObject("Icon").AddComponent<KSprite>();
        icon.transform.parent = _topButton.transform;
        icon.transform.localPosition = new Vector3(0, 10, -0.1f);
        icon.Layer = Dialog.LAYER;
        icon.Load("Atlases/Dialogs/Dialogs", "TopIcon");

        _topButton.OnPressed += (sender, e) =>
        {
            SwitchPartTo(Part.Top);
        };

        _centerButton = new GameObject("CenterButton").AddComponent<KSpriteButton>();
        _centerButton.transform.parent = _back.transform;
        _centerButton.Layer = Dialog.LAYER;
        _centerButton.CollectionPath = "Atlases/Dialogs/Dialogs";
        _centerButton.NormalSpritePath = "PartBack";
        _centerButton.Load();

        icon = new GameObject("Icon").AddComponent<KSprite>();
        icon.transform.parent = _centerButton.transform;
        icon.transform.localPosition = new Vector3(0, 10, -0.1f);
        icon.Layer = Dialog.LAYER;
        icon.Load("Atlases/Dialogs/Dialogs", "CenterIcon");

        _centerButton.OnPressed += (sender, e) =>
        {
            SwitchPartTo(Part.Center);
        };

        _bottomButton = new GameObject("BottomButton").AddComponent<KSpriteButton>();
        _bottomButton.transform.parent = _back.transform;
        _bottomButton.Layer = Dialog.LAYER;
        _bottomButton.CollectionPath = "Atlases/Dialogs/Dialogs";
        _bottomButton.NormalSpritePath = "PartBack";
        _bottomButton.Load();

        icon = new GameObject("Icon").AddComponent<KSprite>();
        icon.transform.parent = _bottomButton.transform;
        icon.transform.localPosition = new Vector3(0, 10, -0.1f);
        icon.Layer = Dialog.LAYER;
        icon.Load("Atlases/Dialogs/Dialogs", "BottomIcon");

        _bottomButton.OnPressed += (sender, e) =>
        {
            SwitchPartTo(Part.Bottom);
        };

        // The centre button sits at x = 0, with the top and bottom buttons 150 units to either
        // side.
        _centerButton.transform.localPosition = new Vector3(0, -10, -0.1f);
        _topButton.transform.localPosition = new Vector3(_centerButton.transform.localPosition.x - 150, _centerButton.transform.localPosition.y, -0.1f);
        _bottomButton.transform.localPosition = new Vector3(_centerButton.transform.localPosition.x + 150, _centerButton.transform.localPosition.y, -0.1f);

        float skinOffset = 80;
        _skinColorButtons = new KSpriteButton[Palette.SkinColors.Length];
        for (int i = 0; i < Palette.SkinColors.Length; i++)
        {
            _skinColorButtons[i] = new GameObject("Color" + i).AddComponent<KSpriteButton>();
            _skinColorButtons[i].transform.parent = _back.transform;
            // Centres the row of colour buttons on x = 0 with 80 units between them. With four
            // colours, for example, the x values are -120, -40, 40 and 120.
            _skinColorButtons[i].transform.localPosition = new Vector3((_skinColorButtons.Length - 1) * skinOffset * -0.5f + i * skinOffset, -130, -0.1f);
            _skinColorButtons[i].Layer = Dialog.LAYER;
            _skinColorButtons[i].CollectionPath = "Atlases/Dialogs/Dialogs";
            _skinColorButtons[i].NormalSpritePath = "SkinColor";
            _skinColorButtons[i].NormalColor = Palette.SkinColors[i];
            _skinColorButtons[i].Load();

            // Copies the loop variable so each handler keeps its own colour index.
            var idx = i;
            _skinColorButtons[i].OnPressed += (sender, e) =>
            {
                SwitchSkinTo(idx);
            };
        }

        _skinSelector = new GameObject("SkinSelector").AddComponent<KSprite>();
        _skinSelector.transform.parent = _back.transform;
        // The selector starts on the first colour. SwitchSkinTo at the end of Load moves it to the
        // saved colour.
        _skinSelector.transform.localPosition = _skinColorButtons[0].transform.localPosition;
        _skinSelector.Layer = Dialog.LAYER;
        _skinSelector.Load("Atlases/Dialogs/Dialogs", "SkinSelector");
        _skinSelector.Color = Palette.SkinColors[0];

        _randomAvatarButton = new GameObject("RandomAvatarButton").AddComponent<DialogButton>();
        _randomAvatarButton.transform.parent = _back.transform;
        _randomAvatarButton.transform.localPosition = new Vector3(0, -250, -0.1f);
        _randomAvatarButton.Layer = Dialog.LAYER;
        _randomAvatarButton.Load(LangLibrary.GetText("Avatar.Random"), DialogButton.Resource.None, -1, Palette.ButtonsBlue);
        _randomAvatarButton.OnPressed += SetRandom;

        _saveButton = new GameObject("SaveButton").AddComponent<DialogButton>();
        _saveButton.transform.parent = _back.transform;
        _saveButton.transform.localPosition = new Vector3(0, -350, -0.1f);
        _saveButton.Layer = Dialog.LAYER;
        _saveButton.Load(LangLibrary.GetText("Avatar.Save"), DialogButton.Resource.None, -1, Palette.MoneyGreen);

        _saveButton.OnPressed += (sender, e) =>
        {
            // Only this handler writes the edited values back to the player, then it closes with a
            // positive result.
            Player.RealPlayer.AvatarSkinColor = _skinColor;
            Player.RealPlayer.AvatarTop = _top;
            Player.RealPlayer.AvatarCenter = _center;
            Player.RealPlayer.AvatarBottom = _bottom;

            OnCloseHandler(DialogResult.Positive);
        };

        _closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        _closeButton.transform.parent = _back.transform;
        _closeButton.Layer = Dialog.LAYER;
        _closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _closeButton.NormalSpritePath = "CloseButton";
        _closeButton.NormalColor = Palette.Gray;
        _closeButton.Load();

        // Places the button in the top-right corner, 25 units in from the right and top edges of
        // the back, less the button's own size.
        _closeButton.transform.localPosition = new Vector3(_back.Size.x * 0.5f - 25 - _closeButton.Size.x, _back.Size.y * 0.5f - 25 - _closeButton.Size.y, -0.1f);

        _closeButton.OnPressed += (sender, e) =>
        {
            // Closes without saving, so the working fields are discarded with the dialog.
            OnCloseHandler(DefaultCloseAnswer);
        };

        // This must come after the face, the colour buttons and the selector exist, since
        // SwitchSkinTo uses all three. Passing false applies the colour and position at once.
        SwitchSkinTo(_skinColor, false);

        base.Load();
    }

    /// <summary>
    /// Does nothing if the part is already active. Otherwise it hides the old part's unchosen
    /// pieces and clears the carousel, passing the face transform. It then sets the new part and
    /// fills the carousel with that part's pieces at their stored index.
    /// </summary>
    void SwitchPartTo(Part part)
    {
        if (_activePart == part)
            return;

        switch (_activePart)
        {
            case Part.Top:
                DeactivatePart(_topElements, _top, _topButton);
                break;

            case Part.Center:
                DeactivatePart(_centerElements, _center, _centerButton);
                break;

            case Part.Bottom:
                DeactivatePart(_bottomElements, _bottom, _bottomButton);
                break;
        }

        _items.Clear(false, _face.transform);

        // _activePart changes before ActivatePart selects the stored index. Any SelectedChanged
        // raised by that selection therefore writes to the new part's field.
        _activePart = part;
        switch (_activePart)
        {
            case Part.Top:
                // Each part's z margin matches the z its pieces get on the face (-0.2 top, -0.3
                // center, -0.1 bottom). This keeps the same depth order whether a piece is in the
                // carousel or on the face.
                _items.ChildsZMargin = -0.2f;
                ActivatePart(_topElements, _top, _topButton);
                break;

            case Part.Center:
                _items.ChildsZMargin = -0.3f;
                ActivatePart(_centerElements, _center, _centerButton);
                break;

            case Part.Bottom:
                _items.ChildsZMargin = -0.1f;
                ActivatePart(_bottomElements, _bottom, _bottomButton);
                break;
        }
    }

    /// <summary>
    /// Records the index and recolours the face and the selector. Stopping running actions first
    /// keeps a quick second press from leaving an older colour or move tween running beside the new
    /// one. The animated path tweens over 0.1 seconds toward the button's world position. The
    /// instant path copies the button's local position and the colour directly.
    /// </summary>
    void SwitchSkinTo(int index, bool animate = true)
    {
        _skinColor = index;
        _skinSelector.StopAllActions();
        _face.StopAllActions();

        if (animate)
        {
            _skinSelector.RunAction(new ActionColorTo(Palette.SkinColors[index], 0.1f));
            _skinSelector.RunAction(new ActionPositionTo(_skinColorButtons[index].transform.position, 0.1f));
            _face.RunAction(new ActionColorTo(Palette.SkinColors[index], 0.1f));
        }
        else
        {
            _skinSelector.Color = Palette.SkinColors[index];
            _skinSelector.transform.localPosition = _skinColorButtons[index].transform.localPosition;
            _face.Color = Palette.SkinColors[index];
        }
    }

    /// <summary>
    /// Hides every piece except the chosen one and sets that piece's x to 0, leaving y and z
    /// unchanged. The kept piece thus loses any sideways offset from its carousel slot. The part
    /// button goes back to plain white.
    /// </summary>
    void DeactivatePart(KSprite[] elements, int active, KSpriteButton button)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            if (active != i)
            {
                elements[i].gameObject.SetActive(false);
            }
            else
            {
                var localPos = elements[i].transform.localPosition;
                localPos.x = 0;
                elements[i].transform.localPosition = localPos;
            }
        }

        button.NormalColor = Color.white;
        button.Color = Color.white;
        button.State = KButton.States.Normal;
    }

    /// <summary>
    /// Reactivates every piece, including those hidden while the part was inactive. It hands them
    /// all to the carousel, selects the stored index and highlights the part button.
    /// </summary>
    void ActivatePart(KSprite[] elements, int active, KSpriteButton button)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].gameObject.SetActive(true);
        }

        _items.AddChilds(elements);
        _items.SetSelection(active);

        button.NormalColor = Palette.LightYellow;
        button.Color = Palette.LightYellow;
        button.State = KButton.States.Normal;
    }

    /// <summary>
    /// Picks new random pieces for all three parts and a random skin colour. The active part's
    /// pieces are all active in the carousel. Only the other two parts need their old chosen piece
    /// hidden before the indexes change, and the new one shown after.
    /// </summary>
    void SetRandom(object sender, System.EventArgs e)
    {
        switch (_activePart)
        {
            case Part.Top:
                _centerElements[_center].gameObject.SetActive(false);
                _bottomElements[_bottom].gameObject.SetActive(false);
                break;

            case Part.Center:
                _topElements[_top].gameObject.SetActive(false);
                _bottomElements[_bottom].gameObject.SetActive(false);
                break;

            case Part.Bottom:
                _topElements[_top].gameObject.SetActive(false);
                _centerElements[_center].gameObject.SetActive(false);
                break;
        }

        // Random.Next(n) returns 0 to n-1, which is a valid index for each array.
        _top = Help.Random.Next(_topElements.Length);
        _center = Help.Random.Next(_centerElements.Length);
        _bottom = Help.Random.Next(_bottomElements.Length);

        switch (_activePart)
        {
            case Part.Top:
                // Jumps the carousel to the active part's new index, which has already been stored
                // in its field.
                _items.JumpTo(_top);
                _centerElements[_center].gameObject.SetActive(true);
                _bottomElements[_bottom].gameObject.SetActive(true);
                // Resets the newly shown pieces to x = 0 at each part's own depth. Pieces hidden
                // by DeactivatePart keep the sideways offset they had in the carousel.
                _centerElements[_center].transform.localPosition = new Vector3(0, 0, -0.3f);
                _bottomElements[_bottom].transform.localPosition = new Vector3(0, 0, -0.1f);
                break;

            case Part.Center:
                _topElements[_top].gameObject.SetActive(true);
                _bottomElements[_bottom].gameObject.SetActive(true);
                _topElements[_top].transform.localPosition = new Vector3(0, 0, -0.2f);
                _items.JumpTo(_center);
                _bottomElements[_bottom].transform.localPosition = new Vector3(0, 0, -0.1f);
                break;

            case Part.Bottom:
                _topElements[_top].gameObject.SetActive(true);
                _centerElements[_center].gameObject.SetActive(true);
                _topElements[_top].transform.localPosition = new Vector3(0, 0, -0.2f);
                _centerElements[_center].transform.localPosition = new Vector3(0, 0, -0.3f);
                _items.JumpTo(_bottom);
                break;
        }

        // Runs animated so the colour change is visible.
        SwitchSkinTo(Help.Random.Next(Palette.SkinColors.Length), true);
    }

/// <summary>
/// Destroys the part pieces explicitly, because they are not all children of this dialog: the top
/// pieces start with no parent. The null checks skip any whose GameObject is already gone, since
/// destroyed Unity objects compare equal to null.
/// </summary>
protected override void OnDestroy()
    {
        for (int i = 0; i < _topElements.Length; i++)
        {
            if (_topElements[i] != null)
                Destroy(_topElements[i].gameObject);
        }

        for (int i = 0; i < _centerElements.Length; i++)
        {
            if (_centerElements[i] != null)
                Destroy(_centerElements[i].gameObject);
        }

        for (int i = 0; i < _bottomElements.Length; i++)
        {
            if (_bottomElements[i] != null)
                Destroy(_bottomElements[i].gameObject);
        }

        base.OnDestroy();
    }
}
