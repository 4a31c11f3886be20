/*
 * Turns touch, mouse, joystick, accelerometer or arrow-key input into the player helicopter's
 * collective, pedal and cyclic inputs, and draws their on-screen indicators. Collective is a
 * vertical slider whose indicator y maps to 0..1, pedal a horizontal slider mapped to -1..1 around
 * its middle, and cyclic a two-axis value shown as a bar and end marker on a round scale beside a
 * velocity arrow and km/h text. Awake sets out all pixel layout from the screen size and grid,
 * then starts a coroutine that picks the cyclic source. Each Update reads input, writes the
 * helicopter's inp fields and refreshes the indicators. A double tap on the collective scale
 * switches an automatic collective on or off.
 */
using UnityEngine;
using System.Collections;

public class GLevelInput : MonoBehaviour {
	//---scale textures...
	GUITexture collInpScaleTexr, pedlInpScaleTexr;
	//---indicator textures...
	GUITexture collInpIndTexr, pedlInpIndTexr;
	Texture2D collInpIndTxr2d, collInpIndTxr2dAuto;
	/// <summary>
	/// Collective indicator y range; inpToCiiPosFact is 1 over its length, turning an offset from
	/// the minimum into 0..1.
	/// </summary>
	float collInpIndPosYMin, collInpIndPosYMax;
	float inpToCiiPosFact, ciiHeightHalf;
	float pedlInpIndPosXMin, pedlInpIndPosXMax;
	Vector2 pedlInpIndSize;
	float inpToPiiPosFact, piiPosXZero, piiWidthHalf;
	//---indicator rotatableGuiItem...
	RotatableGuiItem cyclicInpScaleRgi, cyclicInpIndEndRgi, cyclicInpIndBarRgi;
	RotatableGuiItem velIndRgi;
	float velIndRgiHeightMax;
	Rect cyclicInpRect;
	GUIText cyclicInpGuiText;
	float inpCyclicFord, inpCyclicRigt;
	float pixelToCyclInputR, pixelToHeliKmphR;
	//---input...
	float calbnAccnY2;
	AxisInpSrc dsAxisInpSrc;
	AxisInpSrc useAxisInpSrc;
	float cycInpChngRateWhilKeyPrsd;
	//---variables...
	bool showRgi;
	bool isCollInpAuto;
	bool passedStartInpOfAuto;
	float timeCisTexrTap;
	//---references...
	Helper h;
	MouseTouch mt;
	DataStorage ds;
	Environment environment;
	GLevelGUI glGui;
	Helicopter playerHeli;

	void Awake() {
		h = Helper.Instance;
		mt = MouseTouch.Instance;
		ds = DataStorage.Instance;

		collInpScaleTexr = transform.Find("Collective/Scale").GetComponent<GUITexture>();
		collInpIndTexr = transform.Find("Collective/Ind").GetComponent<GUITexture>();
		pedlInpScaleTexr = transform.Find("Pedal/Scale").GetComponent<GUITexture>();
		pedlInpIndTexr = transform.Find("Pedal/Ind").GetComponent<GUITexture>();
		collInpIndTxr2d = Resources.Load("Textures/collective_ind") as Texture2D;
		collInpIndTxr2dAuto = Resources.Load("Textures/collective_ind_learn") as Texture2D;
		environment = GameObject.Find("Environment").GetComponent<Environment>();
		glGui = GameObject.Find("GUI").GetComponent<GLevelGUI>();
		playerHeli = h.FindPlayerHelicopter().GetComponent<Helicopter>();
		Vector2 cisMarginTopRight = new Vector2(h.gridToPixel(10), h.gridToPixel(10));
		Vector2 ciiSize = new Vector2(h.gridToPixel(30), h.gridToPixel(105));
		Vector2 cisSize = new Vector2(h.gridToPixel(40), h.gridToPixel(300));
		Vector2 cisSizeRot = new Vector2(h.gridToPixel(40), h.gridToPixel(320));
		pedlInpIndSize = new Vector2(h.gridToPixel(71), h.gridToPixel(30));
		Vector2 pisSize = new Vector2(h.gridToPixel(300), h.gridToPixel(40));
		Vector2 pisSizeRot = new Vector2(h.gridToPixel(320), h.gridToPixel(40));
		//---adjust input vertex...
		collInpIndPosYMin = (Screen.height - cisSize.y - ciiSize.y)/ 2.0f;
		collInpIndPosYMax = collInpIndPosYMin + cisSize.y;
		inpToCiiPosFact = 1.0f/ (collInpIndPosYMax - collInpIndPosYMin);
		// The pedal range is pisSize.x long; inpToPiiPosFact is 2 over it, so offsets from the
		// midpoint piiPosXZero map to -1..1.
		pedlInpIndPosXMin = Screen.width - cisMarginTopRight.x - pisSize.x - pedlInpIndSize.x/2;
		pedlInpIndPosXMax = pedlInpIndPosXMin + pisSize.x;
		inpToPiiPosFact = 2.0f/ (pedlInpIndPosXMax - pedlInpIndPosXMin);
		piiPosXZero = (pedlInpIndPosXMax + pedlInpIndPosXMin)/ 2;
		// The scale textures use the Rot sizes, 20 grid units longer than the indicator's travel.
		collInpScaleTexr.pixelInset = new Rect(0, (Screen.height - cisSizeRot.y)/2, cisSizeRot.x, cisSizeRot.y);
		collInpIndTexr.pixelInset = new Rect(
			collInpScaleTexr.pixelInset.x + (collInpScaleTexr.pixelInset.width - ciiSize.x)/2, 
			collInpIndPosYMin, 
			ciiSize.x, 
			ciiSize.y
		);
		// Half sizes centre the indicator on the pointer: a touch at y places the indicator at y
		// minus half its height.
		ciiHeightHalf = collInpIndTexr.pixelInset.height/ 2;
		pedlInpScaleTexr.pixelInset = new Rect(
			Screen.width - cisMarginTopRight.x - (pisSize.x + pisSizeRot.x)/ 2,
			0,
			pisSizeRot.x,
			pisSizeRot.y
		);
		pedlInpIndTexr.pixelInset = new Rect(
			piiPosXZero,
			pedlInpScaleTexr.pixelInset.y + (pedlInpScaleTexr.pixelInset.height - pedlInpIndSize.y)/ 2,
			pedlInpIndSize.x,
			pedlInpIndSize.y
		);
		piiWidthHalf = pedlInpIndTexr.pixelInset.width/ 2;
		//---cyclicInpRgi...
		cyclicInpScaleRgi = transform.Find("Cyclic/Scale").GetComponent<RotatableGuiItem>();
		cyclicInpIndEndRgi = transform.Find("Cyclic/IndEnd").GetComponent<RotatableGuiItem>();
		cyclicInpIndBarRgi = transform.Find("Cyclic/IndBar").GetComponent<RotatableGuiItem>();
		velIndRgi = transform.Find("Cyclic/VelInd").GetComponent<RotatableGuiItem>();
		cyclicInpGuiText = transform.Find("Cyclic/GuiText").guiText;
		cyclicInpScaleRgi.width = h.gridToPixel(80f);
		cyclicInpScaleRgi.height = cyclicInpScaleRgi.width;
		cyclicInpScaleRgi.x = h.gridToPixel(h.GridSize.x - 5) - cyclicInpScaleRgi.width/2;
		cyclicInpScaleRgi.y = h.gridToPixel(h.GridSize.y - 70) - cyclicInpScaleRgi.height/2;
		cyclicInpIndEndRgi.width = h.gridToPixel(10f);
		cyclicInpIndEndRgi.height = cyclicInpIndEndRgi.width;
		cyclicInpIndBarRgi.width = h.gridToPixel(2f);
		cyclicInpIndBarRgi.x = cyclicInpScaleRgi.x;
		cyclicInpIndBarRgi.y = cyclicInpScaleRgi.y;
		cyclicInpIndBarRgi.pivotY = 0;
		velIndRgiHeightMax = h.gridToPixel(100f);
		velIndRgi.width = h.gridToPixel(3f);
		velIndRgi.x = cyclicInpScaleRgi.x;
		velIndRgi.y = cyclicInpScaleRgi.y;
		velIndRgi.pivotY = 0;
		// Screen rectangle of the round cyclic scale, used to catch taps that recalibrate the
		// accelerometer.
		cyclicInpRect = new Rect(
			cyclicInpScaleRgi.x - cyclicInpScaleRgi.width/2,
			cyclicInpScaleRgi.y - cyclicInpScaleRgi.height/2,
			cyclicInpScaleRgi.width,
			cyclicInpScaleRgi.height
		);
		cyclicInpGuiText.pixelOffset = new Vector2(
			cyclicInpScaleRgi.x + cyclicInpScaleRgi.width/2 - h.gridToPixel(3f),
			cyclicInpScaleRgi.y - cyclicInpScaleRgi.height/2 + h.gridToPixel(3f)
		);
		cyclicInpGuiText.fontSize = h.gridToPixel(12f);
		UpdViewForAndroid();
		//---variables...
		inpCyclicFord = 0;
		inpCyclicRigt = 0;
		// Pixels per unit of cyclic input: full deflection reaches one grid unit inside the scale
		// edge, and 250 km/h reaches the same radius on the velocity arrow.
		pixelToCyclInputR = cyclicInpScaleRgi.width/2 - h.gridToPixel(1f);
		pixelToHeliKmphR = pixelToCyclInputR/ 250.0f;
		// calbnAccnY2 is the accelerometer zero, reset by a tap on the cyclic scale.
		calbnAccnY2 = 0.0f;
		dsAxisInpSrc = ds.AxisInpSource;
		// StartCoroutine runs the coroutine up to its first yield at once, so this default is
		// replaced before any Update.
		useAxisInpSrc = AxisInpSrc.accelerometer;
		cycInpChngRateWhilKeyPrsd = 1.0f;
		showRgi = true;
		isCollInpAuto = false;
		passedStartInpOfAuto = false;
		timeCisTexrTap = 0;
		//---start working...
		StartCoroutine(UpdUseAxisInpSrc());
	}
	
	public bool ShowRgi {
		get { return showRgi; }
		set { showRgi = value; }
	}
	public Rect CyclicInpRect {
		get { return cyclicInpRect; }
	}
	public GUITexture PedlInpScaleTexr {
		get { return pedlInpScaleTexr; }
	}
	public GUITexture PedlInpIndTexr {
		get { return pedlInpIndTexr; }
	}
	public GUITexture CollInpIndTexr {
		get { return collInpIndTexr; }
	}

	void Update() {
		// The slider textures are switched on the first frame the play state is fly.
		if(collInpScaleTexr.enabled == false && environment.playState == PlayState.fly) {
			EnableInpTexrs();
		}
		float pedlInpIndPosX;
		float collInpIndPosY;
		// While flying the pedal returns to the middle each frame unless held, and the collective
		// keeps its last position or follows the automatic value.
		if(playerHeli.EngineOn && playerHeli.ControlOn) {
			pedlInpIndPosX = piiPosXZero;
			collInpIndPosY = isCollInpAuto ? CalcCiiPosYAuto() : collInpIndTexr.pixelInset.y;
			// Pointer input is ignored while any popup is open.
			if(glGui.CurrPopupType == GlPopupType.none) {
				if(SystemInfo.deviceType == DeviceType.Handheld) {
					// For each touch: one beginning on the collective scale counts as a tap, and
					// one moving or resting sets its position clamped to the range; a resting or
					// moving touch on the pedal scale sets the pedal; a new touch inside the
					// cyclic scale, with the accelerometer in use, stores the current tilt as the
					// new zero.
					foreach(Touch touch in Input.touches) {
						if(mt.isTouchOnTexr(touch, collInpScaleTexr)) {
							if(touch.phase == TouchPhase.Began) {
								OnCisTexrTapped();
							} else if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
								collInpIndPosY = h.saturateValue(touch.position.y - ciiHeightHalf, collInpIndPosYMin, collInpIndPosYMax);
							}
						} else if(mt.isTouchOnTexr(touch, pedlInpScaleTexr) && 
							(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)) {
							pedlInpIndPosX = h.saturateValue(touch.position.x - piiWidthHalf, pedlInpIndPosXMin, pedlInpIndPosXMax);
						} else if(useAxisInpSrc == AxisInpSrc.accelerometer && touch.phase == TouchPhase.Began && mt.IsTouchInRect(touch, cyclicInpRect)) {
							calbnAccnY2 = calcAccnY2FromAccnYZ(Input.acceleration.y, Input.acceleration.z);
						}
					}
				} else if(mt.isMouseOnTexr(collInpScaleTexr)) {
					if(mt.MousePhase == TouchPhase.Began) {
						OnCisTexrTapped();
					} else if(mt.MousePhase == TouchPhase.Moved || mt.MousePhase == TouchPhase.Stationary) {
						collInpIndPosY = h.saturateValue(mt.MousePosition.y - ciiHeightHalf, collInpIndPosYMin, collInpIndPosYMax);
					}
				} else if(mt.isMouseOnTexr(pedlInpScaleTexr) && 
						  (mt.MousePhase == TouchPhase.Moved || mt.MousePhase == TouchPhase.Stationary)) {
					pedlInpIndPosX = h.saturateValue(mt.MousePosition.x - piiWidthHalf, pedlInpIndPosXMin, pedlInpIndPosXMax);
				}

			}
		} else {
			// With the engine or controls off, the pedal is centred and the collective goes to its
			// minimum, 0.
			pedlInpIndPosX = piiPosXZero;
			collInpIndPosY = collInpIndPosYMin;
		}
		// Values are written only when they change. Pedal example: range 300, factor 2/300,
		// indicator at zero+75 gives 0.5.
		if(collInpIndTexr.pixelInset.y != collInpIndPosY) {
			updCollInpWithCiiPosY(collInpIndPosY);
		}
		if(pedlInpIndTexr.pixelInset.x != pedlInpIndPosX) {
			pedlInpIndTexr.pixelInset = new Rect(
				pedlInpIndPosX, 
				pedlInpIndTexr.pixelInset.y, 
				pedlInpIndTexr.pixelInset.width, 
				pedlInpIndTexr.pixelInset.height
			);
			playerHeli.inpPedal = (pedlInpIndPosX - piiPosXZero) * inpToPiiPosFact;
		}
		// Cyclic is computed, copied to the helicopter, then drawn, since the indicator reads
		// these fields.
		UpdCyclicInput();
		playerHeli.inpCyclicFord = inpCyclicFord;
		playerHeli.inpCyclicRigt = inpCyclicRigt;
		UpdCyclicInpInd();
	}
	void OnGUI() {
		if(showRgi == false) {
			return;
		}
		cyclicInpScaleRgi.OnGUIManual();
		velIndRgi.OnGUIManual();
		cyclicInpIndBarRgi.OnGUIManual();
		cyclicInpIndEndRgi.OnGUIManual();
	}

	/// <summary>
	/// Returns the collective indicator y for the automatic mode: 0 outside fly, otherwise an input
	/// fraction mapped onto the collective range.
	/// </summary>
	float CalcCiiPosYAuto() {
		float inpR;
		if(environment.playState == PlayState.fly) {
			// awayRel maps AwayFromPbUp from 0..max onto -1..1; input is 0.5 ∓
			// 0.5·sqrt(|awayRel|). Example: max 20, up 15 gives awayRel 0.5 and 0.5 - 0.5·0.707 ≈
			// 0.146; up 5 gives ≈ 0.854.
			float awayMax = playerHeli.AwayFromPbUpMax/2;
			float awayRel = (playerHeli.AwayFromPbUp - awayMax)/ awayMax;
			float tmpInpR = 0.5f;
			if(awayRel > 0) {
				tmpInpR = 0.5f - 0.5f * Mathf.Pow(awayRel, 0.5f);
			} else {
				tmpInpR = 0.5f + 0.5f * Mathf.Pow(-awayRel, 0.5f);
			}
			// Until speed first reaches 100 the value is capped at 0.55; after that the cap never
			// returns.
			if(passedStartInpOfAuto == false) {
				if(tmpInpR > 0.55f) {
					tmpInpR = 0.55f;
				}
				if(playerHeli.HeliKmph.magnitude >= 100f) {
					passedStartInpOfAuto = true;
				}
			}
			// sp is the cosine between up and the main rotor force; dividing by it raises input as
			// the rotor tilts, clamped to 0..1, and a force pointing level or downward gives full
			// input.
			float sp = Vector3.Dot(Vector3.up, playerHeli.GnrdMrForce.normalized);
			inpR = (sp > 0) ? h.saturateValue(tmpInpR/ sp, 0.0f, 1.0f) : 1.0f;
		} else {
			inpR	 = 0.0f;
		}
		return (collInpIndPosYMax - collInpIndPosYMin) * inpR + collInpIndPosYMin;
	}
	void UpdCyclicInpInd() {
		// The end marker sits at the scale centre plus input times radius; the bar takes the
		// vector's length and its negated signed angle from up.
		Vector2 hVect = new Vector2(inpCyclicRigt * pixelToCyclInputR, inpCyclicFord * pixelToCyclInputR);
		cyclicInpIndEndRgi.x = cyclicInpScaleRgi.x + hVect.x;
		cyclicInpIndEndRgi.y = cyclicInpScaleRgi.y + hVect.y;
		cyclicInpIndBarRgi.height = hVect.magnitude;
		cyclicInpIndBarRgi.angle = -h.SignedAngleBetween(Vector2.up, hVect);
		//---update velocity indicator...
		Vector3 heliKmph = playerHeli.HeliKmph;
		// Velocity is turned into the helicopter's heading frame before scaling, so the arrow is
		// relative to the helicopter.
		heliKmph = h.RotateVect(heliKmph, -playerHeli.HeliRotationY, Vector3.up);
		Vector2 heliKmph2 = new Vector2(heliKmph.x * pixelToHeliKmphR, heliKmph.z * pixelToHeliKmphR);
		velIndRgi.height = heliKmph2.magnitude;
		velIndRgi.angle = -h.SignedAngleBetween(Vector2.up, heliKmph2);
		// Texture coordinates keep only the top part of the arrow texture, in proportion to length
		// against velIndRgiHeightMax.
		velIndRgi.texCoordHeight = velIndRgi.height/velIndRgiHeightMax;
		velIndRgi.texCoordY = 1.0f - velIndRgi.texCoordHeight;
		// Zeroing y leaves the horizontal speed for the text.
		heliKmph.y = 0;
		cyclicInpGuiText.text = heliKmph.magnitude.ToString("0.0") + " km/h";
	}
	void UpdCyclicInput() {
		if(playerHeli.EngineOn == false || playerHeli.ControlOn == false) {
			inpCyclicFord = 0;
			inpCyclicRigt = 0;
			return;
		}
		// Joystick axes are clamped to -1..1.
		if(useAxisInpSrc == AxisInpSrc.joystick) {
			inpCyclicFord = h.saturateValue(Input.GetAxis("Vertical"), -1, 1);
			inpCyclicRigt = h.saturateValue(Input.GetAxis("Horizontal"), -1, 1);
		} else if(useAxisInpSrc == AxisInpSrc.accelerometer) {
			// Tilt is unfolded into a continuous pitch, the calibration zero is subtracted, and
			// the result is folded back; the factor 2 makes a reading of ±0.5 reach full input.
			Vector3 accel = Input.acceleration;
			float accelY2 = calcAccnY2FromAccnYZ(accel.y, accel.z);
			float accelYRect = calcAccnYFromAccnY2(accelY2 - calbnAccnY2);
			inpCyclicFord = h.saturateValue(accelYRect * 2f, -1, 1);
			inpCyclicRigt = h.saturateValue(accel.x * 2f, -1, 1);	//--for [-0.5, 0.5]
		} else if(useAxisInpSrc == AxisInpSrc.keyboard) {
			// Keys ramp the value at 1 per second and leave it where it is when released; right
			// wins over left and up over down.
			if(Input.GetKey(KeyCode.RightArrow)) {
				inpCyclicRigt = h.saturateValue(inpCyclicRigt + cycInpChngRateWhilKeyPrsd * Time.deltaTime, -1, 1);
			} else if(Input.GetKey(KeyCode.LeftArrow)) {
				inpCyclicRigt = h.saturateValue(inpCyclicRigt - cycInpChngRateWhilKeyPrsd * Time.deltaTime, -1, 1);
			}
			if(Input.GetKey(KeyCode.UpArrow)) {
				inpCyclicFord = h.saturateValue(inpCyclicFord + cycInpChngRateWhilKeyPrsd * Time.deltaTime, -1, 1);
			} else if(Input.GetKey(KeyCode.DownArrow)) {
				inpCyclicFord = h.saturateValue(inpCyclicFord - cycInpChngRateWhilKeyPrsd * Time.deltaTime, -1, 1);
			}
		}
	}
	/// <summary>
	/// Unfolds y into -2..2 by the sign of z: z ≤ 0 keeps y, otherwise y ≥ 0 gives 2 - y and y &lt;
	/// 0 gives -2 - y. Example: y 0.8, z 0.6 gives 1.2.
	/// </summary>
	float calcAccnY2FromAccnYZ(float y, float z) {
		float pitchRoll;
		if(z <= 0) {
			pitchRoll = y;
		} else if(z > 0 && y >= 0) {
			pitchRoll = 1 + (1 - y);
		} else {
			pitchRoll = -1 - (1 + y);
		}
		return pitchRoll;
	}
	/// <summary>
	/// Inverse of the unfolding after a calibration offset. Example: 2.5 wraps to -1.5, which folds
	/// to -0.5; 1.5 folds to 0.5.
	/// </summary>
	float calcAccnYFromAccnY2(float y2) {
		//---make into range [-2, 2]
		while(y2 > 2) {
			y2 -= 4;
		}
		while(y2 <= -2) {
			y2 += 4;
		}
		//---compress to range [-1, 1]
		if(y2 > 1) {
			y2 = 2 - y2;
		} else if(y2 < -1) {
			y2 = -(2 + y2);
		}
		return y2;
	}
	void EnableInpTexrs() {
		collInpScaleTexr.enabled = true;
		collInpIndTexr.enabled = true;
		pedlInpScaleTexr.enabled = true;
		pedlInpIndTexr.enabled = true;
	}
	/// <summary>
	/// Every 1.5 s: autoSwitch picks joystick if any is connected, else accelerometer on handhelds,
	/// else keyboard; any other stored choice is used as is. dsAxisInpSrc is read once in Awake, so
	/// later storage changes are not picked up here.
	/// </summary>
	IEnumerator UpdUseAxisInpSrc() {
		while(true) {
			if(dsAxisInpSrc == AxisInpSrc.autoSwitch) {
				if(Input.GetJoystickNames().Length > 0) {
					useAxisInpSrc = AxisInpSrc.joystick;
				} else if(SystemInfo.deviceType == DeviceType.Handheld) {
					useAxisInpSrc = AxisInpSrc.accelerometer;
				} else {
					useAxisInpSrc = AxisInpSrc.keyboard;
				}
			} else {
				useAxisInpSrc = dsAxisInpSrc;
			}
			yield return new WaitForSeconds(1.5f);
		}
	}
	void updCollInpWithCiiPosY(float ciiPosY) {
		collInpIndTexr.pixelInset = new Rect(
			collInpIndTexr.pixelInset.x, 
			ciiPosY, 
			collInpIndTexr.pixelInset.width, 
			collInpIndTexr.pixelInset.height
		);
		// Collective is 0 at the bottom and 1 at the top; SetCollInpToMiddle gives 0.5.
		playerHeli.inpCollective = (ciiPosY - collInpIndPosYMin) * inpToCiiPosFact;
	}
	public void SetCollInpToMiddle() {
		updCollInpWithCiiPosY((collInpIndPosYMax + collInpIndPosYMin)/2);
	}
	void UpdViewForAndroid() {
	}
	/// <summary>
	/// Two taps within 0.3 s toggle the automatic collective and its texture; the time is stored on
	/// every tap, so a third quick tap toggles again.
	/// </summary>
	void OnCisTexrTapped() {
		float now = Time.time;
		if(now < timeCisTexrTap + 0.3f) {
			isCollInpAuto = !isCollInpAuto;
			if(isCollInpAuto) {
				collInpIndTexr.texture = collInpIndTxr2dAuto;
			} else {
				collInpIndTexr.texture = collInpIndTxr2d;
			}
		}
		timeCisTexrTap = now;
	}
}
