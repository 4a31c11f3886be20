/*
 * Drives a helicopter automatically by writing a desired acceleration into helicopter.inpAccnRobot
 * on each physics step. Start caches the helicopter's waypoints and landing point. FixedUpdate
 * then refreshes the current path block and rotor position, and switches to landing once the lap
 * count passes the total. While the play state is fly, it calls CalcAccelern. CalcAccelern aims
 * the velocity at a look-ahead point from CalcTargetPoint, or at the landing point, and converts
 * the velocity error plus gravity compensation into an acceleration capped at accelernMax.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeliRobot : MonoBehaviour
{
    /// <summary>
    /// 機械手的最高速度
    /// </summary>
    public float velocityMax;
    /// <summary>
    /// 機械手的最高加速度
    /// </summary>
    public float accelernMax;
    /// <summary>
    /// 本script所屬的直升機
    /// </summary>
    Helicopter helicopter;
    /// <summary>
    /// 遊戲環境script
    /// </summary>
    Environment environment;
    /// <summary>
    /// 待追蹤的路標點（非直升機的MainRotor）
    /// </summary>
    List<Vector3> majorTargetPoints;
    /// <summary>
    /// 機械手最終降落點
    /// </summary>
    Vector3 landingTargetPoint;
    /// <summary>
    /// 直升機所在的所屬環境裡的PathBlock
    /// </summary>
    int currPbIndx;
    /// <summary>
    /// 直升機MainRotor
    /// </summary>
    Vector3 heliMrPos;
    /// <summary>
    /// <para>沿兩路標點連線方向，從直升機投影點往前追蹤的距離，</para>
    /// <para>越大，軌跡較平滑、卻較切彎。最小值為0。</para>
    /// </summary>
    float targetPointAway;
    /// <summary>
    /// 機械手的加速度Y方向權重
    /// </summary>
    float accnYImportance;
    /// <summary>
    /// 機械手的加速度X方向權重
    /// </summary>
    float accnXImportance;
    /// <summary>
    /// 機械手的加速度Z方向權重
    /// </summary>
    float accnZImportance;
    /// <summary>
    /// 直升機最後一圈，準備降落中
    /// </summary>
    bool isLanding;

    void Start()
    {
        helicopter = GetComponent<Helicopter>();
        environment = GameObject.Find("Environment").GetComponent<Environment>();

        majorTargetPoints = environment.CalcMajorTargetPointsOfHeli(helicopter.Indx);
        landingTargetPoint = environment.CalcLandingTargetPointOfHeli(helicopter.Indx, helicopter.MainRotor.localPosition.y - helicopter.Bottom.localPosition.y);
        currPbIndx = helicopter.CurrPbIndx;
        heliMrPos = helicopter.MainRotor.position;

        targetPointAway = 40f;
        accnYImportance = 1f;
        accnXImportance = 1f;
        accnZImportance = 1f;
        isLanding = false;
    }

    void FixedUpdate()
    {
        // While paused, inpAccnRobot is left at whatever value it was last given.
        if (environment.GamePaused) return;

        currPbIndx = helicopter.CurrPbIndx;
        heliMrPos = helicopter.MainRotor.position;

        // Nothing in this class clears isLanding, so once the helicopter passes the final lap it
        // stays in landing mode.
        if (helicopter.NthLap > environment.TotLap && !isLanding)
        {
            isLanding = true;
        }

        if (environment.playState == PlayState.fly)
        {
            CalcAccelern();
        }
    }
    
    void CalcAccelern()
    {
        if (!helicopter.EngineOn)
        {
            // With the engine off, the robot asks for no acceleration at all.
            helicopter.inpAccnRobot = Vector3.zero;
            return;
        }

        Vector3 idealSpeed;
        if (isLanding)
        {
            // Dividing the remaining distance by 3 makes the speed shrink as the landing point
            // nears. For example, 30 units away gives a speed of 10, which is capped at
            // velocityMax.
            Vector3 v = (landingTargetPoint - heliMrPos) / 3f;
            if (v.magnitude > velocityMax)
            {
                idealSpeed = v.normalized * velocityMax;
            }
            else
            {
                idealSpeed = v;
            }
        }
        else
        {
            idealSpeed = (CalcTargetPoint() - heliMrPos).normalized * velocityMax;
        }

        // The up term cancels gravity, and HeliKmph / 3.6 converts km/h to m/s. When hovering with
        // an ideal speed of zero, the result is about (0, 9.81, 0).
        Vector3 estimatedAccn = Physics.gravity.magnitude * Vector3.up + (idealSpeed - helicopter.HeliKmph / 3.6f);
        Vector3 accnChoice;

        if (estimatedAccn.magnitude > accelernMax)
        {
            // With equal weights, the direction is kept and only the length is cut to accelernMax.
            if (accnXImportance == accnYImportance && accnYImportance == accnZImportance)
            {
                accnChoice = estimatedAccn.normalized * accelernMax;
            }
            else
            {
                Transform currPbTransform = environment.PathBlocks[currPbIndx].transform;
                Vector3 currPbWorldUp = currPbTransform.up;
                Vector3 currPbWorldForward = currPbTransform.forward;
                Vector3 currPbWorldRight = currPbTransform.right;

                float rX = Vector3.Dot(estimatedAccn, currPbWorldRight);
                float rY = Vector3.Dot(estimatedAccn, currPbWorldUp);
                float rZ = Vector3.Dot(estimatedAccn, currPbWorldForward);

                // The components are measured along the path block's orthonormal axes. k equals
                // accelernMax divided by the length of the weighted component vector, so the
                // rebuilt vector has exactly accelernMax magnitude but leans toward the
                // heavier-weighted axes.
                float k = Mathf.Pow(accelernMax, 2) / (Mathf.Pow(accnXImportance * rX, 2) + Mathf.Pow(accnYImportance * rY, 2) + Mathf.Pow(accnZImportance * rZ, 2));
                k = Mathf.Pow(k, 0.5f);

                accnChoice = (k * accnXImportance * rX) * currPbWorldRight
                           + (k * accnYImportance * rY) * currPbWorldUp
                           + (k * accnZImportance * rZ) * currPbWorldForward;
            }
        }
        else
        {
            accnChoice = estimatedAccn;
        }

        helicopter.inpAccnRobot = accnChoice;
    }

    Vector3 CalcTargetPoint()
    {
        Vector3 targetPoint;

        int prevPointIndx = environment.purifyPbIndx(currPbIndx - 1);
        Vector3 v = majorTargetPoints[currPbIndx] - majorTargetPoints[prevPointIndx];
        Vector3 v0 = v.normalized;
        // The helicopter's offset is projected onto the segment from the previous waypoint to the
        // current one, then pushed targetPointAway further along it.
        Vector3 pointOnPath = Vector3.Project(heliMrPos - majorTargetPoints[prevPointIndx], v0) + targetPointAway * v0;
        // If the look-ahead overshoots the current waypoint, the excess continues along the next
        // segment. For example, a segment of length 100 with a projection of 70, plus 40, gives dv
        // = 10, so the target is 10 units past the current waypoint toward the next one.
        float dv = pointOnPath.magnitude - v.magnitude;
        if (dv > 0)
        {
            int nextPointIndx = environment.purifyPbIndx(currPbIndx + 1);
            Vector3 vNext = majorTargetPoints[nextPointIndx] - majorTargetPoints[currPbIndx];
            Vector3 dvVec = dv * vNext.normalized;
            targetPoint = dvVec + majorTargetPoints[currPbIndx];
        }
        else
        {
            targetPoint = pointOnPath + majorTargetPoints[prevPointIndx];
        }

        return targetPoint;
    }
}
