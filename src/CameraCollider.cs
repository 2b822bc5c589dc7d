/*
 * Keeps a third-person camera from passing through geometry and sets fire from what the screen
 * centre hits. Each frame, Update tests three shifted lines from target to camera and snaps the
 * camera to any hit point. When nothing blocks and the camera is closer than cameraDistance, it
 * eases the camera back out. It then sets PlayerControl.fired from a raycast through the screen
 * centre. Aim turns zoom on or off, and AimInital only turns it off.
 */
using UnityEngine;

public class CameraCollider : MonoBehaviour
{
	public GameObject sniperAimUI;
	public Transform cameraTransform;
	public Transform targetTransform;
	public float cameraDistance = 1.3f;

	Vector3 zoomDirection;
	RaycastHit hit;
	RaycastHit hit2;

	int i;

	bool hitted;
	bool aimming;

	Ray ray;

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		hitted = false;

		// Three probes: shift both transforms right 0.4, then left 0.8 (net left 0.4), then right
		// 0.4 and back 0.4. The back shift is undone after the third probe, so both end where they
		// began apart from hit snaps.
		for (i = 0; i < 3; i ++)
		{
			if (i == 0)
			{
				cameraTransform.position = cameraTransform.position + cameraTransform.TransformDirection (0.4f, 0, 0);
				targetTransform.position = targetTransform.position + targetTransform.TransformDirection (0.4f, 0, 0);
			}
			else if (i == 1)
			{
				cameraTransform.position = cameraTransform.position + cameraTransform.TransformDirection (-0.8f, 0, 0);
				targetTransform.position = targetTransform.position + targetTransform.TransformDirection (-0.8f, 0, 0);
			}
			else
			{
				cameraTransform.position = cameraTransform.position + cameraTransform.TransformDirection (0.4f, 0, -0.4f);
				targetTransform.position = targetTransform.position + targetTransform.TransformDirection (0.4f, 0, -0.4f);
			}
			
			// Layers 8, 9 and 10 are left out of the mask, so only other geometry can block the
			// camera.
			if (Physics.Linecast(targetTransform.position, cameraTransform.position, out hit, ~(1<<10 | 1<<9 | 1<<8)))
			{
				hitted = true;
				cameraTransform.position = hit.point;
			}
			else
			{
				// zoomDirection points from camera to target, so the camera is moved 0.001 away
				// from the target, tested again and then put back; a hit at that spot means the
				// camera touches geometry and also counts as blocked.
				zoomDirection = targetTransform.position - cameraTransform.position;
				zoomDirection = zoomDirection.normalized;
				cameraTransform.position = cameraTransform.position - (zoomDirection * 0.001f);
				
				if (Physics.Linecast(targetTransform.position, cameraTransform.position, out hit, ~(1<<10 | 1<<9 | 1<<8)))
				{
					cameraTransform.position = cameraTransform.position + (zoomDirection * 0.001f);
					hitted = true;
				}
				else
				{
					cameraTransform.position = cameraTransform.position + (zoomDirection * 0.001f);
				} 
			}

			if (i == 2)
			{
				cameraTransform.position = cameraTransform.position + cameraTransform.TransformDirection (0, 0, 0.4f);
				targetTransform.position = targetTransform.position + targetTransform.TransformDirection (0, 0, 0.4f);
			}
		}
		
		// With nothing in the way, each frame moves the camera 30% of a 0.1 step, so 0.03, away
		// from the target until it reaches cameraDistance.
		if (!hitted) 
		{
			zoomDirection = targetTransform.position - cameraTransform.position;
			zoomDirection = zoomDirection.normalized;
			
			if (Vector3.Distance(cameraTransform.position, targetTransform.position) < cameraDistance)
			{
				cameraTransform.position = Vector3.Lerp(cameraTransform.position, cameraTransform.position - (zoomDirection * 0.1f),0.3f);
			}
		}

		// fired is cleared at game end. With autoFire it is set whenever the centre ray hits an
		// Enemy or HeadCollider within 50; without autoFire the same test runs only while not
		// aiming.
		if (GameEnd.endScript.isEnded)
		{
			PlayerControl.fired = false;
		}
		else if (DataBase.dataBaseScript.autoFire)
		{
			if(!PlayerControl.fireTouch && PlayerControl.soldierControlled)
			{
				ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
				
				if(Physics.Raycast(ray, out hit2, 50))
				{
					if(hit2.collider.CompareTag("Enemy")) 
					{
						PlayerControl.fired = true;
					}
					else if(hit2.collider.CompareTag("HeadCollider"))
					{
						PlayerControl.fired = true;
					}
					else
						PlayerControl.fired = false;
				}
				else
					PlayerControl.fired = false;
			}
		}
		else
		{
			if(!aimming && !PlayerControl.fireTouch && PlayerControl.soldierControlled)
			{
				ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
				
				if(Physics.Raycast(ray, out hit2, 50))
				{
					if(hit2.collider.CompareTag("Enemy")) 
					{
						PlayerControl.fired = true;
					}
					else if(hit2.collider.CompareTag("HeadCollider"))
					{
						PlayerControl.fired = true;
					}
					else
						PlayerControl.fired = false;
				}
				else
					PlayerControl.fired = false;
			}
		}
	}

	/// <summary>
	/// Zooming in sets field of view to 30 for snipers and 40 otherwise and cuts sightSpeed to a
	/// fifth. Zooming out restores 60 and multiplies sightSpeed by 5, so a pair of toggles leaves
	/// it unchanged. Snipers also show the scope UI and move fog end and far clip from 50 to 100.
	/// </summary>
	public void Aim()
	{
		if (!aimming) 
		{
			if (PlayerControl.isSniper)
			{
				RenderSettings.fogEndDistance = 100;
				Camera.main.farClipPlane = 100;
				sniperAimUI.SetActive(true);
				Camera.main.fieldOfView = 30;
				aimming = true;
				PlayerControl.fired = false;
				PlayerControl.sightSpeed *= 0.2f ;
				PlayerControl.shakeValue = 0.001f;
			}
			else
			{
				Camera.main.fieldOfView = 40;
				aimming = true;
				PlayerControl.fired = false;
				PlayerControl.sightSpeed *= 0.2f ;
				PlayerControl.shakeValue = 0.001f;
			}


		}
		else 
		{
			if (PlayerControl.isSniper)
			{
				RenderSettings.fogEndDistance = 50;
				Camera.main.farClipPlane = 50;
				sniperAimUI.SetActive(false);
				Camera.main.fieldOfView = 60;
				aimming = false;
				PlayerControl.sightSpeed *= 5f;
				PlayerControl.shakeValue = 0.01f;
			}
			else
			{
				Camera.main.fieldOfView = 60;
				aimming = false;
				PlayerControl.sightSpeed *= 5f;
				PlayerControl.shakeValue = 0.01f;
			}
		}
	}

	/// <summary>
	/// Leaves zoom the same way as Aim's exit branch, and does nothing when not aiming, so
	/// sightSpeed is never multiplied twice.
	/// </summary>
	public void AimInital() 
	{
		if (aimming) 
		{
			if (PlayerControl.isSniper)
			{
				RenderSettings.fogEndDistance = 50;
				Camera.main.farClipPlane = 50;
				sniperAimUI.SetActive(false);
				Camera.main.fieldOfView = 60;
				aimming = false;
				PlayerControl.sightSpeed *= 5f;
				PlayerControl.shakeValue = 0.01f;
			}
			else
			{
				Camera.main.fieldOfView = 60;
				aimming = false;
				PlayerControl.sightSpeed *= 5f;
				PlayerControl.shakeValue = 0.01f;
			}
		}
	}
}
