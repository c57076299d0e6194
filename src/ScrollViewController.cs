/*
 * Fills a scroll view's content with one cell per decoration entry of type m_decType, loading each
 * icon sprite from streaming assets by a path built from root, prefix, type path, index and
 * suffix. OnEnable queues a load for every icon path, and Start calls LoadItem when m_autoLoad is
 * set. LoadItem rebuilds the cells, sizes the content to fit the grid, may slide the content into
 * view, and hands the cell list to any RewardManager on the object. A click goes to OnClick, where
 * that RewardManager may take the click; otherwise the cell is highlighted and onItemSelected
 * receives its index and the decoration entry.
 */
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace JALVETRO
{	
	public class ScrollViewController : MonoBehaviour  
	{    	
		public GameObject 	m_content;
		public string 		m_decType;
		public string 		m_highlightPath = string.Empty;
		public bool 		m_autoLoad = true;
		public GameObject 	m_itemPrefab;
		public string 		m_pathPre = "decoration/icon/";
		public string		m_pathSuf = string.Empty;
		/// <summary>
		/// When sizing the content, this divides the cell count to give the number of lines along
		/// the scroll axis.
		/// </summary>
		public int 			m_col_row = 1;				/// 列或行数
		public bool			m_showHighlight = true;
		public float		m_scale = 1;
		public bool			m_animation = true;
		public Vector3		m_rotate = Vector3.zero;
		public bool			m_showBg;
		protected int 		m_cellCount;
		/// <summary>
		/// Stays -1 until the first accepted click.
		/// </summary>
		protected int 		m_curIndex = -1;
		protected GameObject m_curItem;
		protected bool		m_bItemEnable = true;
		protected List<GameObject> m_itemsList = new List<GameObject>();
		public GameObject	curItem
		{
			get{ return m_curItem;}
		}

		public void SetItemClickedEnable(bool enable = true)
		{
			m_bItemEnable = enable;
		}

		public List<GameObject> ItemsList{
			get{ 						return m_itemsList;}
		}

		
		public VoideDelegate	onItemSelected;
		protected	DecorationUtil m_decUtil;
		
		protected virtual void Start () 
		{
			if(m_autoLoad){				
				LoadItem();		
			}		  			
		}		
		
		void Update () {

		}

		/// 预先加载组件里的图片
		protected virtual void OnEnable()
		{		
			PreloadAsset();		
		}

		/// <summary>
		/// Does nothing when m_decType is empty or unknown; otherwise starts one load per icon,
		/// e.g. beginIndex 10 and totalCount 3 load files 10, 11 and 12.
		/// </summary>
		public void PreloadAsset()
		{
			Dictionary<string, DecorationUtil > decutils = DecorationConfig.Instance.Decorations;
			if(!string.IsNullOrEmpty(m_decType) && decutils.ContainsKey(m_decType)) 
			{
				DecorationUtil util = decutils[m_decType];
				int cell_count = util.totalCount;
				for(int i = 0; i < cell_count; i++) 
				{		
					string url = AppConfigs.RootPath + m_pathPre + util.typePath+ "/" + (util.beginIndex + i) + m_pathSuf + ".png";				
					StartCoroutine (LoadAsset (url));		
				}
			}
		}

		/// <summary>
		/// The load results are discarded and failures are only logged.
		/// </summary>
		IEnumerator LoadAsset( string url){
			ResManager.Instance.LoadAsset (new ResManager.Asset (url, 
					ResManager.AssetType.Sprite , ResManager.AssetPath.StreamingAssets, false),
					(ResManager.Asset asset) => {   		
					}, 
					(ResManager.Asset asset) => {  
						Debug.LogError ("=============failed==" + asset.url);
					});	
		
			yield return true;		
		}

		/// <summary>
		/// The dictionary indexer throws if m_decType is missing, unlike the checked lookup in
		/// PreloadAsset.
		/// </summary>
		public virtual void LoadItem()
		{
			Debug.Log ("========loadItem===" + m_decType);	
			Dictionary<string, DecorationUtil > decutils = DecorationConfig.Instance.Decorations;	
			DecorationUtil util = decutils[m_decType];
			m_decUtil = util;
			Debug.Log ("===========x,y,z =="+util.beginIndex+","+util.totalCount +","+util.freeCount);		
			m_cellCount = util.totalCount;
			for(int i = 0; i < m_content.transform.childCount; i++) {
				GameObject child = m_content.transform.GetChild(i).gameObject;      
				Destroy(child);
			}							
			m_itemsList.Clear ();
			for (int i=0; i< m_cellCount; i++){		
				GameObject go = (GameObject)GameObject.Instantiate(m_itemPrefab);	
				// The index is stored both in the BaseObject tag and in the name; OnClick parses
				// the name.
				go.AddComponent<BaseObject>().tag = i;
				go.name = i.ToString();		
				go.transform.SetParent (m_content.transform, false);
				ItemCell cell = go.GetComponent<ItemCell>();
				cell.m_Bg.SetActive(m_showBg);
				m_itemsList.Add (go);
		
				string imagePath = AppConfigs.RootPath + m_pathPre + util.typePath+ "/" + (util.beginIndex + i) + m_pathSuf+ ".png";
				Debug.Log("====imagePath======"+imagePath);
			
				Image image = cell.m_Btn.GetComponent<Image>(); 
				image.SetNativeSize();
				ResManager.Instance.LoadAsset (new ResManager.Asset (imagePath, 
					ResManager.AssetType.Sprite , ResManager.AssetPath.StreamingAssets, false),
					(ResManager.Asset asset) => { 					
						// The icon is assigned through DynamicAsset only after the sprite has
						// loaded, and its native size is set two frames later.
						cell.m_Btn.GetComponent<DynamicAsset>().url = imagePath;
						StartCoroutine(UpdateNativeSize(cell.m_Btn.GetComponent<Image>())); 
					}
					, null);		

				//部件高亮图标
				if(!string.IsNullOrEmpty(m_highlightPath)){
					
					ResManager.Instance.LoadAsset (new ResManager.Asset (AppConfigs.RootPath + m_highlightPath, 
					ResManager.AssetType.Sprite , ResManager.AssetPath.StreamingAssets, false),
					(ResManager.Asset asset) => { 
						cell.m_Bg_h.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + m_highlightPath; 
						StartCoroutine(UpdateNativeSize(cell.m_Bg_h.GetComponent<Image>()));
					}
					, null);
				}				
				cell.m_Btn.transform.localRotation = Quaternion.Euler(m_rotate);
				// Cells start at zero scale and grow to m_scale over 0.3 seconds after a
				// 0.2-second delay.
				go.transform.localScale = new Vector3(0,0,0);
				go.transform.DOScale( Vector3.one * m_scale, 0.3f).SetDelay(0.2f);
				PointerClickListener.Get (go).onClick = OnClick;
				
			}
			//调整item size
			GridLayoutGroup	grid = m_content.GetComponent<GridLayoutGroup>();
		
			if(gameObject.GetComponent<ScrollRect>().vertical){				
				// Integer division rounds the line count up: 7 cells at 3 per row give (7+2)/3 = 3
				// rows, plus one spacing and the top padding.
				float y = (m_cellCount + m_col_row - 1)/m_col_row * (grid.cellSize.y + grid.spacing.y) + grid.spacing.y + grid.padding.top;
				float x = 1.2f * (grid.cellSize.x + grid.spacing.x) * m_col_row;	
	
				grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, x);
				grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, y);
				
			}else if(gameObject.GetComponent<ScrollRect>().horizontal){			
				// The same rounding is applied along x for horizontal scrolling.
				float x = (m_cellCount + m_col_row -1)/m_col_row * (grid.cellSize.x + grid.spacing.x)+ grid.spacing.x + grid.padding.left;
				float y = 1.2f * (grid.cellSize.y + grid.spacing.y) * m_col_row;	
	
				grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, x);
				grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, y);	
			}
			//调整位置			
			if(m_animation){				
				Vector2 size = UnityHelp.GetMainCameraSize();
				// The first load moves the content twice, 3 seconds each, first to half the camera
				// width less 0.008 times the content width, then to minus half the camera width;
				// later loads place it at the end point directly.
				if(!showAnimation){
					Sequence seq = DOTween.Sequence();
					seq.Append(m_content.transform.DOMove(new Vector3(size.x * 0.5f - m_content.GetComponent<RectTransform>().sizeDelta.x *0.8f *0.01f, m_content.transform.position.y, m_content.transform.position.z),3f));
					seq.Append(m_content.transform.DOMove(new Vector3(- size.x * 0.5f, m_content.transform.position.y, m_content.transform.position.z),3f));
					showAnimation = true;
				}else{
					 m_content.transform.position = new Vector3(-size.x * 0.5f ,m_content.transform.position.y, m_content.transform.position.z);
				}				
			}

			// The RewardManager receives the cell list, m_decType as its key and an end index of
			// -1 before AddLock runs.
			RewardManager rewardLock = gameObject.GetComponent<RewardManager>();
			if(rewardLock != null){
				rewardLock.m_utils = m_itemsList;				
				rewardLock.m_endIndex = -1;
				rewardLock.m_lockKey = m_decType;
				rewardLock.AddLock();
			}
		}

		/// <summary>
		/// Calls SetNativeSize two end-of-frame waits after the load callback instead of inside it.
		/// </summary>
		IEnumerator UpdateNativeSize(Image image)
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
		 	image.GetComponent<Image>().SetNativeSize();
		}
		
		protected bool showAnimation;
		#region Callback
		void OnClick(GameObject go)
		{
			Debug.Log("======OnClickCallback===="+"m_bItemEnable=="+m_bItemEnable);
			if(!m_bItemEnable)		
				return;
			RewardManager reward = gameObject.GetComponent<RewardManager>();
			if(reward != null){
				// If the RewardManager's Requeset returns true, the click stops here and nothing
				// is selected.
				bool request = reward.Requeset(go.gameObject, go.GetComponent<BaseObject>().tag);
				Debug.Log("======request==="+request);
				if(request)
					return;
			}
			string indexStr = go.name;			
			// Relies on LoadItem naming each cell by its index; int.Parse throws on any other
			// name.
			int index = int.Parse(indexStr);	
			ItemCell	cell = go.GetComponent<ItemCell>();			
			if(m_showHighlight)			
				cell.SetItemHighlight(true);
			// Clicking the current item again leaves its highlight on.
			if(m_curItem != null && m_curItem != go && m_showHighlight)
				m_curItem.GetComponent<ItemCell>().SetItemHighlight(false);
			m_curItem  = go;
			m_curIndex = index;
			if(onItemSelected != null) onItemSelected(m_curIndex,m_decUtil);
		}
		#endregion	
		//定义用于回调的委托。
		public delegate void VoideDelegate(int index, DecorationUtil util);
		
	} 

}
