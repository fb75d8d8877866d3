/*
 * Loads the spaceship catalogue from a Base64 text asset holding encrypted TSV rows and keeps it
 * in a static dictionary keyed by id. SpaceShipData exposes each row's price, ownership and
 * resource lookups. Ownership is cached in PlayerPrefs and, for in-app ships, filled in from the
 * store client when it is connected. SpaceShipTable stores the selected and equipped ids in
 * PlayerPrefs. LoadTable must run before any lookup, because the dictionary is empty until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class SpaceShipData : Nullable
{
	/// <summary>
	/// The id is held in an SGuard.CSecureVar and read and written only through the id property.
	/// </summary>
	SGuard.CSecureVar<int> se_id = new SGuard.CSecureVar<int> ();

	public enum PriceType{
		none, dia, inapp,
	}

	public SpaceShipData()
	{
	}

	public SpaceShipData(JSONObject data)
	{
		SetData (data);
	}

	// secure value	
	public int id{
		get{return se_id.Get();}
		set{se_id.Set (value);}
	}
	public string name{get; private set;}

	public string productId{
		get {return string.Format("product_{0}", id);}
	}

	public string inappId{
		get {return string.Format("inapp_{0}", price);}
	}

	public PriceType priceType{get; private set;}
	public int price{get; private set;}

	public Sprite image{
		get {
			// Sprite names are one-based while model names use the raw id: id 0 loads cha_1 and
			// cha_gray_1 but Model_0.
			return ResourcesManager.LoadAsset<Sprite> (string.Format ("SpaceShip/cha_{0}", id+1));
		}
	}

	public Sprite grayImage{
		get {
			return ResourcesManager.LoadAsset<Sprite> (string.Format ("SpaceShip/cha_gray_{0}", id+1));
		}
	}

	public GameObject model{
		get {
			return ResourcesManager.LoadAsset<GameObject> (string.Format ("SpaceShip/Model_{0}", id));
		}
	}

	public void SetData(JSONObject data)
	{
		id = data.GetInt ("id");
		name = data.GetString ("name");
		priceType = Util.Parse<PriceType> (data.GetString ("priceType"));
		price = data.GetInt ("price");

	}

	public bool IsBuy{
		get{ 
			// Free ships count as owned without any PlayerPrefs entry.
			if(priceType == PriceType.none) return true;

			bool ret = PlayerPrefs.GetInt (string.Format ("isBuy_{0}", productId), 0) == 1;
			if (!ret && priceType == PriceType.inapp) {
				// The store is queried only when the saved flag is unset. A positive answer is
				// written back, so later checks skip the store.
				if (UM_InAppPurchaseManager.Client != null && UM_InAppPurchaseManager.Client.IsConnected) {
					ret = UM_InAppPurchaseManager.Client.IsProductPurchased (productId);
				}
                if(ret) PlayerPrefs.SetInt(string.Format("isBuy_{0}", productId), 1);
            }
			return ret;
		}
	}

	public bool isSelect
	{
		get {
			return SpaceShipTable.selectSpaceShip == this;
		}
	}

	public bool isEquip
	{
		get {
			return SpaceShipTable.equipSpaceShip == this;
		}
	}

	public void Select()
	{
		SpaceShipTable.SelectSpaceShip (this);
	}

	public void BuySuccess()
	{
		PlayerPrefs.SetInt (string.Format ("isBuy_{0}", productId), 1);
	}
}

public class SpaceShipTable
{
	static Dictionary<int, SpaceShipData> s_spaceShipDatas = new Dictionary<int, SpaceShipData> ();
	public static Dictionary<int, SpaceShipData> spaceShipDatas{ get { return s_spaceShipDatas;}}

	public static int selectSpaceShipID = -1;
	public static int equipSpaceShipID = -1;

	public static SpaceShipData selectSpaceShip{
		get { 
			if (spaceShipDatas.ContainsKey (selectSpaceShipID)) {
				return spaceShipDatas [selectSpaceShipID];
			}
			return null;
		}
	}

	public static SpaceShipData equipSpaceShip{
		get { 
			if (spaceShipDatas.ContainsKey (equipSpaceShipID)) {
				// Reading this property re-equips ship 0, and saves that choice, when an unowned
				// in-app ship is equipped. It then returns ship 0.
				if (spaceShipDatas [equipSpaceShipID].priceType == SpaceShipData.PriceType.inapp && 
					spaceShipDatas[equipSpaceShipID].IsBuy == false && 
					spaceShipDatas.ContainsKey(0)) {

					EquipSpaceShip (spaceShipDatas [0]);
				}

				return spaceShipDatas [equipSpaceShipID];
			}
			return null;
		}
	}

	public static bool isLoadTable = false;
	public static void LoadTable()
	{
		if (isLoadTable)
			return;

		TextAsset textAsset = Resources.Load ("Table/spaceship") as TextAsset;
		byte[] toConvert;
		// The asset text is Base64, and Aes.Decrypt writes the decoded bytes into toConvert. Those
		// bytes are read as UTF-8 TSV, converted to JSON, and wrapped as {"SpaceShipTable": ...}
		// so GetJSONList can find them by key.
		Aes.Decrypt (Convert.FromBase64String(textAsset.text), Aes.Type.Simple, out toConvert);

		StringBuilder sb = new StringBuilder ();
		sb.Append ("{");
		sb.Append (string.Format("\"SpaceShipTable\" : {0}", JSONObject.TsvToJson(Encoding.UTF8.GetString(toConvert))));
		sb.Append ("}");

		JSONObject jsonObject = new JSONObject (sb.ToString());

		List<JSONObject> list = jsonObject.GetJSONList ("SpaceShipTable");
		s_spaceShipDatas.Clear ();
		for (int i = 0; i < list.Count; ++i) {
			SpaceShipData data = new SpaceShipData (list[i]);
			// Dictionary.Add throws if the table contains a duplicate id.
			s_spaceShipDatas.Add (data.id, data);
		}

		// Both ids default to 0 when nothing was saved.
		selectSpaceShipID = PlayerPrefs.GetInt ("selectSpaceShip", 0);
		equipSpaceShipID = PlayerPrefs.GetInt ("equipSpaceShip", 0);
		isLoadTable = true;
	}


	public static void SelectSpaceShip(SpaceShipData spaceShip)
	{
		if (spaceShip == null)
			return;

		// Null is ignored; otherwise the id is saved to PlayerPrefs and then mirrored in the
		// static field.
		PlayerPrefs.SetInt ("selectSpaceShip", spaceShip.id);
		selectSpaceShipID = spaceShip.id;
	}

	public static void EquipSpaceShip(SpaceShipData spaceShip)
	{
		if (spaceShip == null)
			return;
		
		PlayerPrefs.SetInt ("equipSpaceShip", spaceShip.id);
		equipSpaceShipID = spaceShip.id;
	}
}
