/*
 * One shared instance gathers the helpers: scaling the 568 by 320 design grid to the screen,
 * signed angles, rotation, clamping, shuffling, muting and route logic over Config's groups. The
 * route methods set the order and unlocking: a route is playable when it is the training route or
 * when the route before it, counted across group boundaries, is passed in DataStorage.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class Helper {

    static readonly Helper instance = new Helper();

    Vector2 gridSize;

    Helper() {
        gridSize = new Vector2(568, 320);
    }

    public static Helper Instance {
        get { return instance; }
    }

    // The design grid; gridToPixel scales it to the screen.
    public Vector2 GridSize {
        get { return gridSize; }
    }

    public int gridToPixel(float gridValue) {
        // The smaller ratio is used so the whole grid fits on screen; on 1136 by 640 both ratios
        // are 2, so 10 grid units become 20 pixels.
        float scale = Mathf.Min(Screen.width / gridSize.x, Screen.height / gridSize.y);
        return Mathf.RoundToInt(gridValue * scale);
    }

    public GameObject FindPlayerHelicopter() {
        return GameObject.Find("Helicopter_" + Config.Instance.PlayerHeliIndx);
    }

    // Positive when dot(n, cross(a, b)) > 0.
    public float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 n) {
        float angle = Vector3.Angle(a, b);
        // Vector3.Angle has no sign, so the side of n that the cross product falls on picks it; a
        // zero dot counts as positive.
        return Vector3.Dot(n, Vector3.Cross(a, b)) < 0 ? -angle : angle;
    }

    // (x, y) taken as (x, 0, y), about up.
    public float SignedAngleBetween(Vector2 a, Vector2 b) {
        return SignedAngleBetween(new Vector3(a.x, 0, a.y), new Vector3(b.x, 0, b.y), Vector3.up);
    }

    public Vector3 RotateVect(Vector3 v, float degrees, Vector3 axis) {
        return Quaternion.AngleAxis(degrees, axis) * v;
    }

    public float DegreeToRad(float degrees) {
        return degrees * Mathf.Deg2Rad;
    }

    public float saturateValue(float value, float min, float max) {
        return value < min ? min : (value > max ? max : value);
    }

    public int saturateValueInt(int value, int min, int max) {
        return value < min ? min : (value > max ? max : value);
    }

    public void ShuffleList<T>(List<T> list) {
        for (int i = list.Count - 1; i > 0; i--) {
            // A Fisher-Yates shuffle: the int Random.Range excludes its max, so i + 1 lets an item
            // stay where it is.
            int j = Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    public void MuteAllSound(bool mute) {
        AudioListener.volume = mute ? 0f : 1f;
    }

    // Earth's route 0.
    public bool IsGlTraining(GLevelConf gl) {
        return gl.GlgInd == 0 && gl.GlInd == 0;
    }

    public string GetGlgGlTitle(GLevelConf gl) {
        return gl.Parent.Title + " " + gl.Title;
    }

    // Across planets: after a planet's last route comes the next planet's first.
    public GLevelConf GetNextGl(GLevelConf gl) {
        GLevelConf next = gl.GetNext();
        // Stays null after the last route of the last group, since that group has no next.
        if (next == null && gl.Parent.GetNext() != null) {
            next = gl.Parent.GetNext().GLevels[0];
        }
        return next;
    }

    public bool IsPlayableGl(GLevelConf gl) {
        if (IsGlTraining(gl)) {
            return true;
        }
        GLevelConf prev = gl.GetPrev();
        // The first route of a group checks the previous group's last route.
        if (prev == null) {
            List<GLevelConf> prevGls = gl.Parent.GetPrev().GLevels;
            prev = prevGls[prevGls.Count - 1];
        }
        return DataStorage.Instance.IsGlPassed(prev);
    }

    public GLevelConf GetMaxPlayableGl() {
        GLevelConf rc = null;
        foreach (GLevelGroupConf glg in Config.Instance.GLevelGroups) {
            foreach (GLevelConf gl in glg.GLevels) {
                // Keeps overwriting, so the result is the last playable route in order, or null
                // when there are no groups.
                if (IsPlayableGl(gl)) {
                    rc = gl;
                }
            }
        }
        return rc;
    }

    public string CalcDeviceId() {
        return SystemInfo.deviceUniqueIdentifier;
    }
}
