/*
 * Starts the coin reward animation over a host window: hides the host's child named bg if there is
 * one, adds a CoinsAnimationView prefab under the host and passes it the coin count.
 */
using BSKUtil;
using DG.Tweening;
using UnityEngine;

public class CoinsAnimationController
{
    public static void ShowCoinsAnimation(GameObject obj,int coins)
    {
        Transform BG = obj.transform.Find("bg");
        if (BG)
        {
            BG.gameObject.SetActive(false);
        }
        GameObject go = GameUIUtils.AddViewByPrefab(ResourceUtils.GetPrefabView("CoinsAnimationView"), obj);
        CoinsAnimationView coinsAnimationView = go.GetComponent<CoinsAnimationView>();
        coinsAnimationView.IncreaseCoins(obj,coins);
    }
}
