/*
 * Holds one race level: its start position and facing, its ordered path blocks, and, once
 * InitExtra has run, its place in the level table and its reward. Title and the prev/next lookups
 * depend on that second step.
 */
using System.Collections.Generic;
using UnityEngine;

public class GLevelConf {

    Vector3 initPathBlockPos;
    Vector3 initPathBlockDir;
    List<PathBlockConf> pathBlocks;

    int glgInd;
    int glInd;
    GLevelGroupConf parent;
    int reward;

    public GLevelConf(Vector3 initPathBlockPos, Vector3 initPathBlockDir, List<PathBlockConf> pathBlocks) {
      
        this.initPathBlockPos = initPathBlockPos;
        this.initPathBlockDir = initPathBlockDir;
        this.pathBlocks = pathBlocks;
    }

    /// <summary>
    /// Until this runs, parent is null, so GetPrev and GetNext throw.
    /// </summary>
    public void InitExtra(int glgInd, int glInd, GLevelGroupConf parent, int reward) {
        this.glgInd = glgInd;
        this.glInd = glInd;
        this.parent = parent;
        this.reward = reward;
    }

    public string Title { 
        // Group 0 numbers its levels from 0 and the other groups from 1, so Earth's first level
        // reads "0" and Mars's first reads "1".
        get { return glgInd==0 ? glInd.ToString() : (glInd+1).ToString(); } 
    } 

    public Vector3 InitPathBlockPos {
        get { return initPathBlockPos; }
    }
    public Vector3 InitPathBlockDir {
        get { return initPathBlockDir; }
    }
    public List<PathBlockConf> PathBlocks {
        get { return pathBlocks; }
    }

    public int GlgInd {
        get { return glgInd; }
    }
    public int GlInd {
        get { return glInd; }
    }
    public GLevelGroupConf Parent {
        get { return parent; }
    }
    public int Reward {
        get { return reward; }
    }

    /// <summary>
    /// Stays inside the parent group: the first level returns null rather than the last level of
    /// the previous group.
    /// </summary>
    public GLevelConf GetPrev() {
        int ind = glInd - 1;
        return ind >= 0 ? parent.GLevels[ind] : null;
    }

    public GLevelConf GetNext() {
        int ind = glInd + 1;
        return ind < parent.GLevels.Count ? parent.GLevels[ind] : null;
    }
}
