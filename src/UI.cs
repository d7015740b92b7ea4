/*
 * Routes all player input to a tree of UIControl children and draws the caption and software
 * cursor. Each frame Update polls input axes and turns button, key and stick changes into pointer
 * events, then updates every active child and refreshes the cursor. PostEvent links the visible
 * controls into a list through next, hit-tests that list with TraceControl, and CallEvent passes
 * the event from the hit control up through its parents until one handler returns true.
 * focusedControlToTap and mouseEnterControl carry pointer state between events, so drags and hover
 * rely on each tapBegin being followed by a tapEnd. The current Action, in either the oldschool or
 * the kiddy interface, picks the cursor sprites and decides what a tap on the scene does;
 * Initialize must run first because it caches dialog and applies the interface.
 */
using UnityEngine;
using System;


[Serializable]
public class UI : UIControl, UIInterface
{
	/// <summary>
	/// Two tapBegin events closer together than this many seconds mark the second one as rapid, and
	/// PostEvent passes that flag to scenario skipping.
	/// </summary>
	const float dblClickTime = 0.4f;
	
	[Serializable]
	public class Cursor2
	{
		public string name;
		public Sprite[] sprites;
		public float xOffset;
		public float yOffset;
		public float frameRate = 8;
		
		public Cursor2()
		{
		}		
	}
	
	[SerializeField]
	public Cursor2[] cursors;
	/// <summary>
	/// The cursor chosen by the last UpdateCursor call; while it is null, DrawCursor draws nothing
	/// and SetupStartButton leaves the button unchanged.
	/// </summary>
	private Cursor2 cursor;
	private bool showCursor = true;
	/// <summary>
	/// Screen-pixel offset that the stick adds to the hardware mouse position; it is clamped so
	/// that the sum stays on screen.
	/// </summary>
	private Vector2 joystickOffset = new Vector2();
	/// <summary>
	/// Frame number of the last stick read; -1 means no frame has been read yet.
	/// </summary>
	private int joystickOffsetFrame = -1;
	
	private bool mouse0IsDown = false;
	private bool mouse1IsDown = false;
	/// <summary>
	/// Starts at x = -1, which is off screen, so the first frame sees a changed position and posts
	/// a move.
	/// </summary>
	private Vector3 cursorPosition = new Vector3(-1, 0, 0);
	
	/// <summary>
	/// Last pressed state of each axis-driven key, which ListenToKey uses to spot the moment of a
	/// press.
	/// </summary>
	private bool submitKey = false;
	private bool starKey = false;
	private bool caseKey = false;
	private bool settingsKey = false;
	private bool backKey = false;
	private bool scrollLeftKey = false;
	private bool scrollRightKey = false;
	
	/// <summary>
	/// The control that received mouseEnter and will receive mouseLeave when the pointer moves off
	/// it.
	/// </summary>
	private UIControl mouseEnterControl = null;
	/// <summary>
	/// The control that received tapBegin and still waits for tapEnd; while it is set, drags and
	/// moves go to it.
	/// </summary>
	private UIControl focusedControlToTap = null;
	
	private float clickTime = 0;
	[SerializeField]
	private Font font = null;
	private Dialog dialog;
	
	/// <summary>
	/// Name of the scene object under the pointer; OnGUI draws it as a caption, and null means no
	/// object is focused.
	/// </summary>
	private string focusedObjectName = null;
	/// <summary>
	/// While true, a mouseLeave on the UI keeps the focused object.
	/// </summary>
	private bool lockFocusedObject = false;
	
	/// <summary>
	/// Item chosen for the give action; every call to ValidateAction() clears it.
	/// </summary>
	private string selectedInventoryObjectName = null;
	
	private Vector3 selectedObjectCursorPosition;
	
	private bool inventoryMode = false;
	
	private Action currentAction = Action.toWalk;
	private UIInterfaceType interfaceType = UIInterfaceType.oldschool;
	
	public Material defaultMaterial;
	public Material highlightMaterial;
	public Texture2D shapeTexture;
	public bool extendedCollision = false;
	
	public Sprite[] caseSprites;
	/// <summary>
	/// Set when a scene object lay under the pointer at tapBegin or during a drag, so that on
	/// mobile in kiddy mode a press that crossed an object does not end with the character walking
	/// to the point.
	/// </summary>
	private bool someSceneObjectsFocusedOnDrag = false;
	
	/// <summary>
	/// Refreshes the cursor choice first, so the answer matches the current hierarchy and
	/// visibility.
	/// </summary>
	public bool ShowCursor()
	{
		UpdateCursor();
		return null != cursor;
	}
	
	public void SetShowCursor(bool show)
	{
		showCursor = show;
	}
	
	/// <summary>
	/// Returns null when no entry has the name.
	/// </summary>
	public Cursor2 FindCursor(string name)
	{
		for(int i = 0; i < cursors.Length; i++)
		{
			if(cursors[i].name == name)
				return cursors[i];
		}
		return null;
	}
	
	/// <summary>
	/// Matches by the GetHashCode of each name, so the id must come from the same string hash in
	/// the same process.
	/// </summary>
	public Cursor2 FindCursor(int id)
	{
		for(int i = 0; i < cursors.Length; i++)
		{
			if(cursors[i].name.GetHashCode() == id)
				return cursors[i];
		}
		return null;
	}
	
	/// <summary>
	/// Visits each active child's subtree before the child itself, and later siblings after earlier
	/// ones, so a parent overrides its descendants and the last match wins. A cursorName with no
	/// cursor entry sets the result to null.
	/// </summary>
	private void GetCursor(Transform transform, ref Cursor2 cursor)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject obj = transform.GetChild(i).gameObject;
			if (obj.activeSelf)
			{
				GetCursor(obj.transform, ref cursor);
				UIControl ctrl = obj.GetComponent<UIControl>();
				
				if (null != ctrl && ctrl.Visible && !String.IsNullOrEmpty(ctrl.cursorName))
					cursor = FindCursor(ctrl.cursorName);
			}
		}
	}
	
	private void UpdateCursor()
	{
		// Update and OnGUI both run this, so the stick is read once a frame.
		if (!Main.isMobile && joystickOffsetFrame != Time.frameCount)
		{
			joystickOffsetFrame = Time.frameCount;
			float axisX = Input.GetAxis("Horizontal");
			float axisY = Input.GetAxis("Vertical");
			
			// Dead zone: stick readings under 0.01 count as rest.
			if (Mathf.Abs(axisX) < 0.01f) axisX = 0f;
			if (Mathf.Abs(axisY) < 0.01f) axisY = 0f;
			
			// Moves 150 pixels per second at full deflection; for example, axis 1 held for 0.02 s
			// adds 3 pixels.
			joystickOffset.x += (axisX * Time.deltaTime) * 150;
			joystickOffset.y += (axisY * Time.deltaTime) * 150;
			
			// Clamps the sum to the screen and stores it back as an offset. With the mouse at x
			// 100 and an offset of -150, the sum -50 clamps to 0, so the offset becomes -100.
			joystickOffset.x = Utils.Clamp(Input.mousePosition.x + joystickOffset.x, 0, Screen.width) - Input.mousePosition.x;
			joystickOffset.y = Utils.Clamp(Input.mousePosition.y + joystickOffset.y, 0, Screen.height) - Input.mousePosition.y;
		}
				
		Cursor2 prevCursor = this.cursor;
		// The base cursor comes from this control's cursorName, and visible descendants may then
		// override it; when the base is missing, no cursor is shown at all.
		cursor = null;
		if (showCursor || Main.isMobile)
		{
			cursor = FindCursor(this.cursorName);
			if (cursor != null)
			{
				GetCursor(transform, ref cursor);
			}
		}
		
		// On a change the hardware cursor stays hidden. When the cursor disappears on desktop, a
		// move with no control sends mouseLeave to the hovered control, and the start button takes
		// the new sprites.
		if (prevCursor != cursor)
		{
			Cursor.visible = false;
			if (!Main.isMobile && cursor == null)
				ProcessMouseMove(null, new Vector2(0, 0));
			SetupStartButton();
		}
	}
	
	public virtual void SetCustomCursor(string spriteName)
	{
		// This item name is drawn with the sprites of the other item named here.
		if ("iREVOLVZAR" == spriteName)
			spriteName = "iPRICELL";
		// Overwrites the sprites of the "Custom" entry in place, so that entry and the "Case"
		// control must both exist.
		Cursor2 c = FindCursor("Custom");
		Case caze = GetControl<Case>("Case");
		Utils.AssignSprites(caze.GetItemSprites(), ref c.sprites, spriteName, 0, 0);
		
		cursorName = "Custom";
		SetupStartButton();
	}
	
	public Vector3 GetCursorPosition()
	{
		// On desktop the stick offset is added to the mouse; on mobile the raw pointer is used.
		if (!Main.isMobile)
			return new Vector3(Input.mousePosition.x + joystickOffset.x, Input.mousePosition.y + joystickOffset.y, Input.mousePosition.z);
		else
			return Input.mousePosition;
	}
	
	public void SetCursorPosition(Vector3 xyInScreenSpace)
	{
		// Stores the offset that makes GetCursorPosition return the target; on mobile nothing
		// happens.
		if (!Main.isMobile)
		{
			joystickOffset.x = xyInScreenSpace.x - Input.mousePosition.x;
			joystickOffset.y = xyInScreenSpace.y - Input.mousePosition.y;
		}
	}
	
	private void DrawCursor(bool animate)
	{
		if (cursor != null && cursor.sprites.Length > 0)
		{
			Sprite cursorSprite = cursor.sprites[0];
			// The frame index is floor(time × frameRate) mod count; for example, 2.3 s at 8 fps
			// with 3 sprites gives 18 mod 3 = 0.
			if(animate)
				cursorSprite = cursor.sprites[(int)(Main.instance.TimeSinceAppStart() * cursor.frameRate) % cursor.sprites.Length];
			Vector3 mouseXYZ = GetCursorPosition();
			// GUI y runs downward, so screen y is flipped, and the pivot is subtracted so that the
			// sprite's pivot sits at the pointer.
			Rect cursorPos = new Rect(mouseXYZ.x - cursorSprite.pivot.x + cursor.xOffset, Screen.height - mouseXYZ.y -
										cursorSprite.pivot.y + cursor.yOffset, cursorSprite.rect.width, cursorSprite.rect.height);
			Rect uv = Utils.GetSpriteUV(cursorSprite);
			GUI.DrawTextureWithTexCoords(cursorPos, cursorSprite.texture, uv);
		}		
	}
	
	private bool ListenToKey(string label, ref bool value)
	{
		// Returns true only on the frame the axis becomes non-zero; a release updates the stored
		// state but returns false.
		bool pressed = 0f != Input.GetAxis(label);
		if (value != pressed)
		{
			return value = pressed;
		}
		return false;
	}
	
	private void ListenToEvents()
	{
		if (Main.instance.Paused())
		{
			return;
		}
		
		// The left button is handled apart from the other keys because both its press and its
		// release post events.
		bool mouse0Down = Input.GetAxis("Mouse0") > 0;
		
		if (mouse0IsDown != mouse0Down)
		{
			mouse0IsDown = mouse0Down;
			if (mouse0IsDown)
				PointerDownEventHandler(0);
			else
				PointerUpEventHandler(0);
		}
		
		// The right button posts down and up together, on press only.
		if (ListenToKey("Mouse1", ref mouse1IsDown))
		{
			PointerDownEventHandler(1);
			PointerUpEventHandler(1);
		}
		
		if (Main.instance.StatesCanPlayGame())
		{
			Vector2 direction = new Vector2(Input.GetAxis("HorizontalAction"), Input.GetAxis("VerticalAction"));
			// The action stick counts only when its squared length is above 0.5, which is about
			// 0.71 of full deflection.
			if (direction.sqrMagnitude > 0.5f)
			{
				direction.Normalize();
				if(interfaceType == UIInterfaceType.kiddy)
				{
					if(Circle().Visible)
					{
						// Snaps the cursor to the circle item whose direction from the circle
						// centre best matches the stick. A dot of at least 0.5, which is within 60
						// degrees, is needed; otherwise the cursor goes to the centre. Each child
						// of the circle is read through its own first child.
						float bestDot = -1;
						Vector2 bestPos = Circle().FindCenter();
						Vector2 center = bestPos;
						for(int i = 0; i < Circle().transform.childCount; i++)
						{
							Transform t = Circle().transform.GetChild(i).transform.GetChild(0);
							Vector2 c = t.GetComponent<UIControl>().FindCenter();
							Vector2 d = (c - center).normalized;
							if(Utils.DotProduct2(direction, d) > bestDot)
							{
								bestDot = Utils.DotProduct2(direction, d);
								bestPos = c;
							}
						}
						
						if(bestDot >= 0.5)
						{
							SetCursorPosition(Camera.main.WorldToScreenPoint(bestPos));
						}
						else
						{
							SetCursorPosition(Camera.main.WorldToScreenPoint(center));
						}
					}
				}
				else
				{
					// Chooses the star button, measured from star/case, that points most nearly
					// along the stick. Watch is the starting choice and ties keep the earlier
					// candidate. This runs on every frame the stick is held, so SetAction is
					// called each frame.
					Vector2 dir = (Vector2)(GetControl("star/watch", false).transform.localPosition - GetControl("star/case", false).transform.localPosition).normalized;
					Action action = Action.toWatch;
					float highscore = Utils.DotProduct2(direction, dir);
					
					dir = (Vector2)(GetControl("star/move", false).transform.localPosition - GetControl("star/case", false).transform.localPosition).normalized;
					if(Utils.DotProduct2(direction, dir) > highscore)
					{
						highscore = Utils.DotProduct2(direction, dir);
						action = Action.toWalk;
					}
					
					dir = (Vector2)(GetControl("star/use", false).transform.localPosition - GetControl("star/case", false).transform.localPosition).normalized;
					if(Utils.DotProduct2(direction, dir) > highscore)
					{
						highscore = Utils.DotProduct2(direction, dir);
						action = Action.toUse;
					}
					
					dir = (Vector2)(GetControl("star/take", false).transform.localPosition - GetControl("star/case", false).transform.localPosition).normalized;
					if(Utils.DotProduct2(direction, dir) > highscore)
					{
						highscore = Utils.DotProduct2(direction, dir);
						action = Action.toTake;
					}
					
					dir = (Vector2)(GetControl("star/speak", false).transform.localPosition - GetControl("star/case", false).transform.localPosition).normalized;
					if(Utils.DotProduct2(direction, dir) > highscore)
					{
						highscore = Utils.DotProduct2(direction, dir);
						action = Action.toSpeak;
					}
					Main.ui.SetAction(action);
				}
			}
		}
		
		if(ListenToKey("Submit", ref submitKey))
		{
			
			// Submit acts as a full press and release of the left button.
			PointerDownEventHandler(0);
			PointerUpEventHandler(0);
		}
		
		if (ListenToKey("Star", ref starKey) && Main.instance.StatesCanPlayGame())
		{
			ToggleStar((Vector2)Camera.main.ScreenToWorldPoint(GetCursorPosition()));
		}
		
		// The case key does nothing while the settings menu is visible.
		if(ListenToKey("Case", ref caseKey) && Main.instance.StatesCanPlayGame() && !GetControl("SettingsMenu", false).Visible)
		{
			if(!Main.ui.Case().Visible)
			{
				Main.instance.StoreScreenshotAndShowControl(Main.ui.Case());
			}
			else
			{
				Main.ui.Case().Show(false, true);
			}
		}
		
		if(ListenToKey("Settings", ref settingsKey) && Main.instance.StatesCanPlayGame())
		{
			if(!GetControl("SettingsMenu", false).Visible)
			{
				Main.instance.StoreScreenshotAndShowControl(GetControl("SettingsMenu", false));
			}
			else
			{
				 GetControl("SettingsMenu", false).Show(false, false);
			}
		}
		
		if(ListenToKey("Back", ref backKey) && Main.instance.StatesCanPlayGame())
		{
			UIControl ctrl = null;
			// Back hides the last modal control that GetTopLevelModalControl finds.
			GetTopLevelModalControl(transform, ref ctrl);
			if(null != ctrl)
			{
				ctrl.Show(false, true);
			}
		}
		
		if(ListenToKey("ScrollLeft", ref scrollLeftKey) && Main.instance.StatesCanPlayGame() && Main.ui.Case().Visible)
		{
			Main.ui.Case().ScrollLeft();
		}
		
		if(ListenToKey("ScrollRight", ref scrollRightKey) && Main.instance.StatesCanPlayGame() && Main.ui.Case().Visible)
		{
			Main.ui.Case().ScrollRight();
		}
		
		// A move is posted only when the position has changed; on mobile a change while pressed is
		// posted as a drag instead.
		if(Main.ui != null && Main.ui.GetCursorPosition() != cursorPosition)
		{
			cursorPosition = Main.ui.GetCursorPosition();
			if(!Main.isMobile)
				Main.ui.PostEvent(UIEvents.mouseMove, Main.ui.GetCursorPosition());
			else if(mouse0IsDown)
				Main.ui.PostEvent(UIEvents.drag, Main.ui.GetCursorPosition());
		}
	}
	
	private void PointerDownEventHandler(int mouseButton)
	{
		// On mobile every button begins a tap; on desktop the right button maps to rightMouseDown.
		if (Main.isMobile)
			Main.ui.PostEvent(UIEvents.tapBegin, Main.ui.GetCursorPosition());
		else if (mouseButton == 1)
			Main.ui.PostEvent(UIEvents.rightMouseDown, Main.ui.GetCursorPosition());
		else
			Main.ui.PostEvent(UIEvents.tapBegin, Main.ui.GetCursorPosition());
	}
	
	private void PointerUpEventHandler(int mouseButton)
	{
		// Sent for every button, so on desktop a right-button press is also followed by tapEnd.
		Main.ui.PostEvent(UIEvents.tapEnd, Main.ui.GetCursorPosition());
	}
	
	/// <summary>
	/// Puts each visible control at the head of the list before expanding its children, so
	/// descendants come before their parent and later siblings before earlier ones. A child without
	/// a UIControl, or one that is hidden, is skipped together with its subtree. For UI with
	/// children A (whose child is A1) and B, the list is B → A1 → A → UI.
	/// </summary>
	private void ExpandControlTree(Transform transform, ref UIControl first)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			UIControl control = transform.GetChild(i).gameObject.GetComponent<UIControl>();
			if (null == control)
				continue;
			if (!control.Visible)
				continue;
			control.next = first;
			first = control;
			ExpandControlTree(control.transform, ref first);
		}
	}
	
	private UIControl TraceControl(UIControl control, Vector2 pointInWorld)
	{
		// The first modal control in the list is returned whatever the point, so it blocks every
		// control after it. Unity's bool conversion also ends the loop on a destroyed control.
		for (; control; control = control.next)
		{
			if (control.modal)
				return control;
				
			if (control.Trace(pointInWorld))
				return control;
		}
		return null;
	}
	
	/// <summary>
	/// Bubbles from the hit control up through its parents until a handler returns true. The path a
	/// handler receives runs from just below it down to the first control: the first control gets
	/// null, its parent panel gets "btn", and the grandparent gets "panel/btn".
	/// </summary>
	public void CallEvent(UIControl control, UIEvents eventType, Vector2 pointerPosition, string eventName)
	{
		UIControl firstControl = control;
		string path = null;
		for (; control; control = UIControl.GetParent(control))
		{
			bool handled = false;
			switch (eventType)
			{
			case UIEvents.tapBegin:
				handled = control.OnTapBeginHandler(firstControl, path, pointerPosition);
				break;
			case UIEvents.tapEnd:
				handled = control.OnTapEndHandler(firstControl, path, pointerPosition);
				break;
			case UIEvents.tap:
				handled = control.OnTapHandler(firstControl, path, pointerPosition);
				break;
			case UIEvents.drag:
				handled = control.OnDragHandler(firstControl, path, pointerPosition);
				break;
			case UIEvents.rightMouseDown:
				handled = control.OnRightMouseDownHandler(firstControl, path, pointerPosition);
				break;
			case UIEvents.mouseEnter:
				handled = control.OnMouseEnterHandler(firstControl, path, pointerPosition);
				break;
			case UIEvents.mouseLeave:
				handled = control.OnMouseLeaveHandler(firstControl, path, pointerPosition);
				break;
			case UIEvents.mouseMove:
				handled = control.OnMouseMoveHandler(firstControl, path, pointerPosition);
				break;
			}
			
			if (handled)
				break;
			
			if (path == null)
				path = firstControl.name;
			else
				path = control.name + "/" + path;
		}
	}
	
	private void ProcessMouseMove(UIControl control, Vector2 pointerPosition)
	{
		// Desktop only. On a change of control the old one gets mouseLeave and then the new one
		// gets mouseEnter; the current control then gets mouseMove on every call.
		if (!Main.isMobile)
		{
			if (mouseEnterControl != control)
			{
				if (null != mouseEnterControl)
				{
					CallEvent(mouseEnterControl, UIEvents.mouseLeave, pointerPosition, null);
				}
				
				mouseEnterControl = control;
				
				if (null != mouseEnterControl)
				{
					CallEvent(mouseEnterControl, UIEvents.mouseEnter, pointerPosition, null);
				}
			}
			
			if (null != mouseEnterControl)
			{
				CallEvent(mouseEnterControl, UIEvents.mouseMove, pointerPosition, null);
			}
		}
	}
	
	public void PostEvent(UIEvents eventType, Vector3 pointOnScreen)
	{
		Vector3 vec3 = Camera.main.ScreenToWorldPoint(pointOnScreen);
		Vector2 pointInWorld = new Vector2(vec3.x, vec3.y);
		
		// The list is rebuilt on every call, so it follows visibility changes immediately.
		UIControl first = this;
		ExpandControlTree(transform, ref first);
		UIControl control = TraceControl(first, pointInWorld);
		
		switch (eventType)
		{
		case UIEvents.tapBegin:
		{
			// A new press first closes any press still pending.
			if (null != focusedControlToTap)
			{
				CallEvent(focusedControlToTap, UIEvents.tapEnd, pointInWorld, null);
			}
			
			focusedControlToTap = null;
			
			bool clickFreqFix = false;
			if ((Main.instance.TimeSinceAppStart() - clickTime) < dblClickTime)
				clickFreqFix = true;
			clickTime = Main.instance.TimeSinceAppStart();
			// While a scenario is playing, a press only skips the scenario command and no control
			// receives tapBegin.
			if(Main.scene != null && Main.scene.IsPlayScenario())
				Main.scenario.SkipCommand(clickFreqFix);
			else
			{
			focusedControlToTap = control;
			if (null != focusedControlToTap)
			{
				CallEvent(focusedControlToTap, UIEvents.tapBegin, pointInWorld, null);
				// Desktop fires tap straight away on press; mobile waits for the release.
				if (!Main.isMobile)
				{
					CallEvent(focusedControlToTap, UIEvents.tap, pointInWorld, null);
				}
			}
			
			if (!Main.isMobile)
				ProcessMouseMove(focusedControlToTap, pointInWorld);
			}
			break;
		}
		case UIEvents.tapEnd:
			if (null != focusedControlToTap)
			{
				CallEvent(focusedControlToTap, UIEvents.tapEnd, pointInWorld, null);
				
				if (Main.isMobile)
				{
					// On mobile, tap fires only if the release lands on the same control as the
					// press.
					if (focusedControlToTap == TraceControl(first, pointInWorld))
					{
						CallEvent(focusedControlToTap, UIEvents.tap, pointInWorld, null);
					}
				}
				else
					ProcessMouseMove(control, pointInWorld);
				
				focusedControlToTap = null;
				
				
			}
			break;
		default:
			// While a scenario is playing, other events are dropped.
			if(Main.scene != null && Main.scene.IsPlayScenario())
				return;
			// A pending press captures every other event; otherwise the control under the pointer
			// takes it.
			UIControl ctrl = focusedControlToTap;
			if (null == ctrl)
				ctrl = control;
			if (null != ctrl)
			{
				switch (eventType)
				{
				case UIEvents.drag:
				if (focusedControlToTap == ctrl)
					CallEvent(ctrl, eventType, pointInWorld, null);
				break;
				
				case UIEvents.rightMouseDown:
					CallEvent(ctrl, eventType, pointInWorld, null);
				break;
				
				// A move while pressed becomes a drag sent to the pressed control.
				case UIEvents.mouseMove:
					if (null != focusedControlToTap)
						CallEvent(focusedControlToTap, UIEvents.drag, pointInWorld, null);
					else
						CallEvent(ctrl, eventType, pointInWorld, null);
				break;
				}
			}
			
			if (!Main.isMobile)
			{
				if (null == focusedControlToTap)
				{
					// The list is rebuilt so that controls the handlers above showed or hid count
					// in the hover check.
					first = this;
					ExpandControlTree(transform, ref first);
					control = TraceControl(first, pointInWorld);
					ProcessMouseMove(control, pointInWorld);
				}
			}
			break;
		}
	}
	
	public void ApplyInterface()
	{
		interfaceType = Main.instance.SettingsGetInterface();
		// The start button is hidden first; without a scene the method stops here, leaving the
		// button hidden and the action unchanged.
		StartButton().Show(false, false);
		if(null == Main.scene)
			return;
		switch(interfaceType)
		{
		case UIInterfaceType.oldschool:
			SetAction(Action.toWalk);
			if(Main.isMobile)
			{
				Vector3 pos = StartButton().transform.localPosition;
				// Places the button 0.5 world units in from the top-right corner of the camera
				// view.
				pos.x = GetWorldExtents().x - 0.5f;
				pos.y = GetWorldExtents().y - 0.5f;
				StartButton().transform.localPosition = pos;
				StartButton().Show(true, false);
				SetAction(Action.toWalk);
				SetupStartButton();
			}
			break;
		case UIInterfaceType.kiddy:
			SetAction(Action.toWalk);
			if(Main.isMobile)
			{
				Vector3 pos = StartButton().transform.localPosition;
				pos.x = GetWorldExtents().x - 0.5f;
				pos.y = GetWorldExtents().y - 0.5f;
				StartButton().transform.localPosition = pos;
				StartButton().Show(true, false);
				SetupStartButton();
			}
			break;
		}
	}
	public void Initialize()
	{
		// Every control is initialized before any is set up, so setup code can rely on all of them
		// being initialized.
		InitializeUI(transform);
		SetupUI(transform);
		Utils.UpdateText();
		SetAction(Action.toWalk);
		dialog = GetControl<Dialog>("dialog");
		
		ApplyInterface();
	}
	
	private void UIUpdate(Transform transform)
	{
		// Visits active objects only, each subtree before its root.
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject obj = transform.GetChild(i).gameObject;
			if (obj.activeSelf)
			{
				UIUpdate(obj.transform);
				
				UIControl ctrl = obj.GetComponent<UIControl>();
				if (null != ctrl)
					ctrl.SceneObjectUpdate();
			}
		}
	}
	
	private bool PostEvent(Transform transform, string eventName)
	{
		// Searches depth-first, descendants before each node, and stops at the first handler that
		// returns true.
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject obj = transform.GetChild(i).gameObject;
			if (obj.activeSelf)
			{
				if (PostEvent(obj.transform, eventName))
					return true;
				
				UIControl ctrl = obj.GetComponent<UIControl>();
				if (null != ctrl && ctrl.OnUIEvent(eventName))
					return true;
			}
		}
		return false;
	}
	
	public void PostEvent(string eventName)
	{
		PostEvent(transform, eventName);
	}
	
	/// <summary>
	/// Visits in pre-order and keeps the last modal control found, so nested or later modals win.
	/// Inactive objects and children without a UIControl are skipped together with their subtrees.
	/// </summary>
	private void GetTopLevelModalControl(Transform transform, ref UIControl topLevelControl)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject obj = transform.GetChild(i).gameObject;
			if (obj.activeSelf)
			{
				UIControl ctrl = obj.GetComponent<UIControl>();
				if (null != ctrl)
				{
					if(ctrl.modal)
						topLevelControl = ctrl;
					GetTopLevelModalControl(ctrl.transform, ref topLevelControl);
				}
			}
		}
	}

	public void Update()
	{
		// Input is read before the controls update, and the cursor is refreshed last so that it
		// reflects this frame's visibility.
		ListenToEvents();
		UIUpdate(transform);
		UpdateCursor();
	}
	
	/// <summary>
	/// Visits inactive objects too, children before parents.
	/// </summary>
	public void InitializeUI(Transform transform)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject obj = transform.GetChild(i).gameObject;
			InitializeUI(obj.transform);
			
			UIControl ctrl = obj.GetComponent<UIControl>();
			if (null != ctrl)
				ctrl.SceneObjectInitialize();
		}
	}
	
	public void SetupUI(Transform transform)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject obj = transform.GetChild(i).gameObject;
			SetupUI(obj.transform);
			
			UIControl ctrl = obj.GetComponent<UIControl>();
			if (null != ctrl)
				ctrl.SceneObjectSetup();
		}
	}
	
	
	/// <summary>
	/// Each renderer gets sortingOrder 1 + level in the "ui" layer, and level counts the renderers
	/// seen so far. Each object's z is moved 0.001 × level toward the camera from its parent's z,
	/// so the first renderer gets order 1 and its parent's z. Returns true when any renderer's
	/// layer or order changed.
	/// </summary>
	private bool OrderUI(Transform transform, ref int level)
	{
		const bool increaseLevel = true;
		bool reordered = false;
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject obj = transform.GetChild(i).gameObject;
			
			Vector3 position = obj.transform.position;
			position.z = transform.position.z - 0.001f * level;
			obj.transform.position = position;
			
			Renderer renderer = obj.GetComponent<Renderer>();
			if (null != renderer)
			{
				if (renderer.sortingLayerName != "ui" || renderer.sortingOrder != 1 + level)
				{
					renderer.sortingLayerName = "ui";
					renderer.sortingOrder = 1 + level;
					reordered |= increaseLevel;
				}
				level++;
			}
			
			reordered |= OrderUI(obj.transform, ref level);
		}
		return reordered;
	}
	
	public Font GetFont()
	{
		return font;
	}
	
	/// <summary>
	/// Half-width and half-height of the parent's orthographic camera view; size 5 with aspect 1.6
	/// gives (8, 5).
	/// </summary>
	public Vector2 GetWorldExtents()
	{
		Camera cam = transform.parent.gameObject.GetComponent<Camera>();
		float h = cam.orthographicSize * 2;
		float w = h * cam.aspect;
		
		return new Vector2(w * 0.5f, h * 0.5f);
	}
	
	private void SetupStartButton()
	{
		UISpeedButton speedButton = GetControl<UISpeedButton>("StartButton");
		
		if (null != speedButton && null != cursor)
		{
			// On mobile in kiddy mode the button shows the case sprites unless the cursor is
			// "Chip"; otherwise it mirrors the cursor sprites.
			if(Main.isMobile && interfaceType == UIInterfaceType.kiddy && "Chip" != cursor.name)
			{
				speedButton.AssignSprites(caseSprites, null, 0, false);
			}
			else
				speedButton.AssignSprites(cursor.sprites, null, 0, false);
		}
	}
	
	public Case Case()
	{
		return GetControl<Case>("Case");
	}
	
	public Star Star()
	{
		return GetControl<Star>("Star");
	}
	
	/// <summary>
	/// Returns null when the scene's map is neither part.
	/// </summary>
	public Map Map()
	{
		if(Main.scene.GetCurrentMap() == MapPart.oneMap)
			return GetControl<Map>("Map1");
		else if(Main.scene.GetCurrentMap() == MapPart.twoMap)
			return GetControl<Map>("Map2");
		return null;
	}
	
	public Circle Circle()
	{
		return GetControl<Circle>("Circle");
	}
	
	public UIControl StartButton()
	{
		return GetControl<UIControl>("StartButton");
	}
	
	public void UpdateCase()
	{
		Case caze = GetControl<Case>("Case");
		if (null != caze && caze.Visible)
		{
			caze.UpdateItems();
		}
	}
	
	public void ScrollCaseToEnd()
	{
		Case caze = GetControl<Case>("Case");
		if (null != caze && caze.Visible)
		{
			caze.ScrollItemsToEnd();
		}
	}
	
	public void ShowInfo(int textId)
	{
		Info info = GetControl<Info>("Info");
		if (null != info)
		{
			info.SetText(Main.strings.GetString(textId));
			info.Show(true, true);
		}
	}
	
	/// <summary>
	/// Returns the animation duration, or 0 after stopping and hiding the animation when it reports
	/// none.
	/// </summary>
	public float ShowAnim(int id)
	{
		UIAnim anim = GetControl<UIAnim>("Anim");
		if (null != anim)
		{
			float duration = anim.PlayAnim(id);
			
			if (0f < duration)
			{
				anim.Show(true, true);
				return duration;
			}
			
			anim.StopAnim();
			anim.Show(false, true);
		}
		return 0f;
	}
	
	public float ShowVideo(string videoNamed)
	{
		Handheld.PlayFullScreenMovie("perelet_x264.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
		
		return 0f;
	}
	
	public void StopVideo()
	{
		UIVideo video = GetControl<UIVideo>("Video1");
		video.Stop();
		video.Show(false, true);
	}
	
	/// <summary>
	/// Relies on Initialize having cached dialog. Lines are added in list order after the old ones
	/// are cleared by BeginAddingLines.
	/// </summary>
	public void OpenDialog(System.Collections.Generic.List<int> lines)
	{
		Debug.Log("UI:OpenDialog");
		dialog.BeginAddingLines();
		for (int i = 0; i < lines.Count; i++)
		{
			dialog.AddLine(lines[i]);
		}
		dialog.Show(true, true);
	}
	
	public void UseStar(Action action)
	{
		// The second argument is true only when a different action, other than toVich, is chosen;
		// toVich toggles the case instead of setting an action.
		Star().ShowStar(false, action != Action.toVich && currentAction != action);
		if(action != Action.toVich)
		{
			SetAction(action);
		}
		else if(!Case().Visible)
		{
			Main.instance.StoreScreenshotAndShowControl(Case());
		}
		else
		{
			Case().Show(false, true);
		}
	}
	
	public Action GetAction()
	{
		return currentAction;
	}
	
	public void ValidateAction()
	{		
		// toVich falls back to walking unless "vasly" is the active controller.
		if (currentAction == Action.toVich && "vasly" != Main.scene.GetActiveController())
		{
			currentAction = Action.toWalk;
		}
		
		// Clearing the selection here means any SetAction call drops the chosen item, so callers
		// must store the item after SetAction.
		selectedInventoryObjectName = null;
		if(interfaceType == UIInterfaceType.kiddy)
		{
			switch (currentAction)
			{
			default:
				cursorName = "Kursor";
				break;
			case Action.toGive:
				cursorName = "Run";
				break;
			case Action.toVich:
				cursorName = "Chip";
				break;
			}
		}
		else
		{
			switch (currentAction)
			{
			case Action.toWatch:
				cursorName = "Eyes";
				break;
			case Action.toSpeak:
				cursorName = "Rot";
				break;
			case Action.toUse:
				cursorName = "Hand1";
				break;
			case Action.toTake:
				cursorName = "Hand2";
				break;
			case Action.toWalk:
				cursorName = "Run";
				break;
			case Action.toGive:
				cursorName = "Run";
				break;
			case Action.toVich:
				cursorName = "Chip";
				break;
			}		
		}
		
		if (Main.isMobile)
		{
			UpdateCursor();
			SetupStartButton();
		}
	}
	
	public void SetAction(Action action)
	{
		currentAction = action;
		if(null != Main.scene)
		{
			// toVich tries to make "vasly" the active controller and falls back to the default
			// setup when that fails.
			if (action != Action.toVich)
			{
				Main.scene.SetupActiveController();
			}
			else if (!Main.scene.SetActiveController("vasly"))
			{
				Main.scene.SetupActiveController();
			}
		}
		ValidateAction();
	}
	
	private string GetValidInventoryObjectName()
	{
		// An empty name is reported as null, like a missing one.
		if (null == selectedInventoryObjectName || string.Empty == selectedInventoryObjectName)
		{
			return null;
		}
		else if("vasly" == selectedInventoryObjectName)
		{
			return selectedInventoryObjectName;
		}
		else
		{
			return selectedInventoryObjectName;
		}
	}
	
	public void ValidateAction(int objectId)
	{
		// A non-zero id that equals the hash of the selected item's name returns to walking, which
		// also clears the selection. Id 0 drops toVich when the scene has no "vasly" controller.
		if (objectId != 0)
		{
			if (null != GetValidInventoryObjectName() && objectId == GetValidInventoryObjectName().GetHashCode())
			{
				SetAction(Action.toWalk);
			}
		}
		else
		{
			switch (currentAction)
			{
			case Action.toVich:
				if (!Main.scene.FindController("vasly"))
				{
					SetAction(Action.toWalk);
				}
				break;
			}
		}
	}
	
	public void SelectItem(int itemId)
	{
		InventoryObject inventoryObject = Main.instance.InventoryFindType(itemId);
		// Ignored in kiddy mode; otherwise it switches to take and then selects the item, which
		// turns the action into give.
		if (null != inventoryObject && interfaceType != UIInterfaceType.kiddy)
		{
			SetAction(Action.toTake);
			SelectItem(inventoryObject.name, new Vector2(0, 0));
		}
	}
	
	public void SelectItem(string item, Vector2 pointerPosition)
	{
		// In kiddy mode the item toggles the circle instead of acting.
		if(interfaceType == UIInterfaceType.kiddy)
		{
			if(Circle().Visible)
			{
				Circle().Show(false, true);
			}
			else
			{
				Circle().UseCircle(item, pointerPosition);
			}
			return;
		}
		
		switch (currentAction)
		{
		case Action.toTake:
			{
				// SetAction comes before storing the name because ValidateAction clears the
				// selection.
				SetAction(Action.toGive);
				selectedInventoryObjectName = item;
				SetCustomCursor(item);
			}
			break;
		case Action.toWatch:
			{
				// The info text id is the hash of "INFO_" followed by the item name.
				ShowInfo(("INFO_" + item).GetHashCode());
			}
			break;
		default:
			{
				if(null != Main.scene)
					Main.scene.ExecuteScenario(currentAction, item, GetValidInventoryObjectName());
			}
			break;
		}
	}
	
	private void ToggleStar(Vector2 pointerPosition)
	{
		// Desktop oldschool only; opening the star clears focus and places the star at the
		// pointer.
		if(!Main.isMobile && interfaceType == UIInterfaceType.oldschool)
		{
			Star().ShowStar(!Star().Visible, false);
			if(Star().Visible)
			{
				SetFocusedObject(null, null);
				Vector2 starPos = pointerPosition;
				Star().SetPosition(starPos, true, true);
			}
		}
	}
	
	public override bool OnRightMouseDownHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		switch(interfaceType)
		{
		case UIInterfaceType.oldschool:
			ToggleStar(pointerPosition);
			break;
		case UIInterfaceType.kiddy:
			Main.instance.StoreScreenshotAndShowControl(Case());
			break;
		}
		// Returns true so the right click never bubbles past the UI.
		return true;
	}
	
	public override bool OnMouseMoveHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		// Focus updates only when the UI itself is the hit control, not when a child's event
		// bubbles up to it.
		if(null != Main.scene && this == reciever)
		{
			if(Main.scene.IsPlayScenario())
				SetFocusedObject(null, null);
			else
				UpdateFocusedObject();
		}
		return true;
	}
	
	public override bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		if (this == reciever && !lockFocusedObject)
		{
			SetFocusedObject(null, null);
		}
		return true;
	}
	
	public override bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		// Records whether the press began over a scene object.
		someSceneObjectsFocusedOnDrag = false;
		if(null != Main.scene && null != Main.scene.TraceScene(pointerPosition, extendedCollision))
			someSceneObjectsFocusedOnDrag = true;
		UpdateFocusedObject();
		return true;
	}

	public override bool OnDragHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		UpdateFocusedObject();
		if(null != Main.scene && null != Main.scene.TraceScene(pointerPosition, extendedCollision))
			someSceneObjectsFocusedOnDrag = true;
		return true;
	}

	public override bool OnTapEndHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		SetFocusedObject(null, null);
		return true;
	}
	
	public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		// Only a tap on the location (the ui itself) or the start button acts here, not one that
		// a pop-up such as the Info or the fader lets through.
		if (this != reciever && StartButton() != reciever)
			return true;
		// The scene is traced once, and every branch below uses this result.
		SceneObject scnObject = null;
		if(null != Main.scene)
			scnObject = Main.scene.TraceScene(pointerPosition, extendedCollision);
		switch(interfaceType)
		{
		case UIInterfaceType.oldschool:
			// An open star absorbs the tap and closes.
			if(Star().Visible)
			{
				Star().ShowStar(false, false);
				return true;
			}
			
			if(Main.isMobile)
			{
				UISpeedButton startButton = GetControl<UISpeedButton>("StartButton");
				
				if(reciever == startButton)
				{
					
					// On mobile the start button opens the star at the origin.
					Star().SetPosition(new Vector2(), false, true);
					Star().ShowStar(true, false);
					return true;
				}
			}
		break;
		case UIInterfaceType.kiddy:
			if(StartButton() == reciever)
			{
				Circle().Show(false, false);
				if(!Case().Visible)
				{
					Main.instance.StoreScreenshotAndShowControl(Case());
				}
				else
				{
					Case().Show(false, true);
				}
				return true;
			}
			
			if(Circle().Visible)
			{
				Circle().Show(false, true);
				return true;
			}
			
			// A tap on empty ground walks to the point, unless on mobile the press or drag crossed
			// an object.
			if(null == scnObject)
			{
				if(Main.isMobile && someSceneObjectsFocusedOnDrag)
					return true;
				if(null != Main.scene)
					Main.scene.MoveToPoint(pointerPosition);
				return true;
			}
			
			if(Circle().UseCircle(scnObject.name, pointerPosition))
			{
				SetFocusedObject(scnObject.name, scnObject);
			}
			return true;
		}
		
		if(Main.scene == null)
			return true;
		// The traced object becomes the target only if it matches the focus after a fresh update;
		// otherwise the action gets a null target.
		UpdateFocusedObject();
		
		string text = null;
		if(null != scnObject)
			text = scnObject.name;
		
		if (this.focusedObjectName != text)
			text = null;
			
		SetFocusedObject(null, null);
		
		// Give with no item falls back to walking.
		if (currentAction == Action.toGive && GetValidInventoryObjectName() == null)
			Main.ui.SetAction(Action.toWalk);
			
		// When no scenario handles the action, walking moves to the point; toVich first retries
		// with "vasly" as the item.
		if (!Main.scene.ExecuteScenario(currentAction, text, GetValidInventoryObjectName()))
		{
			switch (currentAction)
			{
			case Action.toWalk:
				Main.scene.MoveToPoint(pointerPosition);
			break;
			case Action.toVich:
				if (!Main.scene.ExecuteScenario(currentAction, text, "vasly"))
				{
					Main.scene.MoveToPoint(pointerPosition);
				}
			break;
			}
		}
		
		return true;
	}
	
	private void SetMaterial(string sceneObjectName, Material material)
	{
		// Does nothing while no object is focused or no scene is loaded. Objects with
		// colliderHighlight keep their material, and a child named "model" is used when the object
		// has no SpriteRenderer.
		if (string.IsNullOrEmpty(focusedObjectName))
			return;
		
		if(null == Main.scene)
			return;
		SceneObject sceneObject = Main.scene.FindSceneObject(sceneObjectName.GetHashCode());
		if (null == sceneObject || sceneObject.colliderHighlight)
			return;
		
		SpriteRenderer spriteRenderer = sceneObject.GetComponent<SpriteRenderer>();
		if (null == spriteRenderer)
			spriteRenderer = sceneObject.GetObject<SpriteRenderer>("model", false);
		if (null != spriteRenderer)
		{
			spriteRenderer.material = material;
		}
	}
	
	public void SetFocusedObject(string text, SceneObject sceneObject)
	{
		if (focusedObjectName != text)
		{
			// The old object is reset and the shape cleared before the name changes, so only one
			// object is ever highlighted.
			SetMaterial(focusedObjectName, defaultMaterial);
			if(null != Main.scene)
				Main.scene.GenerateShape(null, shapeTexture);
			
			focusedObjectName = text;
			
			// On desktop in oldschool mode the name is stored, so the caption still shows, but
			// highlight and shape are skipped unless Utils.CompareN matches it with "TRANSITION".
			if (!Main.isMobile && interfaceType == UIInterfaceType.oldschool && !Utils.CompareN(text, "TRANSITION"))
				return;
			
			if (!String.IsNullOrEmpty(focusedObjectName))
			{
				if (null == sceneObject || !sceneObject.colliderHighlight)
				{
					SetMaterial(focusedObjectName, highlightMaterial);
				}
			}
			
			if(null != Main.scene)
				Main.scene.GenerateShape(sceneObject, shapeTexture);
		}
	}
	
	public void UpdateFocusedObject()
	{
		if(null == Main.scene)
			return;
		// Traces the scene at the software cursor, which includes the stick offset.
		Vector3 vec3 = Camera.main.ScreenToWorldPoint(GetCursorPosition());
		Vector2 pointInWorld = new Vector2(vec3.x, vec3.y);
		SceneObject scnObject = Main.scene.TraceScene(pointInWorld, extendedCollision);
		
		SetFocusedObject(null != scnObject ? scnObject.name : null, scnObject);
	}
	
	public void LockFocusedObject(bool locked)
	{
		lockFocusedObject = locked;
	}
	
	public float SetFader(int textId, string eventName, bool fadeIn = true)
	{
		// Each fader method needs a "fader" control carrying a UIFader.
		return GetControl("fader", false).GetComponent<UIFader>().Set(textId, eventName, fadeIn);
	}
	
	public float GetFaderFadeInTime()
	{
		return GetControl("fader", false).GetComponent<UIFader>().GetFadeInTime();
	}
	
	public void RemoveFader()
	{
		GetControl("fader", false).GetComponent<UIFader>().Remove();
	}
	
	public bool CheckFader()
	{
		return GetControl("fader", false).GetComponent<UIFader>().Completed();
	}
	
	public void SetCredits()
	{
		GetControl<Credits>("CREDITS").Begin(false);
	}
	
	public void SkipCredits()
	{
		GetControl<Credits>("CREDITS").Skip();
	}
	
	public bool CheckCredits()
	{
		return GetControl<Credits>("CREDITS").Visible;
	}
	
	public void ShowIntroMenu()
	{
		GetControl("IntroMenu", false).Show(true, true);
	}
	public void ShowMainMenu()
	{
		GetControl("MainMenu", false).Show(true, false);
	}

	public int FindFontSize(float constantSize)
	{
		// Scales by 0.2% of screen height; size 28 at 1080 pixels gives 28 × 2.16 = 60.48, which
		// truncates to 60.
		float fix = 0.002f * Screen.height;
		return (int)(constantSize * fix);
	}
	
	public void OnGUI()
	{
		if (null != focusedObjectName)
		{
			// Changes the shared skin Label style, so later labels drawn with it keep these
			// settings.
			GUIStyle style = GUI.skin.GetStyle("Label");
			style.alignment = TextAnchor.UpperCenter;
			style.fontSize = Main.ui.FindFontSize(28);
			style.wordWrap = false;
			style.font = Main.ui.GetFont();
				
			int x = 0;
			int y = 0;
			int w = Screen.width - x;
			int h = Screen.height - y;
			
			// The caption text is looked up by the hash of the object's name.
			string text = Main.strings.GetString(focusedObjectName.GetHashCode());
			
			h = (int)style.CalcHeight(new GUIContent(text), w);
			
			// Top margin of a quarter of the text height.
			y = h / 4;
			
			{
				// Four copies offset by one pixel in half-transparent black form an outline around
				// the white text.
				style.normal.textColor = new Color(0, 0, 0, 0.5f);
				GUI.Label(new Rect(x - 1, y - 1, w, h), text);
				GUI.Label(new Rect(x + 1, y - 1, w, h), text);
				GUI.Label(new Rect(x - 1, y + 1, w, h), text);
				GUI.Label(new Rect(x + 1, y + 1, w, h), text);
				style.normal.textColor = Color.white;
			}
			
			GUI.Label(new Rect(x, y, w, h), text);
		}
		
		// A very low depth draws this GUI in front of other OnGUI layers.
		GUI.depth = -999;
		if(!Main.isMobile && ShowCursor())
		{
			// The cursor animates only while an object is focused; otherwise its first frame is
			// drawn.
			DrawCursor(null != focusedObjectName);
		}
	}
}
