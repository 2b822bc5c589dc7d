/*
 * Drives the local player's camera and touch input in one of three modes that Start picks from
 * DataBase flags: a third-person soldier, a human commander, or a zombie commander who watches
 * from overhead. In soldier mode, Update reads touches. The left half of the screen moves the unit
 * through its CharacterController and sets walk animator bools, and the right half turns the
 * camera and body. In commander modes, touch 0 pans the overhead camera or rotates the follow
 * camera, and a tap raycasts to issue group moves or open base and group panels. Moving between
 * the overhead and follow views takes two timed phases: StartDetailControl sets flags, Update
 * lerps the camera, and DetailCoroutine or GlobalCoroutine moves on to the next phase. The host
 * (isServerCtrl) spawns networked objects directly, while a client asks the server through
 * NetworkPlayerCtrl commands and sends only changed unit state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class PlayerControl : NetworkBehaviour
{
	/// <summary>
	/// True from the end of CreatUnitDelay until ExitControl or DeadExitControl; gates soldier
	/// touch handling, camera follow in LateUpdate, HP display and damage flash.
	/// </summary>
	public static bool soldierControlled;
	/// <summary>
	/// Fire sets this and fireTouch together, and StopFire clears them together.
	/// </summary>
	public static bool fired;
	public static bool fireTouch;		
	/// <summary>
	/// This class only sets it in Reload and resets it in Start.
	/// </summary>
	public static bool reload;
	/// <summary>
	/// Cleared here by Start and DeadExitControl.
	/// </summary>
	public static bool isSniper;

	public GameObject cameraObj;

	public GameObject spawnGroup;
	public GameObject redPoint;
	public GameObject fire;
	public GameObject aim;
	public GameObject gun;
	public GameObject enemyType;
	public GameObject enemyHP;
	public GameObject playerHP;
	public GameObject attention;
	public GameObject exit;
	public GameObject moveUI;
	public GameObject groupCtrlUI;
	public GameObject baseCtrlUI;
	public GameObject consoleUI;
	public GameObject groupAIText;
	public GameObject damagedUI;
	public GameObject mucusedUI;

	public GunSelect gunSelect;

	public GameObject unitSync;
	public GameObject grenadeSync;

	/// <summary>
	/// Fallback spawn point used when no base belongs to the Human camp, and the spawn point of
	/// ServerFirstCreatUnit's unit.
	/// </summary>
	public Transform originalSpawnPos;

	/// <summary>
	/// The soldier object under control. On the host, CreatUnitDelay takes it from UnitSync.obj.
	/// The client branch dereferences it after its one-second wait without assigning it, so it must
	/// already be set by then.
	/// </summary>
	public static GameObject player;
	private GameObject soldier;
	private GameObject selectedUI;
	private GameObject dataBase;
	private GameObject grenade;
	private GameObject unitObj;
	private Transform playerTransform;
	private Transform cameraTransform;
	private Transform moveUItransform;
	private CharacterController controller;
	private Animator animator;

	private Vector2 touchPosition;
	private Vector2 touchPositionRotate;
	private Vector2 currentPosition;
	private Vector2 currentPositionRotate;
	private Vector2 moveUIfirstPos;
	private Vector2 moveUIoriginalPos;
	private Vector2 cmdFirstTouchPos;

	private Camera cameraComponent;

	[HideInInspector]
	public bool isServerCtrl;

	/// <summary>
	/// Index of the touch driving movement, or -1 when no movement touch is active.
	/// </summary>
	private int moveTouchIndex = - 1;
	private int touchIndex;
	/// <summary>
	/// 0 idle, 1 forward, 2 left, 3 right, 4 back. The animator bools are rewritten only when this
	/// changes, not every frame.
	/// </summary>
	private int animState = 0;
	/// <summary>
	/// Ticks done by the current RecoilReturning run, set back to 0 when the run ends.
	/// </summary>
	private int returnLimit = 0;

	/// <summary>
	/// Number of 0.2-degree return ticks needed to undo one recoil kick.
	/// </summary>
	private float recoilSteps;
	/// <summary>
	/// Touch rotation sensitivity. Static, so Start sets it back to 10 because it would otherwise
	/// keep its value across scene loads.
	/// </summary>
	public static float sightSpeed = 10.0f;
	public static float shakeValue = 0.01f;
	private float followOffsetX;
	/// <summary>
	/// Camera height above the followed transform; detail transitions lerp toward 2.3.
	/// </summary>
	private float followOffsetY = 2.3f;
	private float followOffsetZ;
	/// <summary>
	/// offsetTemp* and rotateTemp* hold the start values of the current lerp phase.
	/// </summary>
	private float offsetTempX;
	private float offsetTempY;
	private float offsetTempZ;
	private float rotateTempX;
	private float rotateTempY;
	private float rotateTempZ;
	/// <summary>
	/// Time.time at the start of the current transition phase. Each lerp uses t = Time.time -
	/// lerpTime, so it finishes after one second and then clamps at its target.
	/// </summary>
	private float lerpTime;
	/// <summary>
	/// Clamped overhead target for the return to the global view; see the toGlobalControl2 block.
	/// </summary>
	private float toGlobalX;
	private float toGlobalZ;
	/// <summary>
	/// HP seen last frame; a lower current HP triggers the damage flash.
	/// </summary>
	private float playerHpCurrent = 100.0f;

	/// <summary>
	/// Set when a non-movement touch ends while movement was on index 1, so the movement touch is
	/// then tracked as index 0.
	/// </summary>
	private bool moveBug;
	/// <summary>
	/// Set while the fire button is held; suppresses movement handling for the movement touch.
	/// </summary>
	private bool fireTouched;
	private bool aimTouch;
	/// <summary>
	/// True from the first frame of the enter transition until leaving follow view; LateUpdate
	/// follows playerTransform while it or soldierControlled is set.
	/// </summary>
	private bool detailControl;
	/// <summary>
	/// Phase 1 (offset lerp) and phase 2 (pitch lerp) of entering follow view.
	/// </summary>
	private bool toDetailControl1;
	private bool toDetailControl2;
	/// <summary>
	/// One-shot flags that make each phase capture its start values on its first frame;
	/// DetailCoroutine and GlobalCoroutine set them back to true.
	/// </summary>
	private bool toDetailInitial1 = true;
	private bool toDetailInitial2 = true;
	/// <summary>
	/// True while either transition runs; blocks commander touch input and a second
	/// StartDetailControl.
	/// </summary>
	private bool detailInitializing;
	/// <summary>
	/// True once follow view is fully reached; commander drags then rotate instead of pan, and taps
	/// move the group.
	/// </summary>
	private bool detailControling;
	private bool toGlobalControl1;
	private bool toGlobalControl2;
	private bool toGlobalInitial1 = true;
	private bool toGlobalInitial2 = true;
	private bool isTouchMoved;
	private bool isPointerOverGo;
	/// <summary>
	/// Makes the first Moved frame of a commander drag reset the drag anchor, so the previous
	/// gesture's end point is not used.
	/// </summary>
	private bool firstTouchDetail = true;
	/// <summary>
	/// Cleared when a commander touch begins over a UI element not tagged GroupUI, so that drag
	/// does not pan or rotate.
	/// </summary>
	private bool cmdMoveEnable = true;
	/// <summary>
	/// Only the first base a commander claims must be Neutral; after that, only Human bases open
	/// the build panel.
	/// </summary>
	private bool firstBase = true;
	/// <summary>
	/// Makes Exit start the shutdown only once.
	/// </summary>
	private bool haveExited = false;

	private Vector3 currentPositionNor = Vector3.zero;
	
	Ray ray;
	Ray hpCheck;
	RaycastHit hit;
	RaycastHit hitHP;

	private Text hpDisplay;
	private Text enemyHpDisplay;
	private Text enemyTypeDisplay;
	private Image enemyHpImage;

	private PlayerState playerState;

	/// <summary>
	/// Pool of group markers that is hidden during follow view and shown again by GlobalCoroutine.
	/// </summary>
	ObjectPool groupUIDisplay;

	/// <summary>
	/// Values last sent to the server by ClientPlayerInfoSendToServer; a new command is sent only
	/// when the live value differs from these.
	/// </summary>
	private Vector3 unitPos;
	private Quaternion unitRot;
	private float animLookDir;
	private bool animWalk;
	private bool animWalkLeft;
	private bool animWalkRight;
	private bool animWalkBack;

	/// <summary>
	/// Scratch list of candidate spawn tunnels, rebuilt and cleared on each SoldierControl call.
	/// </summary>
	List<TunnelControl> tunnelList;
	int randomValue;
	Vector3 spawnPos;

	UnitSync firstUnitSync;

	CameraCollider cameraCollider;

	/// <summary>
	/// Sets up the camera and UI for the active mode. Both commander branches place the camera 35
	/// units up, pitched 60 degrees, with every layer visible (mask -1). The soldier branch keeps a
	/// shorter far plane and fog distance of 50.
	/// </summary>
	void Start ()
	{
		// Enemy readout refresh runs every 0.1 s instead of every frame.
		InvokeRepeating ("UIDisplay", 0.001f, 0.1f);
		
		if(DataBase.Soldier)
		{
			cameraObj.SetActive(true);
			cameraTransform = cameraObj.transform;
			cameraComponent = cameraTransform.FindChild ("Main Camera").GetComponent<Camera> ();
			cameraComponent.farClipPlane = 50.0f;
			enemyHpDisplay = GameObject.Find("/Canvas/SoldierUI/EnemyHP").GetComponent<Text>();
			enemyHpImage = GameObject.Find("/Canvas/SoldierUI/EnemyHP/HPImageE").GetComponent<Image>();
			enemyTypeDisplay = enemyType.GetComponent<Text>();
			GameObject.Find("/Canvas/CommanderUI").SetActive(false);
			DataBase.selfCamp = "Human";
			RenderSettings.fogEndDistance = 50.0f;
		}
		
		else if(DataBase.Commander)
		{
			cameraObj.SetActive(true);
			cameraTransform = cameraObj.transform;
			cameraComponent = cameraTransform.FindChild ("Main Camera").GetComponent<Camera> ();
			cameraComponent.farClipPlane = 70.0f;
			cameraTransform.FindChild ("Main Camera").GetComponent<CameraCollider>().cameraDistance = 3.0f;
			cameraTransform.FindChild ("Main Camera").transform.localPosition = new Vector3 (0.6f, 0.0f, -2.0f);
			cameraTransform.position = new Vector3 (0.0f, 35.0f, 0.0f);
			cameraTransform.Rotate (60f, 0f, 0f);
			cameraComponent.cullingMask = -1;
			GameObject.Find("/Canvas/SoldierUI").SetActive(false);
			groupUIDisplay = GameObject.Find("/ObjectPool/GroupHu").GetComponent<ObjectPool>();
			groupCtrlUI.SetActive(false);
			baseCtrlUI.SetActive(false);
			DataBase.selfCamp = "Human";
			RenderSettings.fogEndDistance = 80.0f;
		}

		else if(DataBase.CommanderZom)
		{
			cameraObj.SetActive(true);
			cameraTransform = cameraObj.transform;
			cameraComponent = cameraTransform.FindChild ("Main Camera").GetComponent<Camera> ();
			cameraComponent.farClipPlane = 70.0f;
			cameraTransform.FindChild ("Main Camera").GetComponent<CameraCollider>().cameraDistance = 3.0f;
			cameraTransform.FindChild ("Main Camera").transform.localPosition = new Vector3 (0.6f, 0.0f, -2.0f);
			cameraTransform.position = new Vector3 (0.0f, 35.0f, 0.0f);
			cameraTransform.Rotate (60f, 0f, 0f);
			cameraComponent.cullingMask = -1;
			GameObject.Find("/Canvas/SoldierUI").SetActive(false);
			groupUIDisplay = GameObject.Find("/ObjectPool/ZbGroup").GetComponent<ObjectPool>();
			groupCtrlUI.SetActive(false);
			baseCtrlUI.SetActive(false);
			DataBase.selfCamp = "Zombie";
			RenderSettings.fogEndDistance = 80.0f;
		}
		dataBase = GameObject.Find("DataBase");
		moveUItransform = moveUI.transform;
		moveUIoriginalPos = moveUItransform.position;
		// With auto fire on, the manual fire button stays hidden.
		if(DataBase.dataBaseScript.autoFire){fire.SetActive(false);}

		tunnelList = new List<TunnelControl>();

		// Used by DeadExitControl to reset aiming.
		cameraCollider = cameraTransform.FindChild("Main Camera").GetComponent<CameraCollider>();

		// These statics outlive a scene load, so they are reset for each new session.
		soldierControlled = false;
		fired = false;
		fireTouch = false;
		reload = false;
		isSniper = false;
		sightSpeed = 10.0f;
		shakeValue = 0.01f;
		player = null;
	}
		
	/// <summary>
	/// Runs after Update, so the camera uses the unit's final position for the frame plus the
	/// current follow offset, which the detail transition lerps toward (0, 2.3, 0).
	/// </summary>
	void LateUpdate ()
	{
		if (soldierControlled || detailControl) 
		{
			cameraTransform.position = new Vector3 (playerTransform.position.x + followOffsetX, playerTransform.position.y + followOffsetY, playerTransform.position.z + followOffsetZ);
		}
	}

	void Update ()
	{
		// Nothing is processed once the game has ended, including the Escape key and transitions.
		if (GameEnd.endScript.isEnded) {
			return;
		}

		// Escape (the Android back button) opens the exit dialog, only on Android and in the
		// Windows editor.
		if(Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyDown (KeyCode.Escape))
			{
				exit.SetActive(true);
			}
		}
		else if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (Input.GetKeyDown (KeyCode.Escape))
			{
				exit.SetActive(true);
			}
		}
		
		
		if (soldierControlled)
		{
			hpDisplay.text = playerState.hp.ToString ();
			ClientPlayerInfoSendToServer ();
			// touchIndex is a field, so it keeps the last loop value between frames.
			for (touchIndex = 0; touchIndex < Input.touchCount; touchIndex++) 
			{
				if (Input.GetTouch (touchIndex).phase == TouchPhase.Began) 
				{
					// A touch starting on the left half becomes the movement stick, and its start
					// point is both the joystick anchor and the direction origin.
					if (Input.GetTouch (touchIndex).position.x < Screen.width * 0.5) 
					{
						moveUIfirstPos = Input.GetTouch (touchIndex).position;
						touchPosition = Input.GetTouch (touchIndex).position;
						moveTouchIndex = touchIndex;
						if (EventSystem.current.IsPointerOverGameObject (touchIndex)) 
						{
							
						}
					} 
					else if (Input.GetTouch (touchIndex).position.x >= Screen.width * 0.5) 
					{
						touchPositionRotate = Input.GetTouch (touchIndex).position;
						// See moveBug. With movement already shifted to index 0, a new right-half
						// touch reassigns movement to index 1.
						if (moveBug) 
						{
							moveTouchIndex = 1;
						}
						if (EventSystem.current.IsPointerOverGameObject (touchIndex)) 
						{
							
						}
					}
				}
				if ((Input.GetTouch (touchIndex).phase == TouchPhase.Moved) || (Input.GetTouch (touchIndex).phase == TouchPhase.Stationary)) 
				{
					if (touchIndex == moveTouchIndex && !fireTouched) 
					{
						// 10-pixel dead zone around the anchor before any movement or animation
						// change.
						if (Vector2.Distance (Input.GetTouch (touchIndex).position,touchPosition) > 10.0f) 
						{
							// The joystick knob follows the finger but is held within 80 px. For
							// example, a finger 160 px right of the anchor is scaled by 80/160, so
							// the knob sits 80 px right.
							if (Vector2.Distance (Input.GetTouch (touchIndex).position,moveUIfirstPos) < 80.0f) 
							{
								moveUItransform.position = moveUIoriginalPos + (Input.GetTouch(touchIndex).position - moveUIfirstPos);
							}
							else
							{
								moveUItransform.position = moveUIoriginalPos + (Input.GetTouch(touchIndex).position - moveUIfirstPos) * (80.0f / Vector2.Distance (Input.GetTouch (touchIndex).position,moveUIfirstPos));
							}
							// Direction is measured from the touch start, not the previous frame.
							// Screen x maps to the unit's local x and screen y to local z, so
							// pushing up always means forward.
							currentPosition = Input.GetTouch (touchIndex).position - touchPosition;
							currentPositionNor = playerTransform.TransformDirection (currentPosition.x, 0.0f, currentPosition.y);
							// Angle to the unit's forward: 45 degrees or less is walk, 135 or more
							// is walk back, and anything between is a side step. The sign of the
							// cross product's y picks the side. For forward (0,0,1) and a push to
							// (-1,0,0), the cross y is -1, which gives walk left.
							if (Vector3.Angle (playerTransform.forward, currentPositionNor) > 45.0f && Vector3.Angle (playerTransform.forward, currentPositionNor) < 135.0f) 
							{
								if (Vector3.Cross (playerTransform.forward, currentPositionNor).y < 0.0f) 
								{
									if (animState != 2) 
									{
										animator.SetBool ("walk", false);
										animator.SetBool ("walkRight", false);
										animator.SetBool ("walkBack", false);
										animator.SetBool ("walkLeft", true);
										animState = 2;
									}
								}
								else {
									if (animState != 3) 
									{
										animator.SetBool ("walk", false);
										animator.SetBool ("walkLeft", false);
										animator.SetBool ("walkBack", false);
										animator.SetBool ("walkRight", true);
										animState = 3;
									}
								}
							} 
							else if (Vector3.Angle (playerTransform.forward, currentPositionNor) <= 45.0f)
							{
								if (animState != 1) 
								{
									animator.SetBool ("walkLeft", false);
									animator.SetBool ("walkRight", false);
									animator.SetBool ("walkBack", false);
									animator.SetBool ("walk", true);
									animState = 1;
								}
							} 
							else if (Vector3.Angle (playerTransform.forward, currentPositionNor) >= 135.0f)
							{
								if (animState != 4) 
								{
									animator.SetBool ("walkLeft", false);
									animator.SetBool ("walkRight", false);
									animator.SetBool ("walk", false);
									animator.SetBool ("walkBack", true);
									animState = 4;
								}
							}
							
							// Direction is normalized, so speed is always speedCurrent whatever
							// the finger distance.
							controller.Move (Vector3.Normalize (currentPositionNor) * Time.deltaTime *  playerState.speedCurrent);
							animator.SetBool ("huWalkShake", true);
							// Skips the rotation handling below for the movement touch.
							continue;
						}
					}
					if (touchIndex != moveTouchIndex) 
					{
						if (Input.GetTouch (touchIndex).phase == TouchPhase.Moved && !aimTouch) 
						{
							// A jump of 200 px or more in one frame is ignored, and the anchor is
							// left where it was.
							if (Vector2.Distance (Input.GetTouch (touchIndex).position,touchPositionRotate) < 200.0f) 
							{
								currentPositionRotate = Input.GetTouch (touchIndex).position - touchPositionRotate;
								// Pitch is applied in local space and yaw in world space so the
								// view does not roll. The body gets the same yaw so movement
								// directions follow the camera.
								cameraTransform.Rotate (-currentPositionRotate.y * Time.deltaTime * sightSpeed, 0.0f, 0.0f);
								cameraTransform.Rotate (0.0f, currentPositionRotate.x * Time.deltaTime * 1.5f * sightSpeed, 0f, Space.World);
								playerTransform.Rotate (0.0f, currentPositionRotate.x * Time.deltaTime * 1.5f * sightSpeed, 0.0f);
								touchPositionRotate = Input.GetTouch (touchIndex).position;
							}
							// Maps camera pitch to the animator's lookDirection. 0 to 60 (looking
							// down) gives 0 to -1, and 330 to 360 (up to 30 up) gives 1 to 0. For
							// example, pitch 30 gives -0.5, and pitch 345 gives -(345-360)/30 =
							// 0.5.
							if (cameraTransform.eulerAngles.x <= 60.0f) 
							{
								animator.SetFloat ("lookDirection", -cameraTransform.eulerAngles.x / 60.0f);
							} 
							else if (cameraTransform.eulerAngles.x >= 330.0f) 
							{
								animator.SetFloat ("lookDirection", -(cameraTransform.eulerAngles.x - 360.0f) / 30.0f);
							}
							// If this frame's pitch left the allowed band (below 60 or above 330),
							// the same pitch step is undone.
							if (cameraTransform.eulerAngles.x > 60.0f) {
								if (cameraTransform.eulerAngles.x < 330.0f) {
									cameraTransform.Rotate (currentPositionRotate.y * Time.deltaTime * sightSpeed, 0.0f, 0.0f);
								}
							}
						}
					}
				}
				if (Input.GetTouch (touchIndex).phase == TouchPhase.Ended) 
				{
					// Releasing the movement touch stops all walk animations, frees the stick and
					// snaps the knob home.
					if (touchIndex == moveTouchIndex) 
					{
						animator.SetBool ("walk", false);
						animator.SetBool ("walkLeft", false);
						animator.SetBool ("walkRight", false);
						animator.SetBool ("walkBack", false);
						animator.SetBool ("huWalkShake", false);
						animState = 0;
						moveTouchIndex = -1;
						moveBug = false;
						fireTouched = false;
						moveUItransform.position = moveUIoriginalPos;
					}
					else if ((touchIndex != moveTouchIndex) && (moveTouchIndex == 1)) 
					{
						moveTouchIndex = 0;
						moveBug = true;
						aimTouch = false;
					}
					else 
					{
						aimTouch = false;
					}
				}
			}
			// With no touches at all, everything is reset as a fallback in case an Ended phase was
			// missed.
			if (Input.touchCount <= 0) 
			{
				animator.SetBool ("walk", false);
				animator.SetBool ("walkLeft", false);
				animator.SetBool ("walkRight", false);
				animator.SetBool ("walkBack", false);
				animator.SetBool ("huWalkShake", false);
				animState = 0;
				fireTouched = false;
				aimTouch = false;
				moveUItransform.position = moveUIoriginalPos;
			}
		}

		// Commander input below uses only touch 0, and only outside a view transition.
		if (Input.touchCount > 0) 
		{
			if (Input.GetTouch (0).phase == TouchPhase.Began) 
			{
				if (DataBase.Commander || DataBase.CommanderZom) 
				{
					if (!DataBase.Soldier && !detailInitializing) 
					{
						if (EventSystem.current.IsPointerOverGameObject (0)) 
						{
							// A touch on a group marker (tag GroupUI) may still drag. A touch on
							// any other UI element, or with nothing selected, may not.
							if(!EventSystem.current.currentSelectedGameObject || !EventSystem.current.currentSelectedGameObject.CompareTag("GroupUI"))
							{
								cmdMoveEnable = false;
							}
							isPointerOverGo = true;
							selectedUI = EventSystem.current.currentSelectedGameObject;
						}
						cmdFirstTouchPos = Input.GetTouch (0).position;
					}
				}
			}
		}

		if (Input.touchCount > 0) 
		{
			if (Input.GetTouch (0).phase == TouchPhase.Moved) 
			{
				if (DataBase.Commander || DataBase.CommanderZom) 
				{
					if (!DataBase.Soldier && !detailInitializing) 
					{
						// Moving more than 10 px from the start point turns the gesture from a tap
						// into a drag for the Ended handling.
						if (Vector2.Distance (Input.GetTouch (0).position, cmdFirstTouchPos) > 10.0f) 
						{
							isTouchMoved = true;
						}
						if (cmdMoveEnable) 
						{
							if (detailControling) 
							{
								if (firstTouchDetail) 
								{
									touchPositionRotate = Input.GetTouch (0).position;
									firstTouchDetail = false;
								}
								currentPositionRotate = Input.GetTouch (0).position - touchPositionRotate;
								cameraTransform.Rotate (-currentPositionRotate.y * Time.deltaTime * sightSpeed, 0.0f, 0.0f);
								// In follow view, a drag orbits the camera, with yaw twice as
								// sensitive as pitch, and the same pitch band as soldier mode.
								cameraTransform.Rotate (0.0f, currentPositionRotate.x * Time.deltaTime * 2.0f * sightSpeed, 0f, Space.World);
								touchPositionRotate = Input.GetTouch (0).position;
								if (cameraTransform.eulerAngles.x > 60.0f) 
								{
									if (cameraTransform.eulerAngles.x < 330.0f) 
									{
										cameraTransform.Rotate (currentPositionRotate.y * Time.deltaTime * sightSpeed, 0.0f, 0.0f);
									}
								}
							}
							else 
							{
								if (firstTouchDetail) {
									touchPosition = Input.GetTouch (0).position;
									firstTouchDetail = false;
								}
								currentPosition = Input.GetTouch (0).position - touchPosition;
								// Overhead pan moves the camera opposite the finger at 0.2 units
								// per pixel. For example, a 50 px drag right moves it 10 units
								// toward -x. Leaving x in [-190, 100] or z in [-120, 180] undoes
								// that step on that axis only.
								cameraTransform.Translate (new Vector3 (-currentPosition.x * 0.2f, 0f, -currentPosition.y * 0.2f), Space.World);
								touchPosition = Input.GetTouch (0).position;
								if (cameraTransform.position.x > 100.0f || cameraTransform.position.x < -190.0f) 
								{
									cameraTransform.Translate (new Vector3 (currentPosition.x * 0.2f, 0f, 0f), Space.World);
								}
								if (cameraTransform.position.z > 180.0f || cameraTransform.position.z < -120.0f) 
								{
									cameraTransform.Translate (new Vector3 (0f, 0f, currentPosition.y * 0.2f), Space.World);
								}
							}
						}
					}
				}
			}
		}

		if (Input.touchCount > 0) 
		{
			if (Input.GetTouch (0).phase == TouchPhase.Ended) 
			{
				if (DataBase.Commander || DataBase.CommanderZom) 
				{
					if (!DataBase.Soldier && !detailInitializing) 
					{
						if (detailControling) 
						{
							// Only a tap that neither moved nor began over UI counts. The ray
							// tests only layers 11 and 12 (mask 6144) within 1000 units.
							if (!isTouchMoved && !isPointerOverGo) 
							{
								ray = cameraComponent.ScreenPointToRay (Input.GetTouch (0).position);
								if (Physics.Raycast (ray, out hit, 1000.0f, (1 << 11 | 1 << 12))) 
								{
									if (DataBase.groupData) 
									{
										NetworkPlayerCtrl.networkCtrl.CmdMoveGroup (DataBase.groupData.gameObject.name,hit.point);
										RadioSound.radioSound.Move ();
									}
								}
							}
						}
						else 
						{
							if (!isTouchMoved) 
							{
								if (!isPointerOverGo) 
								{
									ray = cameraComponent.ScreenPointToRay (Input.GetTouch (0).position);
									if (Physics.Raycast (ray, out hit, 1000.0f, (1 << 11 | 1 << 12))) 
									{
										// Tapping a tunnel sends the selected group to the
										// tunnel's targetPos rather than to the hit point; with no
										// group selected, it falls back to the console panel.
										if (hit.transform.parent.CompareTag ("Tunnel"))
										{
											if (DataBase.groupData) 
											{
												NetworkPlayerCtrl.networkCtrl.CmdMoveGroup (DataBase.groupData.gameObject.name, hit.transform.parent.GetComponent<TunnelControl> ().targetPos.position);
												RadioSound.radioSound.Move ();
											}
											else 
											{
												groupCtrlUI.SetActive (false);
												baseCtrlUI.SetActive (false);
												consoleUI.SetActive (true);
											}
										}
										else if (hit.transform.parent.CompareTag ("Base")) 
										{
											if (DataBase.groupData) 
											{
												NetworkPlayerCtrl.networkCtrl.CmdMoveGroup (DataBase.groupData.gameObject.name, hit.point);
												RadioSound.radioSound.Move ();
											}
											else 
											{
												// With no group selected, tapping a base opens its
												// build panel. The first claim must be a Neutral
												// base, which is recolored green, marked Human and
												// reported to the server once; later taps open the
												// panel only for Human bases.
												BaseCheck baseCheck = hit.transform.parent.FindChild("Base").GetComponent<BaseCheck> ();
												if (firstBase) 
												{
													if (baseCheck.camp == "Neutral") 
													{
														groupCtrlUI.SetActive (false);
														consoleUI.SetActive (false);
														baseCtrlUI.SetActive (true);
														gunSelect.CommanderGunRefresh (hit.transform.parent.GetComponent<TunnelControl> ());
														baseCheck.camp = "Human";
														baseCheck.baseUI_image.color = Color.green;
														baseCheck.baseUI_text.color = Color.green;
														NetworkPlayerCtrl.networkCtrl.CmdSendFirstBaseMessage (baseCheck.transform.parent.name, "Human");
														firstBase = false;
													}
													else 
													{
														groupCtrlUI.SetActive (false);
														baseCtrlUI.SetActive (false);
														consoleUI.SetActive (true);
														if (DataBase.dataBaseScript.language == 0) {
															attention.GetComponent<Text> ().text = "Please Touch a White Base to capture";
														} else if (DataBase.dataBaseScript.language == 1) {
															attention.GetComponent<Text> ().text = "请触摸一个白色中立据点来占领";
														}
														attention.GetComponent<WordsAlpha>().Run();
													}
												}
												else if (baseCheck.camp == "Human") 
												{
													groupCtrlUI.SetActive (false);
													consoleUI.SetActive (false);
													baseCtrlUI.SetActive (true);
													gunSelect.CommanderGunRefresh (hit.transform.parent.GetComponent<TunnelControl> ());
												}
												else 
												{
													groupCtrlUI.SetActive (false);
													baseCtrlUI.SetActive (false);
													consoleUI.SetActive (true);
													if (DataBase.dataBaseScript.language == 0) {
														attention.GetComponent<Text> ().text = "You can only build at green base";
													} else if (DataBase.dataBaseScript.language == 1) {
														attention.GetComponent<Text> ().text = "你只能在绿色己方据点建造";
													}
													attention.GetComponent<WordsAlpha>().Run();
												}
											}
										}
										else 
										{
											if (DataBase.groupData) 
											{
												NetworkPlayerCtrl.networkCtrl.CmdMoveGroup (DataBase.groupData.gameObject.name, hit.point);
												RadioSound.radioSound.Move ();
											}
											else 
											{
												groupCtrlUI.SetActive (false);
												baseCtrlUI.SetActive (false);
												consoleUI.SetActive (true);
											}
										}
									}
								}
								else if (isPointerOverGo) 
								{
									// Tapping a group marker opens the group control panel.
									if (selectedUI && selectedUI.name == "GroupUI(Clone)") 
									{
										groupCtrlUI.SetActive (true);
										baseCtrlUI.SetActive (false);
										consoleUI.SetActive (false);
									}
								}
							}
						}
						// Per-gesture state is cleared at the end of every commander touch,
						// whatever branch ran.
						firstTouchDetail = true;
						isTouchMoved = false;
						isPointerOverGo = false;
						cmdMoveEnable = true;
					}
				}
			}
		}

		if (toDetailControl1) 
		{
			if (toDetailInitial1) 
			{
				// The follow target is the group's first unit on the host and unitSimTrans on a
				// client.
				if (isServerCtrl) 
				{
					playerTransform = DataBase.groupData.group [0].transform;
				}
				else 
				{
					playerTransform = DataBase.groupData.unitSimTrans;
				}
				// Captures the current camera-to-target offset so the first frame has no jump,
				// then lerps it to (0, 2.3, 0). Mask -4097 is every layer except 12.
				followOffsetX = cameraTransform.position.x - playerTransform.position.x;
				followOffsetY = cameraTransform.position.y - playerTransform.position.y;
				followOffsetZ = cameraTransform.position.z - playerTransform.position.z;
				offsetTempX = followOffsetX;
				offsetTempY = followOffsetY;
				offsetTempZ = followOffsetZ;
				cameraComponent.cullingMask = -4097;
				detailControl = true;
				lerpTime = Time.time;
				toDetailInitial1 = false;
			}
			followOffsetX = Mathf.Lerp(offsetTempX, 0.0f, Time.time - lerpTime);
			followOffsetY = Mathf.Lerp(offsetTempY, 2.3f, Time.time - lerpTime);
			followOffsetZ = Mathf.Lerp(offsetTempZ, 0.0f, Time.time - lerpTime);
		}

		// Phase 2 keeps the camera right above the target and lerps pitch to 30 degrees. Yaw and
		// roll are written as 0 on every frame.
		if (toDetailControl2) 
		{
			if (toDetailInitial2) 
			{
				followOffsetX = 0.0f;
				followOffsetZ = 0.0f;
				followOffsetY = 2.3f;
				cameraComponent.cullingMask = -4097;
				lerpTime = Time.time;
				rotateTempX = cameraTransform.eulerAngles.x;
				toDetailInitial2 = false;
			}
			cameraTransform.eulerAngles = new Vector3 (Mathf.Lerp (rotateTempX, 30.0f, Time.time - lerpTime), 0.0f, 0.0f);
		}

		// Phase 1 of leaving follow view lerps the camera rotation back to the overhead (60, 0,
		// 0).
		if (toGlobalControl1) 
		{
			if (toGlobalInitial1) 
			{
				lerpTime = Time.time;
				rotateTempX = cameraTransform.eulerAngles.x;
				rotateTempY = cameraTransform.eulerAngles.y;
				rotateTempZ = cameraTransform.eulerAngles.z;
				toGlobalInitial1 = false;
			}
			cameraTransform.eulerAngles = new Vector3 (Mathf.Lerp (rotateTempX, 60.0f, Time.time - lerpTime), Mathf.Lerp (rotateTempY, 0.0f, Time.time - lerpTime), Mathf.Lerp (rotateTempZ, 0.0f, Time.time - lerpTime));
		}

		if (toGlobalControl2) 
		{
			if (toGlobalInitial2) 
			{
				lerpTime = Time.time;
				offsetTempX = cameraTransform.position.x;
				offsetTempY = cameraTransform.position.y;
				offsetTempZ = cameraTransform.position.z;
				// The overhead target keeps the current x/z but is clamped one unit inside the pan
				// bounds. That way the pan check does not undo the first drag after returning.
				if (cameraTransform.position.x > 100.0f) 
				{
					toGlobalX = 99.0f;
				}
				else if (cameraTransform.position.x < -190.0f) 
				{
					toGlobalX = -189.0f;
				}
				else {
					toGlobalX = cameraTransform.position.x;
				}
				if (cameraTransform.position.z > 180.0f) 
				{
					toGlobalZ = 179.0f;
				}
				else if (cameraTransform.position.z < -120.0f) 
				{
					toGlobalZ = -119.0f;
				}
				else 
				{
					toGlobalZ = cameraTransform.position.z;
				}
				toGlobalInitial2 = false;
			}
			cameraTransform.position = new Vector3 (Mathf.Lerp (offsetTempX, toGlobalX, Time.time - lerpTime), Mathf.Lerp (offsetTempY, 35.0f, Time.time - lerpTime), Mathf.Lerp (offsetTempZ, toGlobalZ, Time.time - lerpTime));
		}

		// Any HP drop shows the damage overlay. Restarting the coroutine keeps it up until 0.2 s
		// after the latest hit.
		if (playerState && soldierControlled) 
		{
			if (playerState.hp < playerHpCurrent) 
			{
				damagedUI.SetActive (true);
				StopCoroutine ("DamagedUIDisable");
				StartCoroutine ("DamagedUIDisable");
			}
			playerHpCurrent = playerState.hp;
		}
	}
		
	/// <summary>
	/// Spawns the player's soldier with the chosen gun. baseCheck and tunnelControl are read as
	/// parallel arrays, so a Human base at index i spawns at tunnel i's targetPos; with none, it
	/// spawns at originalSpawnPos. The host spawns the UnitSync itself and mirrors each field to
	/// clients through an Rpc, while a client asks the server and allows one second before taking
	/// control.
	/// </summary>
	public void SoldierControl(string selectedGun)
	{
		for (int i = 0; i < AISystem.aiSystemSript.aiMain.baseCheck.Length; i++) 
		{
			if (AISystem.aiSystemSript.aiMain.baseCheck [i].camp == "Human") 
			{
				tunnelList.Add (AISystem.aiSystemSript.aiMain.tunnelControl [i]);
			}
		}
		randomValue = Random.Range (0, tunnelList.Count);
		if (tunnelList.Count > 0) 
		{
			spawnPos = tunnelList [randomValue].targetPos.position;
		}
		else 
		{
			spawnPos = originalSpawnPos.position;
		}
		tunnelList.Clear ();
		if(isServerCtrl)
		{
			unitObj = Instantiate (unitSync);
			NetworkServer.Spawn (unitObj);
			UnitSync unitSyncTemp = unitObj.GetComponent<UnitSync> ();
			unitSyncTemp.selectedGun = selectedGun;
			unitSyncTemp.startPos = spawnPos;
			unitSyncTemp.RpcSetStartPos (spawnPos);
			unitSyncTemp.isPlayerObj = true;
			unitSyncTemp.RpcTurntoPlayerObj ();
			unitSyncTemp.unitNetID = NetworkPlayerCtrl.networkCtrl.netID;
			unitSyncTemp.RpcSetNetID (NetworkPlayerCtrl.networkCtrl.netID);
			unitSyncTemp.playerName = DataBase.playerName;
			unitSyncTemp.RpcSetPlayerName (DataBase.playerName);
			StartCoroutine (CreatUnitDelay (0.01f));
		}
		else
		{
			NetworkPlayerCtrl.networkCtrl.CmdStartTpsPlayer (selectedGun, spawnPos, DataBase.playerName);
			StartCoroutine (CreatUnitDelay (1.0f));
		}
	}
		
	/// <summary>
	/// Waits for the unit to exist, then turns it from a NavMesh agent into a CharacterController,
	/// shows the soldier HUD and resets both rotations so camera and body start aligned.
	/// </summary>
	IEnumerator CreatUnitDelay(float time)
	{
		yield return new WaitForSeconds (time);
		if (isServerCtrl) 
		{
			player = unitObj.GetComponent<UnitSync> ().obj;
			// On the host the unit's NavMeshObstacle is turned on a moment later; see
			// EnableObstacle.
			StartCoroutine (EnableObstacle ());
		}
		player.GetComponent<NavMeshAgent> ().enabled = false;
		player.GetComponent<CharacterController> ().enabled = true;
		player.GetComponent<CapsuleCollider> ().enabled = false;
		redPoint.SetActive (true);
		if (!DataBase.dataBaseScript.autoFire) 
		{fire.SetActive (true);}
		aim.SetActive (true);
		gun.SetActive (true);
		enemyType.SetActive (true);
		enemyHP.SetActive (true);
		playerHP.SetActive (true);
		controller = player.GetComponent<CharacterController> ();
		animator = player.GetComponent<Animator> ();
		animator.SetFloat("lookDirection", 0.0f);
		playerTransform = player.transform;
		soldierControlled = true;
		hpDisplay = GameObject.Find("/Canvas/SoldierUI/PlayerHP").GetComponent<Text>();
		playerState = player.GetComponent<PlayerState> ();
		playerState.TurnToPlayerControl ();
		playerState.gun.GetComponent<Guns> ().TurnToPlayerControl ();
		player.transform.rotation = Quaternion.identity;
		cameraTransform.rotation = Quaternion.identity;
	}

	/// <summary>
	/// Restarts the shooting state from time 0 so each shot retriggers it even mid-animation.
	/// </summary>
	public void ShootAction()
	{
		animator.Play ("Hu_Shooting", -1, 0.0f);
	}

	/// <summary>
	/// Kicks the camera up by recoil degrees, only while pitch is in the allowed band.
	/// RecoilReturning then lowers it 0.2 degrees every 0.02 s for recoil/0.2 ticks. For example,
	/// recoil 2 gives 10 ticks, which is 2 degrees back.
	/// </summary>
	public void RecoilForce(int recoil)
	{
		recoilSteps = recoil / 0.2f;
		if (cameraTransform.eulerAngles.x <= 60.0f || cameraTransform.eulerAngles.x >= 330.0f) 
		{
			cameraTransform.Rotate (-recoil, 0.0f, 0.0f);
		}
		if (cameraTransform.eulerAngles.x <= 60.0f)
		{
			animator.SetFloat ("lookDirection", -cameraTransform.eulerAngles.x / 60.0f);
		} 
		else if (cameraTransform.eulerAngles.x >= 330.0f) 
		{
			animator.SetFloat ("lookDirection", -(cameraTransform.eulerAngles.x - 360.0f) / 30.0f);
		}
		InvokeRepeating ("RecoilReturning", 0.001f, 0.02f);
	}

	/// <summary>
	/// Stops on the tick where returnLimit reaches recoilSteps, but still rotates on that tick, so
	/// exactly recoilSteps steps run when it is a whole number.
	/// </summary>
	public void RecoilReturning()
	{
		returnLimit++;
		if (returnLimit >= recoilSteps) 
		{
			CancelInvoke ("RecoilReturning");
			returnLimit = 0;
		}
		cameraTransform.Rotate (0.2f, 0.0f, 0.0f);
		// A return step that pushes pitch into 60 to 65 degrees is undone.
		if (cameraTransform.eulerAngles.x > 60.0f) {
			if (cameraTransform.eulerAngles.x < 65.0f) {
				cameraTransform.Rotate (-0.2f, 0.0f, 0.0f);
			}
		}
		if (cameraTransform.eulerAngles.x <= 60.0f)
		{
			animator.SetFloat ("lookDirection", -cameraTransform.eulerAngles.x / 60.0f);
		} 
		else if (cameraTransform.eulerAngles.x >= 330.0f)
		{
			animator.SetFloat ("lookDirection", -(cameraTransform.eulerAngles.x - 360.0f) / 30.0f);
		}
	}

	/// <summary>
	/// Casts a ray 40 units from the screen centre against all layers. A body hit (tag Enemy) or a
	/// head hit (tag HeadCollider, read through its enemy) shows that enemy's HP and localized
	/// type; anything else hides the readout.
	/// </summary>
	void UIDisplay()
	{
		if (soldierControlled) 
		{
			hpCheck = Camera.main.ScreenPointToRay (new Vector3 (Screen.width * 0.5f, Screen.height * 0.5f, 0));
			if (Physics.Raycast (hpCheck, out hitHP, 40.0f)) 
			{
				if (hitHP.collider.CompareTag ("Enemy")) 
				{
					enemyHpDisplay.enabled = true;
					enemyHpDisplay.text = hitHP.collider.GetComponent<EnemyState>().hp.ToString();
					enemyHpImage.enabled = true;
					enemyTypeDisplay.enabled = true;
					if(hitHP.collider.GetComponent<EnemyState>().enemyType == EnemyState.EnemyType.Normal)
					{
						if (DataBase.dataBaseScript.language == 0) {
							enemyTypeDisplay.text = "Mutant";
						} else if (DataBase.dataBaseScript.language == 1) {
							enemyTypeDisplay.text = "突变体";
						}
					}
					else if(hitHP.collider.GetComponent<EnemyState>().enemyType == EnemyState.EnemyType.Mucus)
					{
						if (DataBase.dataBaseScript.language == 0) {
							enemyTypeDisplay.text = "Hunter";
						} else if (DataBase.dataBaseScript.language == 1) {
							enemyTypeDisplay.text = "猎人";
						}
					}
					else if(hitHP.collider.GetComponent<EnemyState>().enemyType == EnemyState.EnemyType.Titan)
					{
						if (DataBase.dataBaseScript.language == 0) {
							enemyTypeDisplay.text = "Crusher";
						} else if (DataBase.dataBaseScript.language == 1) {
							enemyTypeDisplay.text = "粉碎者";
						}
					}
				}
				else if (hitHP.collider.CompareTag ("HeadCollider")) 
				{
					enemyHpDisplay.enabled = true;
					enemyHpDisplay.text = hitHP.collider.GetComponent<HeadCollider>().enemy.GetComponent<EnemyState>().hp.ToString();
					enemyHpImage.enabled = true;
					enemyTypeDisplay.enabled = true;
					if(hitHP.collider.GetComponent<HeadCollider>().enemy.GetComponent<EnemyState>().enemyType == EnemyState.EnemyType.Normal)
					{
						if (DataBase.dataBaseScript.language == 0) {
							enemyTypeDisplay.text = "Mutant";
						} else if (DataBase.dataBaseScript.language == 1) {
							enemyTypeDisplay.text = "突变体";
						}
					}
					else if(hitHP.collider.GetComponent<HeadCollider>().enemy.GetComponent<EnemyState>().enemyType == EnemyState.EnemyType.Mucus)
					{
						if (DataBase.dataBaseScript.language == 0) {
							enemyTypeDisplay.text = "Hunter";
						} else if (DataBase.dataBaseScript.language == 1) {
							enemyTypeDisplay.text = "猎人";
						}
					}
					else if(hitHP.collider.GetComponent<HeadCollider>().enemy.GetComponent<EnemyState>().enemyType == EnemyState.EnemyType.Titan)
					{
						if (DataBase.dataBaseScript.language == 0) {
							enemyTypeDisplay.text = "Crusher";
						} else if (DataBase.dataBaseScript.language == 1) {
							enemyTypeDisplay.text = "粉碎者";
						}
					}
				} 
				else 
				{
					enemyHpDisplay.enabled = false;
					enemyHpImage.enabled = false;
					enemyTypeDisplay.enabled = false;
				}
			}
			else 
			{
				enemyHpDisplay.enabled = false;
				enemyHpImage.enabled = false;
				enemyTypeDisplay.enabled = false;
			}
		}
	}

	/// <summary>
	/// Also sets fireTouched, which stops the movement touch from moving the unit while firing.
	/// </summary>
	public void Fire()
	{
		fired = true;
		fireTouch = true;
		fireTouched = true;
	}

	public void StopFire()
	{
		fired = false;
		fireTouch = false;
		fireTouched = false;
	}

	public void Reload()
	{
		if (!reload) 
		{
			reload = true;
		}
	}

	public void ReloadAnim()
	{
		animator.SetBool ("huReload", true);
	}

	public void ReloadAnimStop()
	{
		animator.SetBool ("huReload", false);
	}

	/// <summary>
	/// Hands the living unit back to AI: it gets its capsule collider back, loses the
	/// CharacterController and obstacle, and both state and gun switch to AI control. The camera is
	/// left where it is.
	/// </summary>
	public void ExitControl()
	{
		soldierControlled = false;
		redPoint.SetActive (false);
		fire.SetActive (false);
		aim.SetActive (false);
		gun.SetActive (false);
		enemyType.SetActive (false);
		enemyHP.SetActive (false);
		playerHP.SetActive (false);
		mucusedUI.SetActive (false);
		player.GetComponent<CharacterController> ().enabled = false;
		player.GetComponent<CapsuleCollider> ().enabled = true;
		player.GetComponent<NavMeshObstacle> ().enabled = false;
		player.GetComponent<PlayerState> ().TurnToAIControl ();
		player.GetComponent<PlayerState>().gun.GetComponent<Guns> ().TurnToAIControl ();
		fired = false;
		fireTouch = false;
	}

	/// <summary>
	/// Used after death: it hides the soldier HUD and resets aiming and sniper state, but does not
	/// touch the unit's components.
	/// </summary>
	public void DeadExitControl()
	{
		soldierControlled = false;
		redPoint.SetActive (false);
		fire.SetActive (false);
		aim.SetActive (false);
		gun.SetActive (false);
		enemyType.SetActive (false);
		enemyHP.SetActive (false);
		playerHP.SetActive (false);
		mucusedUI.SetActive (false);
		cameraCollider.AimInital ();
		isSniper = false;
		fired = false;
		fireTouch = false;
	}

	/// <summary>
	/// The 0.01 s delay holds the obstacle back until after CreatUnitDelay has disabled the
	/// NavMeshAgent.
	/// </summary>
	IEnumerator EnableObstacle()
	{
		yield return new WaitForSeconds (0.01f);
		player.GetComponent<NavMeshObstacle> ().enabled = true;
	}

	/// <summary>
	/// Toggles follow view. Entering requires a selected group and starts the two-phase transition,
	/// polls the group every 0.1 s and hides the group markers. Leaving starts GlobalCoroutine.
	/// During a transition, calls do nothing.
	/// </summary>
	public void StartDetailControl()
	{
		if (DataBase.groupData && !detailInitializing && !detailControl) 
		{
			toDetailControl1 = true;
			detailInitializing = true;
			RenderSettings.fogEndDistance = 50.0f;
			StartCoroutine ("DetailCoroutine");
			InvokeRepeating ("FollowUpdate", 0.001f, 0.1f);
			DataBase.groupHuTargetOff = true;
			for (int i = 0; i < groupUIDisplay.pool.Count; i++) 
			{
				groupUIDisplay.pool [i].GetComponent<Image> ().enabled = false;
				groupUIDisplay.pool [i].GetComponent<Button> ().enabled = false;
				groupUIDisplay.pool [i].transform.FindChild ("Text").gameObject.SetActive (false);
			}
		}
		else if (!detailInitializing && detailControl) 
		{
			detailControl = false;
			detailControling = false;
			toGlobalControl1 = true;
			detailInitializing = true;
			CancelInvoke ("FollowUpdate");
			RenderSettings.fogEndDistance = 80.0f;
			StartCoroutine ("GlobalCoroutine");
		}
	}

	/// <summary>
	/// Each phase waits 1.1 s, just longer than the one-second lerp, so each lerp reaches its
	/// target before the next phase starts.
	/// </summary>
	IEnumerator DetailCoroutine()
	{
		yield return new WaitForSeconds (1.1f);
		toDetailControl1 = false;
		toDetailControl2 = true;
		yield return new WaitForSeconds (1.1f);
		toDetailControl2 = false;
		toDetailInitial1 = true;
		toDetailInitial2 = true;
		detailControling = true;
		cmdMoveEnable = true;
		detailInitializing = false;
	}

	/// <summary>
	/// Snaps rotation at the end of phase 1 and position at the end of phase 2 to the exact
	/// targets. Then it restores full culling and the group markers and re-enables commander input.
	/// </summary>
	IEnumerator GlobalCoroutine()
	{
		yield return new WaitForSeconds (1.1f);
		toGlobalControl1 = false;
		toGlobalControl2 = true;
		cameraTransform.eulerAngles = new Vector3 (60, 0, 0);
		cameraComponent.cullingMask = -4097;
		yield return new WaitForSeconds (1.1f);
		toGlobalControl2 = false;
		toGlobalInitial1 = true;
		toGlobalInitial2 = true;
		cameraTransform.position = new Vector3 (toGlobalX, 35.0f, toGlobalZ);
		cameraComponent.cullingMask = -1;
		DataBase.groupHuTargetOff = false;
		for (int i = 0; i < groupUIDisplay.pool.Count; i++)
		{
			groupUIDisplay.pool [i].GetComponent<Image> ().enabled = true;
			groupUIDisplay.pool [i].GetComponent<Button> ().enabled = true;
			groupUIDisplay.pool [i].transform.FindChild ("Text").gameObject.SetActive (true);
		}
		cmdMoveEnable = true;
		detailInitializing = false;
	}

	/// <summary>
	/// Keeps following the group's current first unit. If the group is gone or empty, calling
	/// StartDetailControl leaves follow view, unless a transition is running.
	/// </summary>
	void FollowUpdate()
	{
		if (isServerCtrl) 
		{
			if (DataBase.groupData && DataBase.groupData.group.Count > 0) 
			{
				if (detailControling) 
				{
					playerTransform = DataBase.groupData.group [0].transform;
				}
			} 
			else 
			{
				StartDetailControl ();
			}
		}
		else 
		{
			if (DataBase.groupData && DataBase.groupData.gCount > 0) 
			{
				if (detailControling) 
				{
					playerTransform = DataBase.groupData.unitSimTrans;
				}
			} 
			else 
			{
				StartDetailControl ();
			}
		}
	}

	/// <summary>
	/// The 0.1 s delay in ExitDelay comes before the host or client is stopped.
	/// </summary>
	public void Exit()
	{
		if (!haveExited) 
		{
			haveExited = true;
			StartCoroutine ("ExitDelay");
		}
	}

	public void ExitBack()
	{
		exit.SetActive (false);
	}

	IEnumerator ExitDelay()
	{
		yield return new WaitForSeconds (0.1f);
		if(isServerCtrl)
		{
			NetworkManager.singleton.StopHost();
		}
		else 
		{
			NetworkManager.singleton.StopClient();
		}
	}

	/// <summary>
	/// Throws a grenade only when the item slot is "Grenade" and a soldier exists. The host spawns
	/// and fills a GrenadeSync, and a client sends the same data with false as the last argument.
	/// The grenade count goes down and grenadeTemp goes up.
	/// </summary>
	public void Item01()
	{
		if ((dataBase.GetComponent<DataBase> ().item01 == "Grenade") && player) 
		{
			if (isServerCtrl) 
			{
				GrenadeSync grenadeSyncTemp = Instantiate (grenadeSync).GetComponent<GrenadeSync> ();
				NetworkServer.Spawn (grenadeSyncTemp.gameObject);
				grenadeSyncTemp.RpcReciveServerType (GrenadeSync.GrenadeType.Grenade);
				grenadeSyncTemp.startPos = player.GetComponent <PlayerState> ().grenadePoint.position;
				// startRot receives the camera's forward direction scaled by 60, a vector rather
				// than a rotation.
				grenadeSyncTemp.startRot = cameraTransform.TransformDirection (Vector3.forward) * 60.0f;
				grenadeSyncTemp.cameraPos = cameraTransform.position;
				grenadeSyncTemp.cameraRot = cameraTransform.rotation;
			}
			else 
			{
				NetworkPlayerCtrl.networkCtrl.CmdClientThrowGrenade (player.GetComponent <PlayerState> ().grenadePoint.position, cameraTransform.TransformDirection (Vector3.forward) * 60.0f, cameraTransform.position, cameraTransform.rotation, false);
			}
			animator.Play("Hu_Throw", -1, 0.0f);
			dataBase.GetComponent<DataBase> ().grenade--;
			dataBase.GetComponent<DataBase> ().grenadeTemp++;
			gunSelect.ItemRefresh ();
		}
	}

	/// <summary>
	/// Same flow as Item01 for the "lnGrenade" slot, sending InGrenade on the host and true as the
	/// client's last argument.
	/// </summary>
	public void Item02()
	{
		if ((dataBase.GetComponent<DataBase> ().item02 == "lnGrenade") && player) 
		{
			if (isServerCtrl) 
			{
				GrenadeSync grenadeSyncTemp = Instantiate (grenadeSync).GetComponent<GrenadeSync> ();
				NetworkServer.Spawn (grenadeSyncTemp.gameObject);
				grenadeSyncTemp.RpcReciveServerType (GrenadeSync.GrenadeType.InGrenade);
				grenadeSyncTemp.startPos = player.GetComponent <PlayerState> ().grenadePoint.position;
				grenadeSyncTemp.startRot = cameraTransform.TransformDirection (Vector3.forward) * 60.0f;
				grenadeSyncTemp.cameraPos = cameraTransform.position;
				grenadeSyncTemp.cameraRot = cameraTransform.rotation;
			}
			else 
			{
				NetworkPlayerCtrl.networkCtrl.CmdClientThrowGrenade (player.GetComponent <PlayerState> ().grenadePoint.position, cameraTransform.TransformDirection (Vector3.forward) * 60.0f, cameraTransform.position, cameraTransform.rotation, true);
			}
			animator.Play("Hu_Throw", -1, 0.0f);
			dataBase.GetComponent<DataBase> ().inGrenade--;
			dataBase.GetComponent<DataBase> ().inGrenadeTemp++;
			gunSelect.ItemRefresh ();
		}
	}
		
	public void Unselected()
	{
		DataBase.groupData = null;
		groupCtrlUI.SetActive (false);
		consoleUI.SetActive (true);
	}

	/// <summary>
	/// The host writes the flag on each unit and on the group. A client asks the server. Both
	/// update the label at once without waiting for confirmation.
	/// </summary>
	public void GroupAIOn()
	{
		if (DataBase.groupData) 
		{
			if (isServerCtrl) 
			{
				for (int i = 0; i < DataBase.groupData.group.Count; i++) 
				{
					DataBase.groupData.group [i].GetComponent<PlayerState> ().groupAIEnabled = true;
				}
				DataBase.groupData.groupAI = true;
				if (DataBase.dataBaseScript.language == 0) {
					groupAIText.GetComponent<Text> ().text = "AI:    <color=#00ff00ff>On</color>";
				} else if (DataBase.dataBaseScript.language == 1) {
					groupAIText.GetComponent<Text> ().text = "AI:    <color=#00ff00ff>开</color>";
				}
			}
			else 
			{
				NetworkPlayerCtrl.networkCtrl.CmdClientChangeGroupAI (DataBase.groupData.gameObject.name, true);
				if (DataBase.dataBaseScript.language == 0) {
					groupAIText.GetComponent<Text> ().text = "AI:    <color=#00ff00ff>On</color>";
				} else if (DataBase.dataBaseScript.language == 1) {
					groupAIText.GetComponent<Text> ().text = "AI:    <color=#00ff00ff>开</color>";
				}
			}
		}
	}

	public void GroupAIOff()
	{
		if (DataBase.groupData) 
		{
			if (isServerCtrl) 
			{
				for (int i = 0; i < DataBase.groupData.group.Count; i++) 
				{
					DataBase.groupData.group [i].GetComponent<PlayerState> ().groupAIEnabled = false;
				}
				DataBase.groupData.groupAI = false;
				if (DataBase.dataBaseScript.language == 0) {
					groupAIText.GetComponent<Text> ().text = "AI:    <color=#ff0000ff>Off</color>";
				} else if (DataBase.dataBaseScript.language == 1) {
					groupAIText.GetComponent<Text> ().text = "AI:    <color=#ff0000ff>关</color>";
				}
			}
			else 
			{
				NetworkPlayerCtrl.networkCtrl.CmdClientChangeGroupAI (DataBase.groupData.gameObject.name, false);
				if (DataBase.dataBaseScript.language == 0) {
					groupAIText.GetComponent<Text> ().text = "AI:    <color=#ff0000ff>Off</color>";
				} else if (DataBase.dataBaseScript.language == 1) {
					groupAIText.GetComponent<Text> ().text = "AI:    <color=#ff0000ff>关</color>";
				}
			}
		}
	}

	/// <summary>
	/// Client only: each value is sent when it changes by more than its threshold (0.1 units of
	/// position, 5 degrees of rotation, 0.1 lookDirection) or when a walk bool flips. This avoids
	/// sending a command every frame.
	/// </summary>
	void ClientPlayerInfoSendToServer()
	{
		if (!isServerCtrl) 
		{
			if (Vector3.Distance (playerTransform.position, unitPos) > 0.1f) 
			{
				unitPos = playerTransform.position;
				NetworkPlayerCtrl.networkCtrl.CmdClientPlayerSyncPos (unitPos);
			}
			if (Quaternion.Angle (playerTransform.rotation, unitRot) > 5.0f)
			{
				unitRot = playerTransform.rotation;
				NetworkPlayerCtrl.networkCtrl.CmdClientPlayerSyncRot (unitRot);
			}
			if (Mathf.Abs(animator.GetFloat ("lookDirection") - animLookDir) > 0.1f)
			{
				animLookDir = animator.GetFloat ("lookDirection");
				NetworkPlayerCtrl.networkCtrl.CmdClientPlayerSyncLD (animLookDir);
			}
			if (animator.GetBool ("walk") != animWalk) 
			{
				animWalk = animator.GetBool ("walk");
				NetworkPlayerCtrl.networkCtrl.CmdClientPlayerSyncW (animWalk);
			}
			if (animator.GetBool ("walkLeft") != animWalkLeft) 
			{
				animWalkLeft = animator.GetBool ("walkLeft");
				NetworkPlayerCtrl.networkCtrl.CmdClientPlayerSyncWL (animWalkLeft);
			}
			if (animator.GetBool ("walkRight") != animWalkRight) 
			{
				animWalkRight = animator.GetBool ("walkRight");
				NetworkPlayerCtrl.networkCtrl.CmdClientPlayerSyncWR (animWalkRight);
			}
			if (animator.GetBool ("walkBack") != animWalkBack) 
			{
				animWalkBack = animator.GetBool ("walkBack");
				NetworkPlayerCtrl.networkCtrl.CmdClientPlayerSyncWB (animWalkBack);
			}
		}
	}

	/// <summary>
	/// Spawns a UMP45 unit at the original spawn point on the host, then DestoryUnit recycles and
	/// destroys it two seconds later.
	/// </summary>
	public void ServerFirstCreatUnit()
	{
		unitObj = Instantiate (unitSync);
		NetworkServer.Spawn (unitObj);
		firstUnitSync = unitObj.GetComponent<UnitSync> ();
		firstUnitSync.selectedGun = "UMP45";
		firstUnitSync.startPos = originalSpawnPos.position;
		firstUnitSync.RpcSetStartPos (originalSpawnPos.position);
		firstUnitSync.unitNetID = NetworkPlayerCtrl.networkCtrl.netID;
		firstUnitSync.RpcSetNetID (NetworkPlayerCtrl.networkCtrl.netID);
		StartCoroutine (DestoryUnit ());
	}

	IEnumerator DestoryUnit()
	{
		yield return new WaitForSeconds (2.0f);
		firstUnitSync.playerState.FirstUnitRecycle ();
		firstUnitSync.FirstDestory ();
	}

	IEnumerator DamagedUIDisable()
	{
		yield return new WaitForSeconds (0.2f);
		damagedUI.SetActive (false);
	}

	public void MucusUIEnable()
	{
		mucusedUI.SetActive (true);
	}

	public void MucusUIDisable()
	{
		mucusedUI.SetActive (false);
	}
}
