/*
 * Popup that works in two modes: an info mode showing a prefab with only Resume, and a purchase
 * mode adding price, can-buy text and Yes/No. Each button raises its static event and then hides
 * the dialog. When hiding ends, the shown content is destroyed and EventEndHiding is raised.
 */
using System;
using UnityEngine;

public class DialogWeaponDetails : TDialog
{
	public TButton _BtnResume;
	public TButton _BtnYes;
	public TButton _BtnNo;
	public Transform _Root;
	public GameObject _TextConfirm;
	public GameObject _TextCantBuy;
	public TextMesh _TextPrice;
	
	static public event Action EventBtnResumePressed;
	static public event Action<string> EventBtnYesPressed;
	static public event Action EventBtnNoPressed;
	static public event Action EventEndHiding;
	GameObject m_GOWeaponDetails;
	string m_strWeaponName;

	public bool BtnResumeVisible
	{
		set
		{
			_BtnResume.Visible = value;
		}
	}

	public Transform BtnResumeTransform
	{
		get
		{
			return _BtnResume.transform;
		}
	}

	public void ShowDialog(GameObject goPrefabData)
	{
		// Any earlier content is destroyed first, so only one instance sits under _Root.
		if(m_GOWeaponDetails)
			Destroy(m_GOWeaponDetails);

		if(goPrefabData)
		{
			// The prefab's own position acts as an offset from _Root.
			m_GOWeaponDetails = GameObject.Instantiate(goPrefabData, _Root.position + goPrefabData.transform.position, Quaternion.identity) as GameObject;
			m_GOWeaponDetails.transform.parent = _Root;
			// With a null prefab the buttons are still set, but the dialog is not asked to show.
			TSingleton<DialogManager>.singleton.ShowDialog(name);
		}
		_BtnResume.Visible = true;
		_BtnNo.Visible = false;
		_BtnYes.Visible = false;
		// Info mode has no weapon, so Yes would report an empty name.
		m_strWeaponName = string.Empty;
	}

	public void ShowDialog(GameObject goPrefabData, ShopSlot coShopSlot, bool bCanBuy, int nPrice)
	{
		if(m_GOWeaponDetails)
			Destroy(m_GOWeaponDetails);

		if(goPrefabData)
		{
			m_GOWeaponDetails = GameObject.Instantiate(goPrefabData, _Root.position + goPrefabData.transform.position, Quaternion.identity) as GameObject;
			m_GOWeaponDetails.transform.parent = _Root;
			TSingleton<DialogManager>.singleton.ShowDialog(name);
		}
		_BtnResume.Visible = false;
		_BtnNo.Visible = true;
		_BtnYes.Visible = true;
		// When buying is not possible, Yes stays visible but disabled and the cannot-buy text
		// replaces the confirm text.
		_BtnYes.Enabled = bCanBuy;
		_TextCantBuy.SetActive(!bCanBuy);
		_TextConfirm.SetActive(bCanBuy);
		_TextPrice.text = nPrice.ToString();
		m_strWeaponName = coShopSlot._UpgradeName;
	}

	public void HideDialog()
	{
		Visible = false;
	}

	protected override void ButtonPressed (TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		// Matched on component names; any other name is ignored.
		switch(coDialogComponent.name)
		{
			case "BtnResume":	
				EvBtnResumePressed();
				break;
			case "BtnYes":
				EvBtnYesPressed();
				break;
			case "BtnNo":
				EvBtnNoPressed();
				break;
		}
	}
	
	public override void EvKeyESCPressed()
	{
		// Escape declines when a purchase is being asked, otherwise acts as Resume while Resume is
		// shown.
		if(_BtnNo.Visible)
			EvBtnNoPressed();
		else if(_BtnResume.Visible)
			EvBtnResumePressed();
	}

	void EvBtnResumePressed()
	{
		// Listeners run before hiding starts, so they still see the dialog's current state.
		if(EventBtnResumePressed != null)
			EventBtnResumePressed();
		Visible = false;
	}

	void EvBtnYesPressed()
	{
		if(EventBtnYesPressed != null)
			EventBtnYesPressed(m_strWeaponName);
		Visible = false;
	}

	void EvBtnNoPressed()
	{
		if(EventBtnNoPressed != null)
			EventBtnNoPressed();
		Visible = false;
	}

	public override void EvEndHiding()
	{
		if(m_GOWeaponDetails)
		{
			Destroy(m_GOWeaponDetails);
			m_GOWeaponDetails = null;
		}
		// EventEndHiding is raised last, after the content is gone and the base hiding logic has
		// run.
		base.EvEndHiding();

		if(EventEndHiding != null)
			EventEndHiding();
	}
}
