/*
 * Draws the race HUD for the player's helicopter: two bars showing the helicopter's AwayFromPb
 * values sideways and upward, a minimap that turns with the player's heading and shows a marker
 * per helicopter, and a text line with route title, race position and lap. Awake lays out every
 * element in pixels through h.gridToPixel and stores helicopters and their markers by Indx. Update
 * recomputes bar extents, map and marker placement and the race position each frame, and starts or
 * stops a warning sound. OnGUI draws the map items itself only while ShowRgi is true.
 */
using UnityEngine;
using System.Collections.Generic;

public class GLevelIndicator : MonoBehaviour {
	//---scale textures---
	//---indicator textures---
	GUITexture horiAwayScaleTexr, vertAwayScaleTexr;
	GUITexture horiAwayIndTexr, vertAwayIndTexr;
	/// <summary>
	/// Pixel range each bar may span, one grid unit inside each end of its scale.
	/// </summary>
	float horiAwayIndTexrXMin, horiAwayIndTexrXMax;
	float vertAwayIndTexrYMin, vertAwayIndTexrYMax;
	//---map indicator...
	RotatableGuiItem mapRgi, mapFrameRgi;
	List<RotatableGuiItem> mapHeliRgis;
	//---stat text...
	GUIText stat;
	//---variables...
	float mapPixelToMeterR;
	int playerRacePos;
	bool showRgi;
	string routeTitle;
	//---references...
	Helper h;
	Environment env;
	List<Helicopter> helis;
	Helicopter playerHeli;
	AudioSource warningSnd;

	void Awake() {
		h = Helper.Instance;
		env = GameObject.Find("Environment").GetComponent<Environment>();
		playerHeli = h.FindPlayerHelicopter().GetComponent<Helicopter>();
		warningSnd = transform.Find("WarningSound").GetComponent<AudioSource>();

		// The horizontal scale is 370 grid units wide, centred on the grid's middle (x centre
		// minus 185), with its y 10 grid units below GridSize.y.
		Rect horiAwayScaleTexrRect = new Rect(
			h.gridToPixel(h.GridSize.x/2 - 185),
			h.gridToPixel(h.GridSize.y-5-5),
			h.gridToPixel(370),
			h.gridToPixel(5)
		);
		Rect vertAwayScaleTexrRect = new Rect(
			h.gridToPixel(45),
			h.gridToPixel(5),
			h.gridToPixel(5),
			h.gridToPixel(310)
		);
		//---scale textures...
		horiAwayScaleTexr = transform.Find("HoriAwayInd/Scale").guiTexture;
		vertAwayScaleTexr = transform.Find("VertAwayInd/Scale").guiTexture;
		horiAwayScaleTexr.pixelInset = horiAwayScaleTexrRect;
		vertAwayScaleTexr.pixelInset = vertAwayScaleTexrRect;
		horiAwayIndTexr = transform.Find("HoriAwayInd/Ind").guiTexture;
		vertAwayIndTexr = transform.Find("VertAwayInd/Ind").guiTexture;
		horiAwayIndTexrXMin = horiAwayScaleTexrRect.x + h.gridToPixel(1);
		horiAwayIndTexrXMax = horiAwayIndTexrXMin + horiAwayScaleTexrRect.width - h.gridToPixel(2);
		vertAwayIndTexrYMin = vertAwayScaleTexrRect.y + h.gridToPixel(1);
		vertAwayIndTexrYMax = vertAwayIndTexrYMin + vertAwayScaleTexrRect.height - h.gridToPixel(2);
		// Each bar is inset one grid unit inside its scale across its thickness; its length starts
		// at zero and Update sets its position and length every frame.
		horiAwayIndTexr.pixelInset = new Rect(
			0,
			horiAwayScaleTexrRect.y + h.gridToPixel(1),
			0,
			horiAwayScaleTexrRect.height - h.gridToPixel(2)
		);
		vertAwayIndTexr.pixelInset = new Rect(
			vertAwayScaleTexrRect.x + h.gridToPixel(1),
			0,
			vertAwayScaleTexrRect.width - h.gridToPixel(2),
			0
		);
		//---map indicator...
		mapRgi = transform.Find("MapView/Map").GetComponent<RotatableGuiItem>();
		mapFrameRgi = transform.Find("MapView/Frame").GetComponent<RotatableGuiItem>();
		mapRgi.texture = Resources.Load("Maps/gl_" + env.GlConf.GlgInd + "_" + env.GlConf.GlInd) as Texture2D;
		mapHeliRgis = new List<RotatableGuiItem>();
		GameObject[] hgos = GameObject.FindGameObjectsWithTag("Helicopter");
		helis = new List<Helicopter>();
		Helicopter heli;
		int hIndx;
		RotatableGuiItem rgi;
		// Both lists are padded with nulls so each helicopter can be stored at its Indx instead of
		// in find order; every Indx must lie in 0..count-1, or the indexed assignment below
		// throws.
		for(int i=0; i<hgos.Length; i++) {
			helis.Add(null);
			mapHeliRgis.Add(null);
		}
		foreach(GameObject hgo in hgos) {
			heli = hgo.GetComponent<Helicopter>();
			hIndx = heli.Indx;
			rgi = transform.Find("MapView/Heli_" + hIndx).GetComponent<RotatableGuiItem>();
			rgi.width = h.gridToPixel(3f);
			rgi.height = h.gridToPixel(10f);
			// Only the player's marker gets its own texture; the others keep the one set on their
			// item.
			if(hIndx == playerHeli.Indx) {
				rgi.texture = Resources.Load("Maps/player_heli") as Texture2D;
			}
			helis[hIndx] = heli;
			mapHeliRgis[hIndx] = rgi;
		}
		mapFrameRgi.width = h.gridToPixel(100f);
		mapFrameRgi.height = mapFrameRgi.width;
		mapFrameRgi.x = h.gridToPixel(h.GridSize.x - 5f) - mapFrameRgi.width/2;
		mapFrameRgi.y = h.gridToPixel(h.GridSize.y - 5f - 160) - mapFrameRgi.height/2;
		mapRgi.x = mapFrameRgi.x;
		mapRgi.y = mapFrameRgi.y;
		// A square of side 100·0.7071 has a diagonal of 100, the frame width, so its corners stay
		// within that circle at any rotation angle.
		mapRgi.width = h.gridToPixel(100f * 0.7071f);  //--rectangular map content...
		mapRgi.height = mapRgi.width;
		//---stat text...
		stat = transform.Find("Stat").guiText;
		stat.pixelOffset = new Vector2(
			h.gridToPixel(70),
			h.gridToPixel(5)
		);
		stat.fontSize = h.gridToPixel(13);
		UpdViewForAndroid();
		//---variables...
		mapPixelToMeterR = mapRgi.width/ 3000.0f;
		playerRacePos = 1;
		showRgi = true;
		routeTitle = h.GetGlgGlTitle(env.GlConf);
	}

	public int PlayerRacePos {
		get { return playerRacePos; }
	}
	public bool ShowRgi {
		get { return showRgi; }
		set { showRgi = value; }
	}
	public GUITexture HoriAwayScaleTexr {
		get { return horiAwayScaleTexr; }
	}
	public GUITexture VertAwayScaleTexr {
		get { return vertAwayScaleTexr; }
	}

	void Update() {
		//---update heli-away indicator textures position and size...
		float horiAwayTexrDispScalR = (horiAwayIndTexrXMax - horiAwayIndTexrXMin)/ (playerHeli.AwayFromPbLeftMax + playerHeli.AwayFromPbRightMax);
		float horiAwayIndTexrCtrPosX = horiAwayIndTexrXMin + horiAwayTexrDispScalR * playerHeli.AwayFromPbLeftMax;
		float horiPbPosIndX = horiAwayIndTexrCtrPosX + horiAwayTexrDispScalR * playerHeli.AwayFromPbRight;
		// The bar starts at whichever of the zero point and the current point is lower, so its
		// width stays positive either side of zero.
		float horiAwayIndTexrPosX = (horiAwayIndTexrCtrPosX <= horiPbPosIndX) ? horiAwayIndTexrCtrPosX : horiPbPosIndX;
		float horiAwayIndTexrWidth = Mathf.Abs(horiPbPosIndX - horiAwayIndTexrCtrPosX);
		// The vertical bar grows from the middle of its range, while its end runs from YMin at
		// AwayFromPbUp = 0 to YMax at AwayFromPbUpMax; e.g. half of the max puts the end on the
		// middle, giving zero height.
		float vertAwayIndTexrCtrPosY = (vertAwayIndTexrYMin + vertAwayIndTexrYMax)/ 2.0f;
		float vertAwayIndTexrEndPosY = vertAwayIndTexrYMin + playerHeli.AwayFromPbUp * (vertAwayIndTexrYMax - vertAwayIndTexrYMin)/ playerHeli.AwayFromPbUpMax;
		float vertAwayIndTexrPosY = (vertAwayIndTexrCtrPosY <= vertAwayIndTexrEndPosY) ? vertAwayIndTexrCtrPosY : vertAwayIndTexrEndPosY;
		float vertAwayIndTexrHeight = Mathf.Abs(vertAwayIndTexrEndPosY - vertAwayIndTexrCtrPosY);
		horiAwayIndTexr.pixelInset = new Rect(
			horiAwayIndTexrPosX, 
			horiAwayIndTexr.pixelInset.y, 
			horiAwayIndTexrWidth, 
			horiAwayIndTexr.pixelInset.height
		);
		vertAwayIndTexr.pixelInset = new Rect(
			vertAwayIndTexr.pixelInset.x, 
			vertAwayIndTexrPosY, 
			vertAwayIndTexr.pixelInset.width, 
			vertAwayIndTexrHeight
		);
		//---update map indicator...
		mapRgi.angle = playerHeli.HeliRotationY;
		mapFrameRgi.angle = mapRgi.angle;
		Vector3 hPosInMap;
		RotatableGuiItem heliRgi;
		int thisRacePos = 1;
		foreach(Helicopter heli in helis) {
			heliRgi = mapHeliRgis[heli.Indx];
			// Each position is rotated by the negative map angle about the up axis to line up with
			// the turned map, then x and z are scaled to pixels from the map's x and y.
			hPosInMap = h.RotateVect(heli.Body.position, -mapRgi.angle, Vector3.up);
			heliRgi.x = mapRgi.x + hPosInMap.x * mapPixelToMeterR;
			heliRgi.y = mapRgi.y + hPosInMap.z * mapPixelToMeterR;
			heliRgi.angle = -heli.HeliRotationY + mapRgi.angle;
			// Position is 1 plus the count of helicopters with strictly greater PassedAway; the
			// player is never counted against itself, and ties share a position.
			if(heli.PassedAway > playerHeli.PassedAway) {
				thisRacePos++;
			}
		}
		playerRacePos = thisRacePos;
		string racePosWord = (playerRacePos).ToString();
		// Only positions 1 to 3 get their own suffix; every other number gets "th".
		if(playerRacePos == 1) {
			racePosWord += "st";
		} else if(playerRacePos == 2) {
			racePosWord += "nd";
		} else if(playerRacePos == 3) {
			racePosWord += "rd";
		} else {
			racePosWord += "th";
		}
		stat.text = routeTitle + "\nPos: " + racePosWord + "\nLap: " + playerHeli.NthLapView + "/" + env.TotLap;
		//---update alert sound...
		if(playerHeli.EngineOn && !env.GamePaused && (playerHeli.AwayFromPbUp/ playerHeli.AwayFromPbUpMax > 0.7f || 
		   playerHeli.AwayFromPbRight >= 0 && playerHeli.AwayFromPbRight/ playerHeli.AwayFromPbRightMax > 0.7f ||
		   playerHeli.AwayFromPbRight < 0 && -playerHeli.AwayFromPbRight/ playerHeli.AwayFromPbLeftMax > 0.7f)) {
			// Checking isPlaying first stops the sound restarting every frame.
			if(warningSnd.isPlaying == false) {
				warningSnd.Play();
			}
		} else {
			if(warningSnd.isPlaying == true) {
				warningSnd.Stop();
			}
		}
	}
	/// <summary>
	/// Immediate-mode GUI paints later calls over earlier ones: the map first, then the frame, then
	/// the other markers, with the player's marker last on top.
	/// </summary>
	void OnGUI() {
		if(showRgi == false) {
			return;
		}
		mapRgi.OnGUIManual();
		mapFrameRgi.OnGUIManual();
		//---draw other helis first...
		for(int i=0; i<mapHeliRgis.Count; i++) {
			RotatableGuiItem rgi = mapHeliRgis[i];
			if(playerHeli.Indx != i) {
				rgi.OnGUIManual();
			}
		}
		//---draw player heli in the last one for convenience only...
		mapHeliRgis[playerHeli.Indx].OnGUIManual();
	}

	void UpdViewForAndroid() {
	}
}
