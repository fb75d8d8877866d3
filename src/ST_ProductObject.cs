/*
 * Renders one shop slot from a SpaceShipData assigned by SetData; ApplyData must run afterwards to
 * redraw, and a slot without data hides itself. Clicking a slot forwards its data to the shop
 * manager, which selects it and refreshes every slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class ST_ProductObject : MonoBehaviour 
{
    public Image            productImg;
    public Text             nameText;
    public GameObject       priceObj;
    public GameObject       diaObj;
    public Text             priceText;
    public GameObject       selectObj;
    public GameObject       equipObj;
    public Image            shadowImg;
    private SpaceShipData   mData;

    public void SetData(SpaceShipData data)
    {
        // Only stores the data; nothing is drawn until ApplyData.
        mData   = data;
    }

    public void ApplyData()
    {
        if (mData)
        {
            gameObject.SetActive(true);
            // Owned ships use the colour image and unowned ones the gray image; SetNativeSize
            // resizes the Image to the chosen sprite.
            productImg.sprite   = mData.IsBuy ? mData.image     : mData.grayImage;
            productImg.SetNativeSize();
            if(mData.IsBuy)
            {
                shadowImg.sprite    = ResourcesManager.LoadAsset<Sprite>("SpaceShip/shop_shadow_1");
                if(selectObj)
                {
                    selectObj.SetActive(mData.isSelect);
                }
                if(equipObj)
                {
                    equipObj.SetActive(mData.isEquip);
                }
                // Equipped ships get a green name, other owned ones white.
                nameText.text = string.Format("<color=#{0}>{1}</color>", mData.isEquip ? GameVariables.green : GameVariables.white, mData.name);
                priceObj.SetActive(false);
            }
            else
            {
                shadowImg.sprite    = ResourcesManager.LoadAsset<Sprite>("SpaceShip/shop_shadow_2");
                if(selectObj)
                {
                    selectObj.SetActive(mData.isSelect);
                }
                if(equipObj)
                {
                    equipObj.SetActive(false);
                }
                nameText.text = string.Format("<color=#{0}>{1}</color>", GameVariables.gray, mData.name);
                // Unowned ships show the price block unless their price type is none.
                priceObj.SetActive(mData.priceType != SpaceShipData.PriceType.none);
                if(mData.priceType == SpaceShipData.PriceType.inapp)
                {
                    // Store purchases show the store's currency code and price and hide the gem
                    // icon; gem purchases show the gem icon and the gem price.
                    BillingManager.ProductDetailInfo    detailInfo  = BillingManager.GetProductDetailInfo(mData.productId);
                    diaObj.SetActive(false);
                    priceText.text  = string.Format("<color=#{0}>{1} {2}</color>", GameVariables.green, detailInfo.priceCurrencyCode, detailInfo.price);
                }
                else
                {
                    diaObj.SetActive(true);
                    priceText.text  = string.Format("<color=#{0}>{1}</color>", GameVariables.green, mData.price);
                }
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void OnClick()
    {
        // Empty slots ignore clicks.
        if(mData == null)
            return;

        SoundManager.instance.PlayUISound(SoundManager.SoundType.SFX, SoundManager.SFXName.btn_main.ToString(), false);
        ST_ShopManager.Instance.SelectSpaceShip(mData);
    }
}
