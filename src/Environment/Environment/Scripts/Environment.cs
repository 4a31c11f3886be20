/*
 * Builds and queries a closed race track for helicopters. On Awake the scene type picks one of
 * three modes. In the interactive editor, keys or on-screen buttons append path blocks and, once
 * the loop can be closed, print the level as one line of C# source. In level mode, one GLevelConf
 * is rebuilt with ground, blocks and buildings, and its lap length is measured. In the overview
 * mode, every level is laid out side by side. Each path block starts where the previous one ends,
 * pathBlocks and buildingss are kept as parallel lists, and a block's type is read back from its
 * tag. Other code then asks which block a point is over, where helicopters start and aim, and how
 * far they have travelled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Environment : MonoBehaviour
{
	private AppSession appSess;
	private Config conf;
	/// <summary>
	/// Path block instances in track order; after closing, the last one is the end block that joins
	/// the final regular block back to the first.
	/// </summary>
	private List<GameObject> pathBlocks;
	/// <summary>
	/// Buildings per path block, at the same index as in pathBlocks; an entry is null when that
	/// block has no buildings or they were destroyed.
	/// </summary>
	private List<List<GameObject>> buildingss;
	private GameObject env;
	private GameObject groundSample;
	private GameObject pathForwardSample;
	private GameObject pathRightSample;
	private GameObject pathLeftSample;
	private GameObject pathUpSample;
	private GameObject pathDownSample;
	private GameObject pathEndSample;
	private GameObject explosionSample;
	/// <summary>
	/// Building templates indexed by BuildingType value, found as EnvSamples/building_0, building_1
	/// and so on.
	/// </summary>
	private List<GameObject> buildingSamples;

	/// <summary>
	/// Half extents of the ground area; MkGround lays enough tiles to cover plus or minus these.
	/// </summary>
	private float areaForward;
	private float areaRight;
	private float groundBlockLength;

	private float pathForwardLength;
	private float pathRightLength;
	private float pathLeftLength;
	private float pathUpLength;
	private float pathDownLength;
	private float pathEndLength;

	/// <summary>
	/// Turn yaw step: a turn block is placed one step off its incoming direction and exits one more
	/// step, so it turns by twice this value, 11.25 in all.
	/// </summary>
	private float pathRightRotnY;
	private float pathLeftRotnY;
	private float pathUpRotnX;
	private float pathDownRotnX;
	
	private Helper h;
	private DataStorage ds;

	/// <summary>
	/// Editor text in the form "x,z,degree", read only when the first block is placed.
	/// </summary>
	private string initPBlockPosDirStr;
	private Vector3 initPathBlockPos;
	private Vector3 initPathBlockDir;
	private string confStr;
	private List<GameObject> genrCameras;
	/// <summary>
	/// Editor gates recomputed by OnGenrPathChange; they hide the buttons and also make the
	/// matching keys do nothing.
	/// </summary>
	private bool actGenrBtnUp;
	private bool actGenrBtnDown;
	private bool actGenrBtnDone;
	private bool isGenrPathEnded;

	/// <summary>
	/// Height change across one up or down block; the down value comes from the negated down tilt,
	/// so its sign is opposite to the up value.
	/// </summary>
	private float pathUpShiftY;
	private float pathDownShiftY;
	private Vector3 pathEndPosShift;
	private float buildingLength;
	/// <summary>
	/// Building limits: up to this many per side of a forward block, and for turn blocks a larger
	/// and a smaller side share.
	/// </summary>
	private int maxBldsFPathLR;
	private int maxBldsLRPathL;
	private int maxBldsLRPathS;

	/// <summary>
	/// Half widths of the drivable strip: forward, up and down blocks use 78.25, and turn blocks
	/// use that value scaled by the cosine of the turn yaw.
	/// </summary>
	private float pathFUDWidthHalf;
	private float pathLRWidthHalf;
	private float pathFShiftZHalf;
	private float pathUDShiftZHalf;
	private float pathLRShiftZHalf;
	/// <summary>
	/// Half of the straight gap the end block closes, set by CalcPathEShiftZHalfMinified; distance
	/// code uses it instead of the end sample's full length.
	/// </summary>
	private float pathEShiftZHalfMinified;
	/// <summary>
	/// Highest a point may be above a block's surface and still count as on it; target heights are
	/// also placed inside this band.
	/// </summary>
	private float pointShiftFromPbUpMax;
	
	/// <summary>
	/// Shuffled permutation of 0..9 that gives each helicopter index a distinct sideways slot on
	/// the start grid and at target points.
	/// </summary>
	private List<int> heliSPosIndxs;

	public PlayState playState;
	
	/// <summary>
	/// Length of one lap, computed once in level mode.
	/// </summary>
	private float lapAway;
	private int totLap;
	
	private GLevelConf glConf;
	private bool gamePaused;

	#region event-handlers

	/// <summary>
	/// Caches the singletons, finds the templates under EnvSamples and tags them so clones can
	/// later be typed by tag, and sets every track dimension. It must run before any other setup,
	/// since all the builders read these fields.
	/// </summary>
	private void InitSetting()
	{
		appSess = AppSession.Instance;
		conf = Config.Instance;
		pathBlocks = new List<GameObject> ();
		buildingss = new List<List<GameObject>> ();
		env = transform.Find ("Env").gameObject;
		groundSample = transform.Find ("EnvSamples/ground").gameObject;
		pathForwardSample = transform.Find ("EnvSamples/path_forward").gameObject;
		pathRightSample = transform.Find ("EnvSamples/path_right").gameObject;
		pathLeftSample = transform.Find ("EnvSamples/path_left").gameObject;
		pathUpSample = transform.Find ("EnvSamples/path_up").gameObject;
		pathDownSample = transform.Find ("EnvSamples/path_down").gameObject;
		pathEndSample = transform.Find ("EnvSamples/path_end").gameObject;
		explosionSample = transform.Find ("EnvSamples/Explosion").gameObject;
		explosionSample.SetActive (false);
		buildingSamples = new List<GameObject> ();
		// Expects one template per BuildingType name; if a child is missing, Find returns null and
		// the .gameObject access throws.
		for (int i = 0; i < Enum.GetNames(typeof(BuildingType)).Length; i++) {
			buildingSamples.Add (transform.Find ("EnvSamples/building_" + i).gameObject);
		}

		// Instantiate copies these tags to clones, and getPathBlockTypeOfPathBlock and
		// getBuildingTypeOfBuilding rely on them.
		groundSample.tag = "ground";
		pathForwardSample.tag = "path_forward";
		pathRightSample.tag = "path_right";
		pathLeftSample.tag = "path_left";
		pathUpSample.tag = "path_up";
		pathDownSample.tag = "path_down";
		pathEndSample.tag = "path_end";
		for (int i = 0; i < buildingSamples.Count; i++) {
			buildingSamples[i].tag = "building_" + i;
		}
		
		areaForward = 1500;
		areaRight = 1500;
		groundBlockLength = 1000;
		
        // Block lengths along their facing. The end sample length only sets the closing limit in
        // OnGenrPathChange; the placed end block's span is measured separately.
        pathForwardLength = 140;
        pathRightLength = 91.156f;
        pathLeftLength = pathRightLength;
		pathUpLength = 60;
		pathDownLength = pathUpLength;
		pathEndLength = 748.4062f;
		pathEndPosShift = new Vector3 (0, 0.2f, 0);

		pathRightRotnY = 5.625f;
		pathLeftRotnY = -pathRightRotnY;
		pathDownRotnX = 45;
		pathUpRotnX = -pathDownRotnX;

		buildingLength = 40;
		maxBldsFPathLR = 3;
		maxBldsLRPathL = 2;
		maxBldsLRPathS = 1;

		h = Helper.Instance;
		ds = DataStorage.Instance;
		// Derived sizes include pathFShiftZHalf of 70 and pathLRShiftZHalf of 45.578, the half
		// lengths used by the hit tests and the distance code.
		pathUpShiftY = pathUpLength * Mathf.Sin (h.DegreeToRad (-pathUpRotnX));
		pathDownShiftY = pathDownLength * Mathf.Sin (h.DegreeToRad (-pathDownRotnX));
		pathFUDWidthHalf = 78.25f;
		pathLRWidthHalf = pathFUDWidthHalf * Mathf.Cos (h.DegreeToRad (pathRightRotnY));
		pathFShiftZHalf = pathForwardLength / 2;
		pathUDShiftZHalf = pathUpLength * Mathf.Cos (h.DegreeToRad (pathUpRotnX)) / 2;
		pathLRShiftZHalf = pathLeftLength / 2;
		pointShiftFromPbUpMax = 80;

		// Reshuffled on every scene load, so start slots differ between runs.
		heliSPosIndxs = new List<int> {0, 1, 2, 3, 4, 5, 6, 7, 8, 9};
		h.ShuffleList<int> (heliSPosIndxs);
		
		playState = PlayState.camera;
		totLap = DataStorage.Instance.TotLap;
		h.MuteAllSound (ds.SoundMuted);
		
		// Keeps the device screen from dimming during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		gamePaused = false;
	}
	
	/// <summary>
	/// Any scene type other than these three gets only the shared settings.
	/// </summary>
	void Awake ()
	{
		InitSetting ();
		
		if (appSess.CurrSceneType == SceneType.env_generator)
		{
			InitGenr();
		}
		else if (appSess.CurrSceneType == SceneType.glevel)
		{
			Import();
		}
		else if (appSess.CurrSceneType == SceneType.all_level_envs)
		{
			InitAllLevelEnvs();
		}
	}
	
	/// <summary>
	/// Editor setup: resets the start text, refreshes the gates for an empty path, aims
	/// Cameras/Camera_0 to Camera_4 at the world origin and lays the ground.
	/// </summary>
	private void InitGenr()
	{
		initPBlockPosDirStr = "0,0,0";
		confStr = string.Empty;
		genrCameras = new List<GameObject> ();
		OnGenrPathChange ();
		for (int i = 0; i < 5; i++) 
		{
			GameObject genrCamera = GameObject.Find("Cameras/Camera_"+i);
			genrCamera.transform.rotation = Quaternion.LookRotation(
				-genrCamera.transform.position, Vector3.up);
			genrCameras.Add(genrCamera);
		}
		MkGround ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Keys mirror the editor buttons, and each Do method repeats the gate its button uses, so
		// a key cannot add a block the GUI would hide.
		if (appSess.CurrSceneType == SceneType.env_generator)
		{
			if (Input.GetKeyDown(KeyCode.UpArrow))    // forward
			{
				DoGenrForwd();
			}
			if (Input.GetKeyDown(KeyCode.LeftArrow))    // left
			{
				DoGenrLeft();
			}
			if (Input.GetKeyDown(KeyCode.RightArrow))    // right
			{
				DoGenrRight();
			}
			if (Input.GetKeyDown(KeyCode.PageUp))    // up
			{
				DoGenrUp();
			}
			if (Input.GetKeyDown(KeyCode.PageDown))    // down
			{
				DoGenrDown();
			}
			if (Input.GetKeyDown(KeyCode.V))    // view
			{
				DoGenrView();
			}
			if (Input.GetKeyDown(KeyCode.Delete))    // delete
			{
				DoGenrDelete();
			}
			if (Input.GetKeyDown(KeyCode.D))    // done
			{
				DoGenrDone();
			}
			if (Input.GetKeyDown(KeyCode.N))    // new
			{
				DoGenrNew();
			}
		}
	}
	
	/// <summary>
	/// Draws the editor panel as a 115 pixel wide column, 10 pixels from the top right corner. sY
	/// advances after each row whether or not that row's control is drawn, so the layout stays put.
	/// </summary>
	void OnGUI()
	{
		if (appSess.CurrSceneType == SceneType.env_generator) 
		{
			float sX;
			float sY;
			// button sizes
			float bW = 55;
			float bH = 20;
			// spaces
			float ss = 5;
			float tblx = 10;
			
			float txtw = bW * 2 + ss;
			int pbCnt = pathBlocks.Count;
			
			sY = tblx;
			sX = Screen.width - tblx - txtw;
			
			// The start can be edited only before the first block exists, because only the first
			// MkPathBlock call reads it.
			if (pbCnt < 1)
			{
				GUI.Label (new Rect (sX, sY, txtw, bH), "Start (x,z,degree):");
			}
			sY += bH;
			
			if (pbCnt < 1)
			{
				initPBlockPosDirStr = GUI.TextField (new Rect (sX, sY, txtw, bH), initPBlockPosDirStr, 100);
			}
			sY += bH + ss * 2;
			
			sX += txtw / 2 - bW / 2;
			if (!isGenrPathEnded && GUI.Button (new Rect (sX, sY, bW, bH), "Forwd"))
			{
				DoGenrForwd();
			}
			sY += bH + ss;
			sX = Screen.width - tblx - txtw;
			
			if (!isGenrPathEnded && GUI.Button (new Rect (sX, sY, bW, bH), "Left"))
			{
				DoGenrLeft();
			}
			sX += bW + ss;
			
			if (!isGenrPathEnded && GUI.Button (new Rect (sX, sY, bW, bH), "Right"))
			{
				DoGenrRight();
			}
			sY += bH + ss * 2;
			sX -= ss / 2 + bW / 2;
			
			if (actGenrBtnUp && GUI.Button (new Rect (sX, sY, bW, bH), "Up"))
			{
				DoGenrUp();
			}
			sY += bH + ss;

			if (actGenrBtnDown && GUI.Button (new Rect (sX, sY, bW, bH), "Down"))
			{
				DoGenrDown();
			}
			sY += bH + ss * 3;
			sX = Screen.width - tblx - txtw;
			
			if (GUI.Button (new Rect (sX, sY, txtw, bH), "View"))
			{
				DoGenrView();
			}
			sY += bH + ss;

			if (pbCnt > 0 && GUI.Button (new Rect (sX, sY, txtw, bH), "Delete"))
			{
				DoGenrDelete();
			}
			sY += bH + ss;

			if (actGenrBtnDone && GUI.Button (new Rect (sX, sY, txtw, bH), "Done"))
			{
				DoGenrDone();
			}
			sY += bH + ss;
			
			// The generated level line appears only after the end block is placed; until then the
			// area is given empty text.
			confStr = GUI.TextArea(
                new Rect (sX, sY, txtw, bH * 5),
				!isGenrPathEnded ? string.Empty : confStr);
			sY += bH * 5 + ss;

			if (GUI.Button (new Rect (sX, sY, txtw, bH), "New"))
			{
				DoGenrNew();
			}
		}
	}

	#endregion
	
	#region genr
	
	private void DoGenrForwd()
	{
		if (!isGenrPathEnded)
		{
			MkPathBlock(PathBlockType.forward);
		}
	}
	
	private void DoGenrLeft()
	{
		if (!isGenrPathEnded)
		{
			MkPathBlock(PathBlockType.left);
		}
	}

	private void DoGenrRight()
	{
		if (!isGenrPathEnded)
		{
			MkPathBlock(PathBlockType.right);
		}
	}

	private void DoGenrUp()
	{
		if (actGenrBtnUp)
		{
			MkPathBlock(PathBlockType.up);
		}
	}
	
	private void DoGenrDown()
	{
		if (actGenrBtnDown)
		{
			MkPathBlock(PathBlockType.down);
		}
	}
	
	/// <summary>
	/// Turns off the first enabled camera and enables the next one, wrapping to camera 0; when no
	/// camera is enabled, camera 0 is turned on.
	/// </summary>
	private void DoGenrView()
	{
		int idx = 0;
		for (int i = 0; i < genrCameras.Count; i++)
		{
			if (genrCameras[i].camera.enabled)
			{
				genrCameras[i].camera.enabled = false;
				idx = i + 1;
				break;
			}
		}
		
		if (idx >= genrCameras.Count)
		{
			idx = 0;
		}
		genrCameras[idx].camera.enabled = true;
	}
	
	/// <summary>
	/// Removes the last block together with its building list so that pathBlocks and buildingss
	/// keep matching indexes; deleting the end block reopens the path.
	/// </summary>
	private void DoGenrDelete()
	{
		int count = pathBlocks.Count;
		if (count > 0)
		{
			int idx = count - 1;
			Destroy (pathBlocks [idx]);
			pathBlocks.RemoveAt (idx);
			DestroyBuildings (idx);
			buildingss.RemoveAt (idx);
			OnGenrPathChange ();
		}
	}
	
	/// <summary>
	/// Before closing, buildings on the first three and last three blocks are removed so that none
	/// stand around the end block; the end block is then added and the level line is built.
	/// </summary>
	private void DoGenrDone()
	{
		if (actGenrBtnDone)
		{
			DestroyBuildingsAroundEndPb();
			MkPathBlock(PathBlockType.end);
			GenrConfigStr ();
		}
	}
	
	/// <summary>
	/// Reloads the editor scene, dropping the current path.
	/// </summary>
	private void DoGenrNew()
	{
		appSess.loadScene(SceneType.env_generator);
	}
	
	#endregion

    /// <summary>
    /// Level mode: takes the level from the scene data under key "glConf", or the first level of
    /// the first group when there is no scene data. It enlarges the ground by one tile each way and
    /// rebuilds every block with its stored buildings. It then derives the end block span and the
    /// lap length in that order, because CalcLapAway uses the span.
    /// </summary>
    private void Import()
    {
		glConf = appSess.CurrSceneData == null ? conf.GLevelGroups[0].GLevels[0] :
			(GLevelConf) appSess.CurrSceneData["glConf"];
		initPathBlockPos = glConf.InitPathBlockPos;
		initPathBlockDir = glConf.InitPathBlockDir;
		
		// With 2500 each way the ground becomes a 5 by 5 grid instead of the editor's 3 by 3.
		areaRight += groundBlockLength;
		areaForward += groundBlockLength;
		MkGround ();
		
		foreach(PathBlockConf pb in glConf.PathBlocks)
		{
			MkPathBlock(pb.Type, pb);
		}
		
		CalcPathEShiftZHalfMinified();
		lapAway = CalcLapAway();
		
		// Training levels run a single lap, whatever the stored lap count.
		if (h.IsGlTraining(glConf))
		{
			totLap = 1;
		}
    }
	
	/// <summary>
	/// Builds every level of every group under Env at once. Each level gets its own parent object
	/// and fresh lists, so block chaining restarts. Levels in a group step along x by 2.1 times
	/// areaRight, which is 3150, and each group starts a new row 3150 further along negative z.
	/// </summary>
	private void InitAllLevelEnvs()
	{
		Vector3 envPos = Vector3.zero;
		foreach(GLevelGroupConf gConf in conf.GLevelGroups)
		{
			envPos = new Vector3(0, 0, envPos.z);
			foreach (GLevelConf glConf in gConf.GLevels)
			{
				pathBlocks = new List<GameObject> ();
				buildingss = new List<List<GameObject>> ();
				env = new GameObject("env_"+glConf.GlgInd+"_"+glConf.GlInd+"_"+h.GetGlgGlTitle(glConf));
				env.transform.parent = transform.Find("Env");
				env.transform.position = envPos;

				this.glConf = glConf;
				// Block positions are world coordinates, so the level's offset is added here,
				// while ground tiles use local positions under env.
				initPathBlockPos = envPos + glConf.InitPathBlockPos;
				initPathBlockDir = glConf.InitPathBlockDir;
				
				MkGround ();

				foreach (PathBlockConf pb in glConf.PathBlocks)
				{
					MkPathBlock(pb.Type, pb);
				}
				
				envPos = envPos + new Vector3(areaRight * 2.1f, 0, 0);
			}
			
			envPos = envPos - new Vector3(0, 0, areaForward * 2.1f);
		}
	}
	
	/// <summary>
	/// Merges every mesh under env into one mesh in world space and assigns it to the MeshCollider
	/// that must already be on env.
	/// </summary>
	private void CreateMeshCollider()
	{
		MeshFilter[] meshFilters = env.GetComponentsInChildren<MeshFilter> ();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];
		for (int i = 0; i < meshFilters.Length; i++) 
		{
			combine[i].mesh = meshFilters[i].sharedMesh;
			combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
		}

		MeshCollider meshCollider = env.GetComponent<MeshCollider> ();
		meshCollider.sharedMesh = new Mesh ();
		meshCollider.sharedMesh.CombineMeshes (combine);
		meshCollider.enabled = true;
	}
	
	/// <summary>
	/// Appends one block of the given type, placed by its centre: the previous block's end plus
	/// half the new block's length along its direction. For example, a forward block after a block
	/// ending at (0,3,0) and facing +z is centred at (0,3,70). With no previous block, the start
	/// comes from updInitPathBlockPosDir.
	/// </summary>
	private void MkPathBlock(PathBlockType type, PathBlockConf pathBlockConf = null)
	{
		Vector3 pos, dir;
		if (pathBlocks.Count > 0)
		{
			GameObject lastPathBlock = pathBlocks [pathBlocks.Count - 1];
			pos = getEndPosOfPathBlock (lastPathBlock);
			dir = getEndDirOfPathBlock (lastPathBlock);
		}
		else
		{
			updInitPathBlockPosDir();
			pos = initPathBlockPos;
			dir = initPathBlockDir;
		}

		Vector3 posShift, pathDir;
		GameObject pathBlockSample;
		if (type == PathBlockType.forward)
		{
			pathDir = dir;
			posShift = pos + (pathForwardLength/2)*pathDir;
			pathBlockSample = pathForwardSample;
		}
		else if (type == PathBlockType.left)
		{
			// A turn block is laid along the incoming direction turned once by the yaw;
			// getEndDirOfPathBlock turns once more for its exit.
			pathDir = h.RotateVect(dir, pathLeftRotnY, Vector3.up);
			posShift = pos + (pathLeftLength/2)*pathDir;
			pathBlockSample = pathLeftSample;
		}
		else if (type == PathBlockType.right)
		{
			pathDir = h.RotateVect(dir, pathRightRotnY, Vector3.up);
			posShift = pos + (pathRightLength/2)*pathDir;
			pathBlockSample = pathRightSample;
		}
		else if (type == PathBlockType.up)
		{
			pathDir = dir;
			// Up and down blocks keep a level facing, while their centre moves along the direction
			// tilted about the sideways axis, so half the length also gives half the rise or drop.
			posShift = pos + (pathUpLength/2) * h.RotateVect (pathDir, pathUpRotnX,
				h.RotateVect (pathDir, 90, Vector3.up));
			pathBlockSample = pathUpSample;
		}
		else if (type == PathBlockType.down)
		{
			pathDir = dir;
			posShift = pos + (pathDownLength/2) * h.RotateVect (pathDir, pathDownRotnX,
				h.RotateVect (pathDir, 90, Vector3.up));
			pathBlockSample = pathDownSample;
		}
		else
		{
			// The end block spans straight from the last block's end back to the first block's
			// start, centred halfway and lifted by pathEndPosShift; getEndPosOfPathBlock removes
			// that lift again.
			if (pathBlocks.Count > 0)
			{
				GameObject firstPb = pathBlocks [0];
				Vector3 startPos = getStartPosOfPathBlock (firstPb);
				pathDir = startPos - pos;
				pathDir = pathDir / pathDir.magnitude;
				posShift = (startPos + pos) / 2 + pathEndPosShift;
			}
			else
			{
				pathDir = new Vector3 (0, 0, 1);
				posShift = new Vector3 (0, 0, 0);
			}
			pathBlockSample = pathEndSample;
		}
		
		// The block is added to the list before MkBuildings runs, because MkBuildings reads the
		// last entry.
		GameObject pathBlock = Instantiate(pathBlockSample) as GameObject;
		pathBlock.transform.parent = env.transform;
		pathBlock.transform.position = posShift;
		pathBlock.transform.rotation = Quaternion.LookRotation (pathDir, Vector3.up);
		pathBlocks.Add (pathBlock);
		MkBuildings (pathBlockConf);
		
		if (appSess.CurrSceneType == SceneType.env_generator)
		{
			OnGenrPathChange ();
		}
	}
	
	/// <summary>
	/// Adds the building list for the newest block. Without a conf it draws a random count and
	/// random types, and up, down and end blocks get none. With a conf it uses the stored list as
	/// given, which may be null.
	/// </summary>
	private void MkBuildings (PathBlockConf pathBlockConf = null)
	{
		int currPbIndx = pathBlocks.Count - 1;
		GameObject pathBlock = pathBlocks [currPbIndx];
		PathBlockType pathBlockType = getPathBlockTypeOfPathBlock (pathBlock);

		List<BuildingType> bldTypes = null;
		if (pathBlockConf == null)
		{
			int bldCnt = 0;
			if (pathBlockType == PathBlockType.forward)
			{
				if (maxBldsFPathLR > 0)
				{
					// Random.Range with ints excludes the maximum, so a forward block gets 0 to 6
					// buildings and a turn block 0 to 3.
					bldCnt = UnityEngine.Random.Range (0, maxBldsFPathLR * 2 + 1);
				}
			}
			else if (pathBlockType == PathBlockType.left || pathBlockType == PathBlockType.right)
			{
				if (maxBldsLRPathL + maxBldsLRPathS > 0)
				{
					bldCnt = UnityEngine.Random.Range (0, maxBldsLRPathL + maxBldsLRPathS + 1);
				}
			}
			
			if (bldCnt > 0)
			{
				bldTypes = GetRandBuildingTypes (bldCnt);
			}
		}
		else
		{
			bldTypes = pathBlockConf.Buildings;
		}
		
		List<GameObject> buildings = null;
		if (bldTypes != null)
		{
			int allCount = bldTypes.Count;
			int lCount;
			// lCount is how many of the list go on the left; the rest go on the right. A forward
			// block splits in half, with RoundToInt rounding halves to even, so 5 gives 2 left and
			// 3 right. A left block puts a third on the left (3 gives 1 left, 2 right), and a
			// right block puts two thirds on the left (3 gives 2 left, 1 right).
			if (pathBlockType == PathBlockType.forward)
			{
				lCount = Mathf.RoundToInt (allCount * 0.5f);
			}
			else if (pathBlockType == PathBlockType.left)
			{
				lCount = Mathf.RoundToInt (allCount * (float) maxBldsLRPathS / (maxBldsLRPathS + maxBldsLRPathL));
			}
			else
			{
				lCount = Mathf.RoundToInt (allCount * (float) maxBldsLRPathL / (maxBldsLRPathS + maxBldsLRPathL));
			}
						
			buildings = new List<GameObject> ();
			float tOff = 90;
			float shiftZ;
			GameObject buildingSamp;
			GameObject building;
			
			// left side buildings
			shiftZ = (buildingLength * lCount)/2 - buildingLength/2;
			// Buildings stand 90 units to the side, beyond the 78.25 half width, and face the
			// path. They are spaced 40 apart and centred on the block, so 3 on one side sit at 40,
			// 0 and -40 along it.
			for (int i = 0; i < lCount; i++)
			{
				buildingSamp = buildingSamples[(int) bldTypes[i]];
				building = Instantiate(buildingSamp) as GameObject;
				building.transform.parent = env.transform;
				building.transform.position = pathBlock.transform.position 
					- pathBlock.transform.right * tOff 
					+ pathBlock.transform.forward * shiftZ;
				building.transform.rotation = Quaternion.LookRotation(
					pathBlock.transform.right, Vector3.up);
				
				buildings.Add(building);
				shiftZ -= buildingLength;
			}
			
			// right side buildings
			shiftZ = (buildingLength * (allCount - lCount))/2 - buildingLength/2;
			for (int i = lCount; i < allCount; i++)
			{
				buildingSamp = buildingSamples[(int) bldTypes[i]];
				building = Instantiate(buildingSamp) as GameObject;
				building.transform.parent = env.transform;
				building.transform.position = pathBlock.transform.position 
					+ pathBlock.transform.right * tOff 
					+ pathBlock.transform.forward * shiftZ;
				building.transform.rotation = Quaternion.LookRotation(
					-pathBlock.transform.right, Vector3.up);
				
				buildings.Add(building);
				shiftZ -= buildingLength;
			}
		}
		
		// Added even when null so that the list stays aligned with pathBlocks.
		buildingss.Add (buildings);
	}
	
	/// <summary>
	/// Recomputes the button gates and the ended flag from the newest block; with no blocks,
	/// everything is off. Runs after every add and delete, and once at editor start.
	/// </summary>
	private void OnGenrPathChange()
	{
        if (pathBlocks.Count > 0)
        {
            GameObject pathBlock = pathBlocks[pathBlocks.Count - 1];
            PathBlockType pbType = getPathBlockTypeOfPathBlock(pathBlock);
            // For a slope block, the centre height plus half its shift gives the height at its
            // end.
            float y = pathBlock.transform.position.y;
            if (pbType == PathBlockType.up)
            {
                y += pathUpShiftY / 2;
            }
            else if (pbType == PathBlockType.down)
            {
                y += pathDownShiftY / 2;
            }

            float yUpMax = y + pathUpShiftY;
            float yDownMax = y + pathDownShiftY;

            // Another up block is offered only if the path would end at or below height 300, and
            // another down block only if it would stay at or above 0; two slopes in a row are
            // never offered.
            actGenrBtnUp = yUpMax <= 300;
            actGenrBtnDown = yDownMax >= 0;

            if (pbType == PathBlockType.up || pbType == PathBlockType.down)
            {
                actGenrBtnDown = false;
                actGenrBtnUp = false;
            }

            actGenrBtnDone = false;
            // Closing needs at least two blocks and a last block that is not a down block. The gap
            // from the last end to the first start must be between 310 and 0.8 of the end sample
            // length, about 598.7. The last end must lie below one up rise, and the gap must point
            // within 30 degrees of both the first and the last block's facing.
            if (pathBlocks.Count > 1)
            {
                GameObject firstPathBlock = pathBlocks[0];
                Vector3 firstPointPos = getStartPosOfPathBlock(firstPathBlock);
                Vector3 endPointPos = getEndPosOfPathBlock(pathBlock);
                Vector3 pathDir = firstPointPos - endPointPos;
                float maxAngle = 30;
                if (pbType != PathBlockType.down
                    && pathDir.magnitude <= pathEndLength * 0.8f
                    &&  pathDir.magnitude >= 310
                    && endPointPos.y < pathUpShiftY
                    && Mathf.Abs(Vector3.Angle(firstPathBlock.transform.forward, pathDir)) < maxAngle
                    && Mathf.Abs(Vector3.Angle(pathDir, pathBlock.transform.forward)) < maxAngle)
                {
                    actGenrBtnDone = true;
                }
            }

            // Once the end block is in place, every add action stays blocked until it is deleted.
            if (pbType == PathBlockType.end)
            {
                isGenrPathEnded = true;
                actGenrBtnUp = false;
                actGenrBtnDown = false;
                actGenrBtnDone = false;
            }
            else
            {
                isGenrPathEnded = false;
            }
        }
        else
        {
            actGenrBtnUp = false;
            actGenrBtnDown = false;
            actGenrBtnDone = false;
            isGenrPathEnded = false;
        }
    }
	
	/// <summary>
	/// Lays square tiles in a grid centred on env. With areaRight 1500 and 1000-unit tiles, xCount
	/// is ceil(1000/1000) = 1, giving tiles at -1000, 0 and 1000 on each axis, 9 in all.
	/// </summary>
	private void MkGround()
	{
		int xCount = (int) Mathf.Ceil ((areaRight - groundBlockLength/2) / groundBlockLength);
		int zCount = (int) Mathf.Ceil ((areaForward - groundBlockLength/2) / groundBlockLength);
		for (int i = -xCount; i <= xCount; i++)
		{
			for (int j = -zCount; j <= zCount; j++)
			{
				GameObject ground = Instantiate(groundSample) as GameObject;
				ground.transform.parent = env.transform;
				ground.transform.localPosition = new Vector3(
					i * groundBlockLength, 0f, j * groundBlockLength);
			}
		}
	}
	
	/// <summary>
	/// Writes the path as one line of C# source: the start position and direction, then each block
	/// including the end block. A block is written as p(type), or as p(type,lb(building types...))
	/// when it has buildings.
	/// </summary>
	private void GenrConfigStr()
	{
		int pbType;
		List<string> pbStrs = new List<string> ();
		for (int i = 0; i < pathBlocks.Count; i++)
		{
			pbType = (int) getPathBlockTypeOfPathBlock (pathBlocks [i]);
			string bldsStr = string.Empty;
			if (buildingss [i] != null)
			{
				List<string> bldStrs = new List<string> ();
				for (int j = 0; j < buildingss[i].Count; j++)
				{
					int bt = (int) getBuildingTypeOfBuilding(buildingss[i][j]);
					bldStrs.Add(bt.ToString());
				}
				bldsStr = ",lb(" + string.Join(",", bldStrs.ToArray()) + ")";
			}
			pbStrs.Add("p(" + pbType + bldsStr + ")");
		}
		
		confStr = "gLevels.Add(new GLevelConf(v(" 
			+ initPathBlockPos.x + "," + initPathBlockPos.y + "," + initPathBlockPos.z + "),v("
			+ initPathBlockDir.x + "," + initPathBlockDir.y + "," + initPathBlockDir.z + "),lp("
			+ string.Join(",", pbStrs.ToArray()) + ")));";
	}
	
	/// <summary>
	/// Maps the tag back to a type; any tag not listed here, not only path_end, yields end.
	/// </summary>
	public PathBlockType getPathBlockTypeOfPathBlock(GameObject pathBlock)
	{
		PathBlockType pathBlockType;
		if (pathBlock.tag == "path_forward")
		{
			pathBlockType = PathBlockType.forward;
		}
		else if (pathBlock.tag == "path_left")
		{
			pathBlockType = PathBlockType.left;
		}
		else if (pathBlock.tag == "path_right")
		{
			pathBlockType = PathBlockType.right;
		}
		else if (pathBlock.tag == "path_up")
		{
			pathBlockType = PathBlockType.up;
		}
		else if (pathBlock.tag == "path_down")
		{
			pathBlockType = PathBlockType.down;
		}
		else
		{
			pathBlockType = PathBlockType.end;
		}
		
		return pathBlockType;
	}

	/// <summary>
	/// Returns the point on the block's centre line at its exit, or at its entry with calcStartPos,
	/// by going half the block length from the centre. Slope blocks go along the tilted direction,
	/// and for the end block the placement lift is taken off so the point lies at path height.
	/// </summary>
	private Vector3 getEndPosOfPathBlock(GameObject pathBlock, bool calcStartPos = false)
	{
		Vector3 pathDir = calcStartPos == false ? pathBlock.transform.forward : -pathBlock.transform.forward;
		Vector3 endPosShift;
		if (pathBlock.tag == "path_forward")
		{
			endPosShift = pathBlock.transform.position + (pathForwardLength/2)*pathDir;
		}
		else if (pathBlock.tag == "path_left")
		{
			endPosShift = pathBlock.transform.position + (pathLeftLength/2)*pathDir;
		}
		else if (pathBlock.tag == "path_right")
		{
			endPosShift = pathBlock.transform.position + (pathRightLength/2)*pathDir;
		}
		else if (pathBlock.tag == "path_up")
		{
			endPosShift = pathBlock.transform.position + (pathUpLength/2) 
                * h.RotateVect (pathDir, pathUpRotnX, pathBlock.transform.right);
		}
		else if (pathBlock.tag == "path_down")
		{
			endPosShift = pathBlock.transform.position + (pathDownLength/2) 
				* h.RotateVect (pathDir, pathDownRotnX, pathBlock.transform.right);
		}
		else
		{
			endPosShift = pathBlock.transform.position + (pathEndLength/2)*pathDir - pathEndPosShift;
		}

		return endPosShift;
	}

	private Vector3 getStartPosOfPathBlock(GameObject pathBlock)
	{
		return getEndPosOfPathBlock (pathBlock, true);
	}

	/// <summary>
	/// Exit direction: a turn block adds one more yaw step to its own facing, so consecutive turns
	/// accumulate; every other type exits level along its facing.
	/// </summary>
	private Vector3 getEndDirOfPathBlock(GameObject pathBlock)
	{
		Vector3 dir;
		if (pathBlock.tag == "path_forward")
		{
			dir = pathBlock.transform.forward;
		}
		else if (pathBlock.tag == "path_left")
		{
			dir = h.RotateVect(pathBlock.transform.forward, pathLeftRotnY, Vector3.up);
		}
		else if (pathBlock.tag == "path_right")
		{
			dir = h.RotateVect(pathBlock.transform.forward, pathRightRotnY, Vector3.up);
		}
		else if (pathBlock.tag == "path_up")
		{
			dir = pathBlock.transform.forward;
		}
		else if (pathBlock.tag == "path_down")
		{
			dir = pathBlock.transform.forward;
		}
		else
		{
			dir = pathBlock.transform.forward;
		}

		return dir;
	}

	/// <summary>
	/// Entry direction: undoes the yaw step, giving back the direction in which the previous block
	/// exited.
	/// </summary>
	private Vector3 getStartDirOfPathBlock(GameObject pathBlock)
	{
		Vector3 dir;
		if (pathBlock.tag == "path_forward")
		{
			dir = pathBlock.transform.forward;
		}
		else if (pathBlock.tag == "path_left")
		{
			dir = h.RotateVect(pathBlock.transform.forward, -pathLeftRotnY, Vector3.up);
		}
		else if (pathBlock.tag == "path_right")
		{
			dir = h.RotateVect(pathBlock.transform.forward, -pathRightRotnY, Vector3.up);
		}
		else if (pathBlock.tag == "path_up")
		{
			dir = pathBlock.transform.forward;
		}
		else if (pathBlock.tag == "path_down")
		{
			dir = pathBlock.transform.forward;
		}
		else
		{
			dir = pathBlock.transform.forward;
		}

		return dir;
	}

	/// <summary>
	/// Editor only: parses "x,z,degree" into the first block's start at height 3. With fewer than
	/// three parts it falls back to the origin with dgr 0, which gives direction (0,0,1). A part
	/// that is not a number makes float.Parse throw.
	/// </summary>
	private void updInitPathBlockPosDir()
	{
		if (appSess.CurrSceneType == SceneType.env_generator)
		{
			string[] posDir = initPBlockPosDirStr.Split(new char[]{','});
			float x = 0;
			float z = 0;
			float dgr = 0;
			if (posDir.Length > 2)
			{
				x = float.Parse(posDir[0]);
				z = float.Parse(posDir[1]);
				dgr = h.DegreeToRad(float.Parse(posDir[2]));
			}
			initPathBlockPos = new Vector3(x, 3, z);
			initPathBlockDir = new Vector3(Mathf.Sin(dgr), 0, Mathf.Cos(dgr));
		}
	}
	
	/// <summary>
	/// Returns the live list itself.
	/// </summary>
	public List<GameObject> PathBlocks
	{
		get { return pathBlocks; }
	}
	
	#region genr
	
	/// <summary>
	/// Returns count types drawn uniformly from the BuildingType values, assuming they run from 0
	/// without gaps.
	/// </summary>
	private List<BuildingType> GetRandBuildingTypes(int count)
	{
		int lngth = Enum.GetNames(typeof(BuildingType)).Length - 1;
		List<BuildingType> bts = new List<BuildingType>();
		for (int i = 0; i < count; i++) 
		{
			int rInt = UnityEngine.Random.Range(0, lngth + 1);
			bts.Add((BuildingType) rInt);
		}
		return bts;
	}

	/// <summary>
	/// Reads the type from the number after building_ in the tag.
	/// </summary>
	private BuildingType getBuildingTypeOfBuilding(GameObject building)
	{
		string bName = building.tag.Replace("building_", string.Empty);
		return (BuildingType) Convert.ToInt32(bName);
	}
	
	/// <summary>
	/// When the path is short these indexes can repeat; a second call on an index does nothing,
	/// because the cleared entry is already null.
	/// </summary>
	private void DestroyBuildingsAroundEndPb()
	{
		DestroyBuildings(0);
		DestroyBuildings(1);
		DestroyBuildings(2);
		DestroyBuildings(pathBlocks.Count - 3);
		DestroyBuildings(pathBlocks.Count - 2);
		DestroyBuildings(pathBlocks.Count - 1);
	}
	
	/// <summary>
	/// Destroys the block's buildings and sets the entry to null rather than removing it, so
	/// indexes stay aligned.
	/// </summary>
	private void DestroyBuildings(int pathBlockIndx)
	{
		List<GameObject> buildings = buildingss [pathBlockIndx];
		if (buildings != null)
		{
			foreach (GameObject building in buildings) 
			{
				Destroy (building);
			}
			buildingss [pathBlockIndx] = null;
		}
	}
	
	public float PathUpRotnX
	{
		get { return pathUpRotnX; }
	}
	
	public float PathDownRotnX
	{
		get { return pathDownRotnX; }
	}
	
	#endregion
	
	/// <summary>
	/// Finds the block under a point. It tests the last known block first, then searches outward
	/// one step ahead and one step behind at a time, wrapping round the loop, up to half the block
	/// count. With 10 blocks and oldPbIndx 9, the order is 9, 0, 8, 1, 7 and so on to 4. It returns
	/// -1 when nothing matches, and the out values are then zero from the last failed test.
	/// </summary>
	public int GetPbIndxThePointOn(Vector3 point, int oldPbIndx,
		out float pointShiftRight, out float pointShiftUp, out float pointShiftRightMax, out float pointShiftLeftMax)
	{
		int currPbIndx = -1;
		if (IsPointOnPathBlock(point, pathBlocks [oldPbIndx],
			out pointShiftRight, out pointShiftUp, out pointShiftRightMax, out pointShiftLeftMax))
		{
			currPbIndx = oldPbIndx;
		}
		else 
		{
			int pbCount = pathBlocks.Count;
			for (int i = 1, max = pbCount / 2; i <= max; i++) 
			{
				int upsrtmInd = purifyPbIndx (oldPbIndx + i);
				
				if (IsPointOnPathBlock(point, pathBlocks [upsrtmInd],
					out pointShiftRight, out pointShiftUp, out pointShiftRightMax, out pointShiftLeftMax))
				{
					currPbIndx = upsrtmInd;
					break;
				}
				
				int dwnsrtmInd = purifyPbIndx(oldPbIndx - i);
				// When the two directions reach the same index, it is tested only once.
				if (dwnsrtmInd != upsrtmInd && 
					IsPointOnPathBlock(point, pathBlocks [dwnsrtmInd],
					out pointShiftRight, out pointShiftUp, out pointShiftRightMax, out pointShiftLeftMax))
				{
					currPbIndx = dwnsrtmInd;
					break;
				}
			}
		}
		
		return currPbIndx;
	}
	
	/// <summary>
	/// Tests whether a point lies in the space above a block. If so, it reports the sideways offset
	/// from the centre line, the height above the surface and the side limits. Height is taken to
	/// the block's surface plane straight below the point, tilted for slopes, and must be between 0
	/// and 80.
	/// </summary>
	private bool IsPointOnPathBlock(Vector3 point,
		GameObject pathBlock, out float pointShiftRight, out float pointShiftUp,
		out float pointShiftRightMax, out float pointShiftLeftMax)
	{
		pointShiftRight = 0;
		pointShiftUp = 0;
		pointShiftRightMax = 0;
		pointShiftLeftMax = 0;
		bool isOn = false;
		
		PathBlockType pathBlockType = getPathBlockTypeOfPathBlock(pathBlock);
		Transform pbTransm = pathBlock.transform;
		Vector3 pbPos = pbTransm.position;
		Vector3 pbPosTop;
		Vector3 pbAxisNormal;
		if (pathBlockType == PathBlockType.up)
		{
			pbAxisNormal = h.RotateVect(Vector3.up, pathUpRotnX, pbTransm.right);
		}
		else if (pathBlockType == PathBlockType.down)
		{
			pbAxisNormal = h.RotateVect (Vector3.up, pathDownRotnX, pbTransm.right);
		}
		else
		{
			pbAxisNormal = Vector3.up;
		}
		Math3d.LinePlaneIntersection (out pbPosTop, point, -Vector3.up, pbAxisNormal, pbPos);
		float pointUpsrt = point.y - pbPosTop.y;
		// Positive to the block's right, negative to its left.
		float pointRsft = Math3d.SignedDistancePlanePoint (pbTransm.right, pbPos, point);
		
		// Straight and slope blocks are rectangles: within the half width sideways and within half
		// the horizontal length along the facing, which is 70 for forward blocks.
		if (pathBlockType == PathBlockType.forward
			|| pathBlockType == PathBlockType.up
			|| pathBlockType == PathBlockType.down)
		{
			float pointFsft = Math3d.SignedDistancePlanePoint (pbTransm.forward, pbPos, point);
			float pathFUDShiftZHalf = pathBlockType == PathBlockType.forward ? pathFShiftZHalf : pathUDShiftZHalf;
			if (pointRsft <= pathFUDWidthHalf && pointRsft >= -pathFUDWidthHalf
				&& pointUpsrt <= pointShiftFromPbUpMax && pointUpsrt >= 0
				&& pointFsft <= pathFUDShiftZHalf && pointFsft >= -pathFUDShiftZHalf)
			{
				isOn = true;
				pointShiftRight = pointRsft;
				pointShiftUp = pointUpsrt;
				pointShiftRightMax = pathFUDWidthHalf;
				pointShiftLeftMax = pointShiftRightMax;
			}
		}
		else if (pathBlockType == PathBlockType.left
		    || pathBlockType == PathBlockType.right)
		{
			// Turn blocks are bounded by planes at their entry and exit, each square to the
			// direction there, so the test follows the wedge shape rather than a rectangle.
			if (pointRsft <= pathLRWidthHalf && pointRsft >= -pathLRWidthHalf
			    && pointUpsrt <= pointShiftFromPbUpMax && pointUpsrt >= 0
				&& Math3d.SignedDistancePlanePoint(getEndDirOfPathBlock(pathBlock), getEndPosOfPathBlock(pathBlock), point) <= 0
			    && Math3d.SignedDistancePlanePoint(-getStartDirOfPathBlock(pathBlock), getStartPosOfPathBlock(pathBlock), point) <= 0)
			{
				isOn = true;
				pointShiftRight = pointRsft;
				pointShiftUp = pointUpsrt;
				pointShiftRightMax = pathLRWidthHalf;
				pointShiftLeftMax = pointShiftRightMax;
			}
		}
		else if (pathBlockType == PathBlockType.end)
		{
			// The end block is a quadrilateral from the last regular block's exit edge to the
			// first block's entry edge. The side limits are where the sideways line through the
			// block centre meets the right and left edges joining those two, so the limits can
			// differ from side to side. This assumes the end block is last with at least one block
			// before it.
			GameObject firstPb = pathBlocks [0];
			GameObject lastPb = pathBlocks [pathBlocks.Count - 2];
			Vector3 sttEPos = getStartPosOfPathBlock (firstPb);
			Vector3 sttEDir = getStartDirOfPathBlock (firstPb);
			Vector3 sttERightShift = h.RotateVect (sttEDir, 90, Vector3.up) * pathFUDWidthHalf;
			Vector3 endEPos = getEndPosOfPathBlock (lastPb);
			Vector3 endEDir = getEndDirOfPathBlock (lastPb);
			Vector3 endERightShift = h.RotateVect (endEDir, 90, Vector3.up) * pathFUDWidthHalf;
			Vector3 endERightMiddlePos = endEPos + endERightShift;
			Vector3 endELeftMiddlePos = endEPos - endERightShift;
			Vector3 rightPathDir = h.RotateVect (sttEPos + sttERightShift - endERightMiddlePos, 90, Vector3.up);
			Vector3 leftPathDir = h.RotateVect (sttEPos - sttERightShift - endELeftMiddlePos, -90, Vector3.up);
			Math3d.LinePlaneIntersection (out pbPosTop, pbPos, pbTransm.right, rightPathDir, endERightMiddlePos);
			float pointShiftRMax = (pbPosTop - pbPos).magnitude;
			Math3d.LinePlaneIntersection (out pbPosTop, pbPos, -pbTransm.right, leftPathDir, endELeftMiddlePos);
			float pointShiftLMax = (pbPosTop - pbPos).magnitude;
			if (pointRsft <= pointShiftRMax && pointRsft >= -pointShiftLMax
				&& pointUpsrt <= pointShiftFromPbUpMax && pointUpsrt >= 0
				&& Math3d.SignedDistancePlanePoint (sttEDir, sttEPos, point) <= 0
			    && Math3d.SignedDistancePlanePoint (-endEDir, endEPos, point) <= 0)
			{
				isOn = true;
				pointShiftRight = pointRsft;
				pointShiftUp = pointUpsrt;
				pointShiftRightMax = pointShiftRMax;
				pointShiftLeftMax = pointShiftLMax;
			}
		}
		
		return isOn;
	}

	/// <summary>
	/// Wraps an index into 0..Count-1 in either direction; with 10 blocks, 12 becomes 2 and -3
	/// becomes 7.
	/// </summary>
	public int purifyPbIndx(int indx)
	{
		int pbCount = PathBlocks.Count;
		for (; indx >= pbCount; indx = indx - pbCount) {}
		while (indx < 0) 
		{
			indx = indx + pbCount;
		}
		return indx;
	}
	
	/// <summary>
	/// Places a helicopter on the start grid across the end block, facing along it. Slots span 60
	/// percent of the width from the left limit: with equal half widths W, slot s is centred at
	/// (-0.6 + 0.12(s + 0.5))W, so slot 0 is at -0.54W and slot 9 at +0.54W. The Bottom offset is
	/// subtracted so that the helicopter's bottom, not its origin, lands on the point.
	/// </summary>
	public void InitHeli(Transform heliTransm)
	{
		Helicopter heli = heliTransm.GetComponent<Helicopter>();
		GameObject pbE = pathBlocks [pathBlocks.Count - 1];
		Transform pbETransm = pbE.transform;
		Vector3 pbEPos = pbETransm.position;
		float pointRightShift, pointUpShift, pwdRmax, pwdLmax;
		// Called only for its side limits, at a point one unit above the block centre.
		IsPointOnPathBlock(pbEPos + Vector3.up, pbE, out pointRightShift, out pointUpShift, out pwdRmax, out pwdLmax);
		heliTransm.position = pbEPos - 0.6f * pwdLmax * pbETransm.right  
			+ (heliSPosIndxs[heli.Indx] + 0.5f) * 0.6f * (pwdLmax + pwdRmax) / heliSPosIndxs.Count * pbETransm.right 
			- heli.Bottom.localPosition;
		heliTransm.rotation = Quaternion.LookRotation(pbETransm.forward, Vector3.up);
	}

	/// <summary>
	/// One target per block, each at the entry of the following block; the end block's target is at
	/// the first block's entry.
	/// </summary>
	public List<Vector3> CalcMajorTargetPointsOfHeli (int heliIndx)
	{
		List<Vector3> targetPoints = new List<Vector3>();
		for (int i = 0; i < pathBlocks.Count; i++)
		{
			targetPoints.Add(CalcTargetPointOfPbOfHeli(i, heliIndx));
		}
		return targetPoints;
	}
	
	/// <summary>
	/// Landing target at the last regular block's exit, without the usual height and raised by
	/// mrHeight instead.
	/// </summary>
	public Vector3 CalcLandingTargetPointOfHeli (int heliIndx, float mrHeight)
	{
		return CalcTargetPointOfPbOfHeli (pathBlocks.Count - 1, heliIndx, true) + mrHeight * Vector3.up;
	}
	
	/// <summary>
	/// Builds a helicopter's aim point at a block boundary. Sideways it uses the helicopter's slot,
	/// offset by ((s + 0.5) * 2 / 10 - 1) * 0.6 of the turn half width, so slot 0 is at -0.54 and
	/// slot 9 at +0.54 of it. Height is the middle of the clear band above the entry point, moved
	/// where a slope starts or ends so the point stays inside the band on both blocks.
	/// </summary>
	private Vector3 CalcTargetPointOfPbOfHeli (
		int currPbIndx, int heliIndx, bool isLanding = false, bool reconsct = false)
	{
		Vector3 eStPos;
		Vector3 pbDir;
		float tgPosY;
		GameObject currPb = pathBlocks [currPbIndx];
		// The block before the end block aims at its own exit, where the end block begins, at the
		// middle height of 40.
		if (currPbIndx == pathBlocks.Count - 2)
		{
			eStPos = getEndPosOfPathBlock(currPb);
			pbDir = getEndDirOfPathBlock(currPb);
			tgPosY = pointShiftFromPbUpMax / 2;
		}
		else
		{
			PathBlockType currPbType = getPathBlockTypeOfPathBlock(currPb);
			GameObject nxtPb = pathBlocks [purifyPbIndx(currPbIndx + 1)];
			PathBlockType nxtPbType = getPathBlockTypeOfPathBlock(nxtPb);
			eStPos = getStartPosOfPathBlock(nxtPb);
			pbDir = getStartDirOfPathBlock(nxtPb);
			if (currPbType != PathBlockType.up && nxtPbType == PathBlockType.up)
			{
				tgPosY = pathUpShiftY + (pointShiftFromPbUpMax - pathUpShiftY) / 2;
			}
			else if (currPbType == PathBlockType.up && nxtPbType != PathBlockType.up)
			{
				tgPosY = (pointShiftFromPbUpMax - pathUpShiftY) / 2;
			}
			else if (currPbType != PathBlockType.down && nxtPbType == PathBlockType.down)
			{
				tgPosY = (pointShiftFromPbUpMax + pathDownShiftY) / 2;
			}
			else if (currPbType == PathBlockType.down && nxtPbType != PathBlockType.down)
			{
				tgPosY = - pathDownShiftY + (pointShiftFromPbUpMax + pathDownShiftY) / 2;
			}
			else
			{
				tgPosY = pointShiftFromPbUpMax / 2;
			}
		}
		
		Vector3 targetPos = eStPos + ((heliSPosIndxs[heliIndx] + 0.5f) * 2 / heliSPosIndxs.Count - 1) * 0.6f 
			* pathLRWidthHalf * h.RotateVect(pbDir, 90, Vector3.up);

		// Other helicopters, and any reconstruction, are staggered 3 units per index around index
		// 5, from -15 to +12, so they do not share one height.
		if (reconsct || conf.PlayerHeliIndx != heliIndx)
		{
			tgPosY += (heliIndx - heliSPosIndxs.Count / 2) * 3;
		}
		
		if (!isLanding)
		{
			targetPos += tgPosY * Vector3.up;
		}

		return targetPos;
	}
	
	public Vector3 CalcReconsctPosOfHeli (int currPbIndx, int heliIndx)
	{
		return CalcTargetPointOfPbOfHeli (currPbIndx, heliIndx, false, true);
	}

	/// <summary>
	/// Half the straight distance between the last regular block's exit and the first block's
	/// entry; it needs at least one block before the end block and must run after the path is
	/// built.
	/// </summary>
	private void CalcPathEShiftZHalfMinified()
	{
		pathEShiftZHalfMinified = (getStartPosOfPathBlock(
			pathBlocks[0]) - getEndPosOfPathBlock(pathBlocks[pathBlocks.Count-2]))
				.magnitude/ 2;
	}
	
	/// <summary>
	/// Updates a helicopter's distance over whole blocks after it changes block. A step of +1, or
	/// the wrap from the last block to 0 (a step of -(Count-1)), counts as forward and adds the
	/// length of the block just left. Every other nonzero step counts as one block backward and
	/// subtracts the length of the block now entered. With 10 blocks, moving from 9 to 0 adds the
	/// end block span.
	/// </summary>
	public float CalcHeliPassedPbsAway(Helicopter heli, int oldCurrPbIndx)
	{
		float ppa = heli.PassedPbsAway;
		int pbIndxedStep = heli.CurrPbIndx - oldCurrPbIndx;
        if (pbIndxedStep != 0)
        {
            bool isForward;
            if (pbIndxedStep == 1 || pbIndxedStep == -(pathBlocks.Count - 1))
            {
                isForward = true;
            }
            else
            {
                isForward = false;
            }

		    PathBlockType pbType = isForward ? getPathBlockTypeOfPathBlock(pathBlocks[oldCurrPbIndx]) 
                : getPathBlockTypeOfPathBlock(pathBlocks[heli.CurrPbIndx]);

			float stepLngth;
		    if (pbType == PathBlockType.end)
		    {
			    stepLngth = pathEShiftZHalfMinified * 2;
		    }
	        else if (pbType == PathBlockType.forward)
	        {
		        stepLngth = pathFShiftZHalf * 2;
			}
	        else if (pbType == PathBlockType.left || pbType == PathBlockType.right)
	        {
		        stepLngth = pathLRShiftZHalf * 2;
			}
	        else
	        {
		        // Slope blocks count their horizontal length.
		        stepLngth = pathUDShiftZHalf * 2;
			}

		    ppa = isForward ? ppa + stepLngth : ppa - stepLngth;
        }
        return ppa;
	}
	
	/// <summary>
	/// Distance from the entry of the current block: the body's offset from the block centre along
	/// its facing, plus half the block length. A helicopter at the centre of a forward block gives
	/// 70.
	/// </summary>
	public float CalcHeliPassedInPbAway(Helicopter heli)
	{
		GameObject currPb = pathBlocks [heli.CurrPbIndx];
		PathBlockType pbType = getPathBlockTypeOfPathBlock (currPb);
		float inPbAway;
		if (pbType == PathBlockType.end)
		{
			inPbAway = pathEShiftZHalfMinified;
		}
        else if (pbType == PathBlockType.forward)
        {
			inPbAway = pathFShiftZHalf;
		}
        else if (pbType == PathBlockType.left || pbType == PathBlockType.right)
        {
			inPbAway = pathLRShiftZHalf;
		}
        else
        {
			inPbAway = pathUDShiftZHalf;
		}
		
		return (Vector3.Dot(heli.Body.position - currPb.transform.position, 
			currPb.transform.forward)) + inPbAway;
	}
	
	/// <summary>
	/// Sum of every block's length as counted by CalcHeliPassedPbsAway, so one lap of whole forward
	/// steps adds exactly this.
	/// </summary>
	private float CalcLapAway()
	{
		float lpAway = 0;
		foreach (GameObject pb in pathBlocks)
		{
			PathBlockType pbType = getPathBlockTypeOfPathBlock(pb);
			if (pbType == PathBlockType.end)
			{
				lpAway += pathEShiftZHalfMinified * 2;
			}
	        else if (pbType == PathBlockType.forward)
	        {
				lpAway += pathFShiftZHalf * 2;
			}
	        else if (pbType == PathBlockType.left || pbType == PathBlockType.right)
	        {
				lpAway += pathLRShiftZHalf * 2;
			}
	        else
	        {
				lpAway += pathUDShiftZHalf * 2;
			}
		}
		
		return lpAway;
	}
	
	public float PathFUDWidthHalf
	{
		get { return pathFUDWidthHalf; }
	}
	
	public float PathLRWidthHalf
	{
		get { return pathLRWidthHalf; }
	}
	
	public float PointShiftFromPbUpMax
	{
		get { return pointShiftFromPbUpMax; }
	}
	
	public float PathEShiftZHalfMinified
	{
		get { return pathEShiftZHalfMinified; }
	}
	
	public float LapAway
	{
		get { return lapAway; }
	}
	
	public int TotLap
	{
		get { return totLap; }
	}
	
	public GLevelConf GlConf
	{
		get { return glConf; }
	}
	
	public GameObject ExplosionSample
	{
		get { return explosionSample; }
	}
	
	/// <summary>
	/// Pause flag that other components read and set; nothing in this class acts on it.
	/// </summary>
	public bool GamePaused
	{
        get { return gamePaused; }
        set { gamePaused = value; }
    }
}
