/*
 * Chase camera that stays 8 units behind the player's helicopter on the horizontal plane and 2.5
 * units above it. At first it eases toward that point each physics step; once within 0.01 it snaps
 * there every step and sets the play state to start. Each step it also turns smoothly toward the
 * helicopter.
 */
using UnityEngine;

public class HeliCamera : MonoBehaviour {
	float speed;
	Transform playerHeli;
	float relCameraDistXZPlane;
	float relCameraDistYAxis;
	bool readyToFollow;
	Helper h;
	Environment environment;
	
	void Awake() {
		h = Helper.Instance;
		speed = 10.0f;
		playerHeli = h.FindPlayerHelicopter().transform;
		relCameraDistXZPlane = 8;
		relCameraDistYAxis = 2.5f;
		readyToFollow = false;
		environment = GameObject.Find("Environment").GetComponent<Environment>();
	}

	void FixedUpdate() {
		//---assert camera position...
		Vector3 camToPlayerDir = -playerHeli.forward;
		// Flattening the backward direction keeps the offset fixed as the helicopter pitches.
		camToPlayerDir.y = 0;
		camToPlayerDir = camToPlayerDir.normalized * relCameraDistXZPlane + new Vector3(0, relCameraDistYAxis, 0);
		Vector3 camPos = playerHeli.position + camToPlayerDir;
		//---if not ready to follow, lerp to the target position until close enough...
		if(readyToFollow)
		{	transform.position = camPos;	}
		else
		{
			float distLeft;
			// Each step covers a share of the remaining distance, 3·deltaTime of it.
			transform.position = Vector3.Lerp(transform.position, camPos, 3f * Time.deltaTime);
			distLeft = (camPos - transform.position).magnitude;
			if(distLeft < 0.01f)	//---if close enough, then ready to follow...
			{
				readyToFollow = true;
				environment.playState = PlayState.start;
			}
		}
		//---aim camera...
		SmoothLookAt();
	}
	void SmoothLookAt() {
		Vector3 lookDirection = playerHeli.position - transform.position;
		Quaternion rotation = Quaternion.LookRotation(lookDirection, Vector3.up);
		transform.rotation = Quaternion.Lerp(transform.rotation, rotation, speed * Time.deltaTime);
	}	//--function SmoothLookAt...
}
