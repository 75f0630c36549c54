/*
 * Orbits the attached camera in place from mouse, scroll and touch input, and turns it slowly
 * around the vertical axis after two seconds without a left mouse press. Update only changes the
 * target angles x and y and the target field of view, and LateUpdate eases the camera toward them
 * each frame. Input while the pointer is over UI is ignored. On phones, TouchInput is set up in
 * Start, supplies the pinch delta, and is torn down in OnDestroy.
 */
using UnityEngine;

public class CameraRotation : MonoBehaviour
{
	Camera CameraSelf;
	float x = 0.0f;//水平默认角度
	float y = 0.0f;//垂直默认角度
	float yMinLimit = -40f;//垂直向下的最大值
	float yMaxLimit = 60f;//垂直向上的最大值
	float MaxFieldofview = 90f;//相机的最大值
	float MinFieldofview = 50f;//相机的最小值
	float FieldofviewSpeed = 4f;//镜头缩小的速度，默认为4
	bool IsMove = true;//是否启用水平和垂直功能
	Quaternion rotation;//设置自己的Rotation
	Vector3 position;//相机位置
	float Fieldofview;//视野大小
	Vector2 oldPosition1;//保存第一次的触点
	Vector2 oldPosition2;//保存第二次的触点
	float SelfRotaTime;//再不经任何操作时经过的时间，如果时间超过2秒，则摄像机自动转动
	bool IsChange;//判断视角是否发生变化，需要设置在一段时间内只能获取一个点
	bool IsSelfRota;//是否是摄像机自动旋转
	// Use this for initialization
	void Start ()
	{
		CameraSelf = GetComponent<Camera> ();
		if (MaxFieldofview < MinFieldofview) {
			Debug.LogError ("相机大小范围设置错误，最大数值不能小于最小数值！");
		}
		Vector3 angles = transform.eulerAngles;
		// Euler y is the yaw and x the pitch, so the targets start from the camera's placement in
		// the scene.
		x = angles.y;
		y = angles.x;
		rotation = transform.rotation;
		Fieldofview = CameraSelf.fieldOfView;
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			TouchInput.Initialize ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (IPointerOverUI.Instance.IsPointerOverUIObject ()) {
			return;
		}
		// Only a held left button stops auto-rotation and restarts the idle count.
		if (Input.GetMouseButton (0)) {
			IsSelfRota = false;
			SelfRotaTime = 0;
		}
		if (!IsSelfRota) {
			SelfRotaTime += Time.deltaTime;
			if (SelfRotaTime > 2) {
				IsSelfRota = true;
				SelfRotaTime = 0;
			}
		}
		if (IsSelfRota) {
			// Auto-rotation adds 5 degrees of yaw per second and levels the pitch; 4 seconds adds
			// 20 degrees.
			x = x + Time.deltaTime * 5f;
			y = 0;
			
			rotation = Quaternion.Euler (0, x, 0);
		} else {			
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				if (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began) {
					IsChange = true;
				}
				// IsChange is set when a touch begins and cleared once two fingers are down, so
				// after a pinch the remaining finger cannot rotate until a new touch begins.
				if (Input.touchCount == 1 && IsChange) {
					if (Input.GetTouch (0).phase == TouchPhase.Moved) {
						// Drag speed scales with the field of view: at 90 degrees an axis step of
						// 1 turns 1.8 degrees, at 50 degrees only 1.
						x -= Input.GetAxis ("Mouse X") * Fieldofview * 0.02f;//实现X轴方向的旋转
						y += Input.GetAxis ("Mouse Y") * Fieldofview * 0.02f;//实现Y轴方向的旋转
						y = ClampAngle (y, yMinLimit, yMaxLimit);
						rotation = Quaternion.Euler (y, x, 0);
					}
				}
				
				if (Input.touchCount > 1) {//手机，多点触摸
					IsChange = false;
				if (Input.GetTouch (0).phase == TouchPhase.Moved || Input.GetTouch (1).phase == TouchPhase.Moved) {
						// The pinch delta is scaled by 100 and subtracted, so a positive delta
						// lowers the field of view, then the result is clamped to 50..90.
						Fieldofview -= TouchInput.Init.DoubleMoveDelt * 100;
						if (Fieldofview > MaxFieldofview) {
							Fieldofview = MaxFieldofview;
						}
						if (Fieldofview < MinFieldofview) {
							Fieldofview = MinFieldofview;
						}
					}
				}
			} else {
				if (Input.GetMouseButton (0) ) {
					if (GlobalClass.IsTouch) {
						x -= MouseMoveClass.MoveX () * Fieldofview * 0.01f;//屏幕可触摸视角变换
						y += MouseMoveClass.MoveY () * Fieldofview * 0.01f;
					} else {
						x -= Input.GetAxis ("Mouse X") * Fieldofview * 0.03f;//实现X轴方向的旋转
						y += Input.GetAxis ("Mouse Y") * Fieldofview * 0.03f;//实现Y轴方向的旋转
					}
					y = ClampAngle (y, yMinLimit, yMaxLimit);
					
					rotation = Quaternion.Euler (y, x, 0);
				}
				//监听鼠标滚动
				float fieldOfView = Input.GetAxis ("Mouse ScrollWheel");
				// Scrolling back widens the view by FieldofviewSpeed (4 degrees) per frame of
				// input and scrolling forward narrows it, each clamped to 50..90.
				if (fieldOfView < 0) {
					Fieldofview = Fieldofview + FieldofviewSpeed;
					SelfRotaTime = 0;
					if (Fieldofview > MaxFieldofview) {
						Fieldofview = MaxFieldofview;
					}
				} else if (fieldOfView > 0) {
					Fieldofview = Fieldofview - FieldofviewSpeed;
					SelfRotaTime = 0;
					if (Fieldofview < MinFieldofview) {
						Fieldofview = MinFieldofview;
					}
				}
			}
		}
	}
	void LateUpdate ()
	{
		// Uses fixedDeltaTime, so the easing fraction per frame is constant: with the default 0.02
		// it covers 20% of the gap for field of view and 30% for rotation.
		CameraSelf.fieldOfView = Mathf.Lerp (CameraSelf.fieldOfView, Fieldofview, Time.fixedDeltaTime * 10);
		transform.rotation = Quaternion.Lerp (transform.localRotation, rotation, Time.fixedDeltaTime * 15);
	}
	//两点触控时判断是放大还是缩小
	bool isEnlarge (Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
	{
		//函数传入上一次触摸两点的位置与本次触摸两点的位置计算出用户的手势  
		float leng1 = Mathf.Sqrt ((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
		float leng2 = Mathf.Sqrt ((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
		// Compares finger spread before and after: spreads of 100 then 120 give true, and equal
		// spreads count as shrinking.
		if (leng1 < leng2) {
			//放大手势  
			return true;
		} else {
			//缩小手势  
			return false;
		}
		
	}
	static float ClampAngle (float angle, float min, float max)
	{
		// Wraps one turn before clamping, so -370 becomes -10 and stays within -40..60.
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
	void OnDestroy(){
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			TouchInput.Destroy ();
		}
	}
}
