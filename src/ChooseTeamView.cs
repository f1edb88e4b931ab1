/*
 * Horizontal team picker that builds one item per team from TeamManager into a scroll grid, with
 * an empty item at each end. Tapping a team tweens the content so that team sits at the viewport
 * center. Start makes the middle team current, and the first OnGUI call afterwards selects it once
 * the grid exists. Each selection moves the tick image, updates the name label and saves the team
 * in CommonDataManager. The Choose button copies the team to TeamManager and opens the confirm
 * popup.
 */
using System.Collections.Generic;
using BSKCore;
using RenveVel;
using BSKUtil;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChooseTeamView : MonoBehaviour 
{

    private const string ITEM_NAME = "ChooseTeamItem";
    private const string EMPTY_ITEM_NAME = "ChooseTeamEmptyItem";

    private Dictionary<string, GameObject> allObjects;
    private GameObject _GridView;
    private GameObject _ChooseTeamItem;
    private GameObject _EmptyItem;
    private ScrollRect _ScrollRect;
    private string currentTeamName;
    private RectTransform _ViewPointTransform;
    private RectTransform _ContentTransform;
    private Dictionary<string,GameObject> itemDic;
    private Dictionary<string, GameObject> selectedImgDic;
    private Text _TeamNameText;
    /// <summary>
    /// Set by InitData so that OnGUI performs the first selection only once, after InitGridView has
    /// filled itemDic.
    /// </summary>
    private bool isInit = false;
    void Awake()
    {
        // Children are looked up by name in this dictionary; a name absent from the prefab makes
        // the indexers in InitView throw KeyNotFoundException.
        allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
    }

    void Start()
    {
        InitData();
        InitView();
        InitGridView();
    }

    void OnGUI()
    {
        if (isInit)
        {
            OnClickTeam(itemDic[currentTeamName]);
            isInit = false;
        }
    }

    

    private void InitData()
    {
        // Integer division picks the middle entry: 5 teams give index 2, and 4 teams also give
        // index 2, the later of the two middles.
        int middleNumber = TeamManager.Instance.TeamNameDic.Count / 2;
        currentTeamName = TeamManager.Instance.TeamNameDic[middleNumber];
        itemDic = new Dictionary<string, GameObject>();
        selectedImgDic = new Dictionary<string, GameObject>();
        isInit = true;
    }

    private void InitView()
    {

        _ChooseTeamItem = ResourceUtils.GetPrefabView(ITEM_NAME);
        _EmptyItem = ResourceUtils.GetPrefabView(EMPTY_ITEM_NAME);
        _ScrollRect = allObjects["ScrollRect"].GetComponent<ScrollRect>();
        _ViewPointTransform = _ScrollRect.viewport;
		_ContentTransform = _ScrollRect.content;
        _GridView = allObjects["Grid"].gameObject;
        _TeamNameText = allObjects["TxtTeamName"].GetComponent<Text>();
        _TeamNameText.text = currentTeamName;
        GameObject go = allObjects["BtnChoose"];
        UIEventListener.Get(go).onClick = OnChoose;

    }

	private void OnChoose(GameObject obj)
	{
        TeamManager.Instance.CurrentTeamName = currentTeamName;
        WindowUtil.ShowPopUpWindow("ChooseTeamConfirmView");
	}

    private void InitGridView()
    {
        
        //  添加空物体，以保证滚动时，最后一个和第一个能滚动到中间位置
        GameUIUtils.AddViewByPrefab(_EmptyItem, _GridView);
        
        //  添加各战队物体
		for (int i = 0; i < TeamManager.Instance.TeamNameDic.Count;i++)
		{
            string teamName = TeamManager.Instance.TeamNameDic[i];
            GameObject _CurrentItem = GameUIUtils.AddViewByPrefab(_ChooseTeamItem, _GridView);
			//  初始化脚本，并指明战队名称和对应的图片
            Dictionary<string, GameObject> allChildren = GameUIUtils.CollectAllGameObjects(_CurrentItem);
			
            // The item is renamed to its team so that OnClickTeam can use obj.name as the key into
            // selectedImgDic.
            _CurrentItem.name = teamName;
            Text _TeamName = allChildren["TxtTeamName"].GetComponent<Text>();
            _TeamName.text = teamName;
            GameObject _ChosenImg = allChildren["ImgChoosen"];
            selectedImgDic.Add(teamName, _ChosenImg);
			
            Image _TeamImg = allChildren["TeamLogo"].GetComponent<Image>();
            _TeamImg.sprite = TeamManager.Instance.TeamImgDic[teamName];
            
            //  如果选中了，居中
			Button _TeamButton = allChildren["BtnTeam"].GetComponent<Button>();
            // _CurrentItem is declared inside the loop body, so each lambda captures its own item
            // and centers that one.
            _TeamButton.onClick.AddListener(()=>
            {
                OnClickTeam(_CurrentItem);
            });
                
			// itemDic keeps the first item for a name; OnGUI looks up the starting team here.
			if (!itemDic.ContainsKey(teamName))
			{
				itemDic.Add(teamName, _CurrentItem);
			}
            
		}
	    
        //  添加空物体，以保证滚动时，最后一个和第一个能滚动到中间位置
        GameUIUtils.AddViewByPrefab(_EmptyItem, _GridView);
    }


    private void OnClickTeam(GameObject obj)
    {   
        if (!string.IsNullOrEmpty(currentTeamName))
        {
            CenterToSelected(obj);
            // The old tick is hidden before the name switches. On the first call the old and new
            // names are the same team, so its tick simply ends up shown.
            selectedImgDic[currentTeamName].SetActive(false);
            currentTeamName = obj.name;
            selectedImgDic[currentTeamName].SetActive(true);

            //  保存玩家数据
            CommonDataManager.Instance.CurrentTeamName = currentTeamName;
            _TeamNameText.text = currentTeamName;
        }
        
    }

    //  定位方法
    private void CenterToSelected(GameObject _SelectedGo)
    {
        // 当前内容的宽
        float contentWidth = _ScrollRect.gameObject.GetComponent<RectTransform>().sizeDelta.x 
                             *_ScrollRect.gameObject.transform.lossyScale.x;
        // 选中的项目
        RectTransform _SeletedItem = _SelectedGo.GetComponent<RectTransform>();
        // 视口中心点
        Vector3 viewPointCenter =
            _ViewPointTransform.localPosition + (Vector3)_ViewPointTransform.rect.center;
        // 选中项目的World坐标
        Vector3 worldPosition = _SeletedItem.position;
        // Wraps the item's world x into one width of the scroll rect scaled to world units; for
        // example, with a width of 800, an x of 1000 becomes 200.
        worldPosition.x = worldPosition.x % contentWidth;
        Vector3 offset = viewPointCenter - worldPosition;
        offset.z = 0;
        // Moving the content by the gap between the viewport center and the item brings the item
        // to the center. y is taken from the item, and the tween runs over one second.
        Vector3 v = _ContentTransform.position + offset;
        v.y = worldPosition.y;
        DOTween.To(() => _ContentTransform.position, (x) => _ContentTransform.position = x, v, 1);
    }   
}
