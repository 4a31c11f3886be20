/*
 * Names one group of levels and, once InitExtra has set its index, finds the neighbouring groups
 * by indexing into the shared list in Config.Instance.
 */
using System.Collections.Generic;

public class GLevelGroupConf {

    string title;
    List<GLevelConf> gLevels;

    int glgInd;

    public GLevelGroupConf(string title, List<GLevelConf> gLevels) {

        this.title = title;
        this.gLevels = gLevels;
    }

    public void InitExtra(int glgInd) {
        this.glgInd = glgInd;
    }

    public string Title {
        get { return title; }
    }
    public List<GLevelConf> GLevels {
        get { return gLevels; }
    }

    public int GlgInd {
        get { return glgInd; }
    }

    /// <summary>
    /// Returns null at index 0; before InitExtra, every group reads as index 0.
    /// </summary>
    public GLevelGroupConf GetPrev() {
        int ind = glgInd - 1;
        return ind >= 0 ? Config.Instance.GLevelGroups[ind] : null;
    }

    public GLevelGroupConf GetNext() {
        int ind = glgInd + 1;
        return ind < Config.Instance.GLevelGroups.Count ? Config.Instance.GLevelGroups[ind] : null;
    }
}
