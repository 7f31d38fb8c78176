/*
 * Buys a helicopter at an outpost. InitScreen must first store the outpost location and tower
 * equipment in statics. On purchase the tower is built at once at that location, and a helicopter
 * is created there from the chosen equipment and selected. The flow then moves to squad picking or
 * straight on, depending on capacity.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

class HelicopterPurchaseScreen : MonoBehaviour
{
    static int g_outpostLocationID = -1;
    static Equipment g_outpostEquip;

    public static void InitScreen( int outpostLocationID, Equipment outpostTowerEquip )
    {
        g_outpostLocationID = outpostLocationID;
        g_outpostEquip = outpostTowerEquip;
    }

    void OnBuyHelicopter( Equipment helicopterEquip )
    {
        GlobeTowerData towerData = TowerLocationDataController.Instance().InstantBuildTower( g_outpostLocationID, g_outpostEquip );
        GlobeOutPostTowerData outPostData = towerData.GetComponent<GlobeOutPostTowerData>();

        HelicopterData helicopterData = outPostData.CreateHelicopter( helicopterEquip );
        FrontEndStateController.Instance().SetSelectedHelicopter( helicopterData );
        
        // A capacity of zero means there is no squad to pick, so the roster step is skipped.
        if ( helicopterData.m_capacity > 0 )
        {
            // go to screen to pick squad
            RosterScreen.InitScreen( helicopterData.GetID() );
            FEFlowController.Instance().SendFlowEvent( "ON_SELECT_SQUAD" );
        }
        else
        {
            // straight to WPM
            FEFlowController.Instance().SendFlowEvent( "ON_DONE" );
        }
    }
}
