/*
 * Simulates a racing helicopter as a Unity rigidbody and also plays its rotor animation, engine
 * sound and race bookkeeping. Each physics step turns the four control inputs into forces at four
 * bars around the main rotor, at the body and at the tail rotor. A part's air velocity is its
 * position change since the previous step, so the stored positions must be refreshed after forces
 * are applied and after any teleport. The step then updates speed, heading, path-block progress
 * and lap count. Collisions, leaving the path and finishing the last lap trigger explosion,
 * disqualification or handover to the HeliRobot component.
 */
using UnityEngine;
using System.Collections.Generic;

public class Helicopter : MonoBehaviour
{//-1<x<1
		public float 	inpCollective,inpCyclicFord,inpCyclicRigt,inpPedal;
		/// <summary>
		/// Acceleration wanted by the robot controller; CalcForceToMainRotor multiplies it by the
		/// mass and adds it directly to the rotor force.
		/// </summary>
		public Vector3 	inpAccnRobot=Vector3.zero;
		
		private Transform mainRotor,mrfBarForward, mrfBarBack,
						  mrfBarRight,mrfBarLeft,body,tailRotor,bottom;
		/// <summary>
		/// Distance at which UpdMRFBarAlign places each bar from the rotor centre, measured as the
		/// distance of the template's Forward child from the world origin.
		/// </summary>
		private float mrfBarDist;
		private Vector3 heliKmph;
		private float passedPbsAway,passedAway;
		private Helper h;
		private AppSession appSess;
		private GLevelGUI glGui;
		private GLevelInput glInput;
		private int indx;
		private HelicopterType type;
		private float flVelToCollInpFact,flVelToCyclInpFact,flVelToPedlInpFact
					  ,centlForceFact,mrBlForceToWVelFact,trBlForceToWVelFact;
		/// <summary>
		/// The prev* positions hold each part's position from the previous physics step; (prev -
		/// current) / deltaTime gives the air velocity felt by that part.
		/// </summary>
		private Vector3 bdDragToWVelFact,mrDragToWVelFact,trDragToWVelFact,
					   prevMRFBarForwardPos,prevMRFBarBackPos,prevMRFBarRightPos
					  ,prevMRFBarLeftPos,prevHeliBodyPos,prevMainRotorPos,prevTailRotorPos;
		private Environment environment;
		private int currPbIndx;
		private float awayFromPbUp,awayFromPbRight,awayFromPbRightMax,
						   awayFromPbLeftMax,awayFromPbUpMax;
		private float heliRotationY;
		private Transform mrModl,trModl;
		private AudioSource sound;
		private float mrAngAccrn,mrAngVel,mrAngVelMax,trAngAccrn,trAngVel,trAngVelMax;
		private int mrShadowBladeCountMax,trShadowBladeCountMax,
					mrShadowBladeCount,trShadowBladeCount;
		/// <summary>
		/// Index 0 in each list is the renderer of the model's own blade_0; the rest are the hidden
		/// copies made in AddShadowBladesToRotor.
		/// </summary>
		private List<Renderer> mrShadowBladeRends,trShadowBladeRends;
		private List<Material> colorMats;
		private int nthLap,nthLapView;
		private int currSoundIndx;
		private List<AudioClip> soundClips;
		private float robotAccelernMax,robotVelocityMax;
		private GameObject explosion;
		private bool engineOn,controlOn;
		private GameObject mrBladeBroken,trBladeBroken;
		private bool disqualified,exploded,raceFinished;
		private bool gamePaused;
		private Vector3 pausedVelocity,pausedAngularVelocity;
		private Vector3 gnrdMrForce;

		/// <summary>
		/// The index comes from the text after the first underscore in the object name, so "Heli_2"
		/// gives 2, and a name without an underscore throws. UpdPowerProp runs before the force
		/// factors because they read rigidbody.mass.
		/// </summary>
		private void InitSettings(){
				GameObject o = GameObject.Find("HeliMRFBars");
				if(o != null){
						GameObject g=Instantiate(o) as GameObject;
						mrfBarForward=g.transform.Find("Forward");
						mrfBarBack=g.transform.Find("Back");
						mrfBarRight=g.transform.Find("Right");
						mrfBarLeft=g.transform.Find("Left");
						mrfBarDist=mrfBarForward.position.magnitude;
				}
				mainRotor=transform.Find("MainRotor");
				body=transform.Find("Body");
				tailRotor=transform.Find("TailRotor");
				bottom=transform.Find("Bottom");
				mrModl=mainRotor.Find("model");
				trModl=tailRotor.Find("model");
				sound=transform.Find("Body/sound").audio;
				heliKmph=Vector3.zero;
				passedAway=0;
				h=Helper.Instance;
				appSess=AppSession.Instance;
				indx=int.Parse(name.Split('_')[1]);
				type=indx==Config.Instance.PlayerHeliIndx?HelicopterType.player:HelicopterType.robot;
				if(appSess.CurrSceneType==SceneType.glevel){
						glGui=GameObject.Find("GUI").GetComponent<GLevelGUI>();
						glInput=GameObject.Find("Input").GetComponent<GLevelInput>();
				}
				GameObject e = GameObject.Find("Environment");
				if(e != null){
						environment=e.GetComponent<Environment>();
						awayFromPbUpMax=environment.PointShiftFromPbUpMax;
						passedPbsAway=-environment.PathEShiftZHalfMinified;
				}else{
						environment=null;
				}
				UpdPowerProp();
				float liftToWeightMax=2f,wingAngle=22.5f*Mathf.Deg2Rad;
				// Full input gives fluid speeds of about 111.1 for collective, 83.3 for cyclic and
				// 222.2 for pedal.
				flVelToCollInpFact=100f*10f/9f;
				flVelToCyclInpFact=flVelToCollInpFact*0.75f;
				flVelToPedlInpFact=flVelToCollInpFact*2f;
				// Chosen so that four bars at full collective and no wind lift twice the weight:
				// each gives factor * 111.1^2, and four of them give gravity * mass * 2.
				mrBlForceToWVelFact=Physics.gravity.magnitude*rigidbody.mass*liftToWeightMax
					/(Mathf.Pow(flVelToCollInpFact,2)*4);
				// cot(22.5°) - tan(22.5°) equals 2, so this works out to 4 * gravity * mass, the
				// outward pull of a bar whose forward lies exactly along its rotor axis.
				centlForceFact=Mathf.Pow(2*flVelToCollInpFact,2)
					*mrBlForceToWVelFact*(1/Mathf.Tan(wingAngle)-Mathf.Tan(wingAngle));
				trBlForceToWVelFact=0.25f*mrBlForceToWVelFact;
				// Components map as x to right, y to up and z to forward in CalcDragForceOnObject;
				// the body is twice as draggy sideways and vertically as head-on.
				bdDragToWVelFact=AreaToWDrag(1.5f*1.5f)*(new Vector3(2,2,1));
				mrDragToWVelFact=AreaToWDrag(0.15f*0.75f)*(new Vector3(1,1,1));
				trDragToWVelFact=AreaToWDrag(0.75f*0.75f*2f)*(new Vector3(1,0.5f,0.1f));
				rigidbody.centerOfMass=body.localPosition;
				awayFromPbUp=0;
				awayFromPbRight=0;
				awayFromPbRightMax=1;
				awayFromPbLeftMax=1;
				heliRotationY=0;
				mrAngVel=0;
				mrAngVelMax=1872f;
				// Both rotors reach top speed after 12 seconds of spin-up; the tail rotor turns
				// three times faster than the main rotor.
				mrAngAccrn=mrAngVelMax/12;
				trAngVel=0;
				trAngVelMax=mrAngVelMax*3;
				trAngAccrn=trAngVelMax/12;
				mrShadowBladeCountMax=35;
				trShadowBladeCountMax=15;
				mrShadowBladeCount=1;
				trShadowBladeCount=1;
				colorMats=new List<Material>();
				colorMats.AddRange(transform.Find("Body/heli_body").renderer.materials);
				colorMats.AddRange(transform
						.Find("MainRotor/model/blade_0/heli_main_blade").renderer.materials);
				colorMats.AddRange(transform
						.Find("TailRotor/model/blade_0/heli_tail_blade").renderer.materials);
				colorMats.AddRange(transform
						.Find("MainRotor/blade_broken/heli_m_blade_broken").renderer.materials);
				colorMats.AddRange(transform
						.Find("TailRotor/blade_broken/heli_t_blade_broken").renderer.materials);
				nthLap=1;
				nthLapView=nthLap;
				currSoundIndx=-1;
				soundClips=new List<AudioClip>();
				soundClips.Add(Resources.Load("HeliSounds/start") as AudioClip);
				soundClips.Add(Resources.Load("HeliSounds/low") as AudioClip);
				soundClips.Add(Resources.Load("HeliSounds/medium") as AudioClip);
				soundClips.Add(Resources.Load("HeliSounds/high") as AudioClip);
				AddExplosionGObj();
				engineOn=true;
				controlOn=true;
				mrBladeBroken=transform.Find("MainRotor/blade_broken").gameObject;
				trBladeBroken=transform.Find("TailRotor/blade_broken").gameObject;
				mrBladeBroken.SetActive(false);
				trBladeBroken.SetActive(false);
				disqualified=false;
				exploded=false;
				raceFinished=false;
				gamePaused=false;
				pausedVelocity=Vector3.zero;
				pausedAngularVelocity=Vector3.zero;
		}
		
		/// <summary>
		/// The path-block index starts at the last block. Outside game levels the helicopter
		/// neither falls nor collides, and FixedUpdate returns before any forces are applied.
		/// </summary>
		private void Awake(){
				InitSettings();
				InitColor();
				if(appSess.CurrSceneType==SceneType.glevel){
						environment.InitHeli(transform);
						currPbIndx=environment.PathBlocks.Count-1;
						// Bars start level around the rotor and previous positions equal current
						// ones, so the first step sees no false air velocity.
						UpdMRFBarAlign(mrfBarForward,mainRotor.forward);
						UpdMRFBarAlign(mrfBarBack,-mainRotor.forward);
						UpdMRFBarAlign(mrfBarRight,mainRotor.right);
						UpdMRFBarAlign(mrfBarLeft,-mainRotor.right);
						UpdPrevPositions();
				}else{
						rigidbody.useGravity=false;
						rigidbody.detectCollisions=false;
				}
				AddShadowBladesToRotor(RotorType.main);
				AddShadowBladesToRotor(RotorType.tail);
				if(type==HelicopterType.robot){
						InitRobot();
				}
		}
		
		/// <summary>
		/// On pausing, the velocities are stored and the body is made kinematic; on resuming they
		/// are given back as velocity changes, because a kinematic body loses its motion.
		/// Statistics must run after AddForces and before UpdPrevPositions, since both read the
		/// previous positions.
		/// </summary>
		private void FixedUpdate(){	
				bool gamePaused=environment!=null?environment.GamePaused:false;
				if(this.gamePaused!=gamePaused){
						if(gamePaused && !this.gamePaused){
								sound.Pause();
								pausedVelocity=rigidbody.velocity;
								pausedAngularVelocity=rigidbody.angularVelocity;
								rigidbody.isKinematic=true;
								explosion.transform.Find("smoke").particleEmitter.enabled=false;
						}else if(!gamePaused && this.gamePaused){
								if(engineOn)sound.Play();
								rigidbody.isKinematic=false;
								rigidbody.AddForce(pausedVelocity,ForceMode.VelocityChange);
								rigidbody.AddTorque(pausedAngularVelocity,ForceMode.VelocityChange);
								explosion.transform.Find("smoke").particleEmitter.enabled=true;
						}
						this.gamePaused=gamePaused;
				}
				if(this.gamePaused)return;
				if(appSess.CurrSceneType!=SceneType.glevel)return;
				AddForces();
				CalcStatistics();
				UpdPrevPositions();
				if(environment.playState!=PlayState.wait){
						PlaySound();
						RotateRotors();
				}
		}
		
		private Vector3 CalcForceToMainRotor(){
				// The four bar forces are summed before the drag term, so GnrdMrForce holds rotor
				// thrust plus robot force without rotor drag.
				gnrdMrForce=CalcForceToMRFBar("forward")+CalcForceToMRFBar("back")
							   +CalcForceToMRFBar("right")+CalcForceToMRFBar("left")
							   +inpAccnRobot*rigidbody.mass;
				return gnrdMrForce+CalcDragForceOnObject(
						(prevMainRotorPos-mainRotor.position)/Time.deltaTime
						,mrDragToWVelFact,mainRotor);
		}
		
		/// <summary>
		/// Cyclic input moves lift between opposite bars: positive forward cyclic lowers the
		/// forward bar's fluid speed and raises the back bar's by the same amount, tilting the
		/// disc.
		/// </summary>
		private Vector3 CalcForceToMRFBar(string fpName){//fp-forcePoint
				float accordInp;
				Transform forcePoint;
				Vector3 forceDir,prevPos;
				if(fpName=="forward"){
						accordInp=InpToFluidVel(inpCollective,flVelToCollInpFact,"collective")
									 -InpToFluidVel(inpCyclicFord,flVelToCyclInpFact,"cyclic");
						forcePoint=mrfBarForward;
						forceDir=mainRotor.forward;
						prevPos=prevMRFBarForwardPos;
				}else if(fpName=="back"){
						accordInp=InpToFluidVel(inpCollective,flVelToCollInpFact,"collective")
									 +InpToFluidVel(inpCyclicFord,flVelToCyclInpFact,"cyclic");
						forcePoint=mrfBarBack;
						forceDir=-mainRotor.forward;
						prevPos=prevMRFBarBackPos;
				}else if(fpName=="right"){
						accordInp=InpToFluidVel(inpCollective,flVelToCollInpFact,"collective")
									 -InpToFluidVel(inpCyclicRigt,flVelToCyclInpFact,"cyclic");
						forcePoint=mrfBarRight;
						forceDir=mainRotor.right;
						prevPos=prevMRFBarRightPos;
				}else{
						accordInp=InpToFluidVel(inpCollective,flVelToCollInpFact,"collective")
									 +InpToFluidVel(inpCyclicRigt,flVelToCyclInpFact,"cyclic");
						forcePoint=mrfBarLeft;
						forceDir=-mainRotor.right;
						prevPos=prevMRFBarLeftPos;
				}
				// The fluid is pushed along -up of the bar, so a positive input gives lift along
				// its up. Hover example without wind: fluid -111.1 * up, projection 111.1, force
				// +factor * 12345 * up.
				Vector3 lift=CalcBladeForce((prevPos-forcePoint.position)
								/Time.deltaTime,-accordInp*forcePoint.up
								,mrBlForceToWVelFact);
				// The dot product is 1 while the bar points straight out along its axis, giving an
				// outward pull that opposite bars cancel in the sum.
				Vector3 centripetal=Vector3.Dot(forcePoint.forward,forceDir)
										   *centlForceFact*forceDir;
				Vector3 force=lift+centripetal;
				// The bar is turned toward the resultant of lift and outward pull, so its up, and
				// with it the next step's lift direction, follows the coning angle.
				UpdMRFBarAlign(forcePoint,force.normalized);
				return force;
		}
		
		/// <summary>
		/// LookRotation with the rotor's up keeps each bar's forward pointing outward from the hub
		/// and its up near the rotor's up.
		/// </summary>
		private void UpdMRFBarAlign(Transform mrfBar,Vector3 forceDir){
				mrfBar.position=mainRotor.position+mrfBarDist*forceDir;
				mrfBar.rotation=Quaternion.LookRotation(mrfBar.position-mainRotor.position
											   ,mainRotor.up);
		}
		
		private Vector3 CalcForceToBody(){
				return CalcDragForceOnObject((prevHeliBodyPos-body.position)/Time.deltaTime
						   ,bdDragToWVelFact,body);
		}
		
		/// <summary>
		/// Pedal input maps linearly to fluid speed along the tail rotor's right axis;
		/// CalcBladeForce pushes the tail the opposite way, giving the yaw torque.
		/// </summary>
		private Vector3 CalcForceToTailRotor(){
				Vector3 trWVel=(prevTailRotorPos-tailRotor.position)/Time.deltaTime;
				Vector3 rotorForce=CalcBladeForce(trWVel
						,InpToFluidVel(inpPedal,flVelToPedlInpFact,"pedal")*tailRotor.right
						,trBlForceToWVelFact);
				Vector3 dragForce=CalcDragForceOnObject(trWVel,trDragToWVelFact,tailRotor);
				return rotorForce+dragForce;
		}
		
		private void CalcStatistics(){
				Vector3 currPos=body.position;
				// Metres per second times 3.6 gives km/h.
				heliKmph=(currPos-prevHeliBodyPos)*3.6f/Time.deltaTime;
				Vector3 bodyForward=body.forward;
				bodyForward.y=0;
				// Heading is the signed angle of the flattened body forward from world forward
				// about world up.
				heliRotationY=h.SignedAngleBetween(Vector3.forward,bodyForward.normalized
								 ,Vector3.up);
				float awayFromPbRight,awayFromPbUp,
						awayFromPbRightMax,awayFromPbLeftMax;
				// The local copy keeps the index from before this step, and that value is what
				// CalcHeliPassedPbsAway receives.
				int pbIndx,currPbIndx=this.currPbIndx;
				pbIndx=environment.GetPbIndxThePointOn(currPos,currPbIndx,out awayFromPbRight
						,out awayFromPbUp,out awayFromPbRightMax,out awayFromPbLeftMax);
				// A negative index means no path block contains the point; robots keep their last
				// values, but the player is disqualified.
				if(pbIndx>=0){
						this.currPbIndx=pbIndx;
						this.awayFromPbRight=awayFromPbRight;
						this.awayFromPbUp=awayFromPbUp;
						this.awayFromPbRightMax=awayFromPbRightMax;
						this.awayFromPbLeftMax=awayFromPbLeftMax;
				}else if(type==HelicopterType.player){
						Disqualify();
				}
				passedPbsAway=environment.CalcHeliPassedPbsAway(this,currPbIndx);
				passedAway=passedPbsAway+environment.CalcHeliPassedInPbAway(this);
				// For example, with LapAway 1000 and 2500 flown, this gives lap 3. NthLapView only
				// rises and never goes past TotLap.
				nthLap=Mathf.FloorToInt(passedAway/environment.LapAway)+1;
				if(nthLap>nthLapView && nthLap<=environment.TotLap)nthLapView=nthLap;
				if(nthLap>environment.TotLap && type==HelicopterType.player)FinishRace();
		}
		
		private void UpdPrevPositions(){
				prevMRFBarForwardPos=mrfBarForward.position;
				prevMRFBarBackPos=mrfBarBack.position;
				prevMRFBarRightPos=mrfBarRight.position;
				prevMRFBarLeftPos=mrfBarLeft.position;
				prevHeliBodyPos=body.position;
				prevMainRotorPos=mainRotor.position;
				prevTailRotorPos=tailRotor.position;
		}
		
		private void RotateRotors(){
				// Spin-up clamps at the maximum, so an overshoot within one step is cut off.
				if(mrAngVel<mrAngVelMax){
						mrAngVel+=mrAngAccrn*Time.deltaTime;
						if(mrAngVel>mrAngVelMax)mrAngVel=mrAngVelMax;
				}
				if(trAngVel<trAngVelMax){
						trAngVel+=trAngAccrn*Time.deltaTime;
						if(trAngVel>trAngVelMax)trAngVel=trAngVelMax;
				}
				float mrAngDispl=mrAngVel*Time.deltaTime;
				float trAngDispl=trAngVel*Time.deltaTime;
				mrModl.Rotate(-Vector3.up*mrAngDispl);
				trModl.Rotate(-Vector3.up*trAngDispl);
				// The angle turned in this step decides how many motion-blur blades are shown.
				UpdShadowBladesOfRotor(RotorType.main,mrAngDispl);
				UpdShadowBladesOfRotor(RotorType.tail,trAngDispl);
		}
		
		private void PlaySound(){
				if(!engineOn)return;
				// First call plays the start clip once; when it has ended, the looping low clip
				// begins and a waiting start state becomes fly.
				if(currSoundIndx<0){
						currSoundIndx=0;
						UpdCurrSoundClip();
				}else if(currSoundIndx==0 && !sound.isPlaying){
						sound.loop=true;
						currSoundIndx=1;
						UpdCurrSoundClip();
						if(environment.playState==PlayState.start){
								environment.playState=PlayState.fly;
						}
				}
				if(currSoundIndx>=1){
						int newIndx;
						// Robots use their acceleration as a fraction of the maximum; the player
						// uses collective input. Above 0.66 picks high, above 0.33 medium, else
						// low.
						float regProp=type==HelicopterType.robot?
										inpAccnRobot.magnitude/robotAccelernMax:inpCollective;
						if(regProp>0.66f)newIndx=3;
						else if(regProp>0.33f)newIndx=2;
						else newIndx=1;
						if(currSoundIndx!=newIndx){
								currSoundIndx=newIndx;
								UpdCurrSoundClip();
						}
				}
		}
		
		/// <summary>
		/// Clip indices are 0 start, 1 low, 2 medium, 3 high; a negative index only stops the
		/// sound.
		/// </summary>
		private void UpdCurrSoundClip(){
				sound.Stop();
				if(currSoundIndx>=0){
						sound.clip=soundClips[currSoundIndx];
						sound.Play();
				}
		}
		
		private void AddForces(){
				// Forces applied at the part positions also produce torque about the centre of
				// mass, which is set to the body.
				rigidbody.AddForceAtPosition(CalcForceToMainRotor(),mainRotor.position);
				rigidbody.AddForceAtPosition(CalcForceToBody(),body.position);
				rigidbody.AddForceAtPosition(CalcForceToTailRotor(),tailRotor.position);
		}
		
		/// <summary>
		/// Each local axis gives factor * |v| * v, keeping the sign of the air velocity, so drag
		/// opposes the part's own motion and grows with the square of speed.
		/// </summary>
		private Vector3 CalcDragForceOnObject(Vector3 windVelocity,Vector3 dragToWVelFact
													 ,Transform onObject){//relAxis:right,forward,up
				//dragForce=dragToWVelFact*wVelocityOnAxisAngle^2
				Vector3 wVelOnRelAxis=new Vector3(Vector3.Dot(windVelocity,onObject.right),
								Vector3.Dot(windVelocity,onObject.forward),
								Vector3.Dot(windVelocity,onObject.up));
				// Forward uses the z factor and up uses the y factor, matching the (right, up,
				// forward) layout of the factor vectors.
				return dragToWVelFact.x*Mathf.Abs(wVelOnRelAxis.x)*wVelOnRelAxis.x*onObject.right
					  +dragToWVelFact.z*Mathf.Abs(wVelOnRelAxis.y)*wVelOnRelAxis.y*onObject.forward
					  +dragToWVelFact.y*Mathf.Abs(wVelOnRelAxis.z)*wVelOnRelAxis.z*onObject.up;
		}
		
		/// <summary>
		/// Only the part of the relative air along the fluid direction counts; the minus sign
		/// pushes the part opposite to where the fluid is driven. Moving along with the fluid at
		/// its speed gives a projection of zero, and so no force.
		/// </summary>
		private Vector3 CalcBladeForce(Vector3 windVelocity,Vector3 fluidVelocity
										 ,float blForceToWVelFact){
				//bladeForce=bfToWVelFact*wVelOnWindVelAngle^2
				Vector3 relativeFluidWind=fluidVelocity-windVelocity;
				float wVelOnWindVelAngle=Vector3.Dot(relativeFluidWind,fluidVelocity.normalized);
				return -blForceToWVelFact*Mathf.Abs(wVelOnWindVelAngle)*wVelOnWindVelAngle
					*fluidVelocity.normalized;
		}
		
		/// <summary>
		/// The sign is kept while magnitude is shaped: collective takes the square root, cyclic the
		/// square, and others stay linear. Input 0.25 gives 55.6 collective but only 5.2 cyclic.
		/// </summary>
		private float InpToFluidVel(float input,float flVelToInpFact,string type){//fl-fluid
				int inpSign=input>=0?1:-1;
				return type=="collective"?Mathf.Pow(Mathf.Abs(input),0.5f)*flVelToInpFact*inpSign
					  :type=="cyclic"?Mathf.Pow(Mathf.Abs(input),2)*flVelToInpFact*inpSign
					  :Mathf.Pow(Mathf.Abs(input),1)*flVelToInpFact*inpSign;
		}
		
		private float RadiusToWDrag(float radius){//wDrag-windDrag
				return AreaToWDrag(Mathf.PI*radius*radius);
		}
		
		private float AreaToWDrag(float area){
				return 0.86f*area;
		}
		
		/// <summary>
		/// Copies of blade_0 are spaced 180 / max degrees apart (about 5.14° for 35 main blades,
		/// 12° for 15 tail blades) and start hidden, so only blade_0 shows at first.
		/// </summary>
		private void AddShadowBladesToRotor(RotorType rotorType){
				GameObject bladeObj;
				float angle=180f/(rotorType==RotorType.main?mrShadowBladeCountMax
										  :trShadowBladeCountMax);
				int counterMax=rotorType==RotorType.main?mrShadowBladeCountMax
										  :trShadowBladeCountMax;
				Transform rotorModel=rotorType==RotorType.main?mrModl:trModl;
				List<Renderer> bladeRends=new List<Renderer>();
				bladeRends.Add(rotorType==RotorType.main?
						mrModl.Find("blade_0").gameObject.transform.GetComponentInChildren<Renderer>():
						trModl.Find("blade_0").gameObject.transform.GetComponentInChildren<Renderer>());
				for(int i=1;i<counterMax;i++){
						bladeObj=Instantiate(rotorType==RotorType.main?
								mrModl.Find("blade_0").gameObject:
								trModl.Find("blade_0").gameObject) as GameObject;
						bladeObj.name="blade_"+i;
						bladeObj.transform.parent=rotorModel;
						bladeObj.transform.localPosition=Vector3.zero;
						bladeObj.transform.localEulerAngles=new Vector3(0,angle*i,0);
						bladeRends.Add(bladeObj.transform.GetComponentInChildren<Renderer>());
						bladeObj.SetActive(false);
				}
				if(rotorType==RotorType.main)mrShadowBladeRends=bladeRends;
				else trShadowBladeRends=bladeRends;
		}
		
		private void UpdShadowBladesOfRotor(RotorType rotorType,float rAngDispl){
				int currCount=rotorType==RotorType.main?mrShadowBladeCount:trShadowBladeCount;
				// One more blade per spacing angle turned in a step, clamped to 1 through max. At
				// top main speed, a 0.02 s step turns 37.4°, giving 8 blades, each at alpha 1/8.
				int neededCount=h.saturateValueInt(
							Mathf.FloorToInt(rAngDispl/(180f/(rotorType==RotorType.main?
									mrShadowBladeCountMax:trShadowBladeCountMax)))+1
							,1,rotorType==RotorType.main?mrShadowBladeCountMax:trShadowBladeCountMax);
				int counterMax=rotorType==RotorType.main?mrShadowBladeCountMax
													  :trShadowBladeCountMax;
				List<Renderer> rends=rotorType==RotorType.main?mrShadowBladeRends:trShadowBladeRends;
				if(neededCount != currCount){
						currCount=neededCount;
						float blAlpha=1f/currCount;
						for(int i=0;i<counterMax;i++){
								Renderer bladeRend=rends[i];
								if(i<currCount){
										bladeRend.transform.parent.gameObject.SetActive(true);
										Material mat;
										for(int j=0;j<bladeRend.materials.Length;j++){
												mat=bladeRend.materials[j];
												// Only transparent materials fade, so the blades
												// together keep about the opacity of one blade.
												if(mat.shader.name=="Transparent/Diffuse"){
														Color c=mat.color;
														mat.color=new Color(c.r,c.g,c.b,blAlpha);
												}
										}
								}else bladeRend.transform.parent.gameObject.SetActive(false);
						}
				}
				if(rotorType==RotorType.main)mrShadowBladeCount=currCount;
				else trShadowBladeCount=currCount;
		}

		private void InitColor(){
				// A robot whose index equals the player's chosen colour takes the colour numbered
				// by the player's index, so two helicopters never share a colour: if player 0
				// picks 3, robot 3 gets 0.
				int colorIndx=type==HelicopterType.player?DataStorage.Instance.PlayerHeliColorIndx
					   :indx==DataStorage.Instance.PlayerHeliColorIndx?
					   Config.Instance.PlayerHeliIndx:indx;
				SetColor(colorIndx);
		}
		
		public void SetColor(int colorIndx){
				string path;
				foreach(Material mat in colorMats){
						// Text after the first space is dropped, which strips the " (Instance)"
						// Unity adds to material copies.
						path="Helicopters/"+colorIndx+"/"+mat.name.Split(' ')[0];
						mat.mainTexture=Resources.Load(path) as Texture2D;
				}
		}

		private void InitRobot(){
				int pwrStage=0;
				if(type==HelicopterType.robot){
						// Robots below the player's index move up one stage, so stages skip the
						// player's slot; the player gets stage 9.
						pwrStage=indx>Config.Instance.PlayerHeliIndx?indx
								 :indx+1;
				}else if(type==HelicopterType.player){
						pwrStage=9;
				}
				HeliRobot robot=GetComponent<HeliRobot>();
				robot.enabled=true;
				// Stage 9 gives the full top speed and stage 0 half. Gravity is kept out of the
				// scaling: at stage 0 the limit is 0.45g above gravity, 1.45g in all.
				robot.velocityMax=0.5f*robotVelocityMax*(pwrStage/9f+1);
				robot.accelernMax=0.5f*(robotAccelernMax-Physics.gravity.magnitude)
								*(pwrStage/9f+1)+Physics.gravity.magnitude;
		}
		
		private void HandoverToRobot(){
				controlOn=false;
				InitRobot();
		}

		private void OnCollisionEnter(Collision collision){
				// Only the speed along the contact normal counts, so grazing hits above 6 along
				// the surface do not explode.
				float impact=Mathf.Abs(Vector3.Dot(collision.relativeVelocity
					 ,collision.contacts[0].normal));
				if(impact>6){
						Explode();
				}
		}
		
		private void OnTriggerEnter(Collider other){
				Explode();
		}
		
		private void Explode(){
				// The flags make these handlers run once until Reconstruct clears them; a popup
				// opens only for the player and only when none is showing.
				if(exploded)return;
				engineOn=false;
				exploded=true;
				explosion.SetActive(true);
				mrModl.gameObject.SetActive(false);
				mrBladeBroken.SetActive(true);
				trModl.gameObject.SetActive(false);
				trBladeBroken.SetActive(true);
				sound.Stop();
				if(type==HelicopterType.player && glGui.CurrPopupType==GlPopupType.none){
						glGui.OpenPopup(GlPopupType.explode);
				}
		}
		
		private void Disqualify(){
				if(disqualified)return;
				engineOn=false;
				disqualified=true;
				sound.Stop();
				if(type==HelicopterType.player && glGui.CurrPopupType==GlPopupType.none){
						glGui.OpenPopup(GlPopupType.disqualify);
				}
		}
		
		private void FinishRace(){
				if(raceFinished)return;
				raceFinished=true;
				// After the last lap the player's helicopter is flown by HeliRobot and controlOn
				// reads false.
				HandoverToRobot();
				if(glGui.CurrPopupType==GlPopupType.none){
						glGui.FinishRace();
				}
		}

		/// <summary>
		/// Places the helicopter back on its current path block, facing along it, with all motion
		/// cleared. Bars and previous positions are reset after the teleport, or the next step
		/// would read the jump as a huge air velocity. A fresh explosion object replaces the used
		/// one.
		/// </summary>
		public void Reconstruct(){
				transform.position=environment.CalcReconsctPosOfHeli(currPbIndx,indx);
				transform.rotation=Quaternion.LookRotation(
							environment.PathBlocks[currPbIndx].transform.forward,Vector3.up);
				rigidbody.velocity=pausedVelocity=Vector3.zero;
				rigidbody.angularVelocity=pausedAngularVelocity=Vector3.zero;
				UpdMRFBarAlign(mrfBarForward,mainRotor.forward);
				UpdMRFBarAlign(mrfBarBack,-mainRotor.forward);
				UpdMRFBarAlign(mrfBarRight,mainRotor.right);
				UpdMRFBarAlign(mrfBarLeft,-mainRotor.right);
				UpdPrevPositions();
				Destroy(explosion);
				AddExplosionGObj();
				engineOn=true;
				disqualified=false;
				exploded=false;
				explosion.SetActive(false);
				mrModl.gameObject.SetActive(true);
				mrBladeBroken.SetActive(false);
				trModl.gameObject.SetActive(true);
				trBladeBroken.SetActive(false);
				glInput.SetCollInpToMiddle();
				sound.Play();
		}
		
		/// <summary>
		/// Without an Environment no explosion object exists, so the pause code and Explode depend
		/// on a game level.
		/// </summary>
		private void AddExplosionGObj(){
				if(environment==null)return;
				explosion=Instantiate(environment.ExplosionSample) as GameObject;
				explosion.transform.parent=transform;
				explosion.transform.localPosition=Vector3.zero;
		}
		
		/// <summary>
		/// The stage is the level index, capped by the player's owned stage; robots in training
		/// levels get -1. Mass is 200 at stage 0 and 650 at stage 3; robot top speed is 170 km/h
		/// plus 33.3 per stage, turned into m/s.
		/// </summary>
		public void UpdPowerProp(){
			int pwrStage=0;
			if(environment != null){
				pwrStage=environment.GlConf.GlgInd;
				if(type==HelicopterType.player){
						int playerPwrStage=DataStorage.Instance.PlayerHeliPowerStage;
						if(playerPwrStage<pwrStage)pwrStage=playerPwrStage;
				}
				if(type==HelicopterType.robot && h.IsGlTraining(environment.GlConf)){
						pwrStage=-1;
				}
			}else if(type==HelicopterType.player){
					pwrStage=DataStorage.Instance.PlayerHeliPowerStage;
			}
			robotAccelernMax=Physics.gravity.magnitude*1.9f;
			robotVelocityMax=(pwrStage*100f/3+170)/3.6f;
			rigidbody.mass=450f*pwrStage/3+200;
			transform.Find("PowerBoosts/P1").gameObject.SetActive(pwrStage>=1);
			transform.Find("PowerBoosts/P2").gameObject.SetActive(pwrStage>=2);
			transform.Find("PowerBoosts/P3").gameObject.SetActive(pwrStage>=3);
		}

		public float AwayFromPbUp{
				get{return awayFromPbUp;}
		}
		
		public float AwayFromPbRight{
				get{return awayFromPbRight;}
		}
		
		public float AwayFromPbRightMax{
				get{return awayFromPbRightMax;}
		}
		
		public float AwayFromPbLeftMax{
				get{return awayFromPbLeftMax;}
		}
		
		public float AwayFromPbUpMax{
				get{return awayFromPbUpMax;}
		}

		public Transform Body{
				get{return body;}
		}
		
		public Vector3 HeliKmph{
				get{return heliKmph;}
		}
		
		public float HeliRotationY{
				get{return heliRotationY;}
		}
		
		public Transform MainRotor{
				get{return mainRotor;}
		}
		
		public HelicopterType Type{
				get{return type;}
		}
		
		public int Indx{
				get{return indx;}
		}
		
		public int CurrPbIndx{
				get{return currPbIndx;}
		}
		
		public int NthLap{
				get{return nthLap;}
		}
		
		public int NthLapView{
				get{return nthLapView;}
		}
		
		public Transform Bottom{
				get{return bottom;}
		}
		
		public float PassedPbsAway{
				get{return passedPbsAway;}
		}
		
		public float PassedAway{
				get{return passedAway;}
		}
		
		public bool EngineOn{
				get{return engineOn;}
		}
		
		public bool ControlOn{
				get{return controlOn;}
		}
		
		public Vector3 GnrdMrForce{
				get{return gnrdMrForce;}
		}
}
