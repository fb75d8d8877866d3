/*
 * Binds the product slots found under content to ship table entries and redraws them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ST_ShopScrollView : MonoBehaviour 
{
    public GameObject                   content;
    public List<ST_ProductObject>              mProducts       = new List<ST_ProductObject>();

    public void Awake()
    {
        if(content != null)
        {
            // Slots are collected once, in hierarchy order, replacing any list set in the
            // inspector.
            mProducts       = new List<ST_ProductObject>(content.GetComponentsInChildren<ST_ProductObject>());
        }
    }

    public void Show()
    {
        // Slot i gets the i-th entry in the order the table's Values yields; slots beyond the
        // table's size get null and hide.
        List<SpaceShipData> spaceShipDatas  = new List<SpaceShipData>(SpaceShipTable.spaceShipDatas.Values);

        for (int i = 0; i < mProducts.Count; ++i)
        {
            if(i < spaceShipDatas.Count)
            {
                mProducts[i].SetData(spaceShipDatas[i]);
            }
            else
            {
                mProducts[i].SetData(null);
            }
            mProducts[i].ApplyData();
        }
    }

    public void Refresh()
    {
        // Redraws from the data already bound, without rebinding.
        for (int i = 0; i < mProducts.Count; ++i)
        {
            mProducts[i].ApplyData();
        }
    }
}
