/*
 * Rotates the camera with a mouse or one-finger drag, and zooms by changing field of view with the
 * scroll wheel or a two-finger pinch. Update only changes the target angles and field of view, and
 * only while the static IsMove is true. Auto-rotation runs regardless of IsMove. LateUpdate
 * applies the field of view and eases the real rotation toward the target. Position is never
 * changed here.
 */
using UnityEngine;

//有关旋转的类   挂载在主相机上
public class CameraOrbit : MonoBehaviour {



    public float distance = 10.0f;
    private float xSpeed = 100.0f;
    private float ySpeed = 40.0f;
    public float wheelSpeed = 5;//滑动的速度

    public float yMinLimit = -40f;//最小值
    public float yMaxLimit = 60f;//最大值

    public float Rotation_t = 4f;//上下偏移值
    public float MaxFieldofview=80;//相机大小范围
    public float MinFieldofview =40;//相机大小范围
    public float FieldofviewSpeed = 2;//滑动的长度
    private float x = 0.0f;
    private float y = 0.0f;
    private Quaternion rotation;
    private Vector3 position;
    private float Fieldofview;


    //是否允许移动
    public static bool IsMove = false;
    
    //记录两只手在屏幕的位置 
    private Vector2 oldPosition1;
    private Vector2 oldPosition2;
	
	// Use this for initialization
	void Start () {
	    if(MaxFieldofview<MinFieldofview)
	    {
            Debug.LogError("相机大小范围设置错误，最大数值不能小于最小数值！");
	    }
        // Start angles come from the current rotation, so the first drag continues from it.
        var angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
        rotation = transform.rotation;

        Fieldofview = GetComponent<Camera>().fieldOfView;

    }




    private bool IsSelfRota;//确定软件是否自动旋转，也可以关闭

	void Update () {

	    // Auto-rotation adds 0.3 degrees of yaw per frame even when IsMove is false, and it resets
	    // pitch to 0.
	    if (IsSelfRota)
	    {
	        x += 0.3f;
	        rotation = Quaternion.Euler(0, x, 0);
	    }

        if (!IsMove)
        {
            return;
        }

        // Mouse input is read only in the editors and the Windows player.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (Input.GetMouseButton(0))
            {
                // A mouse X delta of 1 turns yaw by 2 degrees (100*0.02), and a Y delta of 1
                // changes pitch by 0.8 (40*0.02).
                x += Input.GetAxis("Mouse X") * xSpeed*0.02f;
                if (!IsSelfRota)
                {
                    y -= Input.GetAxis("Mouse Y") * ySpeed*0.02f;
                    y = ClampAngle(y, yMinLimit, yMaxLimit);
                }
                rotation =Quaternion.Euler(y, x, 0);
                
              
            }
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                // Scrolling up lowers field of view, which zooms in. A scroll of 0.1 with
                // wheelSpeed 5 subtracts 0.5, and the result is then clamped to
                // MinFieldofview..MaxFieldofview.
                Fieldofview -= Input.GetAxis("Mouse ScrollWheel")*wheelSpeed;
            }
            if (Fieldofview > MaxFieldofview)
            {
                Fieldofview = MaxFieldofview;
            }
            if (Fieldofview < MinFieldofview)
            {
                Fieldofview = MinFieldofview;
            }
             
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount == 1)
            {
                
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
                    if (!IsSelfRota)
                    {
                        y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
                        y = ClampAngle(y, yMinLimit, yMaxLimit);
                    }
                    rotation = Quaternion.Euler(y, x, 0);
                    
                }
                
            }
            if (Input.touchCount > 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {

                    var tempPosition1 = Input.GetTouch(0).position;
                    var tempPosition2 = Input.GetTouch(1).position;
                    // Compares against the points stored at the last moved pinch event; before any
                    // such event, both are (0,0).
                    if (isEnlarge(oldPosition1, oldPosition2, tempPosition1, tempPosition2))
                    {
                        // The limit is checked before each step, so a value can pass it by one
                        // step. For example, 41 with minimum 40 and speed 2 becomes 39.
                        if (Fieldofview >= MinFieldofview)
                        {
                            Fieldofview -= FieldofviewSpeed;
                        }
                    }
                    else
                    {
                        if (Fieldofview <= MaxFieldofview)
                        {
                            Fieldofview += FieldofviewSpeed;
                        }
                    }
                    //记住最新的触摸点，下次使用  
                    oldPosition1 = tempPosition1;
                    oldPosition2 = tempPosition2;
                }
            }    
        }
        

	}

    ///////////////////////////////////////////////
    /// /// 判断双指移动是否是放大  oP1,oP2是老的点, nP1,nP2是新的点.  
    ///true就是放大. false是缩小 
    //////////////////////////////////////////////  
    bool isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
    {
        //函数传入上一次触摸两点的位置与本次触摸两点的位置计算出用户的手势  
        float oldDistance = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
        float newDistance = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
        // Equal distances count as shrinking, which widens the view.
        if (oldDistance < newDistance)
        {
            //放大手势  
            return true;
        }
        else
        {
            //缩小手势  
            return false;
        }
    }


    void LateUpdate()
    {
        GetComponent<Camera>().fieldOfView = Fieldofview;
        // Rotation moves Rotation_t times the fixed step of the remaining angle per frame. With 4
        // and 0.02, that is 0.08, so motion eases out.
        transform.rotation = Quaternion.Slerp(transform.localRotation, rotation, Rotation_t * Time.fixedDeltaTime);
    }

    static float ClampAngle(float angle, float min, float max)
    {
        // Angles are wrapped by one turn only when they pass ±360, then clamped, so 370 becomes 10
        // before clamping.
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
}
