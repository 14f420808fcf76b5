/*
 * Drives one item slot: Initialize fills name, icon and count from a Data_item, or blanks the slot
 * for null, and hooks the trigger's press, release and hover events. Press, release, OnDrag and
 * Update form a small gesture state machine. A release before the hold limit counts as a click and
 * sends the slot number to the clicked callback. Holding past pressTimeLimit sends the master item
 * id to the pressed callback, or without one tries to spawn a description popup. Dragging over 15
 * units cancels both, and each release resets the state and removes any popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MenuItemData : MenuListItem
{
	[SerializeField]
	UILabel itemName;
	[SerializeField]
	UISprite itemSprite;
	[SerializeField]
	UILabel itemNum;

	[SerializeField, Header("---タップ判定用")]
	UIEventTrigger eventTriigger;
	float pressTime;
	[SerializeField, Header("---長押しと判断する経過時間(s)")]
	float pressTimeLimit = 1f;
	/// <summary>
	/// Accumulates the absolute drag distance on each axis since the last press; OnPress zeroes it.
	/// </summary>
	Vector3 startPos = Vector3.zero;

	[SerializeField, Header("---アイテム選択時の表示用フレーム")]
	GameObject selectFrame;
	public bool FrameActive
	{
		get { return selectFrame.gameObject.activeSelf; }
		set { selectFrame.gameObject.SetActive(value);}
	}

	[SerializeField, Header("---アイテムロック用")]
	UISprite blackSprite;
	bool selectFlag;
	public bool LockActive
	{
		get { return selectFlag; }
		set
		{
			selectFlag = value;
			blackSprite.gameObject.SetActive(selectFlag);
		}
	}

	[Header("---長押しして表示するオブジェクト")]
	[SerializeField]
	GameObject descItem;
	GameObject descObj;

	System.Action<int> clickedCallback;
	System.Action<int> pressedCallback;
	public Data_item mItem;

	bool isPress;
	/// <summary>
	/// Set once a long press or drag has claimed the gesture, so the following release does not
	/// also count as a click.
	/// </summary>
	bool isCallPressFunction;
	bool isDrag;

	eItemType itemType;

	int myId;

	UIAtlas atlas;

	Transform parentTra;

	public enum eItemType
	{
		Lobby,
		Set,
		List,
		Get,
		Max,
	}

	void Awake()
	{
	}
	
	void Start()
	{
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="_atlas">_atlas.</param>
	/// <param name="_item">_item.</param>
	/// <param name="type">Type.</param>
	/// <param name="tra">Tra.</param>
	/// <param name="clicked">Clicked.</param>
	/// <param name="pressed">Pressed.</param>
	public void Initialize(UIAtlas _atlas, Data_item _item, eItemType type, Transform tra, System.Action<int> clicked = null,
		System.Action<int> pressed = null)
	{
		FrameActive = false;

		itemType = type;

		clickedCallback = clicked;
		pressedCallback = pressed;

		mItem = _item;
		atlas = _atlas;

		parentTra = tra;

		// The slot number is the text after the first underscore of the GameObject name, so item_3
		// gives 3; a name without an underscore or with a non-number there throws.
		myId = int.Parse( base.name.Split('_')[1] );

		string name = string.Empty;
		if (_item != null)
		{
			itemName.text = _item.mst.item_name;

			name = GuardiansUtil.GetTexItemName(_item);

			string count = GuardiansUtil.GetItem(mItem.count);

			// For Set and Lobby slots a nonzero carry_limit caps the shown count: count 12 with
			// limit 10 shows 10 behind a red color tag; a limit of 0 means no cap.
			if (type == eItemType.Set || type == eItemType.Lobby)
			{
				if (mItem.mst.carry_limit != 0)
				{
					uint value = _item.count > mItem.mst.carry_limit ? mItem.mst.carry_limit : _item.count;
					string colorCode = _item.count > mItem.mst.carry_limit ? "[ff0000]" : string.Empty;

					count = colorCode + GuardiansUtil.GetItem(value);
			
				}
			}
			itemNum.text = Global.GetText("ItemCountSign") + count;
		}
		else
		{
			itemName.text = string.Empty;
			itemNum.text = string.Empty;
			name = string.Empty;
			// With the atlas cleared, the empty slot's sprite gets no atlas and an empty sprite
			// name.
			_atlas = null;
		}

		itemSprite.atlas = _atlas;
		itemSprite.spriteName = name;

		EventDelegate.Add(eventTriigger.onPress, OnPress);
		EventDelegate.Add(eventTriigger.onRelease, OnRelease);
		EventDelegate.Add(eventTriigger.onHoverOver, OnHoverOver);
		EventDelegate.Add(eventTriigger.onHoverOut, OnHoverOut);
	}

	void DescriptionActive(bool active)
	{
		// Without a parent transform no description is created.
		if (parentTra == null)
		{
			return;
		}

		// A fresh description is made on each long press and destroyed by OnRelease; it sits at
		// this slot's height under parentTra, lifted 150 local units and drawn 100 depth levels
		// above its prefab's panel.
		descObj = Instantiate(descItem) as GameObject;
		descObj.SetActive(true);
		Util.Attach(parentTra, descObj.transform);
		descObj.transform.position = new Vector3(descObj.transform.position.x, transform.position.y, 0);
		descObj.transform.localPosition += new Vector3(0, 150);
		descObj.GetComponent<UIPanel>().depth += 100;
		MenuItemDescription desc = descObj.GetComponent<MenuItemDescription>();
		desc.Initialize(mItem, atlas);
	}

	public void OnClicked()
	{
		if (clickedCallback != null)
		{
			SoundManager.PlaySE(5);
			clickedCallback(myId);
		}
	}

	public void OnPress()
	{
		isPress = true;
		startPos = Vector3.zero;
	}

	public void OnRelease()
	{
		isPress = false;

		if (isCallPressFunction == false)
		{
			OnClicked();
		}
		else
		{
			if (itemType == eItemType.List)
			{
				FrameActive = false;
			}
		}
		isCallPressFunction = false;
		isDrag = false;

		pressTime = 0f;

		if (descObj != null)
		{
			Destroy(descObj);
		}
	}

	void OnDrag(Vector2 _delta)
	{
		startPos = new Vector3(startPos.x + System.Math.Abs(_delta.x), startPos.y + System.Math.Abs(_delta.y), startPos.z);

		// Once either axis total passes 15, the gesture becomes a drag: the hold timer stops and
		// the release will not click.
		if (System.Math.Abs(startPos.x) > 15f || System.Math.Abs(startPos.y) > 15f)
		{
			isDrag = true;
			isPress = false;
			isCallPressFunction = true;
			pressTime = 0f;
		}
	}

	void Update()
	{
		// The hold timer runs only while pressed and not dragging, and it fires once per press
		// because isPress is cleared when it does.
		if (isPress && isDrag == false)
		{
			pressTime += Time.deltaTime;

			//長押し認識
			if (pressTimeLimit <= pressTime)
			{
				Debug.Log("LongPress");
				pressTime = 0f;

				isPress = false;
				isCallPressFunction = true;
				// A slot with an item and a pressed callback reports the master item id rather
				// than the slot number; otherwise the description path is taken.
				if (pressedCallback != null && mItem != null)
				{
					SoundManager.PlaySE(5);
					pressedCallback((int)mItem.mst_item_id);
				}
				else
				{
					SoundManager.PlaySE(5);
					DescriptionActive(true);
				}
			}
		}
	}

	public void OnHoverOver()
	{
		if (itemType != eItemType.List)
		{
			return;
		}

		if (LockActive == true)
		{	
			return;
		}


	}
	
	public void OnHoverOut()
	{
		if (itemType != eItemType.List)
		{
			return;
		}
		// Hover out clears the selection frame on List slots only.
		FrameActive = false;
	}
}
