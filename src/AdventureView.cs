using System.Collections.Generic;
using BSKUtil;
using RenveVel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The adventure levels, each with its name and whether it is passed; a tap on a level opens its
/// dialog. A failed last level is told once.
/// </summary>
public class AdventureView : MonoBehaviour
{
    private const string ITEM_NAME = "AdventureItem";

    void Start()
    {
        Dictionary<string, GameObject> allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
        allObjects["TxtFail"].SetActive(AdventureManager.Instance.NeedShowFailDialog);
        AdventureManager.Instance.CurrentLevel = null;

        GameObject itemPrefab = ResourceUtils.GetPrefabView(ITEM_NAME);
        foreach (AdventureLevel level in AdventureManager.Instance.AllAdventureLevel())
        {
            GameObject item = GameUIUtils.AddViewByPrefab(itemPrefab, allObjects["Grid"]);
            item.name = level.LevelName;
            Dictionary<string, GameObject> children = GameUIUtils.CollectAllGameObjects(item);
            children["TxtLevelName"].GetComponent<Text>().text = level.LevelName;
            children["TxtPassed"].SetActive(CommonDataManager.Instance.GetPassPlayAdventureLevel(level.AdventureSetting.ID));
            item.GetComponent<Button>().onClick.AddListener(() => AdventureManager.Instance.ShowAdventureDialog(level));
        }
    }

    /// <summary>
    /// Close button.
    /// </summary>
    public void OnClickClose()
    {
        SoundController.Instance.PlayButtonPress();
        WindowUtil.CloseWindow(gameObject);
    }
}
