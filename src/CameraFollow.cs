/*
 * Positions a chase camera on the object named Player every LateUpdate, choosing its behaviour
 * from public flags and from its own shake coroutine. Start stores the static instance, caches the
 * target and its playerControl, and places the camera at its intro spot. It also subscribes to two
 * rocket-time messages that swap two child backgrounds, and OnDestroy unsubscribes both. isFly
 * starts true and this class never clears it, so the follow mode runs only after outside code
 * clears it. Helpers such as MoveCamera, WinCamera and SmoothRotateCamera mostly lerp by frame
 * time, so they reach their goals only when called every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Chase camera with three modes chosen in LateUpdate: intro swing while isFly, smooth follow when
/// neither shaking nor winning, and a win framing.
/// </summary>
public class CameraFollow : ObjectBase {
    /// <summary>
    /// Damping velocity that Mathf.SmoothDampAngle reads and writes by ref; the follow branch and
    /// ShakeCamera share it, so yaw stays continuous when one hands over to the other.
    /// </summary>
    float yVelocity = 0;
    public Transform target;
    /// <summary>
    /// posCamera and angleCam persist between calls: Reset seeds them, and SmoothRotateCamera and
    /// WinCamera lerp from their last values.
    /// </summary>
    Vector3 posCamera;
    Vector3 angleCam;
    //旋转的度数
    [HideInInspector]
    public float angle = 30;    
    //距离目标的距离
    public float m_distance = -8;
    //距离目标的高度
    public float m_height = 10;
    public bool move;
    /// <summary>
    /// Set by ActiveShake and cleared when ShakeCamera ends; while it is true and isWin is false,
    /// LateUpdate leaves the position to the coroutine.
    /// </summary>
    public bool shake;
    public bool rotate;
    public bool isFly;
    public bool isWin;
    /// <summary>
    /// Cleared on every grounded frame of the follow branch; nothing in this class sets it.
    /// </summary>
    public bool isJump;
    public bool upCamera;
    public bool playerDie;
    public bool follow;

    bool flag;
    /// <summary>
    /// Target's local y on the last grounded frame; a jump that starts at 3 or lower holds the
    /// camera height.
    /// </summary>
    float start_y;
    Vector3 m_rotateDirection;
    Vector3 CameraAngle;
    public static CameraFollow instance;
	playerControl player;
    static Dictionary<string, int> ke;

    void Start()
    {
        instance = this;
        // Requires an object named Player at Start; if Find returns null, the .transform access
        // throws.
        target = GameObject.Find("Player").transform;
        player = target.GetComponent<playerControl>();

        // Overrides the inspector values: with m_distance -7, the follow offset places the camera
        // 5 up and 7 toward -z from the target.
        m_distance = -7;
        m_height = 5;

        move = false;
        isFly = true;       
        isWin = false;
        flag = true;
        follow = false;
        m_rotateDirection = new Vector3(0, 1, 0);



        initCamera();

        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RocketTime", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RocketTimeEnd", MsgCallback);
    }

    void LateUpdate()
    {
        if (target != null)
        {
            //旧的相机跟随动画
            if (isFly)
            {
                Vector3 pos = new Vector3(transform.position.x,transform.position.y + 2,transform.position.z - 2);
                // The intro advances only on grounded frames and sets the run speed to 0 on each
                // of them.
                if (player.IsGround())
                {
                	GameAttribute.gameAttribute.moveSpeed = 0;
                	// From initCamera's z 22, the lerp toward a point 2 up and 2 back moves about
                	// 2 units per second, so after about a second of grounded frames z drops below
                	// 20 and the Prepare animation and the swing behind begin.
                	if (transform.position.z >= 20){
                		transform.position = Vector3.Lerp(transform.position,pos,Time.deltaTime);
					}else{
						player.animationManager.animationState = player.animationManager.Prepare;
	                    MoveCameraToBehind();
					}
                }
            }
            
            else if (!shake && !isWin)
            {
                Vector3 targetAngle = target.transform.eulerAngles;
                Vector3 currentAngle = transform.eulerAngles;
                // Eases the camera yaw toward the target's world yaw with a 0.5 s smooth time; a
                // NaN result falls back to the target yaw.
                float yAngle = Mathf.SmoothDampAngle(currentAngle.y, targetAngle.y, ref yVelocity, 0.5f);
                if (float.IsNaN(yAngle))
                {
                    Debug.Log("xxxxxxxxxxxxxxxxxxxxxxxxxxx yAngle is NaN");
                    yAngle = targetAngle.y;
                }

                Vector3 position = Vector3.zero;
                if (player.IsGround())
                {
                    start_y = target.transform.localPosition.y;
                    isJump = false;

                }
                //旧的相机跟随触发
                if (isJump && (start_y <= 3))
                {
                    position = new Vector3(target.transform.localPosition.x, transform.localPosition.y, target.transform.localPosition.z + m_distance);
                }
                else
                {
                    position = target.transform.localPosition;
                    //如果发生位移重新计算
                    position += new Vector3(0, m_height, m_distance);
                    // A height gap of 0.5 or more lerps all three axes by 8 times frame time,
                    // about 13% of the gap per frame at 60 fps; smaller gaps snap straight to the
                    // offset position.
                    if (Mathf.Abs(transform.localPosition.y - position.y) >= 0.5)
                    {
                        //源照代码，当Y方向的不相等的时候会插值变化
                        position = Vector3.Lerp(transform.localPosition, target.transform.localPosition + new Vector3(0, m_height, m_distance), Time.deltaTime * 8);
                    }
                }            
                // Wraps angles from -360 upward into 0..360, e.g. -30 becomes 330.
                yAngle += 360;
                yAngle %= 360;
                transform.localPosition = position;
                //这里就是相机围绕目标旋转的地方
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, yAngle, transform.eulerAngles.z);
            }
            else if (isWin)
            {
                // Uses the target's local yaw and position and leaves the camera rotation
                // unchanged.
                Vector3 targetAngle = target.transform.localEulerAngles;
                Vector3 position = target.transform.localPosition;
                position += new Vector3(0, 3, 0);
                float yAngle = targetAngle.y;
                yAngle += 360;
                yAngle %= 360;
                // Places the camera 3 up and 5 ahead along the runner's heading, facing back at
                // it, in the same frame as the follow branch.
                position += Quaternion.Euler(0, yAngle, 0) * new Vector3(0, 0, 5);
                transform.localPosition = position;
            }
        }
        else
        {
            // Searches for Player every frame while target is null; the local player hides the
            // playerControl field, which keeps its old value.
            GameObject player = GameObject.Find("Player");
            if (player != null)
            {
                target = player.transform;
            }
        }
    }

    /// <summary>
    /// Places the camera at world (0, m_height, m_distance) with pitch angle, keeps yaw and roll,
    /// and seeds posCamera and angleCam.
    /// </summary>
    public void Reset()
    {
        move = false;
        shake = false;
        Vector3 pos = Vector3.zero;
        posCamera.x = 0;
        posCamera.y = pos.y + m_height;
        posCamera.z = pos.z + m_distance;
        transform.position = posCamera;

        angleCam.x = angle;
        angleCam.y = transform.eulerAngles.y;
        angleCam.z = transform.eulerAngles.z;
        transform.eulerAngles = angleCam;
    }

    /// <summary>
    /// Moves the caller's vector 1.6 units along the camera's horizontal axis: a Left stand shifts
    /// it toward camera right, a Right stand toward camera left, and any other stand leaves it
    /// unchanged.
    /// </summary>
    public void SetCameraPositionX(ref Vector3 pos)
    {
        //设置相机的偏移值
        if (player.positionStand == playerControl.Position.Left)
        {
            pos -= transform.TransformDirection(Vector3.left) * 1.6f;
        }
        else if(player.positionStand == playerControl.Position.Right)
        {
            pos -= transform.TransformDirection(Vector3.right) * 1.6f;
        }
    }
	
    /// <summary>
    /// Each call starts another ShakeCamera; overlapping runs all write the position, and the first
    /// to end clears shake.
    /// </summary>
    public void ActiveShake() {
        shake = true;
        StartCoroutine(ShakeCamera());
    }
	IEnumerator ShakeCamera(){
		float count = 0f;
        Vector3 pos = Vector3.zero;
        // Jitters the local x (across the runner's heading) by up to ±0.05 each frame for about 0.2 s
        // of smoothed time, in the same frame as the follow branch.
        while (count <= 0.2f){
            count += 1 * Time.smoothDeltaTime;
			Vector3 targetAngle = target.transform.localEulerAngles;
            Vector3 currentAngle = transform.localEulerAngles;
            float yAngle = Mathf.SmoothDampAngle(currentAngle.y, targetAngle.y, ref yVelocity, 0.5f);

            Vector3 position = target.transform.localPosition;
            position += new Vector3(0, m_height, 0);
            position += Quaternion.Euler(0, yAngle, 0) * new Vector3(0, 0, m_distance);
			// x is read from the camera's current x each frame, so the jitter accumulates instead
			// of centring on the follow position.
			pos.x = transform.localPosition.x + Random.Range (-0.05f,0.05f);
			pos.y = position.y;
			pos.z = position.z;
			transform.localPosition = pos;
			yield return 0;	
		}
		// Clearing shake hands the position back to the follow branch on the next LateUpdate.
		move = false;
		shake = false;
	}

    

    public void ChangeCameraView(float CameraHeight,float CameraDistance)
    {
        m_height = CameraHeight;
        m_distance = CameraDistance;  
    }

    /// <summary>
    /// Mathf.Lerp clamps t to 1, so z and the yaw goal of -90 snap at once while x (target x plus
    /// 10), height and roll ease; the Euler Vector3.Lerp does not wrap, so from 270 it sweeps
    /// through 90 toward -90.
    /// </summary>
    public void SmoothRotateCamera()
    {
        posCamera.x = Mathf.Lerp(posCamera.x, target.position.x+10, 5 * Time.deltaTime);
        posCamera.y = Mathf.Lerp(posCamera.y, target.position.y + m_height, 5 * Time.deltaTime);
        posCamera.z = Mathf.Lerp(posCamera.z, target.position.z, 10);
        transform.position = posCamera;

        angleCam.x = Mathf.Lerp(angleCam.x, 0, 1 * Time.deltaTime);
        angleCam.y = Mathf.Lerp(angleCam.y, -90, 10);
        angleCam.z = Mathf.Lerp(angleCam.z, -angle, 5 * Time.deltaTime);
        transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, angleCam, 1 * Time.deltaTime);
    }

    /// <summary>
    /// Treats m_height as an absolute world height, not as an offset from the target.
    /// </summary>
    public void SetCameraHeight()
    {
        transform.position = new Vector3(transform.position.x, m_height, transform.position.z);
    }

    /// <summary>
    /// Undamped form of the follow pose: target local position plus m_height up and m_distance
    /// along the target's world yaw, with that yaw copied to the camera.
    /// </summary>
    public void setCameraPosition()
    {
        Vector3 targetAngle = target.transform.eulerAngles;
        Vector3 currentAngle = transform.eulerAngles;
        float yAngle = targetAngle.y;

        Vector3 position = target.transform.localPosition;
        position += new Vector3(0, m_height, 0);
        position += Quaternion.Euler(0, yAngle, 0) * new Vector3(0, 0, m_distance);
        transform.localPosition = position;

        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, yAngle, transform.localEulerAngles.z);
    }

    //设置镜头后退的距离(游戏中期)
    void setCameraDistance(int distance)
    {
        m_distance = distance;
    }

    /// <summary>
    /// Closes 2 times frame time of the gap toward 10 above the player at z minus m_distance (z
    /// plus 7 when m_distance is -7); within 0.1 it clears move and snaps to height 5, facing -z
    /// with a 15 degree pitch.
    /// </summary>
    public void MoveCamera()
    {
        Vector3 pos = new Vector3(0, 10, 0) + player.transform.position;
        Vector3 endPos = new Vector3(pos.x, pos.y, pos.z - m_distance);
        if (Vector3.Distance(transform.position, endPos) > 0.1f)
        {
            transform.position = Vector3.Lerp(transform.position, endPos, 2 * Time.deltaTime);
        }
        else
        {
            move = false;
            transform.position = new Vector3(transform.position.x, 5, transform.position.z);
            transform.rotation = Quaternion.Euler(15, 180, 0);
        }
    }

    void Appear()
    {
        transform.position = new Vector3(0, 1, 15);
        transform.rotation = Quaternion.Euler(15, 180, 0);
    }

    void initCamera()
    {
        transform.position = new Vector3(0, 1, 22);
        transform.eulerAngles = new Vector3(15, 180, 0);
    }

    /// <summary>
    /// Orbits the target around world up at 130 degrees per second while the camera's x or z
    /// exceeds the target's; after that it eases toward target x and z plus m_distance at world
    /// height m_height.
    /// </summary>
    void MoveCameraToBehind()
    {
        if ((transform.position.x > target.transform.position.x) || (transform.position.z > target.transform.position.z))
        {
            transform.RotateAround(target.transform.position, Vector3.up, 130 * Time.deltaTime);
        }
        else
        {
            Vector3 toPos = new Vector3(target.transform.position.x, m_height , target.transform.position.z + m_distance);
            transform.position = Vector3.Lerp(transform.position, toPos, 5 * Time.deltaTime);
        }
    }

    /// <summary>
    /// Eases toward a point fixed at the start and turns yaw toward -1 at 100 degrees per second
    /// until the camera's x no longer exceeds the target's.
    /// </summary>
    IEnumerator StartMoveCamera()
    {
        Vector3 pos = target.transform.position + new Vector3(0, 5, m_distance);
        while (transform.position.x > target.transform.position.x)
        {
            transform.position = Vector3.Lerp(transform.position, pos, 2 * Time.deltaTime);
            float yAngle = Mathf.MoveTowardsAngle(transform.eulerAngles.y, -1, 100 * Time.deltaTime);
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, yAngle, transform.eulerAngles.z);
            yield return 0;
        }
        yield return 0;
    }

    /// <summary>
    /// Eases toward target x, world height 2 and target z minus 4; a pitch rate of 100 times frame
    /// time clamps to 1 for frame times of 0.01 s or more, so pitch then snaps.
    /// </summary>
    public void WinCamera()
    {
        posCamera.x = Mathf.Lerp(posCamera.x, target.position.x, 5*Time.deltaTime);
        posCamera.y = Mathf.Lerp(posCamera.y,2, 5 * Time.deltaTime);
        posCamera.z = Mathf.Lerp(posCamera.z, target.position.z-4,5 * Time.deltaTime);
        transform.position = posCamera;

        angleCam.x = Mathf.Lerp(angleCam.x,0, 100* Time.deltaTime);
        angleCam.y =0;
        angleCam.z = 0;
        transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, angleCam, 100 * Time.deltaTime);
    }

    void OnDestroy()
    {
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketTime", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketTimeEnd", MsgCallback);
    }

    /// <summary>
    /// Rocket time shows child beijing_b and hides beijing_a, and its end reverses that; both
    /// children must exist, since FindChild returns null otherwise.
    /// </summary>
    void MsgCallback(string msg, params object[] param)
    {
        switch (msg)
        {
            case "Msg_RocketTime":
                {
                    Transform trans_b = transform.FindChild("beijing_b");

                    trans_b.gameObject.SetActive(true);
                    Transform trans_a = transform.FindChild("beijing_a");
                    trans_a.gameObject.SetActive(false);
                }
                break;

            case "Msg_RocketTimeEnd":
                {
                    Transform trans_b = transform.FindChild("beijing_b");
                    trans_b.gameObject.SetActive(false);
                    Transform trans_a = transform.FindChild("beijing_a");
                    trans_a.gameObject.SetActive(true);
                }
                break;

            default:
                break;
        }
    }
}
