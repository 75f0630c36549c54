/*
 * Lets a product tile in a scrolling list either be dragged into the scene or scroll the list,
 * chosen by the direction of the first drag step. A mostly horizontal start creates a floating
 * icon that follows the pointer and, on release, places the product's model at the drop point. A
 * vertical start forwards each drag event to ParentScrollRect and any enabled ScrollViewGrid on
 * it. A click places the same model at the light panel's origin. The GameObject's name is the key
 * into GlobalClass.ProductDictionary, and the static counter gi keeps created model ids distinct.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.IO;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ProductDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
	public Transform GamePanel;

	private GameObject m_DraggingIcon;
	private RectTransform m_DraggingPlane;
	public bool dragOnSurfaces = true;

	public ScrollRect ParentScrollRect;
	/// <summary>
	/// Shared by every tile and appended after '*', so two copies of product 7 become 7*0 and 7*1.
	/// </summary>
	public static int gi = 0;
	Vector2 PointPosition;

	public void OnBeginDrag (PointerEventData eventData)
	{
		var canvas = FindInParents<Canvas> (gameObject);
		if (canvas == null)
			return;

		//x大则为拖动，否则为滚动
		if (Mathf.Abs (eventData.delta.x)>Mathf.Abs (eventData.delta.y)) {
			m_DraggingIcon = Instantiate (Resources.Load ("CreatModeUI")) as GameObject;
			m_DraggingIcon.name = "icon";
			m_DraggingIcon.transform.SetParent (canvas.transform, false);
			// Made last sibling so the icon draws above the rest of the canvas; its sprite comes
			// from the pressed tile's MainPanel/ProductImage child.
			m_DraggingIcon.transform.SetAsLastSibling ();
			//因为CreatModeUI为动态加载，所以需要获取时需要先获取其子类
			m_DraggingIcon.transform.GetComponent<Image>().sprite = eventData.pointerPress.transform.Find("MainPanel/ProductImage").GetComponent<Image>().sprite;
			// We want to drag onto the whole canvas area
			if (dragOnSurfaces)
				m_DraggingPlane = transform as RectTransform;
			else
				m_DraggingPlane = canvas.transform as RectTransform;

			SetDraggedPosition (eventData);
		} else {
			// Clearing eligibleForClick keeps a scroll gesture from also ending in OnPointerClick
			// and adding a product.
			eventData.eligibleForClick = false;
			ParentScrollRect.OnBeginDrag (eventData);
			//判断是否是商城里的物体，来判断是否可滑动
			if (ParentScrollRect.GetComponent<ScrollViewGrid> () != null) {
				if (ParentScrollRect.GetComponent<ScrollViewGrid> ().enabled) {
					ParentScrollRect.GetComponent<ScrollViewGrid> ().OnBeginDrag (eventData);
				}
			}

		}
	}

	public void OnDrag (PointerEventData data)
	{
		// Whether the icon exists routes the rest of the gesture; a destroyed icon compares equal
		// to null in Unity, so later scrolls take the else branch.
		if (m_DraggingIcon != null) {
			SetDraggedPosition (data);
		} else {
			ParentScrollRect.OnDrag (data);
			if (ParentScrollRect.GetComponent<ScrollViewGrid> () != null) {
				if (ParentScrollRect.GetComponent<ScrollViewGrid> ().enabled) {
					ParentScrollRect.GetComponent<ScrollViewGrid> ().OnDrag (data);
				}
			}
		}
	}


	private void SetDraggedPosition (PointerEventData data)
	{
		// With dragOnSurfaces, the plane follows whichever RectTransform is under the pointer, so
		// the icon takes that surface's rotation.
		if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
			m_DraggingPlane = data.pointerEnter.transform as RectTransform;

		var rt = m_DraggingIcon.GetComponent<RectTransform> ();
		Vector3 globalMousePos;
		// If the screen point cannot be mapped onto the plane, the icon keeps its last position.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle (m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos)) {
			rt.position = globalMousePos;
			rt.rotation = m_DraggingPlane.rotation;
		}
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		if (m_DraggingIcon != null) {
			Destroy (m_DraggingIcon);
			// UI物体的世界坐标

			Vector3 globalMousePos;

			if (RectTransformUtility.ScreenPointToWorldPointInRectangle (m_DraggingPlane, eventData.position, eventData.pressEventCamera, out globalMousePos)) {		
				// The tile's name must be a key in ProductDictionary, otherwise the drop does
				// nothing.
				if (GlobalClass.ProductDictionary.ContainsKey (name)) {
					ProductData PreData = GlobalClass.ProductDictionary [name];
					if (File.Exists (PreData.File_Path)) {
						
						string Id = PreData.Id + "*" + gi;
						Debug.Log (PreData.File_Path);
						// Converts the world drop point into LightPanel local space so the model
						// lands where the icon was released.
						Vector3 LocalMousePos = ProductController.Init.LightPanel.InverseTransformPoint (globalMousePos);
						Vector3 Scale = Vector3.one;
						//创建物体
						GameObject Model = ModeTool.CreatModeObject (Id, PreData.File_Path, LocalMousePos, Scale, ProductController.Init.LightPanel, 0);
						// gi advances only when a model was created, so failed loads do not
						// consume a number.
						if (Model != null) {
							gi++;
							//设置模式
							MainController.Init.SetMode (Model);
							// The product id is recorded only while the history panel is hidden.
							if (!LishiController.Init.LiShiPanel.gameObject.activeSelf) {
								//记录添加的模型名称
								LishiController.Init.AddOldLight (PreData.Id);
							}
							//向服务器发送产品被添加信息
							SendMessageToServer.SendProductMessage (PreData.Id);
							//释放资源
							Resources.UnloadUnusedAssets();
						}
					} else {
						UguiMessageBox.Show ("提示", "没有找到所需文件");
					}
				}
			}
		} else {
			ParentScrollRect.OnEndDrag (eventData);
			if (ParentScrollRect.GetComponent<ScrollViewGrid> () != null) {
				if (ParentScrollRect.GetComponent<ScrollViewGrid> ().enabled) {
					ParentScrollRect.GetComponent<ScrollViewGrid> ().OnEndDrag (eventData);
				}
			}
		}
	}

	static public T FindInParents<T>(GameObject go) where T : Component
	{
		// Walks from go up through its ancestors and returns the first T found, or null when none
		// has one.
		if (go == null) return null;
		var comp = go.GetComponent<T>();

		if (comp != null)
			return comp;

		Transform t = go.transform.parent;
		while (t != null && comp == null)
		{
			comp = t.gameObject.GetComponent<T>();
			t = t.parent;
		}
		return comp;
	}
	/// <summary>
	/// 点击产品添加
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (GlobalClass.ProductDictionary.ContainsKey (name)) {
			ProductData PreData = GlobalClass.ProductDictionary [name];
			if (File.Exists (PreData.File_Path)) {
				Debug.Log (PreData.File_Path);
				string Id = PreData.Id + "*" + gi;
				// A click places the model at the panel's local origin rather than at a pointer
				// position.
				Vector3 LocalMousePos = Vector3.zero;
				Vector3 Scale = Vector3.one;
				//创建物体
				GameObject Model = ModeTool.CreatModeObject (Id, PreData.File_Path, LocalMousePos, Scale, ProductController.Init.LightPanel, 0);
				if (Model != null) {
					gi++;
					//设置模式
					MainController.Init.SetMode (Model);
					if (!LishiController.Init.LiShiPanel.gameObject.activeSelf) {
						//记录添加的模型名称
						LishiController.Init.AddOldLight (PreData.Id);
					}
					//向服务器发送产品被添加信息
					SendMessageToServer.SendProductMessage (PreData.Id);
					//释放资源
					Resources.UnloadUnusedAssets();
				}
			} else {
				UguiMessageBox.Show ("提示", "没有找到所需文件");
			}
		}
	}
}
